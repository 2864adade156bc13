// Stand-in for the platform's context and transaction interfaces of data objects
// (namespace Zentevik.EvvaVex.Public.Interfaces.Miscellaneous): only the members this library calls.
using System;

using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;

namespace Zentevik.EvvaVex.Public.Interfaces.Miscellaneous
{
    /// <summary>Raised when context objects of a data object were added, removed or changed.</summary>
    /// <param name="dataObject">The data object whose context changed.</param>
    /// <param name="tags">The context indices concerned.</param>
    /// <param name="contextObjects">The context objects concerned (one per index).</param>
    public delegate void ContextObjectEventHandler(IDataObject dataObject, uint[] tags, object[] contextObjects);

    /// <summary>Indexed context objects that travel with a data object.</summary>
    public partial interface IContextAccess
    {
        /// <summary>Number of context slots in use.</summary>
        int Count { get; }

        /// <summary>The context object at an index (null when none).</summary>
        object get_ContextObject(uint index);

        /// <summary>Sets the context object at an index.</summary>
        void set_ContextObject(uint index, object contextObject);
    }

    /// <summary>Change events of the context objects of a data object.</summary>
    public partial interface IContextEvents
    {
        event ContextObjectEventHandler ContextObjectAdded;
        event ContextObjectEventHandler ContextObjectRemoved;
        event ContextObjectEventHandler ContextObjectChanged;
    }

    /// <summary>Groups several changes of a data object into one update.</summary>
    public partial interface IUpdateTransaction
    {
        void BeginUpdate();

        void EndUpdate();
    }

    /// <summary>Marks a transient (in-progress) state of a data object.</summary>
    public partial interface ITransientState
    {
        void Enter();

        void Leave();
    }
}
