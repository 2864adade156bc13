// Stand-in for the platform assembly that holds namespace Zentevik.EvvaVex.Private.InformationModels:
// only the members this library calls, declared in the shape its callers use.
using System;

namespace Zentevik.EvvaVex.Private.InformationModels
{
    /// <summary>Locates the assembly that holds the information models' resources (the data dictionary files).</summary>
    public static class InfoModelResourceLocator
    {
        /// <summary>The assembly whose manifest resources are the information models' files: the one that defines this class.</summary>
        public static readonly System.Reflection.Assembly assembly = typeof(InfoModelResourceLocator).Assembly;
    }

    /// <summary>Reads data dictionaries.</summary>
    public partial interface IPkgDataDictionaryFactory
    {
        /// <summary>Reads the dictionary whose index file is found in the search directory, else in the fallback assembly's resources.</summary>
        Zentevik.EvvaVex.Public.Interfaces.DataAccess.InformationModels.IDataDictionary CreateDataDictionary(string searchDir, string indexFileName, System.Reflection.Assembly fallback);
    }

}
