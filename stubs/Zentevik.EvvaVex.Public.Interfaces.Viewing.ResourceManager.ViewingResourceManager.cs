// Stand-in for the platform's viewing resource manager (broker alias "ResourceManager"): only the members this library calls.
using System;
using System.Globalization;
using System.Threading;

namespace Zentevik.EvvaVex.Public.Interfaces.Viewing.ResourceManager
{
    /// <summary>
    /// The resource manager of the user interface: its resources are localized for the user interface
    /// culture of the calling thread (<see cref="Thread.CurrentUICulture"/>), as the application sets it.
    /// </summary>
    public sealed class ViewingResourceManager : IResourceManager
    {
        /// <summary>The culture that texts and formats are localized for: the calling thread's user interface culture.</summary>
        public CultureInfo Culture
        {
            get { return Thread.CurrentThread.CurrentUICulture; }
        }
    }
}
