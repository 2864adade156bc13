using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Zentevik.EvvaVex.Private.Interfaces.Utilities.Collections;
using Zentevik.EvvaVex.Private.Interfaces.Utilities.Collections.Generic;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Collections
{
    /// <summary>
    /// Specializes System.Collections.ObjectModel.Collection`1 generic class to provide selection services for objects.<br/>
    /// </summary>
    /// <typeparam name="T">Type of selectable objects.</typeparam>
    public class GenericSelection<T> : Collection<T>, ISelection<T>, ISelectionReactivation
    {
        private bool allowMultipleSelection;

        /// <summary>
        /// Initializes a new instance of the Zentevik.EvvaVex.Private.Base.Utilities.Collections.GenericSelection`1 class.<br/>
        /// </summary>
        public GenericSelection()
        {
        }

        /// <summary>
        /// Initializes a new instance of the Zentevik.EvvaVex.Private.Base.Utilities.Collections.GenericSelection`1 class.<br/>
        /// </summary>
        /// <param name="allowMultipleSelection">Boolean value indicating whether multiple-selection shall be allowed.</param>
        public GenericSelection(bool allowMultipleSelection)
        {
            this.allowMultipleSelection = allowMultipleSelection;
        }

        /// <summary>
        /// Selects a specified item. Item may be null (none). Depending on whether multiple-selection is enabled, the specified items shall
        /// replace or add to the previous selection. The SelectionReactivated event will be raised if the selection did not change. The SelectionChanged
        /// event will be raised if the selection did change.<br/>
        /// </summary>
        /// <param name="selectable">Item whose presence within the selection shall be set.</param>
        public void Select(T selectable)
        {
            if (!allowMultipleSelection)
            {
                ExclusiveSelect(selectable);
                return;
            }

            // A null item raises no event at all in multiple mode.
            if ((selectable != null) && !Items.Contains(selectable))
            {
                Items.Add(selectable);
                OnSelectionChanged(null);
            }
            else if (selectable != null)
            {
                OnSelectionReactivated(null);
            }
        }

        /// <summary>
        /// Selects an item with exclusion of all other items already added to the selection collection.
        /// Item may be null (none), in which case the selection is cleared. The SelectionReactivated event will be raised
        /// if the selection did not change. The SelectionChanged event will be raised if the selection did change.<br/>
        /// </summary>
        /// <param name="selectable">Item whose presence within the selection base class instance shall be set.</param>
        public void ExclusiveSelect(T selectable)
        {
            // dropped starts as every current item and added as none. The target item counts as
            // kept if present, or added if absent. Selection {a,b} with Select(a) gives 0 + 1, a
            // change. Selection {a} with Select(a), or null on an empty selection, gives 0 and
            // only reactivates.
            int added = 0;
            int dropped = Items.Count;
            if (selectable != null)
            {
                if (Items.Contains(selectable))
                {
                    dropped--;
                }
                else
                {
                    added++;
                }
            }
            if ((added + dropped) > 0)
            {
                // Items.Clear bypasses ClearItems, so exactly one SelectionChanged is raised.
                Items.Clear();
                if (selectable != null)
                {
                    Items.Add(selectable);
                }
                OnSelectionChanged(null);
            }
            else
            {
                OnSelectionReactivated(null);
            }
        }

        /// <summary>
        /// Selects a specified collection of items. The collection may be null (ignored) or empty. Depending on whether multiple-selection is enabled,
        /// the specified items shall replace or add to the previous selection. The SelectionReactivated event will be raised if the selection did not change.
        /// The SelectionChanged event will be raised if the selection did change.<br/>
        /// </summary>
        /// <param name="c">Collection of items whose presence within the selection shall be set.</param>
        public void SelectRange(ICollection<T> c)
        {
            if (!allowMultipleSelection)
            {
                ExclusiveSelectRange(c);
                return;
            }
            // A null c raises nothing. An empty c, or one whose items are all selected or null,
            // raises SelectionReactivated.
            if (c != null)
            {
                bool changed = false;
                foreach (T t in c)
                {
                    if ((t != null) && !Items.Contains(t))
                    {
                        Items.Add(t);
                        changed = true;
                    }
                }
                if (changed)
                {
                    OnSelectionChanged(null);
                }
                else
                {
                    OnSelectionReactivated(null);
                }
            }
        }

        /// <summary>
        /// Selects a specified collection of items, if multiple-selection is allowed, with
        /// exclusion of all other items already added to the selection collection.
        /// The specified collection may be null or empty (none), in which case it has the same
        /// effect as calling DeselectAll(). The SelectionReactivated event will be
        /// raised if the selection did not change.<br/>
        /// The SelectionChanged event will be raised if the selection did change.
        /// <br/>
        /// </summary>
        /// <param name="c">Collection of items whose presence within the selection collection shall be set.</param>
        public void ExclusiveSelectRange(ICollection<T> c)
        {
            int added = 0;
            int dropped = Items.Count;
            if (c != null)
            {
                // seen keeps repeated entries in c from being counted twice. Both Contains calls
                // are linear scans, so this loop is quadratic.
                List<T> seen = new List<T>();
                foreach (T t in c)
                {
                    if ((t != null) && !seen.Contains(t))
                    {
                        seen.Add(t);
                        if (Items.Contains(t))
                        {
                            dropped--;
                        }
                        else
                        {
                            added++;
                        }
                    }
                }
            }
            if ((added + dropped) > 0)
            {
                // Items.Count - dropped + added is the size after the change. Items {a} with c
                // {a,b} gives 2. This throws before anything is modified when multiple selection
                // is off.
                if (((Items.Count - dropped) + added) > 1)
                {
                    if (!allowMultipleSelection)
                    {
                        throw new ArgumentException("Multiple selection is not allowed.");
                    }
                }
                // With dropped 0 every current item is in c, so only new items are appended and
                // existing order is kept. After a clear, the order follows c.
                if (dropped > 0)
                {
                    Items.Clear();
                }
                if (c != null)
                {
                    foreach (T item in c)
                    {
                        if ((item != null) && !Items.Contains(item))
                        {
                            Items.Add(item);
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
        /// Deselects an item, previously selected, so as to remove it from the selection collection.
        /// The SelectionChanged event will be raised if the item was removed from the selection
        /// collection.<br/>
        /// </summary>
        /// <param name="selectable">The object to be removed selectable state.</param>
        public void Deselect(T selectable)
        {
            if ((selectable != null) && Items.Contains(selectable))
            {
                Items.Remove(selectable);
                OnSelectionChanged(null);
            }
        }

        /// <summary>
        /// Deselects all the objects previously selected that are contained within the specified
        /// collection. If at least one of the objects found in the provided instance of collection
        /// has been removed, then the SelectionChanged event shall be raised as to indicate that the
        /// collection of selected objects has changed.<br/>
        /// </summary>
        /// <param name="c">A collection of selectable objects that should be removed to the selectable state.</param>
        public void DeselectRange(ICollection<T> c)
        {
            if (c != null)
            {
                int countBefore = Items.Count;
                foreach (T t in c)
                {
                    // Removes the first equal occurrence through Items, bypassing RemoveItem.
                    // Absent items and nulls are no-ops. The count comparison yields at most one
                    // event.
                    Items.Remove(t);
                }
                if (Items.Count != countBefore)
                {
                    OnSelectionChanged(null);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether multi-selection of objects is supported or not. Should multi-selection be not
        /// supported, then a call to ISelection`T.Select shall have a behavior similar to ISelection`T.ExclusiveSelect, while
        /// ISelection`T.SelectRange shall behave similarly to ISelection`T.ExclusiveSelectRange.
        /// </summary>
        public bool AllowMultipleSelection
        {
            get { return this.allowMultipleSelection; }
            set { this.allowMultipleSelection = value; }
        }

        /// <summary>
        /// Deselects all objects previously remembered as selected and raises the SelectionChanged
        /// event to indicate that only if the class' collection had at least one selectable item.
        /// </summary>
        public void DeselectAll()
        {
            int countBefore = Items.Count;
            // Clearing an empty selection raises nothing.
            Items.Clear();
            if (Items.Count != countBefore)
            {
                OnSelectionChanged(null);
            }
        }

        /// <summary>
        /// Occurs when the collection of selected objects changes. This
        /// occurs when one or many objects are selected or deselected. Note
        /// that a Zentevik.EvvaVex.Private.Interfaces.Utilities.Collections.Generic.ISelection`1.SelectionChanged
        /// event shall not be raised if an attempt to ISelection`T.Select the same item is made
        /// while multiple-selection is enabled. In this case, the
        /// ISelectionReactivation.SelectionReactivated event shall be raised
        /// instead (see <see cref="SelectionReactivated"/>).
        /// </summary>
        public event EventHandler SelectionChanged;

        /// <summary>
        /// Occurs when an object that is already selected is selected
        /// once again. In such circumstance, this event is raised the object has already been
        /// added to the selection collection 1) when multiple-slection is recognized and that
        /// ISelection`T.Select has to be called to add an additional or new item; or
        /// 2) when ISelection`T.SelectRange is called with at least one already selected
        /// and still remaining item. If the newly provided object can successfully be added to
        /// the selection collection, or if an exclusive selection takes place with only one item
        /// provided, then the event is not raised since the event defines only the datum
        /// where a selection takes place while the same objects are requested to be selected.
        /// </summary>
        public event EventHandler SelectionReactivated;

        /// <summary>
        /// Removes all selected objects.<br/>
        /// </summary>
        public void Dispose()
        {
            // Clears through Items, so no SelectionChanged is raised.
            Items.Clear();
        }

        /// <summary>
        /// Inserts an element into the collection and raises the SelectionChanged event.
        /// </summary>
        /// <param name="index">The zero-based index at which item should be inserted.</param>
        /// <param name="item">The object to insert. The value can be null for reference types.</param>
        protected override void InsertItem(int index, T item)
        {
            // The base call runs first so handlers see the updated selection.
            base.InsertItem(index, item);
            OnSelectionChanged(null);
        }

        /// <summary>
        /// Removes the element at the specified index and raises the SelectionChanged event.
        /// </summary>
        /// <param name="index">The zero-based index of the element to be removed.</param>
        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            OnSelectionChanged(null);
        }

        /// <summary>
        /// Removes all elements from the collection and raises the SelectionChanged event.
        /// </summary>
        protected override void ClearItems()
        {
            base.ClearItems();
            OnSelectionChanged(null);
        }

        /// <summary>
        /// Raises the T:Zentevik.EvvaVex.Private.Base.Utilities.Collections.GenericSelection`1.SelectionChanged event.
        /// </summary>
        /// <param name="e">Empty event argument instance.</param>
        protected virtual void OnSelectionChanged(EventArgs e)
        {
            // Callers in this class pass null, so handlers receive a null EventArgs.
            if (this.SelectionChanged != null)
            {
                this.SelectionChanged(this, e);
            }
        }

        /// <summary>
        /// Raises the T:Zentevik.EvvaVex.Private.Base.Utilities.Collections.GenericSelection`1.SelectionReactivated event.
        /// </summary>
        /// <param name="e">Empty event argument instance.</param>
        protected virtual void OnSelectionReactivated(EventArgs e)
        {
            if (this.SelectionReactivated != null)
            {
                this.SelectionReactivated(this, e);
            }
        }
    }
}
