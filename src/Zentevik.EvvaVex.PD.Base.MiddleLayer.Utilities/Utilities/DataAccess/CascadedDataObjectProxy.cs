using System;
using System.Collections;

using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;

namespace Zentevik.EvvaVex.Private.Base.Utilities.DataAccess
{
	/// <summary>
	/// An IDataObjectProxy implementation that emits cascaded events
	/// </summary>
	/// <remarks>
	/// This flavor of DataObjectProxy builds a tree of DataObjectProxy wrappers for a
	/// set of DataObjects, mimicking the parent-child structure. It links child proxies
	/// to a parent; events emitted in a children propagate up to the root DataObject.
	/// 
	/// CascadedDataObjectProxy supports all events and flavours of DataObjectProxy.
	/// </remarks>
	internal class CascadedDataObjectProxy : DataObjectProxy
	{
        /// <summary>
        /// Refers to the proxy root, null if this is the root itself
        /// </summary>
		private readonly CascadedDataObjectProxy master = null;

        /// <summary>
        /// A list of proxies for children DataObjects
        /// </summary>
		private ArrayList offspring = null;

        /// <summary>
        /// Tag value in the parent document under which this proxy's data was found
        /// </summary>
		private readonly uint label = 0;

        /// <summary>
        /// DataObject pointed to by this proxy
        /// </summary>
        /// <remarks>This can be null if the proxy has been disposed</remarks>
		private IDataObject origin = null;

        /// <summary>
        /// Event list
        /// </summary>
		private string[] include = null;

        /// <summary>
        /// Initialize a new default instance of CascadedDataObjectProxy with no data object
        /// and no event list
        /// </summary>
		internal CascadedDataObjectProxy() : this(null,null)
		{
		}

        /// <summary>
        /// Initialize a new default instance of CascadedDataObjectProxy for a given data object
        /// and with no event list
        /// </summary>
		internal CascadedDataObjectProxy(IDataObject src) : this(src,null)
		{
		}

        /// <summary>
        /// Initialize a new default instance of CascadedDataObjectProxy
        /// </summary>
		/// <param name="src">A DataObject to track</param>
		/// <param name="include">A list of events</param>
		internal CascadedDataObjectProxy(IDataObject src, string[] include)
		{
			// include is set before Source because BindSource reads it to filter child proxies.
			this.include = include;
			
			Source = src;
		}

        /// <summary>
        /// Initialize a child instance of CascadedDataObjectProxy
        /// </summary>
		private CascadedDataObjectProxy(IDataObject src, uint tag, CascadedDataObjectProxy master, string[] include)
		{
			// master is always the root, never the direct parent (see the child construction
			// below), so every proxy in the tree forwards straight to the root.
			this.master = master;
			this.include = include;
			label = tag;
			Source = src;
		}

        /// <summary>
        /// Point to the source data object
        /// </summary>
        internal override IDataObject Origin
		{
			get
			{
				return origin;
			}
		}

        /// <summary>
        /// Release internal resources tied to the current IDataObject
        /// </summary>
		protected override void UnbindSource()
		{
			// Clearing each child's Source releases it, and through its own UnbindSource its
			// descendants, before this proxy lets go of its data object.
			if(offspring != null)
			{
				foreach(CascadedDataObjectProxy proxy in offspring)
					proxy.Source = null;
				offspring.Clear();
			}
			
			base.UnbindSource();
			origin = null;
		}

		/// <summary>
		/// Acquire internal resources tied to the current IDataObject
		/// </summary>
		protected override void BindSource(IDataObject value)
		{
			base.BindSource(value);
			
			// With a null source there is no origin and no children.
			if(value == null)
				return;
		
			origin = Source;
			
			AddChildProxy(Source.AttributeTags);
		}
		
		/// <summary>
		/// Acquire internal resources tied to the current IDataObject
		/// </summary>
		private void AddChildProxy(uint[] tags)
		{
			foreach(uint tag in tags)
			{
				// Tag 0 is skipped and never gets a child proxy.
				if(tag == 0)
					continue;
				
				int vr = int.MinValue, length = int.MinValue;
				AttributeInfoUtil.GetStoredVRInformation(Source, tag, out vr, out length);
				// Only values stored as a data object or data object array get child proxies. All
				// other representations are skipped.
				switch(vr)
				{
					case PMSValueRep.DataObject:
					case PMSValueRep.DataObjectArray:
						break;
						
					default:
						continue;
				}

				IDataObject[] items = (Source as IDataObjectReadAccess).GetDataObject(tag);
				
				if(items == null || items.Length == 0)
					continue;
				
				foreach(IDataObject child in items)
				{
					// A null include admits every child. Otherwise only children whose Type
					// appears in include are tracked.
					if(include != null && !((IList) include).Contains(child.Type))
						continue;
						
					// offspring stays null for leaves, which the listener methods check before
					// recursing.
					if(offspring == null)
						offspring = new ArrayList();
				
					offspring.Add
						(new CascadedDataObjectProxy
							( child
							, tag
							, master != null ? master : this
							, include
							));
				}
			}
		}

		/// <summary>
		/// Release internal resources tied to the current IDataObject
		/// </summary>
		private void RemoveChildProxy(uint[] tags)
		{
			if(offspring == null)
				return;
				
			ArrayList r = null;
			
			// Every child found under one of the tags is unbound. The children are collected in r
			// and removed after the loop, so offspring is not changed while it is being
			// enumerated.
			foreach(uint tag in tags)
			foreach(CascadedDataObjectProxy proxy in offspring)
				if(proxy.label == tag)
				{
					if(r == null)
						r = new ArrayList();
						
					r.Add(proxy);
					proxy.Source = null;
				}

			if(r == null)
				return;
				
			foreach(CascadedDataObjectProxy proxy in r)
				offspring.Remove(proxy);
			
			r.Clear();
		}

        /// <summary>
        /// Make state transition and fire event
        /// </summary>
		protected override void ProcessTransition(DataObjectProxyEventHandler handler, StateTransition state, uint[] tags)
		{
			// AttributeChanged rebuilds the children under the given tags: the old proxies are
			// unbound, then new ones are made from the current values.
			switch(state)
			{
				case StateTransition.AttributeAdded:
					AddChildProxy(tags);
					break;
				case StateTransition.AttributeRemoved:
					RemoveChildProxy(tags);
					break;
				case StateTransition.AttributeChanged:
					RemoveChildProxy(tags);
					AddChildProxy(tags);
					break;
			}

			// ClosureRequested is added to every transition, whether it is forwarded or handled
			// here.
			state |= StateTransition.ClosureRequested;
			
			// A child fires through the root with the root's listeners. While the root is not
			// Engaged, its origin temporarily points at this child's source so the event reports
			// the child, and it is restored afterwards.
			if(master != null)
			{
				if(!master.Engaged)
					master.origin = Source;
				
				master.ProcessTransition(handler,state,tags);

				if(!master.Engaged)
					master.origin = master.Source;
			}
			else
				base.ProcessTransition(handler,state,tags);
		}

		/// <summary>
		/// Return the invocation list of AttributeChangedEvent from the root proxy
		/// </summary>
		protected override DataObjectProxyEventHandler AttributeChangeListeners
		{
			get
			{
				// A child has no listener list of its own. It returns the root's, so a subscriber
				// on the root hears events from the whole tree.
				return master == null ? m_attributeChangeListeners : master.m_attributeChangeListeners;
			}
		}
		
		/// <summary>
		/// Attach internal event handlers
		/// </summary>
		/// <param name="client">Add our handler if the invocation list is non empty</param>
		protected override void AddAttributeChangeListeners(bool client)
		{
			// Attaching and detaching recurse into all children, so the whole tree follows the
			// root's subscription state.
			base.AddAttributeChangeListeners(client);
			
			if(offspring == null)
				return;
			
			foreach(CascadedDataObjectProxy proxy in offspring)
				proxy.AddAttributeChangeListeners(client);
		}

		/// <summary>
		/// Detach internal event handlers
		/// </summary>
		/// <param name="client">Remove our handler if the invocation list is empty</param>
		protected override void RemoveAttributeChangeListeners(bool client)
		{
			base.RemoveAttributeChangeListeners(client);

			if(offspring == null)
				return;

			foreach(CascadedDataObjectProxy proxy in offspring)
				proxy.RemoveAttributeChangeListeners(client);
		}

		/// <summary>
		/// Return the context change invocation list from the root proxy
		/// </summary>
        protected override DataObjectProxyEventHandler ContextChangeListeners
		{
			get
			{
				return master == null ? m_contextChangeListeners : master.m_contextChangeListeners;
			}
		}

		/// <summary>
		/// Attach internal event handlers
		/// </summary>
		/// <param name="client">Add our handler if the invocation list is non empty</param>
		protected override void AddContextChangeListeners(bool client)
		{
			base.AddContextChangeListeners(client);
			
			if(offspring == null)
				return;
			
			foreach(CascadedDataObjectProxy proxy in offspring)
				proxy.AddContextChangeListeners(client);
		}

		/// <summary>
		/// Detach internal event handlers
		/// </summary>
		/// <param name="client">Remove our handler if the invocation list is empty</param>
		protected override void RemoveContextChangeListeners(bool client)
		{
			base.RemoveContextChangeListeners(client);

			if(offspring == null)
				return;

			foreach(CascadedDataObjectProxy proxy in offspring)
				proxy.RemoveContextChangeListeners(client);
		}

		/// <summary>
		/// Return the invocation list of AttributeTransientChangedEvent from the root proxy
		/// </summary>
        protected override DataObjectProxyEventHandler AttributeTransientChangeListeners
		{
			get
			{
				return master == null ? m_attributeTransientChangeListeners : master.m_attributeTransientChangeListeners;
			}
		}

		/// <summary>
		/// Attach internal event handlers
		/// </summary>
		/// <param name="client">Add our handler if the invocation list is non empty</param>
		protected override void AddAttributeTransientChangeListeners(bool client)
		{
			base.AddAttributeTransientChangeListeners(client);
			
			if(offspring == null)
				return;
			
			foreach(CascadedDataObjectProxy proxy in offspring)
				proxy.AddAttributeTransientChangeListeners(client);
		}

		/// <summary>
		/// Detach internal event handlers
		/// </summary>
		/// <param name="client">Remove our handler if the invocation list is empty</param>
		protected override void RemoveAttributeTransientChangeListeners(bool client)
		{
			base.RemoveAttributeTransientChangeListeners(client);

			if(offspring == null)
				return;

			foreach(CascadedDataObjectProxy proxy in offspring)
				proxy.RemoveAttributeTransientChangeListeners(client);
		}

		/// <summary>
		/// Outlined type of state transition handlers
		/// </summary>
		protected delegate
			void TransitionProcessor(IDataObject origin, StateTransition state, uint[] tags);

	}
}
