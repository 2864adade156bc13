// Stand-in for the platform's repository client factory (the class the Broker's alias IRepositoryClientFactory
// names): only the members this library calls. It knows the repositories the configuration defines: the
// Repository objects (and those of its sub types) that the configuration access layer (Broker alias
// IConfigurationAccessLayer) lists, each described by its RepositoryID (3001,1059) and RepositoryType (3001,1002).
using System.Collections;
using Zentevik.EvvaVex.Private.Interfaces.Config.Setting;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Utilities.Base;
using RepositoryIDTag = Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.DataAccess.RepositoryID;
using RepositoryTypeTag = Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.DataAccess.RepositoryType;

namespace Zentevik.EvvaVex.Private.Interfaces.Config.Setting
{
    public partial interface IConfigurationAccessLayer
    {
        /// <summary>The configured repositories (data objects of type Repository or a sub type).</summary>
        IList RepositoryDefinitions { get; }
    }
}

namespace Zentevik.EvvaVex.Private.Interfaces.DataAccess.Repository
{
    /// <summary>Lists the repositories of the configuration.</summary>
    public class RepositoryClientFactory : IRepositoryClientFactory
    {
        /// <summary>The definitions (<see cref="IRepositoryDefinition"/>) of the configured repositories.</summary>
        public IList RepositoryDefinitions()
        {
            IConfigurationAccessLayer configuration = (IConfigurationAccessLayer)BrokerUtilities.GetBroker("DEFAULT").CreateInstance("IConfigurationAccessLayer");
            IList repositories = configuration.RepositoryDefinitions;
            if (repositories == null)
            {
                return null;
            }
            ArrayList definitions = new ArrayList(repositories.Count);
            foreach (IDataObject repository in repositories)
            {
                definitions.Add(new RepositoryDefinition(repository));
            }
            return definitions;
        }

        /// <summary>A repository of the configuration, described by its configuration object.</summary>
        private sealed class RepositoryDefinition : IRepositoryDefinition
        {
            private readonly IDataObject definition;

            internal RepositoryDefinition(IDataObject definition)
            {
                this.definition = definition;
            }

            public string RepositoryID
            {
                get { return Text(RepositoryIDTag.Value); }
            }

            public string RepositoryType
            {
                get { return Text(RepositoryTypeTag.Value) ?? definition.Type; }
            }

            public IDataObject Definition
            {
                get { return definition; }
            }

            private string Text(uint tag)
            {
                string[] values = definition.GetAttributeValue(tag) != null ? ((IDataObjectReadAccess)definition).GetString(tag) : null;
                return values != null && values.Length > 0 ? values[0] : null;
            }
        }
    }
}
