using System;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Stream.Csv
{
    /// <summary>
    /// Provides classes for working with Comma Separated Value (CSV) formatted 
    /// files and streams, based on documentation at http://creativyst.com/Doc/Articles/CSV/CSV01.htm.
    /// <para>Export import functionality for the database and other tables.</para>
    /// </summary> 
    [CLSCompliant(false)]
    public class NamespaceDoc 
    {
    }
}
