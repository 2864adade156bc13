// Stand-in for the platform assembly that holds namespace Zentevik.EvvaVex.Public.Types.DataAccess:
// only the members this library calls, declared in the shape its callers use.
using System;

namespace Zentevik.EvvaVex.Public.Types.DataAccess
{
    /// <summary>Tags of the data access dictionary (repository configuration and data object state).</summary>
    public static class DataAccessDictionary
    {
        public const uint RepositoryName = 0x300F0001;
        public const uint RepositorySQLServerName = 0x300F0002;
        public const uint RepositoryConnectionPlugins = 0x300F0003;
        public const uint RepositoryConnectionPlugin = 0x300F0004;
        public const uint RepositoryConnectionPluginClassName = 0x300F0005;
        public const uint AttributeValueOperation = 0x300F0006;
        public const uint DataObjectLoadState = 0x300F0007;
    }

}
