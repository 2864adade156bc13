namespace Zentevik.EvvaVex.Private.Base.Utilities.Dicom
{
    /// <summary>
    /// Names of the association contexts under which SOP classes are configured for
    /// SCP/SCU role negotiation (see <see cref="AssociationContexts"/>).
    /// </summary>
    public static class AssociationContextConstants
    {
        #region Static Fields and Constants

        /// <summary>
        /// The context of a configured association context that names none.
        /// </summary>
        public const string Default = "Default";

        /// <summary>
        /// The context of associations that store instances.
        /// </summary>
        public const string Store = "Store";

        /// <summary>
        /// The context of associations that query and retrieve instances.
        /// </summary>
        public const string QueryRetrieve = "QueryRetrieve";

        #endregion
    }
}
