// Stand-in for the platform assembly that holds namespace Zentevik.EvvaVex.Public.Interfaces.Miscellaneous:
// only the members this library calls, declared in the shape its callers use.
using System;

namespace Zentevik.EvvaVex.Public.Interfaces.Miscellaneous
{
    /// <summary>Creates objects by alias within one broker context.</summary>
    public partial interface IBroker
    {
        string ContextName { get; }
        object CreateInstance(string alias);
        object CreateInstanceFromCache(string alias);
        bool HasAlias(string alias);
    }

    /// <summary>A selection of objects, single or multiple, that reports its changes.</summary>
    public partial interface ISelection : System.Collections.ICollection
    {
        bool AllowMultipleSelection { get; set; }
        event EventHandler SelectionChanged;
        void ExclusiveSelect(object selectable);
        void ExclusiveSelectRange(System.Collections.ICollection c);
        void DeselectAll();
    }

    public partial interface ITextManager
    {
        string GetText(string key);
    }

}
