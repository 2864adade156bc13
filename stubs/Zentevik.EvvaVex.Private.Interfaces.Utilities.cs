// Stand-in for the platform assembly that holds namespace Zentevik.EvvaVex.Private.Interfaces.Utilities:
// only the members this library calls, declared in the shape its callers use.
using System;

namespace Zentevik.EvvaVex.Private.Interfaces.Utilities
{
    public partial interface ICleanup
    {
        /// <summary>Releases cached memory as far as the mode asks; returns the amount released (in KB, or a hint).</summary>
        int Cleanup(CleanupMode mode);
    }

    /// <summary>How strongly an <see cref="ICleanup"/> should release what it caches.</summary>
    public enum CleanupMode
    {
        /// <summary>Release only what is idle while the caller is in normal use.</summary>
        inUse = 0,
        /// <summary>Release more: the system is under load.</summary>
        inLoad = 1,
        /// <summary>Cleanup triggered from a garbage collection.</summary>
        Gc = 2,
        /// <summary>Always release everything.</summary>
        force = 3,
        /// <summary>Release all cached items.</summary>
        all = 4,
    }

    /// <summary>Handles the Added, Removed and Changed events of an <see cref="ICollectionEvents"/>.</summary>
    public delegate void CollectionEventHandler(object sender, CollectionEventArgs e);

    /// <summary>Data of a collection event: the item concerned, or none.</summary>
    public class CollectionEventArgs : EventArgs
    {
        /// <summary>The arguments of an event that concerns no single item.</summary>
        public static new readonly CollectionEventArgs Empty = new CollectionEventArgs(null);

        private readonly object item;

        public CollectionEventArgs(object item)
        {
            this.item = item;
        }

        /// <summary>The item added or removed.</summary>
        public object Item
        {
            get { return item; }
        }
    }

    /// <summary>A set of objects (no duplicates).</summary>
    public partial interface ISet : System.Collections.ICollection
    {
        bool Add(object value);
        bool Contains(object value);
        bool Remove(object value);
        bool AddAll(System.Collections.ICollection c);
        bool ContainsAll(System.Collections.ICollection c);
        bool RemoveAll(System.Collections.ICollection c);
        bool RetainAll(System.Collections.ICollection c);
    }

    /// <summary>Marks a private class or interface whose changes need review by the TQT.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = false)]
    public sealed class ControlledByTqtAttribute : Attribute
    {
        /// <param name="remark">Why the class is controlled (kept in the attribute's metadata).</param>
        public ControlledByTqtAttribute(string remark)
        {
        }
    }

    /// <summary>An object that creates its parts through a named broker context.</summary>
    public partial interface IBrokerContext
    {
    }

    /// <summary>An object that carries its configuration data.</summary>
    public partial interface IConfiguration
    {
        Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject.IDataObject ConfigurationData { get; }
    }

    public partial interface ICollectionEvents
    {
    }

    public partial interface ICompareSort
    {
        /// <summary>Compares two objects for sorting.</summary>
        Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject.CompareResult Compare(object object1, object object2);
    }

    /// <summary>An attribute a query sorts on, and the direction.</summary>
    public partial interface IDataSortAttribute
    {
        uint Tag { get; }

        /// <summary>0 ascending, 1 descending.</summary>
        int SortOrder { get; }
    }

    public partial interface IOrderedCollection : System.Collections.IList
    {
        int LastIndexOf(object anObject);
        bool AddUnique(object addObject);
        bool AddAll(System.Collections.ICollection sourceCollection);
        bool AddAll(System.Collections.IEnumerator addEnumeration);
        bool AddAllUnique(System.Collections.IEnumerator addEnumeration);
        bool AddAllUnique(System.Collections.ICollection sourceCollection);
    }

    public partial interface IPropertyBundle
    {
    }

    /// <summary>Creates COM objects from their class id, with their type information.</summary>
    public partial interface IRuntimeDerive
    {
        object GetDecoratedClassObject(string classInstantiationId, bool inProc);
    }

    /// <summary>An object that decorates (wraps) another object.</summary>
    public partial interface IDecorator
    {
        IDecorator SetDecoratedObject(object decoratedObject);
        object GetDecoratedObject();
    }

    /// <summary>A server-side queue of events for one client; the client polls it.</summary>
    public partial interface IQueuedEventsSource
    {
        /// <summary>Takes the queued messages (empty when none).</summary>
        CallbackMessage[] Ping();
    }

    /// <summary>A publisher that clients register with to get their events queued.</summary>
    public partial interface IQueuedEventsRegisterClient
    {
        IQueuedEventsSource RegisterClient(MarshalByRefObject client);

        void UnRegisterClient(MarshalByRefObject client);
    }

    /// <summary>One queued event: the delegate to call and its arguments.</summary>
    [Serializable]
    public partial class CallbackMessage
    {
        public Delegate callbackDelegate;

        public object[] data;

        public CallbackMessage(Delegate callbackDelegate, object[] data)
        {
            this.callbackDelegate = callbackDelegate;
            this.data = data;
        }
    }

}
