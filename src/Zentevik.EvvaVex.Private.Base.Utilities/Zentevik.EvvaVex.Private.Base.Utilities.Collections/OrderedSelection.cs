/*
 * Tracks selected objects in the order they were selected and notifies listeners when that
 * selection changes. Every mutation goes through InternalAdd, InternalRemove and InternalClear,
 * which update the ordered ArrayList and the fastAccess set together so membership tests do not
 * scan the list. Operations raise SelectionChanged when the members or their order change, and
 * SelectionReactivated when a request leaves the selection as it was. When multiple selection is
 * off, Select and SelectRange hand over to their exclusive forms.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using Zentevik.EvvaVex.Public.Interfaces.Miscellaneous;
using Zentevik.EvvaVex.Private.Interfaces.Utilities.Collections;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Collections
{
    public class OrderedSelection : ISelection, System.Collections.ICollection, IEnumerable, ISelectionReactivation
    {
        /// <summary>
        /// Multiple selection starts off because the bool field defaults to false.
        /// </summary>
        public OrderedSelection()
        {
        }

        public OrderedSelection(bool allowMultipleSelection)
        {
            this.allowMultipleSelection = allowMultipleSelection;
        }

        #region System.Collections.ICollection Implementation

        public int Count
        {
            get { return InnerList.Count; }
        }

        #endregion

        #region System.Collections.ICollection Explicit Implementation

        /// <summary>
        /// Copies the items in selection order, starting at index in the target array.
        /// </summary>
        void System.Collections.ICollection.CopyTo(Array array, int index)
        {
            InnerList.CopyTo(array, index);
        }


        object System.Collections.ICollection.SyncRoot
        {
            get { return InnerList.SyncRoot; }
        }

        bool System.Collections.ICollection.IsSynchronized
        {
            get { return InnerList.IsSynchronized; }
        }

        #endregion

        #region System.Collections.IEnumerable Implementation

        /// <summary>
        /// Enumerates in selection order. The ArrayList enumerator throws if the selection is
        /// modified during the loop, for example by an event handler.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return InnerList.GetEnumerator();
        }

        #endregion

        #region Selection Interface Implementation

        /// <summary>
        /// In multi mode a null argument does nothing and raises no event. Selecting an item that
        /// is already present neither moves it nor changes the selection; it raises
        /// SelectionReactivated instead.
        /// </summary>
        public void Select(object selectable)
        {
            if (!allowMultipleSelection)
            {
                ExclusiveSelect(selectable);
                return;
            }

            if (selectable != null && !InternalContains(selectable))
            {
                InternalAdd(selectable);

                OnSelectionChanged(null);
            }
            else if (selectable != null)
            {
                OnSelectionReactivated(null);
            }
        }

        /// <summary>
        /// This method ignores allowMultipleSelection. Passing null clears any current selection.
        /// Example: with [A, B], ExclusiveSelect(A) rebuilds the selection as [A] and raises
        /// SelectionChanged. With [A] and A, nothing changes and only SelectionReactivated fires.
        /// </summary>
        public void ExclusiveSelect(object selectable)
        {
            // deselectCount starts at the number of current items. If the target is already
            // selected, it is the one item that survives, so it is taken off the count; otherwise
            // it counts as one item to add.
            int selectCount = 0;
            int deselectCount = InnerList.Count;

            if (selectable != null)
            {
                if (InternalContains(selectable))
                {
                    --deselectCount;
                }
                else
                {
                    ++selectCount;
                }
            }

            // A zero sum means the selection already consists of exactly the target, or is empty
            // and the argument is null.
            if (selectCount + deselectCount > 0)
            {
                InternalClear();

                if (selectable != null)
                {
                    InternalAdd(selectable);
                }

                OnSelectionChanged(null);
            }
            else
            {
                OnSelectionReactivated(null);
            }
        }

        public void SelectRange(System.Collections.ICollection c)
        {
            if (!allowMultipleSelection)
            {
                ExclusiveSelectRange(c);
                return;
            }

            if (c != null)
            {
                bool selectionChanged = false;

                // Copied into an ArrayList so it can be compared index by index with the current
                // list.
                var collection = new ArrayList(c);
                // When the list already matches c item for item and in order, nothing is touched
                // and SelectionReactivated fires.
                if (!ArrayListCompare(InnerList, collection) && c != null)
                {
                    foreach (object selectable in c)
                    {
                        if (selectable != null)
                        {
                            // An item that is already selected is removed and appended again,
                            // which moves it to the end. Example: [A, B, C] with SelectRange([A])
                            // becomes [B, C, A], and this counts as a change even though the
                            // members are the same.
                            if (InternalContains(selectable))
                            {
                                InternalRemove(selectable);
                            }
                            InternalAdd(selectable);
                            selectionChanged = true;
                        }
                    }
                }

                if (selectionChanged)
                {
                    OnSelectionChanged(null);
                }
                else
                {
                    OnSelectionReactivated(null);
                }
            }
        }

        public void ExclusiveSelectRange(System.Collections.ICollection c)
        {
            // Throws before anything is altered when more than one item is requested in single
            // mode.
            if (!allowMultipleSelection && c != null && c.Count > 1)
            {
                throw new ArgumentException("Multiple selection is not allowed.");
            }

            bool selectionChanged = false;
            // A null c gives a null copy, which never compares equal, so a non-empty selection is
            // cleared.
            var collection = c == null ? null : new ArrayList(c);
            // If the order and references match, nothing changes. Otherwise the list is rebuilt in
            // c's order; for example, [A, B] with [B, A] becomes [B, A] and raises
            // SelectionChanged. Nulls and repeated items in c are skipped.
            if (!ArrayListCompare(InnerList, collection))
            {
                if (InnerList.Count > 0)
                {
                    InternalClear();
                    selectionChanged = true;
                }

                if (c != null)
                {
                    foreach (object selectable in c)
                    {
                        if (selectable != null && !InternalContains(selectable))
                        {
                            InternalAdd(selectable);
                            selectionChanged = true;
                        }
                    }
                }
            }
            if (selectionChanged)
            {
                OnSelectionChanged(null);
            }
            else
            {
                OnSelectionReactivated(null);
            }
        }

        /// <summary>
        /// Null or unselected items are ignored silently, and no SelectionReactivated is raised for
        /// them.
        /// </summary>
        public void Deselect(object selectable)
        {
            if (selectable != null && InternalContains(selectable))
            {
                InternalRemove(selectable);
                OnSelectionChanged(null);
            }
        }

        public void DeselectRange(System.Collections.ICollection c)
        {
            if (c != null)
            {
                // The count taken before the loop lets the method raise a single SelectionChanged
                // for the whole batch, and only if at least one item was removed.
                int selectionCount = InnerList.Count;

                foreach (object selectable in c)
                {
                    if (selectable != null && InternalContains(selectable))
                    {
                        InternalRemove(selectable);
                    }
                }
                if (InnerList.Count != selectionCount)
                {
                    OnSelectionChanged(null);
                }
            }
        }

        public bool AllowMultipleSelection
        {
            get { return allowMultipleSelection; }
            set { allowMultipleSelection = value; }
        }

        public void DeselectAll()
        {
            // SelectionChanged fires only if there was something to clear.
            int selectionCount = InnerList.Count;

            InternalClear();

            if (InnerList.Count != selectionCount)
            {
                OnSelectionChanged(null);
            }
        }

        public bool Contains(object instance)
        {
            return instance != null && InternalContains(instance);
        }

        public event EventHandler SelectionChanged
        {
            // Synchronized accessors lock the instance itself while the delegate is combined or
            // removed, so concurrent subscriptions do not overwrite one another. Raising the event
            // does not take that lock.
            [MethodImpl(MethodImplOptions.Synchronized)] add { selectionChanged += value; }
            [MethodImpl(MethodImplOptions.Synchronized)] remove { selectionChanged -= value; }
        }

        public event EventHandler SelectionReactivated
        {
            [MethodImpl(MethodImplOptions.Synchronized)] add { selectionReactivated += value; }
            [MethodImpl(MethodImplOptions.Synchronized)] remove { selectionReactivated -= value; }
        }

        #endregion

        #region System.IDisposable Implementation

        /// <summary>
        /// Empties both stores without raising SelectionChanged.
        /// </summary>
        public void Dispose()
        {
            InternalClear();
        }

        #endregion

        #region Event Callback Methods

        /// <summary>
        /// Every caller in this class passes null as the event arguments.
        /// </summary>
        protected virtual void OnSelectionChanged(EventArgs e)
        {
            if (selectionChanged != null)
            {
                selectionChanged(this, e);
            }
        }

        protected virtual void OnSelectionReactivated(EventArgs e)
        {
            if (selectionReactivated != null)
            {
                selectionReactivated(this, e);
            }
        }
        #endregion

        #region Support Methods

        /// <summary>
        /// Created on first use. Count, enumeration and copying all go through this property, so
        /// they see an empty list rather than null.
        /// </summary>
        private ArrayList InnerList
        {
            get
            {
                if (list == null)
                {
                    list = new ArrayList();
                }
                return list;
            }
        }

        /// <summary>
        /// Two lists compare equal only when both are non-null, have the same count and hold the
        /// same references (object ==) at each index. Two empty lists are equal. The loop's
        /// iterator step tests element i and then advances, and the condition stops at the first
        /// mismatch.
        /// </summary>
        private static bool ArrayListCompare(System.Collections.ArrayList arrayList1, System.Collections.ArrayList arrayList2)
        {
            bool bRes = true;
            if (arrayList1 != null && arrayList2 != null && arrayList1.Count == arrayList2.Count)
            {
                for (int i = 0; i < arrayList1.Count && bRes != false; bRes = arrayList1[i] == arrayList2[i], i++)
                {
                }
            }
            else
            {
                bRes = false;
            }
            return bRes;
        }
        #endregion

        #region Internal Manipulation Methods

        /// <summary>
        /// Membership is decided by fastAccess, not by the ordered list.
        /// </summary>
        private bool InternalContains(object selectable)
        {
            return fastAccess.Contains(selectable);
        }

        /// <summary>
        /// Both stores are updated in the same call so that fastAccess and the list stay in step.
        /// </summary>
        private void InternalAdd(object selectable)
        {
            fastAccess.Add(selectable);
            InnerList.Add(selectable);
        }

        private void InternalRemove(object selectable)
        {
            InnerList.Remove(selectable);
            fastAccess.Remove(selectable);
        }

        private void InternalClear()
        {
            InnerList.Clear();
            fastAccess.Clear();
        }
        #endregion

        #region Fields

        private bool allowMultipleSelection;
        private ArrayList list;
        /// <summary>
        /// Mirrors the members of list for membership lookups.
        /// </summary>
        private GenericSet<object> fastAccess = new GenericSet<object>(101);
        private EventHandler selectionChanged;
        private EventHandler selectionReactivated;
        #endregion
    }
}
