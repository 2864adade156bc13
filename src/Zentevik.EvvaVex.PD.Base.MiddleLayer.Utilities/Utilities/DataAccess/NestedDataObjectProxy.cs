using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;

namespace Zentevik.EvvaVex.Private.Base.Utilities.DataAccess
{
	/// <summary>
	/// The DataObjectProxy class extended with nested data object change events
	/// </summary>
	/// <remarks>
	/// This subclass of DataObjectProxy offers events for notification on nested data object
	/// changes. <see cref="NestedObjectChangedEvent"/> is triggered when the content of a nested
	/// data object changes.
	/// </remarks>
	internal class NestedDataObjectProxy : DataObjectProxy
	{
		/// <summary>
		/// The invocation list of NestedObjectChangedEvent
		/// </summary>
		private DataObjectProxyEventHandler m_nestedObjectChangeListeners;
		/// <summary>
		/// Kept separate from the change list, so transient and persistent subscriptions attach to
		/// the source independently.
		/// </summary>
		private DataObjectProxyEventHandler m_nestedObjectTransientChangeListeners;

        /// <summary>
        /// Initialize a new default instance of NestedDataObjectProxy
        /// </summary>
		internal NestedDataObjectProxy()
		{
		}

        /// <summary>
        /// Initialize a new instance of NestedDataObjectProxy for a given IDataObject
        /// </summary>
		/// <param name="src">The IDataObject to be monitored with this NestedDataObjectProxy</param>
		internal NestedDataObjectProxy(IDataObject src) : base(src)
		{
		}

        /// <summary>
        /// Release internal resources tied to the current IDataObject
        /// </summary>
		protected override void UnbindSource()
		{
			// Detaches from the current source before the base releases it. With client false,
			// this happens only if subscribers exist.
			if(Source != null)
			{
				RemoveNestedObjectChangeListeners(false);
				RemoveNestedObjectTransientChangeListeners(false);
			}
			
			base.UnbindSource();
		}

		/// <summary>
		/// Acquire internal resources tied to the current IDataObject
		/// </summary>
		protected override void BindSource(IDataObject value)
		{
			base.BindSource(value);
			
			// Reattaches to the new source when subscribers already exist, so subscriptions
			// survive a change of source.
			if(Source != null)
			{
				AddNestedObjectChangeListeners(false);
				AddNestedObjectTransientChangeListeners(false);
			}
		}

        #region Events

        /// <summary>
        /// This event fires whenever the set of nested data objects change
        /// or the content of a nested data object change.
        /// </summary>
		internal event DataObjectProxyEventHandler NestedObjectChangedEvent
		{
			add
			{
				// Runs before the list grows, so the check sees the old list. Only the first
				// subscriber attaches to the source.
				AddNestedObjectChangeListeners(true);
				m_nestedObjectChangeListeners += value;
			}
			remove
			{
				// Runs after the list shrinks, so the check sees the new list. Only removing the
				// last subscriber detaches from the source.
				m_nestedObjectChangeListeners -= value;
				RemoveNestedObjectChangeListeners(true);
			}
		}
        /// <summary>
        /// Attach internal event handlers
        /// </summary>
		/// <param name="client">Add our handler if the invocation list is non empty</param>
		private void AddNestedObjectChangeListeners(bool client)
		{
			// With client true, the handlers attach only when the list is still empty, as for a
			// first subscriber. With client false, they attach only when the list is non-empty, as
			// on a rebind. Either way the source handlers are attached exactly while there are
			// subscribers and a source.
			if(client == (m_nestedObjectChangeListeners != null))
				return;
			
			if(Source == null)
				return;
            
            var src = Source as IActiveDataObjectEvents;
            src.NestedDataObjectAdded += NestedObjectAdded;
            src.NestedDataObjectRemoved += NestedObjectRemoved;
            src.NestedDataObjectChanged += NestedObjectChanged;
		}

        /// <summary>
        /// Detach internal event handlers
        /// </summary>
		/// <param name="client">Remove our handler if the invocation list is empty</param>
		private void RemoveNestedObjectChangeListeners(bool client)
		{
			// With client true, the handlers detach only once the list is empty. With client
			// false, they detach only while it is non-empty, mirroring the attach rule.
			if(client == (m_nestedObjectChangeListeners != null))
				return;
			
			if(Source == null)
				return;
            
            var src = Source as IActiveDataObjectEvents;
            src.NestedDataObjectAdded -= NestedObjectAdded;
            src.NestedDataObjectRemoved -= NestedObjectRemoved;
            src.NestedDataObjectChanged -= NestedObjectChanged;
		}

        /// <summary>
        /// Make state transition and fire event
        /// </summary>
		private void NestedObjectAdded(IDataObject obj, uint[] tags, IDataObject[][] offs)
		{
			// The listener list is read at fire time, so subscribers added after attaching are
			// included.
			ProcessTransition(m_nestedObjectChangeListeners,StateTransition.NestedObjectAdded,tags);	
		}
        /// <summary>
        /// Make state transition and fire event
        /// </summary>
		private void NestedObjectRemoved(IDataObject obj, uint[] tags, IDataObject[][] offs)
		{
			ProcessTransition(m_nestedObjectChangeListeners,StateTransition.NestedObjectRemoved,tags);	
		}
        /// <summary>
        /// Make state transition and fire event
        /// </summary>
		private void NestedObjectChanged(IDataObject obj, uint[] tags, IDataObject[][] offs)
		{
			ProcessTransition(m_nestedObjectChangeListeners,StateTransition.NestedObjectChanged,tags);				
		}

        /// <summary>
        /// This event fires whenever transient data is added, removing or changed in nested data objects.
        /// </summary>
		internal event DataObjectProxyEventHandler NestedObjectTransientChangedEvent
		{
			add
			{
				AddNestedObjectTransientChangeListeners(true);
				m_nestedObjectTransientChangeListeners += value;
			}
			remove
			{
				m_nestedObjectTransientChangeListeners -= value;
				RemoveNestedObjectTransientChangeListeners(true);
			}
		}
        /// <summary>
        /// Attach internal event handlers
        /// </summary>
		/// <param name="client">Add our handler if the invocation list is non empty</param>
		private void AddNestedObjectTransientChangeListeners(bool client)
		{
			// Same attach rule as for change listeners, applied to the transient list.
			if(client == (m_nestedObjectTransientChangeListeners != null))
				return;
			
			if(Source == null)
				return;
            
            var src = Source as IActiveDataObjectEvents;
            src.NestedDataObjectTransientAdded += NestedObjectTransientAdded;
            src.NestedDataObjectTransientRemoved += NestedObjectTransientRemoved;
            src.NestedDataObjectTransientChanged += NestedObjectTransientChanged;
		}

        /// <summary>
        /// Detach internal event handlers
        /// </summary>
		/// <param name="client">Remove our handler if the invocation list is empty</param>
		private void RemoveNestedObjectTransientChangeListeners(bool client)
		{
			if(client == (m_nestedObjectTransientChangeListeners != null))
				return;
			
			if(Source == null)
				return;
            
            var src = Source as IActiveDataObjectEvents;
            src.NestedDataObjectTransientAdded -= NestedObjectTransientAdded;
            src.NestedDataObjectTransientRemoved -= NestedObjectTransientRemoved;
            src.NestedDataObjectTransientChanged -= NestedObjectTransientChanged;
		}

        /// <summary>
        /// Make state transition and fire event
        /// </summary>
		private void NestedObjectTransientAdded(IDataObject obj, uint[] tags, IDataObject[][] offs)
		{
			ProcessTransition(m_nestedObjectTransientChangeListeners,StateTransition.NestedObjectTransientAdded,tags);	
		}
        /// <summary>
        /// Make state transition and fire event
        /// </summary>
		private void NestedObjectTransientRemoved(IDataObject obj, uint[] tags, IDataObject[][] offs)
		{
			ProcessTransition(m_nestedObjectTransientChangeListeners,StateTransition.NestedObjectTransientRemoved,tags);	
		}
        /// <summary>
        /// Make state transition and fire event
        /// </summary>
		private void NestedObjectTransientChanged(IDataObject obj, uint[] tags, IDataObject[][] offs)
		{
			ProcessTransition(m_nestedObjectTransientChangeListeners,StateTransition.NestedObjectTransientChanged,tags);				
		}
		#endregion
	}
}
