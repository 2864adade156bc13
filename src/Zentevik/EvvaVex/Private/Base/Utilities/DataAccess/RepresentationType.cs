namespace Zentevik.EvvaVex.Private.Base.Utilities.DataAccess
{
    /// <summary>
    /// PMS value representations of nested data objects (codes of <see cref="PMSValueRep"/>).
    /// </summary>
    public enum RepresentationType
    {
        /// <summary>A nested data object.</summary>
        PN = PMSValueRep.DataObject,

        /// <summary>An array of nested data objects.</summary>
        PNArray = PMSValueRep.DataObjectArray
    }
}
