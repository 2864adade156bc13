// Stand-in for the platform's tag lookup of the data-access toolkit
// (namespace Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.DataAccess): only the members this library calls.
using System;

namespace Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.DataAccess
{
    public static partial class Tag
    {
        /// <summary>
        /// The tag number of the attribute with the given group and element numbers
        /// ((group &lt;&lt; 16) | element); <c>uint.MaxValue</c> (-1 as int) when either number
        /// does not fit in 16 bits.
        /// </summary>
        public static uint GetTag(uint group, uint element)
        {
            if (group > 0xFFFFu || element > 0xFFFFu)
            {
                return uint.MaxValue;
            }
            return (group << 16) | element;
        }
    }
}
