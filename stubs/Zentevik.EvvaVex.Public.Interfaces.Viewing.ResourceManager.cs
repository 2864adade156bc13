// Stand-in for the platform assembly that holds namespace Zentevik.EvvaVex.Public.Interfaces.Viewing.ResourceManager:
// only the members this library calls, declared in the shape its callers use.
using System;

namespace Zentevik.EvvaVex.Public.Interfaces.Viewing.ResourceManager
{
    /// <summary>The viewing resource manager: the culture of the localized resources.</summary>
    public partial interface IResourceManager
    {
        /// <summary>The culture that texts and formats are localized for.</summary>
        System.Globalization.CultureInfo Culture { get; }
    }
}
