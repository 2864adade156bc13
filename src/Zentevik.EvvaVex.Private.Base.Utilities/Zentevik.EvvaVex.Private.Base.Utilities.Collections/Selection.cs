/*
 * Keeps a set of selected objects in a CollectionBase and notifies listeners when it changes.
 * Selection methods update InnerList and the fastAccess set together through the Internal helpers.
 * These helpers bypass CollectionBase's OnInsert and OnRemove callbacks, so each method decides
 * for itself whether to raise SelectionChanged or SelectionReactivated. Changes made through
 * CollectionBase's own members, such as Clear or RemoveAt, run the overridden callbacks instead,
 * and these raise SelectionChanged. In single-selection mode, Select and SelectRange defer to
 * their exclusive forms.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using Zentevik.EvvaVex.Public.Interfaces.Miscellaneous;
using Zentevik.EvvaVex.Private.Interfaces.Utilities.Collections;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Collections
{
    public class Selection : CollectionBase, ISelection, ISelectionReactivation
    {
        /// <summary>
        /// Mirrors the members of InnerList; every membership test in this class reads this set
        /// rather than the list.
        /// </summary>
        private GenericSet<object> fastAccess = new GenericSet<object>(101); 
        /// <summary>
        /// Single selection is the default.
        /// </summary>
        public Selection() : this(false)
        {
        }

        public Selection(bool allowMultipleSelection)
        {
            AllowMultipleSelection = allowMultipleSelection;
        }

        /// <summary>
        /// In multi mode a null argument does nothing. An item that is already selected keeps its
        /// place and only raises SelectionReactivated.
        /// </summary>
        public void Select(object selectable)
        {
            if (!AllowMultipleSelection)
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
        /// Works like a swap to one item. With [A, B], ExclusiveSelect(A) clears the selection,
        /// re-adds A and raises SelectionChanged. With [A] and A, both counts are 0, so only
        /// SelectionReactivated fires. Passing null clears the selection.
        /// </summary>
        public void ExclusiveSelect(object selectable)
        {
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

        /// <summary>
        /// Adds only items that are not already present and keeps the existing order. It raises one
        /// SelectionChanged if anything was added, and otherwise SelectionReactivated, even when c
        /// held only nulls.
        /// </summary>
        public void SelectRange(System.Collections.ICollection c)
        {
            if (!AllowMultipleSelection)
            {
                 ExclusiveSelectRange(c);
                return;
            }

            if (c != null)
            {
                bool selectionChanged = false;

                foreach (object selectable in c)
                {
                    if (selectable != null && !InternalContains(selectable))
                    {
                        InternalAdd(selectable);
                        selectionChanged = true;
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
            // By the end of the loop, deselectCount is the number of current items missing from c,
            // and selectCount is the number of c's items to add. Each occurrence in c is counted,
            // so a repeated item moves a count more than once.
            int selectCount = 0;
            int deselectCount = InnerList.Count;

            if (c != null)
            {
                foreach (object selectable in c)
                {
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
                }
            }

            // Example: with [A, B] and c = [B, C], deselectCount is 1 and selectCount is 1, so the
            // result would hold 2 - 1 + 1 = 2 items. In single mode that throws before anything is
            // changed.
            if (selectCount + deselectCount > 0)
            {
                // Throw an exception if it turns out that the resultant selection
                // Size would be greater than one even if multiple selection is 
                // not allowed.
                if (InnerList.Count - deselectCount + selectCount > 1
                    && !AllowMultipleSelection)
                {
                    throw new ArgumentException("Multiple selection is not allowed.");
                }

                // A clear happens only when some current item is absent from c; then everything is
                // cleared and c is re-added, so [A, B] with [B, C] ends as [B, C]. When every
                // current item appears in c, the existing items stay and only the new ones are
                // appended.
                if (deselectCount > 0)
                {
                    InternalClear();
                }

                if (c != null)
                {
                    foreach (object selectable in c)
                    {
                        if (selectable != null && !InternalContains(selectable))
                        {
                            InternalAdd(selectable);
                        }
                    }
                }

                OnSelectionChanged(null);
            }
            else
            {
                OnSelectionReactivated(null);
            }
        }

        /// <summary>
        /// Null or unselected items are ignored and raise no event.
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
                // The count taken before the loop lets the method raise a single SelectionChanged,
                // and only if something was removed.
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

        public bool AllowMultipleSelection { get; set; }

        public void DeselectAll()
        {
            // SelectionChanged fires only if the selection was non-empty.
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
            // Synchronized accessors lock the instance while subscriptions change; raising the
            // event does not take that lock.
            [MethodImpl(MethodImplOptions.Synchronized)] add { selectionChanged += value; }
            [MethodImpl(MethodImplOptions.Synchronized)] remove { selectionChanged -= value; }
        }

        public event EventHandler SelectionReactivated
        {
            [MethodImpl(MethodImplOptions.Synchronized)] add { selectionReactivated += value; }
            [MethodImpl(MethodImplOptions.Synchronized)] remove { selectionReactivated -= value; }
        }

        #region IDisposable Implementation

        /// <summary>
        /// Empties both stores without raising any event.
        /// </summary>
        public void Dispose()
        {
            InternalClear();
        }


        #endregion

        #region	Collection Specific Callbacks

        /// <summary>
        /// Runs only for inserts made through CollectionBase's list interface. It raises
        /// SelectionChanged but does not add the value to fastAccess.
        /// </summary>
        protected override void OnInsert(int index, object value)
        {
            OnSelectionChanged(null);
        }

        /// <summary>
        /// Keeps fastAccess in step when an item is removed through CollectionBase's members.
        /// </summary>
        protected override void OnRemove(int index, object value)
        {
            fastAccess.Remove(value);
            OnSelectionChanged(null);
        }

        /// <summary>
        /// Runs after CollectionBase.Clear. InternalClear does not reach it because it clears
        /// InnerList directly.
        /// </summary>
        protected override void OnClearComplete()
        {
            fastAccess.Clear();
            OnSelectionChanged(null);
        }
        #endregion

        #region Event Handlers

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

        #region Internal Manipulation Methods

        /// <summary>
        /// Protected so that subclasses such as SelectionLink can empty both stores without raising
        /// events.
        /// </summary>
        protected void InternalClear()
        {
            InnerList.Clear();
            fastAccess.Clear();
        }

        private bool InternalContains(object selectable)
        {
            return fastAccess.Contains(selectable);
        }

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

        #endregion

        #region Fields

        private EventHandler selectionChanged;
        private EventHandler selectionReactivated;

        #endregion
    }
}
