namespace Zentevik.EvvaVex.Private.Base.Utilities.DataAccess
{
    /// <summary>
    /// Broker aliases of the data object classes (the value classes are in
    /// <see cref="PMSValueRepresentationStrings.pmsVRInterfaceStrings"/>).
    /// </summary>
    public static class DataAccessAliases
    {
        /// <summary>Alias of the persistent data object class.</summary>
        public const string IPersistentDataObjectAlias = "IPersistentDataObject";

        /// <summary>Alias of the hierarchical data object class.</summary>
        public const string IHierarchicalDataObjectAlias = "IHierarchicalDataObject";

        /// <summary>Alias of the modifiable hierarchical data object class.</summary>
        public const string IHierarchicalDataObjectModifyAlias = "IHierarchicalDataObjectModify";

        /// <summary>Alias of the data attribute class.</summary>
        public const string IDataAttributeAlias = "IDataAttribute";
    }
}
