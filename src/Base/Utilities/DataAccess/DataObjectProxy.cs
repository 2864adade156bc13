/*
 * Wraps one IDataObject source and gives the rest of the code a single place to query it, read and
 * write its attributes by tag, and receive its change events as proxy events. Setting Source
 * unbinds the old object, then hooks the new object's attribute, context and transient attribute
 * events, but only for the handler groups that already have client handlers. It then tells the
 * attribute and context handlers that the source was assigned or cleared. Every incoming event
 * goes through ProcessTransition, which records the transition and its tags only while handlers
 * run, and drops re-entrant events by flagging a rebound. The typed getters and setters come both
 * as static methods taking the object and as instance wrappers over source; they look up the tag's
 * stored value representation code and convert values to or from that type.
 */
using System;

using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.Miscellaneous;

namespace Zentevik.EvvaVex.Private.Base.Utilities.DataAccess {

    /// <summary>
    /// An instance carries per-notification state (transition, tags, engaged, rebound) that has
    /// meaning only while a handler invoked by ProcessTransition is running. Outside that window,
    /// Transition reads Stable and Tags reads null.
    /// </summary>
    internal class DataObjectProxy {
    
        #region Manifest constants
    
        /// <summary>
        /// Kind of change handed to proxy event handlers through Transition, with Stable as the
        /// value outside any notification. ClosureRequested lies on a bit well above the other
        /// values, so it can be OR-ed onto one of them. ProcessTransition masks it off before
        /// storing, so handlers never see it in Transition.
        /// </summary>
        internal enum StateTransition {
            Stable = 0,
            SourceAssigned = 1,
            SourceCleared = 2,
            AttributeUpdated = 3,
            AttributeChanged = 4,
            AttributeAdded = 5,
            AttributeRemoved = 6,
            ContextChanged = 7,
            ContextAdded = 8,
            ContextRemoved = 9,
            AttributeTransientChanged = 10,
            AttributeTransientAdded = 11,
            AttributeTransientRemoved = 12,
            NestedObjectChanged = 13,
            NestedObjectAdded = 14,
            NestedObjectRemoved = 15,
            NestedObjectTransientChanged = 16,
            NestedObjectTransientAdded = 17,
            NestedObjectTransientRemoved = 18,
            
            ClosureRequested = 65536
        }
        
        //Standard representation for an empty int[]
        private static readonly int[] emptyIntArray    = new int[0];
        //Standard representation for an empty double[]
        private static readonly double[] emptyDoubleArray = new double[0];
        //Standard representation for an empty float[]
        private static readonly float[] emptySingleArray  = new float[0];
        //Standard representation for an empty string[]
        private static readonly string[] emptyStringArray = new string[0];
        //Standard representation for an empty IDataObject[]
        private static readonly IDataObject[] emptyDataObjectArray = new IDataObject[0];
        
        #endregion Manifest constants
        
        #region Private data
        
        /// <summary>
        /// True while ProcessTransition is invoking a handler; any transition arriving during that
        /// time is ignored and only marks rebound.
        /// </summary>
        private bool                    engaged;
        /// <summary>
        /// Set when a transition was dropped because the proxy was engaged. It is cleared at the
        /// start of each transition that is actually dispatched, so after a handler returns it
        /// tells whether the handler's own changes raised further events.
        /// </summary>
        private bool                    rebound;
        /// <summary>
        /// The wrapped object, null until assigned. The instance query members throw
        /// InvalidOperationException when it is null. Most attribute wrappers instead pass it to
        /// static methods that throw ArgumentNullException.
        /// </summary>
        private IDataObject             source;
        /// <summary>
        /// Tags belonging to the transition being dispatched; ProcessTransition sets it and resets
        /// it to null in its finally block.
        /// </summary>
        private uint[]                  tags;
        private StateTransition         transition;
        
        #endregion Private data

        /// <summary>
        /// Construct new DataObjectProxy
        /// </summary>
        /// 
        internal DataObjectProxy() {
            // Without a source no events are hooked. Handlers added later hook the source only
            // once one is bound through the Source setter.
            transition = StateTransition.Stable;
        }

        /// <summary>
        /// Construct new DataObjectProxy, source is src
        /// </summary>
        /// 
        internal DataObjectProxy(IDataObject src) {
            // Goes through the setter so the source's events get bound. With a null src the setter
            // returns at once, because the value equals the unset field. No handlers can exist
            // yet, so no notification is raised and no source event is hooked here.
            Source = src;
        }
        
        #region DataObjectProxy query support
        
        /// <summary>
        /// Return all attribute tags
        /// </summary>
        /// <exception type="InvalidOperationException">
        /// Source is not set
        /// </exception>
        /// 
        internal uint[] AttributeTags {
            get {
                if (source == null) {
                    throw new InvalidOperationException();
                }
                return source.AttributeTags;
            }
        }
        
        /// <summary>
        /// Determine type of source object
        /// </summary>
        /// <exception type="InvalidOperationException">
        /// Source is not set
        /// </exception>
        /// 
        internal string Type {
            get {
                if (source == null) {
                    throw new InvalidOperationException();
                }
                return source.Type;
            }
        }
        
        /// <summary>
        /// Determine whether source is of type 'super'
        /// </summary>
        /// <param name="super">Type to test against</param>
        /// <exception type="ArgumentNullException">
        /// Super is 'null'
        /// </exception>
        /// <exception type="InvalidOperationException">
        /// Source is not set
        /// </exception>
        /// 
        internal bool IsKindOf(string super) {
            // The argument is checked before the source, so a null super reports
            // ArgumentNullException even when no source is set.
            if (super == null) {
                throw new ArgumentNullException();
            }
            if (source == null) {
                throw new InvalidOperationException();
            }
            return source.IsKindOfType(super);
        }
        
        /// <summary>
        /// Select Single nested object from data object
        /// </summary>
        /// <param name="query">Reduced XPath query expression to select relation values</param>
        /// <exception type="InvalidOperationException">
        /// Source is not set
        /// </exception>
        /// 
        internal IDataObject SelectSingleObject(string query) {
            // The query string is handed to DataObjectUtil unchecked; only a missing source is
            // rejected here.
            if (source == null) {
                throw new InvalidOperationException();
            }
            return DataObjectUtil.SelectSingleObject(source, query);
        }

        /// <summary>
        /// Select Zero or more nested object from data object
        /// </summary>
        /// <param name="query">Reduced XPath query expression to select relation values</param>
        /// <exception type="InvalidOperationException">
        /// Source is not set
        /// </exception>
        /// 
        internal IDataObject[] SelectObjects(string query) {
            if (source == null) {
                throw new InvalidOperationException();
            }
            return DataObjectUtil.SelectObjects(source, query);
        }

        #endregion DataObjectProxy query support
        
        #region DataObjectProxy state declarations
        
        #region Engagement tracking
        /// <summary>
        /// Get the transition which will cause the data object proxy
        /// notifier to generate the data object proxy event
        /// </summary>
        /// 
        internal StateTransition Transition {
            // Outside a ProcessTransition call this reads Stable, since the finally block there
            // restores it.
            get { return transition; }
        }

        /// <summary>
        /// Get the tags changed at the transition point
        /// </summary>
        /// <remarks>
        /// Tags are only relevant where class supports attribute listening
        /// </remarks>
        internal uint[] Tags {
            // Null outside of notification. For SourceAssigned it holds every tag of the new
            // source; for SourceCleared it is an empty array.
            get { return tags; }
        }

        /// <summary>
        /// Determine whether the attribute with specified tag was changed
        /// at the transition point
        /// </summary>
        /// <param name="tag">Numerical tag value</param>
        /// 
        internal bool Affected(uint tag) {
            // Null tags mean no notification is in progress, so no tag counts as affected.
            // Example: during a change with tags {5, 9}, Affected(9) is true and Affected(7) is
            // false. The check is a linear scan of the array.
            if (tags == null) {
                return false;
            }
            foreach (uint item in tags) {
                if (item == tag) {
                    return true;
                }
            }
            return false;
        }
    
        /// <summary>
        /// Determine whether a previous update of an event consumer was
        /// invalidated, requiring a rebound
        /// </summary>
        internal bool Rebounded {
            get { return rebound; }
        }

        /// <summary>
        /// Determine whether the proxy object is engaged in updating
        /// its listener
        /// </summary>
        internal bool Engaged {
            get { return engaged; }
            // Setting this to true from outside makes ProcessTransition drop every incoming
            // transition, recording only a rebound, until it is set back to false.
            set { engaged = value;}
        }
        #endregion Engagement tracking
        
        #region Context access
        
        /// <summary>
        /// Context accessor for data object source
        /// </summary>
        /// 
        internal IContextAccess Context {
            // Returns null when the source is unset or does not implement IContextAccess, because
            // the 'as' cast yields null in both cases.
            get { return source as IContextAccess; }
        }

        #endregion Context access
        
        #region Access to IDataObject
        /// <summary>
        /// IDataObject access
        /// </summary>
        /// 
        internal virtual IDataObject Source {
            get { return source; }
            set {
                // Assigning the current object again does nothing: no rebind and no notification.
                if (source == value) {
                    return;
                }
                // Unhooks the old source and hooks the new one before notifying. Handlers
                // therefore run against the new source, and later events come from it.
                BindSource(value);
                 
                // A fresh empty array. For SourceAssigned, ProcessTransition swaps it for the new
                // source's tags, so only SourceCleared actually passes it on to handlers.
                uint[] emptyTags = new uint[0];
                // Reads the backing fields directly, so only the attribute and context handler
                // groups learn of the switch. Transient attribute handlers receive no source
                // transition.
                if (m_attributeChangeListeners != null) {
                    ProcessTransition(m_attributeChangeListeners,
                                     (source != null) ? StateTransition.SourceAssigned : StateTransition.SourceCleared,
                                      emptyTags);
                }
                if (m_contextChangeListeners != null) {
                    ProcessTransition(m_contextChangeListeners,
                                     (source != null) ? StateTransition.SourceAssigned : StateTransition.SourceCleared,
                                      emptyTags);
                }
            }
        }

        /// <summary>
        /// IDataObject diagnostic access
        /// </summary>
        /// 
        internal virtual IDataObject Origin {
            // Defaults to Source. Because it is virtual, a derived proxy can report a different
            // object here while Source stays the bound one.
            get { return Source; }
        }
        #endregion Access to IDataObject
        
        /// <summary>
        /// Central dispatch for every transition. It strips the closure flag, records the
        /// transition and tags, marks the proxy engaged and invokes the handler. The finally block
        /// restores Stable, null tags and not-engaged even when a handler throws, while rebound
        /// keeps its value for the caller to inspect. A null handler still resets rebound.
        /// </summary>
        protected virtual void ProcessTransition(DataObjectProxyEventHandler handler, 
                                                 StateTransition state, 
                                                 uint[] tags) {
            //Engaged conditions indicate state transitions that should be ignored.
            //For example, if an attribute listener changes an attribute, a change event will occur while still
            //processing the initial attribute change.  Since all listeners will have been updated da new state,
            //it is pointless to then process the second update (would be a waste of cycles and also could recurse
            //infinitely. 
            if (engaged) {
                // Re-entrant call from within a handler, or a call while Engaged was set from
                // outside: note that it happened and drop it.
                rebound = true;
                return;
            }
            try {
                rebound        = false;
                // Example: AttributeChanged OR-ed with ClosureRequested (4 | 65536 = 65540) is
                // stored as plain AttributeChanged (4).
                transition     = state & ~StateTransition.ClosureRequested;
                // On SourceAssigned the passed tags are replaced by the new source's full tag
                // list. In this class SourceAssigned comes only from the Source setter after a
                // non-null source was bound, so source is set at this point.
                this.tags      = (transition == StateTransition.SourceAssigned) ?
                                source.AttributeTags :
                                tags;
                // Set before the handler runs, so events the handler itself causes on the source
                // are caught by the check above.
                engaged        = true;
                
                if (handler != null) {
                    handler(this);
                }
            } finally {
                engaged        = false;
                transition     = StateTransition.Stable;
                this.tags      = null;
            }
        }
        
        
        /// <summary>
        /// Unhooks all three event groups from the current source and then forgets it. Each Remove
        /// call unhooks only if its group has client handlers.
        /// </summary>
        protected virtual void UnbindSource() {
            if (source != null) {
                // Passing false marks these as internal calls. The remove goes ahead only when
                // client handlers exist, which is exactly when the source was hooked.
                RemoveAttributeChangeListeners(false);
                RemoveContextChangeListeners(false);
                RemoveAttributeTransientChangeListeners(false);
            }       
            source = null;
        }
        
        /// <summary>
        /// Always unbinds first, so the old source no longer raises events into this proxy. It then
        /// hooks the new source for each group that already has client handlers.
        /// </summary>
        protected virtual void BindSource(IDataObject value) {
            UnbindSource();
            source = value;
            if (source != null) {
                AddAttributeChangeListeners(false);
                AddContextChangeListeners(false);
                AddAttributeTransientChangeListeners(false);
            }
        }
        #endregion DataObjectProxy state declarations
        
        #region Attribute listening infrastructure

        #region Internal attribute change listeners
        /// <summary>
        /// Client handlers for attribute changes. The Source setter reads this field directly;
        /// everywhere else it is read through the virtual AttributeChangeListeners property.
        /// </summary>
        internal DataObjectProxyEventHandler m_attributeChangeListeners;
        /// <summary>
        /// Hooking the source is lazy: only the first client handler hooks the source's attribute
        /// events, and only removal of the last one unhooks them.
        /// </summary>
        internal event DataObjectProxyEventHandler AttributeChangedEvent {
            add    { 
                // Called before the handler is combined, so the null check inside sees whether
                // this is the first client handler.
                AddAttributeChangeListeners(true);
               m_attributeChangeListeners += value;
            }
            remove {
               // The handler is removed first, so the check inside sees null exactly when the last
               // client handler is gone, and then unhooks the source.
               m_attributeChangeListeners -= value;
               RemoveAttributeChangeListeners(true);
            }
        }
        
        /// <summary>
        /// Virtual, so a derived proxy can supply a different handler list. Dispatch and the hook
        /// checks use this property, not the field.
        /// </summary>
        protected virtual DataObjectProxyEventHandler AttributeChangeListeners { 
            get {
                return m_attributeChangeListeners;
            }
        }
        
        /// <summary>
        /// How the guard decides: a client call with no handlers yet hooks the source, and a client
        /// call with handlers present returns. An internal call from BindSource hooks only when
        /// handlers exist, and returns otherwise. Example: when two clients add handlers, only the
        /// first one hooks the source; a source bound afterwards is hooked by the internal call.
        /// </summary>
        protected virtual void AddAttributeChangeListeners(bool client) {
            //Don't add if we are already listening or
            //if the call is coming from internal if we already have
            //client listeners.
            if (client != (AttributeChangeListeners == null)) {
                return;
            }
            
            // No source yet, so there is nothing to hook; BindSource hooks one later when a source
            // is assigned.
            if (source == null) {
                return;      
            }

            IActiveDataObjectEvents acAPI = source as IActiveDataObjectEvents;
            acAPI.DataAttributeAdded   += AttributeAdded;
            acAPI.DataAttributeRemoved += AttributeRemoved;
            acAPI.DataAttributeChanged += AttributeChanged;
        }

        /// <summary>
        /// Mirror of the add guard. A client call unhooks only when no handlers remain; an internal
        /// call from UnbindSource unhooks only when handlers exist, which matches the case in which
        /// the source was hooked.
        /// </summary>
        protected virtual void RemoveAttributeChangeListeners(bool client) {
            //Don't remove if we are not listening or
            //if the call is coming from internal if we still have
            //client listeners.             
            if (client != (AttributeChangeListeners == null)) {
                return;
            }

            if (source == null) {
                return;      
            }
            
            IActiveDataObjectEvents acAPI = source as IActiveDataObjectEvents;
            acAPI.DataAttributeAdded   -= AttributeAdded;
            acAPI.DataAttributeRemoved -= AttributeRemoved;
            acAPI.DataAttributeChanged -= AttributeChanged;
        }      
        #endregion Internal attribute change listeners
        
        /// <summary>
        /// The source callbacks ignore the object and values they receive, and forward only the
        /// tags together with their kind of change.
        /// </summary>
        private void AttributeAdded(IDataObject      obj, 
                                    uint[]           tags,
                                    IDataAttributeValue[] values) {
            ProcessTransition(AttributeChangeListeners, StateTransition.AttributeAdded, tags);
        }
        
        private void AttributeRemoved(IDataObject      obj, 
                                      uint[]           tags,
                                      IDataAttributeValue[] values) {
            ProcessTransition(AttributeChangeListeners, StateTransition.AttributeRemoved, tags);
        }

        private void AttributeChanged(IDataObject      obj, 
                                      uint[]           tags,
                                      IDataAttributeValue[] values) {
            ProcessTransition(AttributeChangeListeners, StateTransition.AttributeChanged, tags);
        }

        /// <summary>
        /// Raises an attribute notification without any source event. For example,
        /// UpdateAttributes(5, 9) sends AttributeUpdated with tags {5, 9} to attribute handlers.
        /// Like any other transition, it is dropped while the proxy is engaged.
        /// </summary>
        internal void UpdateAttributes(params uint[] tags) {
            ProcessTransition(AttributeChangeListeners, StateTransition.AttributeUpdated, tags);
        }
        #endregion Attribute listening infrastructure
        
        #region Context listening infrastructure

        #region Internal context change listeners
        /// <summary>
        /// Client handlers for context changes, hooked lazily on the source's context events in the
        /// same way as the attribute group.
        /// </summary>
        internal DataObjectProxyEventHandler m_contextChangeListeners;
        internal event DataObjectProxyEventHandler ContextChangedEvent {
            add    { 
               AddContextChangeListeners(true);
               m_contextChangeListeners += value;
            }
            remove {
               m_contextChangeListeners -= value;
               RemoveContextChangeListeners(true);
            }
        }

        protected virtual DataObjectProxyEventHandler ContextChangeListeners { 
            get {
                return m_contextChangeListeners;
            }
        }
        
        /// <summary>
        /// Same guard as for the attribute listeners, applied to the context handler group and the
        /// source's IContextEvents.
        /// </summary>
        protected virtual void AddContextChangeListeners(bool client) {
            //Don't add if we are already listening or
            //if the call is coming from internal if we already have
            //client listeners.
            if (client != (ContextChangeListeners == null)) {
                return;
            }

            if (source == null) {
                return;      
            }

            IContextEvents ctxAPI = source as IContextEvents;
            ctxAPI.ContextObjectAdded   += ContextAdded;
            ctxAPI.ContextObjectRemoved += ContextRemoved;
            ctxAPI.ContextObjectChanged += ContextChanged;
        }

        protected virtual void RemoveContextChangeListeners(bool client) {
            //Don't remove if we are not listening or
            //if the call is coming from internal if we still have
            //client listeners.             
            if (client != (ContextChangeListeners == null)) {
                return;
            }
            
            if (source == null) {
                return;      
            }

            IContextEvents ctxAPI = source as IContextEvents;
            ctxAPI.ContextObjectAdded   -= ContextAdded;
            ctxAPI.ContextObjectRemoved -= ContextRemoved;
            ctxAPI.ContextObjectChanged -= ContextChanged;
        }
        #endregion Internal context change listeners

        /// <summary>
        /// Unlike the attribute callbacks these are protected, so a derived proxy can call them.
        /// The context objects passed in are not forwarded.
        /// </summary>
        protected void ContextAdded(IDataObject     obj, 
                                    uint[]          tags,
                                    object[]        ctx) {
            ProcessTransition(ContextChangeListeners, StateTransition.ContextAdded, tags);
        }

        protected void ContextRemoved(IDataObject     obj, 
                                      uint[]          tags,
                                      object[]        ctx) {
            ProcessTransition(ContextChangeListeners, StateTransition.ContextRemoved, tags);
        }

        protected void ContextChanged(IDataObject     obj, 
                                      uint[]          tags,
                                      object[]        ctx) {
            ProcessTransition(ContextChangeListeners, StateTransition.ContextChanged, tags);
        }
        #endregion Context listening infrastructure
        
        #region Transient attribute listening infrastructure

        #region Internal attribute transient change listeners
        /// <summary>
        /// Client handlers for transient attribute changes. They are notified only on the source's
        /// transient events, never on source assignment.
        /// </summary>
        internal DataObjectProxyEventHandler m_attributeTransientChangeListeners;
        internal event DataObjectProxyEventHandler AttributeTransientChangedEvent {
            add {
               AddAttributeTransientChangeListeners(true);
               m_attributeTransientChangeListeners += value;
            }
            remove {
               m_attributeTransientChangeListeners -= value;
               RemoveAttributeTransientChangeListeners(true);
            }
        }
        
        protected virtual DataObjectProxyEventHandler AttributeTransientChangeListeners { 
            get {
                return m_attributeTransientChangeListeners;
            }
        }
        
        /// <summary>
        /// Same guard as the other groups. It uses the transient events of IActiveDataObjectEvents,
        /// a separate set from those hooked for ordinary attribute changes.
        /// </summary>
        protected virtual void AddAttributeTransientChangeListeners(bool client) {
            //Don't add if we are already listening or
            //if the call is coming from internal if we already have
            //client listeners.
            if (client != (AttributeTransientChangeListeners == null)) {
                return;
            }
            
            if (source == null) {
                return;      
            }

            IActiveDataObjectEvents acAPI = source as IActiveDataObjectEvents;
            acAPI.DataAttributeTransientAdded   += AttributeTransientAdded;
            acAPI.DataAttributeTransientRemoved += AttributeTransientRemoved;
            acAPI.DataAttributeTransientChanged += AttributeTransientChanged;
        }

        protected virtual void RemoveAttributeTransientChangeListeners(bool client) {
            //Don't remove if we are not listening or
            //if the call is coming from internal if we still have
            //client listeners.             
            if (client != (AttributeTransientChangeListeners == null)) {
                return;
            }

            if (source == null) {
                return;      
            }
            
            IActiveDataObjectEvents acAPI = source as IActiveDataObjectEvents;
            acAPI.DataAttributeTransientAdded   -= AttributeTransientAdded;
            acAPI.DataAttributeTransientRemoved -= AttributeTransientRemoved;
            acAPI.DataAttributeTransientChanged -= AttributeTransientChanged;
        }   
        #endregion Internal attribute transient change listeners
        
        /// <summary>
        /// Forwards the transient event's tags to the transient handlers under the matching
        /// transition.
        /// </summary>
        private void AttributeTransientAdded(IDataObject      obj, 
                                    uint[]           tags,
                                    IDataAttributeValue[] values) {
            ProcessTransition(AttributeTransientChangeListeners, StateTransition.AttributeTransientAdded, tags);
        }
        
        private void AttributeTransientRemoved(IDataObject      obj, 
                                      uint[]           tags,
                                      IDataAttributeValue[] values) {
            ProcessTransition(AttributeTransientChangeListeners, StateTransition.AttributeTransientRemoved, tags);
        }

        private void AttributeTransientChanged(IDataObject      obj, 
                                      uint[]           tags,
                                      IDataAttributeValue[] values) {
            ProcessTransition(AttributeTransientChangeListeners, StateTransition.AttributeTransientChanged, tags);
        }
        #endregion Transient attribute listening infrastructure
        
        #region DataObjectProxy policies
        
         /// <summary>
         /// The instance forms of these policies pass the bound source, so an unset source shows up
         /// as ArgumentNullException from the static form.
         /// </summary>
         internal bool HasAttribute(uint tag) {
            return HasAttribute(source, tag);
        }

        internal static bool HasAttribute(IDataObject source, uint tag) {
            if (source == null) {
                throw new ArgumentNullException();
            }
            return source.HasAttribute(tag);
        }
        
       internal bool HasAttributeValue(uint tag) {
            return HasAttributeValue(source, tag);
        }
        
        /// <summary>
        /// A tag counts as having a value only if the object returns a value with at least one
        /// element. An attribute that is present but empty is treated like a missing one, which is
        /// why every typed getter returns its default in that case.
        /// </summary>
        internal static bool HasAttributeValue(IDataObject source, uint tag) {
            if (source == null) {
                throw new ArgumentNullException();
            }
            IDataAttributeValue attrVal = source.GetAttributeValue(tag);
            return attrVal != null && attrVal.NrOfElements > 0;
        }
        
        internal Array GetAttributeValue(uint tag) {
            return GetAttributeValue(source, tag);
        }
        
        /// <summary>
        /// Returns the whole stored array in its native element type, chosen from the stored value
        /// representation code; single and array codes of the same type share a branch. Returns
        /// null for a missing attribute or for a code not listed in any case.
        /// </summary>
        internal static Array GetAttributeValue(IDataObject source, uint tag) {
            if (source == null) {
                throw new ArgumentNullException();
            }
            if (!source.HasAttribute(tag)) {
                return null;
            }
            int vrTC, mode;   // dummy
            AttributeInfoUtil.GetStoredVRInformation(source, tag, out vrTC, out mode);
            switch(vrTC) {
                case PMSValueRep.ByteArray: 
                case PMSValueRep.ByteArrayForBinary: 
                    return (source as IDataObjectReadAccess).GetByte(tag);
                case PMSValueRep.Int16: 
                case PMSValueRep.Int16Array: 
                    return (source as IDataObjectReadAccess).GetInt16(tag);
                case PMSValueRep.Int32: 
                case PMSValueRep.Int32Array: 
                    return (source as IDataObjectReadAccess).GetInt32(tag);
                case PMSValueRep.UInt16: 
                case PMSValueRep.UInt16Array: 
                    return (source as IDataObjectReadAccess).GetUInt16(tag);
                case PMSValueRep.UInt32: 
                case PMSValueRep.UInt32Array:
                    return (source as IDataObjectReadAccess).GetUInt32(tag);
                case PMSValueRep.Single: 
                case PMSValueRep.SingleArray: 
                    return (source as IDataObjectReadAccess).GetSingle(tag);
                case PMSValueRep.Double: 
                case PMSValueRep.DoubleArray: 
                    return (source as IDataObjectReadAccess).GetDouble(tag);
                case PMSValueRep.Int64: 
                case PMSValueRep.Int64Array: 
                    return (source as IDataObjectReadAccess).GetInt64(tag);
                case PMSValueRep.String:
                case PMSValueRep.StringArray:
                // ROID codes are read through GetString, so they come back as a string array.
                case PMSValueRep.DataROID:
                case PMSValueRep.DataROIDArray:
                    return (source as IDataObjectReadAccess).GetString(tag);
                case PMSValueRep.DataObject: 
                case PMSValueRep.DataObjectArray: 
                    return (source as IDataObjectReadAccess).GetDataObject(tag);
                case PMSValueRep.BulkData: 
                    return (source as IDataObjectReadAccess).GetBulkData(tag);
            }
            return null;
        }
        
       internal int GetAttributeCount() {
            return GetAttributeCount(source);
        }

        internal static int GetAttributeCount(IDataObject source) {
            if (source == null) {
                throw new ArgumentNullException();
            }
            return source.NumberOfAttributes;
        }
        
        
        internal int GetAttributeLength(uint tag) {
            return GetAttributeLength(source, tag);
        }
        
        /// <summary>
        /// Element count of the stored value, or 0 when the lookup returns no value. It looks the
        /// value up through DAIUtil, whereas HasAttributeValue calls the object directly.
        /// </summary>
        internal static int GetAttributeLength(IDataObject source, uint tag) {
            if (source == null) {
                throw new ArgumentNullException();
            }           
            IDataAttributeValue attrVal = DAIUtil.GetAttributeValue(source, tag);
            if (attrVal == null) {
                return 0;
            }
            return attrVal.NrOfElements;
        }
       
        /// <summary>
        /// Copying is done by ShareAttribute. The static argument order puts the target first and
        /// the origin second.
        /// </summary>
        internal static void CopyAttribute(IDataObject to, IDataObject from, uint tag) {
            ShareAttribute(to, from, tag);
        }
        
        internal void CopyAttribute(IDataObject from, uint tag) {
            CopyAttribute(source, from, tag);
        }

        /// <summary>
        /// Clears the target's attribute first, then copies it over only if the origin has it. For
        /// example, if from lacks the tag, to ends up without it too, rather than keeping its old
        /// value.
        /// </summary>
        internal static void ShareAttribute(IDataObject to, IDataObject from, uint tag) {
            if (to.HasAttribute(tag)) {
                RemoveAttribute(to, tag);
            }
            if (from.HasAttribute(tag)) {
                DataItemsFactoryUtil.CopyAttribute(from as IDataObjectReadAccess, to as IDataObjectWriteAccess, tag);
            }
        }
        
        internal void ShareAttribute(IDataObject from, uint tag) {
            ShareAttribute(source, from, tag);
        }

        /// <summary>
        /// Tags that are not present are skipped, so missing or repeated tags are harmless. Each
        /// present tag is removed through IDataObjectWriteAccess.
        /// </summary>
        internal static void RemoveAttribute(IDataObject source, params uint[] tags) {
            if (source == null) {
                throw new ArgumentNullException();
            }
            foreach (uint tag in tags) {
                if (source.HasAttribute(tag)) {
                    (source as IDataObjectWriteAccess).RemoveTag(tag);
                }
            }
        }
        
        internal void RemoveAttribute(params uint[] tags) {
            RemoveAttribute(source, tags);
        }
        
        internal static void RemoveAllAttributes(IDataObject source) {
            // Passes the tag list as the params array; the list is fetched before any removal
            // starts.
            RemoveAttribute(source, source.AttributeTags);
        }
        
        internal void RemoveAllAttributes() {
            RemoveAllAttributes(source);
        }
        
        /// <summary>
        /// Does nothing when the attribute is absent. Otherwise, the value returned by the VR
        /// lookup is cleared in place when it supports IDataAttributeModifyValue. If it does not,
        /// the object clears the tag itself using the looked-up code and mode.
        /// </summary>
        internal static void SetNoValue(IDataObject source, uint tag) {
            if (source == null) {
                throw new ArgumentNullException();
            }
            if (source.HasAttribute(tag)) {
                int vrTC, mode;
                IDataAttributeModifyValue val = AttributeInfoUtil.GetStoredVRInformation(source, tag, out vrTC, out mode) as IDataAttributeModifyValue;
                if (val != null) {
                    val.SetNoValue();
                } else {
                    (source as IDataObjectAttributeModify).SetAttributeNoValue(tag, vrTC, mode);
                }
            }
        }
       
        internal void SetNoValue(uint tag) {
            SetNoValue(source, tag);
        }
        
        /// <summary>
        /// Unlike the static form, this one does not reject a null source itself.
        /// </summary>
        internal int GetVRTypeCode(uint tag) {
            return DataObjectUtil.GetVRTypeCode(source, tag);
        }
        
        internal static int GetVRTypeCode(IDataObject source, uint tag) {
            if (source == null) {
                throw new ArgumentNullException();
            }
            return DataObjectUtil.GetVRTypeCode(source, tag);
        }
        
        #endregion DataObjectProxy policies
        
        #region DataObjectProxy native types
        #region Native single value types

        #region Uint32 value types
        // Attribute member value setter
        internal void SetInt(uint tag, uint val) {
            // The uint is reinterpreted as an int without a range check in the default unchecked
            // context. For example, 0xFFFFFFFF becomes -1, and the UInt32 branch of the int setter
            // casts it back to 0xFFFFFFFF.
            SetInt(source, tag, (int)val);
        }
        
        internal static void SetInt(IDataObject source, uint tag, uint val) {
            SetInt(source, tag, (int)val);
        }
        // Attribute member value setter
        internal void SetInt(uint tag, int val) {
            SetInt(source, tag, val);
        }
        
        /// <summary>
        /// Writes a single-element value in the stored representation, replacing any previous
        /// elements. Narrowing casts truncate silently: 70000 stored as Int16 becomes 4464, and -1
        /// stored as UInt16 becomes 65535. Any code other than the listed 16-bit and 32-bit ones
        /// falls to the UInt32 write.
        /// </summary>
        internal static void SetInt(IDataObject source, uint tag, int val) {      
            if (source == null) {
                throw new ArgumentNullException();
            }

            // The code is looked up on every call, so the same int lands in whatever type the tag
            // is stored with.
            int vrTC = DataObjectUtil.GetVRTypeCode(source, tag);
            switch (vrTC) {
                case PMSValueRep.Int16:
                case PMSValueRep.Int16Array: 
                    (source as IDataObjectWriteAccess).SetInt16(tag, vrTC, -1, new short[]{(short)val});
                    break;
                case PMSValueRep.Int32:
                case PMSValueRep.Int32Array: 
                    (source as IDataObjectWriteAccess).SetInt32(tag, vrTC, -1, new int[]{val});
                    break;
                case PMSValueRep.UInt16:
                case PMSValueRep.UInt16Array: 
                    (source as IDataObjectWriteAccess).SetUInt16(tag, vrTC, -1, new ushort[]{(ushort)val});
                    break;
                case PMSValueRep.UInt32Array:
                default: 
                    (source as IDataObjectWriteAccess).SetUInt32(tag, vrTC, -1, new uint[]{(uint)val});
                    break;
            }
        }
        
        // Attribute member value accessor
        internal int GetInt(uint tag) {
            return GetInt(source, tag, 0);
        }
        
        internal static int GetInt(IDataObject source, uint tag) {
            return GetInt(source, tag, 0);
        }
        
        // Attribute member value accessor
        internal int GetInt(uint tag, int defval) {
            return GetInt(source, tag, defval);
        }
        
        /// <summary>
        /// Returns defval when the attribute is missing or empty; otherwise it reads only element 0
        /// of a multi-valued attribute.
        /// </summary>
        internal static int GetInt(IDataObject source, uint tag, int defval) {      
            if (!HasAttributeValue(source, tag)) {
                return defval;
            }           
            int vrTC = DataObjectUtil.GetVRTypeCode(source, tag);
            switch (vrTC) {
                case PMSValueRep.Int16:
                case PMSValueRep.Int16Array: 
                    return (source as IDataObjectReadAccess).GetInt16(tag)[0];
                case PMSValueRep.Int32:
                case PMSValueRep.Int32Array: 
                    return (source as IDataObjectReadAccess).GetInt32(tag)[0];
                case PMSValueRep.UInt16:
                case PMSValueRep.UInt16Array: 
                    // The mask keeps the result in 0..65535, so 65535 reads back as 65535, not -1.
                    return ((source as IDataObjectReadAccess).GetUInt16(tag)[0]) & 0xffff;
                case PMSValueRep.UInt32Array:
                default: 
                    // UInt32 values above int.MaxValue wrap around: 4294967295 reads back as -1.
                    return (int)(source as IDataObjectReadAccess).GetUInt32(tag)[0];
            }
        }
        
        // Attribute member value setter
        internal void SetIntArray(uint tag, params ushort[] val) {
            SetIntArray(source, tag, val);
        }
        
        /// <summary>
        /// These typed overloads skip the lookup and always write as UInt16Array with
        /// DICOMValueRep.None, whatever the tag's stored code.
        /// </summary>
        internal static void SetIntArray(IDataObject source, uint tag, params ushort[] val) {      
            if (source == null) {
                throw new ArgumentNullException();
            }
            (source as IDataObjectWriteAccess).SetUInt16(tag, PMSValueRep.UInt16Array, DICOMValueRep.None, val);
        }
        
        // Attribute member value setter
        internal void SetIntArray(uint tag, params short[] val) {
            SetIntArray(source, tag, val);
        }
        
        /// <summary>
        /// Same as the ushort overload, but always writes as Int16Array.
        /// </summary>
        internal static void SetIntArray(IDataObject source, uint tag, params short[] val) {      
            if (source == null) {
                throw new ArgumentNullException();
            }
            (source as IDataObjectWriteAccess).SetInt16(tag, PMSValueRep.Int16Array, DICOMValueRep.None, val);
        }
        
        // Attribute member value setter
        internal void SetIntArray(uint tag, params int[] val) {
            SetIntArray(source, tag, val);
        }
        
        /// <summary>
        /// Converts each element to the stored representation before writing, with unchecked
        /// narrowing as in SetInt. A call with int literals binds this overload, not the short or
        /// ushort ones.
        /// </summary>
        internal static void SetIntArray(IDataObject source, uint tag, params int[] val) {      
            if (source == null) {
                throw new ArgumentNullException();
            }

            int vrTC = DataObjectUtil.GetVRTypeCode(source, tag);
            switch (vrTC) {
                case PMSValueRep.Int16:
                case PMSValueRep.Int16Array: 
                    short[] st = new short[val.Length];
                    for (int n = 0; n < st.Length; n++) {
                        st[n] = (short)val[n];
                    }
                    (source as IDataObjectWriteAccess).SetInt16(tag, vrTC, -1, st);
                    break;
                case PMSValueRep.Int32: 
                case PMSValueRep.Int32Array: 
                    (source as IDataObjectWriteAccess).SetInt32(tag, vrTC, -1, val);
                    break;
                case PMSValueRep.UInt16:
                case PMSValueRep.UInt16Array: 
                    ushort[] ut = new ushort[val.Length];
                    for (int n = 0; n < ut.Length; n++) {
                        ut[n] = (ushort)val[n];
                    }
                    (source as IDataObjectWriteAccess).SetUInt16(tag, vrTC, -1, ut);
                    break;
                case PMSValueRep.UInt32Array:
                default: 
                    uint[] uut = new uint[val.Length];
                    for (int n = 0; n < uut.Length; n++) {
                        uut[n] = (uint)val[n];
                    }
                    (source as IDataObjectWriteAccess).SetUInt32(tag, vrTC, -1, uut);
                    break;
            }
        }

        // Attribute member value setter
        internal void AddIntArray(uint tag, params int[] val) {
            AddIntArray(source, tag, val);
        }
        
        /// <summary>
        /// Appends by reading the current elements as ints, concatenating, and writing the whole
        /// array back through SetIntArray, which converts to the stored type. Example: stored {1,
        /// 2} plus AddIntArray(tag, 3) gives {1, 2, 3}. An empty val still rewrites the current
        /// value, and a null source fails in HasAttributeValue.
        /// </summary>
        internal static void AddIntArray(IDataObject source, uint tag, params int[] val) {      
            int[] src = emptyIntArray;

            if (HasAttributeValue(source, tag)) { 
                src = GetIntArray(source, tag);
            }
            
            int[] newArray = new int[src.Length + val.Length];
            Array.Copy(src, 0, newArray, 0, src.Length);
            Array.Copy(val, 0, newArray, src.Length, val.Length);
            SetIntArray(source, tag, newArray);
        }
        
        // Attribute member value accessor
        internal int[] GetIntArray(uint tag) {
            return GetIntArray(source, tag);
        }
        
        internal int[] GetIntArray(uint tag, params int[] defval) {
            return GetIntArray(source, tag, defval);
        }
        
        internal static int[] GetIntArray(IDataObject source, uint tag) {
            return GetIntArray(source, tag, emptyIntArray);
        }
        
        /// <summary>
        /// Returns defval itself when there is no value; the overloads without a default pass the
        /// shared empty array. Every branch widens to int, and Int32 data is returned as the reader
        /// gives it.
        /// </summary>
        internal static int[] GetIntArray(IDataObject source, uint tag, params int[] defval) {      
            if (!HasAttributeValue(source, tag)) {
                return defval;
            }           
            int vrTC = DataObjectUtil.GetVRTypeCode(source, tag);
            switch (vrTC) {
                case PMSValueRep.Int16:
                case PMSValueRep.Int16Array: 
                    short[] st = (source as IDataObjectReadAccess).GetInt16(tag);
                    int[] ti = new int[st.Length];
                    for (int i = 0; i < st.Length; i++) {
                        ti[i] = st[i];
                    }
                    return ti;
                case PMSValueRep.Int32: 
                case PMSValueRep.Int32Array: 
                    return (source as IDataObjectReadAccess).GetInt32(tag);
                case PMSValueRep.UInt16:
                case PMSValueRep.UInt16Array: 
                    ushort[] ut = (source as IDataObjectReadAccess).GetUInt16(tag);
                    int[] tu = new int[ut.Length];
                    for (int i = 0; i < ut.Length; i++) {
                        tu[i] = (ut[i] & 0xffff);
                    }
                    return tu;
                case PMSValueRep.UInt32Array:
                default: 
                    uint[] uut = (source as IDataObjectReadAccess).GetUInt32(tag);
                    int[] tuu = new int[uut.Length];
                    for (int i = 0; i < uut.Length; i++) {
                        tuu[i] = (int)uut[i];
                    }
                    return tuu;
            }
        }
        #endregion Uint32 value types

        #region Double value types
        // Attribute member value setter
        internal void SetDouble(uint tag, double val) {
            SetDouble(source, tag, val);
        }
        
        /// <summary>
        /// Narrows to float when the tag is stored as Single, so 0.1 is stored as the nearest
        /// float. Any other code gets a double write.
        /// </summary>
        internal static void SetDouble(IDataObject source, uint tag, double val) {      
            if (source == null) {
                throw new ArgumentNullException();
            }

            int vrTC = DataObjectUtil.GetVRTypeCode(source, tag);
            switch (vrTC) {
                case PMSValueRep.Single: 
                case PMSValueRep.SingleArray: 
                    (source as IDataObjectWriteAccess).SetSingle(tag, vrTC, -1, new float[]{(float)val});
                    break;
                case PMSValueRep.Double:
                case PMSValueRep.DoubleArray:
                default:
                    (source as IDataObjectWriteAccess).SetDouble(tag, vrTC, -1, new double[]{val});
                    break;
            }
        }

        // Attribute member value accessor
        internal double GetDouble(uint tag) {
            return GetDouble(source, tag, 0);
        }
        
        internal static double GetDouble(IDataObject source, uint tag) {
            return GetDouble(source, tag, 0);
        }

        // Attribute member value accessor
        internal double GetDouble(uint tag, double defval) {
            return GetDouble(source, tag, defval);
        }
        
        /// <summary>
        /// Reads only element 0; Single data is widened to double.
        /// </summary>
        internal static double GetDouble(IDataObject source, uint tag, double defval) {      
            if (!HasAttributeValue(source, tag)) {
                return defval;
            }                       
            int vrTC = DataObjectUtil.GetVRTypeCode(source, tag);
            switch (vrTC) {
                case PMSValueRep.Single: 
                case PMSValueRep.SingleArray:
                    return (source as IDataObjectReadAccess).GetSingle(tag)[0];
                case PMSValueRep.Double:
                case PMSValueRep.DoubleArray:
                default:
                    return (source as IDataObjectReadAccess).GetDouble(tag)[0];
            }
        }
        
        // Attribute member value setter
        internal void SetDoubleArray(uint tag, params double[] val) {
            SetDoubleArray(source, tag, val);
        }
        
        /// <summary>
        /// Narrows element by element to float for Single tags; otherwise the array is passed
        /// through unchanged.
        /// </summary>
        internal static void SetDoubleArray(IDataObject source, uint tag, params double[] val) {      
            if (source == null) {
                throw new ArgumentNullException();
            }

            int vrTC = DataObjectUtil.GetVRTypeCode(source, tag);
            switch (vrTC) {
                case PMSValueRep.Single: 
                case PMSValueRep.SingleArray: 
                    float[] f = new float[val.Length];
                    for (int i = 0; i < f.Length; i++) {
                        f[i] = (float)val[i];
                    }
                    (source as IDataObjectWriteAccess).SetSingle(tag, vrTC, -1, f);
                    break;
                case PMSValueRep.Double: 
                case PMSValueRep.DoubleArray:
                default:
                    (source as IDataObjectWriteAccess).SetDouble(tag, vrTC, -1, val);
                    break;
            }
        }

        // Attribute member value setter
        internal void AddDoubleArray(uint tag, params double[] val) {
            AddDoubleArray(source, tag, val);
        }
        
        /// <summary>
        /// Same read, concatenate and write append as AddIntArray, done through GetDoubleArray and
        /// SetDoubleArray. Single tags are widened on read and narrowed again on write.
        /// </summary>
        internal static void AddDoubleArray(IDataObject source, uint tag, params double[] val) {      
            double[] src = emptyDoubleArray;

            if (HasAttributeValue(source, tag)) { 
                src = GetDoubleArray(source, tag);
            }
            
            double[] newArray = new double[src.Length + val.Length];
            Array.Copy(src, 0, newArray, 0, src.Length);
            Array.Copy(val, 0, newArray, src.Length, val.Length);
            SetDoubleArray(source, tag, newArray);
        }

       // Attribute member value accessor
        internal double[] GetDoubleArray(uint tag) {
            return GetDoubleArray(source, tag, emptyDoubleArray);
        }
        
        internal static double[] GetDoubleArray(IDataObject source, uint tag) {
            return GetDoubleArray(source, tag, emptyDoubleArray);
        }

        // Attribute member value accessor
        internal double[] GetDoubleArray(uint tag, params double[] defval) {
            return GetDoubleArray(source, tag, defval);
        }
        
        /// <summary>
        /// Returns defval when there is no value. Single data is copied into a new double array;
        /// Double data is returned as read.
        /// </summary>
        internal static double[] GetDoubleArray(IDataObject source, uint tag, params double[] defval) {      
            if (!HasAttributeValue(source, tag)) {
                return defval;
            }           
            int vrTC = DataObjectUtil.GetVRTypeCode(source, tag);
            switch (vrTC) {
                case PMSValueRep.Single: 
                case PMSValueRep.SingleArray: 
                    float[] f = (source as IDataObjectReadAccess).GetSingle(tag);
                    double[] t = new double[f.Length];
                    for (int i = 0; i < f.Length; i++) {
                        t[i] = f[i];
                    }
                    return t;
                case PMSValueRep.Double: 
                case PMSValueRep.DoubleArray:
                default:
                    return (source as IDataObjectReadAccess).GetDouble(tag);
            }
        }
        #endregion Double value types
        
        #region Float value types
        // Attribute member value setter
        internal void SetSingle(uint tag, float val) {
            SetSingle(source, tag, val);
        }
        
        /// <summary>
        /// Widens to double for Double tags. The default branch also writes a double, whereas the
        /// default branch of SetSingleArray writes floats.
        /// </summary>
        internal static void SetSingle(IDataObject source, uint tag, float val) {      
            if (source == null) {
                throw new ArgumentNullException();
            }

            int vrTC = DataObjectUtil.GetVRTypeCode(source, tag);
            switch (vrTC) {
                case PMSValueRep.Single: 
                case PMSValueRep.SingleArray: 
                    (source as IDataObjectWriteAccess).SetSingle(tag, vrTC, -1, new float[]{val});
                    break;
                case PMSValueRep.Double: 
                case PMSValueRep.DoubleArray:
                default:
                    (source as IDataObjectWriteAccess).SetDouble(tag, vrTC, -1, new double[]{val});
                    break;
            }
        }

        // Attribute member value accessor
        internal float GetSingle(uint tag) {
            return GetSingle(source, tag, 0);
        }
        
        internal static float GetSingle(IDataObject source, uint tag) {
            return GetSingle(source, tag, 0);
        }
        
        // Attribute member value accessor
        internal float GetSingle(uint tag, float defval) {
            return GetSingle(source, tag, defval);
        }
        
        /// <summary>
        /// Double data is narrowed to float, so an out-of-range value such as 1e40 becomes
        /// infinity.
        /// </summary>
        internal static float GetSingle(IDataObject source, uint tag, float defval) {      
            if (!HasAttributeValue(source, tag)) {
                return defval;
            }                       
            int vrTC = DataObjectUtil.GetVRTypeCode(source, tag);
            switch (vrTC) {
                case PMSValueRep.Single: 
                case PMSValueRep.SingleArray: 
                    return (source as IDataObjectReadAccess).GetSingle(tag)[0];
                case PMSValueRep.Double: 
                case PMSValueRep.DoubleArray:
                default:
                    return (float)(source as IDataObjectReadAccess).GetDouble(tag)[0];
            }
        }
        
        // Attribute member value setter
        internal void SetSingleArray(uint tag, params float[] val) {
            SetSingleArray(source, tag, val);
        }
        
        /// <summary>
        /// Here the default branch writes floats; only Double-coded tags have the values widened
        /// first.
        /// </summary>
        internal static void SetSingleArray(IDataObject source, uint tag, params float[] val) {      
            if (source == null) {
                throw new ArgumentNullException();
            }

            int vrTC = DataObjectUtil.GetVRTypeCode(source, tag);
            switch (vrTC) {
                // Enforce protocol by coercing parameter type i.e. actual type may not match
                case PMSValueRep.Double: 
                case PMSValueRep.DoubleArray:
                    double[] f = new double[val.Length];
                    for (int i = 0; i < f.Length; i++) {
                        f[i] = val[i];
                    }
                    (source as IDataObjectWriteAccess).SetDouble(tag, vrTC, -1, f);
                    break;
                case PMSValueRep.Single: 
                case PMSValueRep.SingleArray: 
                default:
                    (source as IDataObjectWriteAccess).SetSingle(tag, vrTC, -1, val);
                    break;
            }
        }

        // Attribute member value setter
        internal void AddSingleArray(uint tag, params float[] val) {
            AddSingleArray(source, tag, val);
        }
        
        /// <summary>
        /// Appends as for the other numeric arrays. The current value is read as floats, so
        /// existing Double-coded data is narrowed to float before being widened back on write.
        /// </summary>
        internal static void AddSingleArray(IDataObject source, uint tag, params float[] val) {      
            float[] src = emptySingleArray;

            if (HasAttributeValue(source, tag)) { 
                src = GetSingleArray(source, tag);
            }
            
            float[] newArray = new float[src.Length + val.Length];
            Array.Copy(src, 0, newArray, 0, src.Length);
            Array.Copy(val, 0, newArray, src.Length, val.Length);
            SetSingleArray(source, tag, newArray);
        }
        
        // Attribute member value accessor
        internal float[] GetSingleArray(uint tag) {
            return GetSingleArray(source, tag, emptySingleArray);
        }
        
        internal static float[] GetSingleArray(IDataObject source, uint tag) {
            return GetSingleArray(source, tag, emptySingleArray);
        }
        
        // Attribute member value accessor
        internal float[] GetSingleArray(uint tag, float[] defval) {
            return GetSingleArray(source, tag, defval);
        }
        
        /// <summary>
        /// Double data is narrowed element by element into a new float array.
        /// </summary>
        internal static float[] GetSingleArray(IDataObject source, uint tag, params float[] defval) {      
            if (!HasAttributeValue(source, tag)) {
                return defval;
            }                       
            int vrTC = DataObjectUtil.GetVRTypeCode(source, tag);
            switch (vrTC) {
                case PMSValueRep.Double: 
                case PMSValueRep.DoubleArray:
                    double[] f = (source as IDataObjectReadAccess).GetDouble(tag);
                    float[] t = new float[f.Length];
                    for (int i = 0; i < f.Length; i++) {
                        t[i] = (float)f[i];
                    }
                    return t;
                case PMSValueRep.Single: 
                case PMSValueRep.SingleArray: 
                default:
                    return (source as IDataObjectReadAccess).GetSingle(tag);
            }
        }
        #endregion Float value types

        #region String value types
        // Attribute member value setter
        internal void SetString(uint tag, string val) {
            SetString(source, tag, val);
        }
        
        /// <summary>
        /// Wraps val in a one-element array and writes it with the tag's looked-up code, replacing
        /// all existing elements. A null val is passed on as it is.
        /// </summary>
        internal static void SetString(IDataObject source, uint tag, string val) {      
            if (source == null) {
                throw new ArgumentNullException();
            }
            int vrTC = DataObjectUtil.GetVRTypeCode(source, tag);
            (source as IDataObjectWriteAccess).SetString(tag, vrTC, -1, new string[]{val});  
        }
        
        // Attribute member value accessor
        internal string GetString(uint tag) {
            return GetString(source, tag, string.Empty);
        }
        
        internal static string GetString(IDataObject source, uint tag) {
            return GetString(source, tag, string.Empty);
        }
        
        // Attribute member value accessor
        internal string GetString(uint tag, string defval) {
            return GetString(source, tag, defval);
        }
        
        /// <summary>
        /// Returns element 0 only. The overloads without a default use string.Empty rather than
        /// null.
        /// </summary>
        internal static string GetString(IDataObject source, uint tag, string defval) {      
            if (!HasAttributeValue(source, tag)) {
                return defval;
            }           
            return (source as IDataObjectReadAccess).GetString(tag)[0];
        }

        // Attribute member value setter
        internal void AddStringArray(uint tag, params string[] val) {
            AddStringArray(source, tag, val);
        }

        /// <summary>
        /// Appends by read, concatenate and write. Strings have no type conversion, so existing
        /// elements are kept exactly as read.
        /// </summary>
        internal static void AddStringArray(IDataObject source, uint tag, params string[] val) {      
            string[] src = emptyStringArray;

            if (HasAttributeValue(source, tag)) { 
                src = GetStringArray(source, tag);
            }
            
            string[] newArray = new string[src.Length + val.Length];
            Array.Copy(src, 0, newArray, 0, src.Length);
            Array.Copy(val, 0, newArray, src.Length, val.Length);
 
            SetStringArray(source, tag, newArray);               
        }
        
        // Attribute member value setter
        internal void SetStringArray(uint tag, params string[] val) {
            SetStringArray(source, tag, val);
        }
        
        internal static void SetStringArray(IDataObject source, uint tag, params string[] val) {      
            if (source == null) {
                throw new ArgumentNullException();
            }
            int vrTC = DataObjectUtil.GetVRTypeCode(source, tag);
            (source as IDataObjectWriteAccess).SetString(tag, vrTC, -1, val);
        }

        // Attribute member value accessor
        internal string[] GetStringArray(uint tag) {
            return GetStringArray(source, tag, emptyStringArray);
        }
        
        internal static string[] GetStringArray(IDataObject source, uint tag) {
            return GetStringArray(source, tag, emptyStringArray);
        }
        
        // Attribute member value accessor
        internal string[] GetStringArray(uint tag, params string[] defval) {
            return GetStringArray(source, tag, defval);
        }
        
        /// <summary>
        /// Returns the stored string array as read, or defval when the attribute is missing or
        /// empty.
        /// </summary>
        internal static string[] GetStringArray(IDataObject source, uint tag, params string[] defval) {      
            if (!HasAttributeValue(source, tag)) {
                return defval;
            }
            return (source as IDataObjectReadAccess).GetString(tag);
        }
        #endregion String value types
        
        #region Nested data object types
        internal void SetDataObject(uint tag, IDataObject val) {
            SetDataObject(source, tag, val);
        }

        /// <summary>
        /// Stores val as the only nested object, replacing any existing ones.
        /// </summary>
        internal static void SetDataObject(IDataObject source, uint tag, IDataObject val) {      
            if (source == null) {
                throw new ArgumentNullException();
            }
            int vrTC = DataObjectUtil.GetVRTypeCode(source, tag);
            (source as IDataObjectWriteAccess).SetDataObject(tag, vrTC, -1, new IDataObject[]{val});
        }
        
        // Attribute member value accessor
        internal IDataObject GetDataObject(uint tag) {
            // Goes through the instance overload with a null default, so a missing nested object
            // yields null.
            return GetDataObject(tag, null);
        }
        
        internal static IDataObject GetDataObject(IDataObject source, uint tag) {
            return GetDataObject(source, tag, null);
        }
        
        // Attribute member value accessor
        internal IDataObject GetDataObject(uint tag, IDataObject defval) {
            return GetDataObject(source, tag, defval);
        }
        
        /// <summary>
        /// Returns element 0 of the nested object array, or defval when there is none.
        /// </summary>
        internal static IDataObject GetDataObject(IDataObject source, uint tag, IDataObject defval) {      
            if (!HasAttributeValue(source, tag)) {
                return defval;
            }                        
            return (source as IDataObjectReadAccess).GetDataObject(tag)[0];
        }

        // Attribute member value setter
        internal void SetDataObjectArray(uint tag, params IDataObject[] val) {
            SetDataObjectArray(source, tag, val);
        }

        internal static void SetDataObjectArray(IDataObject source, uint tag, params IDataObject[] val) {      
            if (source == null) {
                throw new ArgumentNullException();
            }
            int vrTC = DataObjectUtil.GetVRTypeCode(source, tag);
            (source as IDataObjectWriteAccess).SetDataObject(tag, vrTC, -1, val);
        }
        
        // Attribute member value accessor
        internal IDataObject[] GetDataObjectArray(uint tag) {
            return GetDataObjectArray(source, tag, emptyDataObjectArray);
        }
        
        internal static IDataObject[] GetDataObjectArray(IDataObject source, uint tag) {
            return GetDataObjectArray(source, tag, emptyDataObjectArray);
        }
        
        // Attribute member value accessor
        internal IDataObject[] GetDataObjectArray(uint tag, params IDataObject[] defval) {
            return GetDataObjectArray(source, tag, defval);
        }
        
        internal static IDataObject[] GetDataObjectArray(IDataObject source, uint tag, params IDataObject[] defval) {      
            if (!HasAttributeValue(source, tag)) {
                return defval;
            }
            return (source as IDataObjectReadAccess).GetDataObject(tag);
        }

        internal void AddDataObjectArray(uint tag, params IDataObject[] val) {
            AddDataObjectArray(source, tag, val);
        }

        /// <summary>
        /// Unlike the other append methods, this returns without writing when val is empty.
        /// Otherwise existing objects keep their order and val is appended without a duplicate
        /// check, so {a} plus {a, b} gives {a, a, b}.
        /// </summary>
        internal static void AddDataObjectArray(IDataObject source, uint tag, params IDataObject[] val) {      
            if (val.Length == 0) {
                return;
            }
            IDataObject[] src = emptyDataObjectArray;

            if (HasAttributeValue(source, tag)) { 
                src = GetDataObjectArray(source, tag);
            }
            
            IDataObject[] newArray = new IDataObject[src.Length + val.Length];
            Array.Copy(src, 0, newArray, 0, src.Length);
            Array.Copy(val, 0, newArray, src.Length, val.Length);
            
            SetDataObjectArray(source, tag, newArray);
        }

        internal void RemoveDataObjectArray(uint tag, params IDataObject[] val) {
            RemoveDataObjectArray(source, tag, val);
        }

        /// <summary>
        /// Keeps each stored object that does not occur in val, comparing with Array.IndexOf, and
        /// preserves the order of the rest. Example: stored {a, b, c, b} with val {b} gives {a, c}.
        /// </summary>
        internal static void RemoveDataObjectArray(IDataObject source, uint tag, params IDataObject[] val) {      
            if (source == null) {
                throw new ArgumentNullException();
            }
            if (val.Length == 0) {
                return;
            }
            // A missing or empty attribute reads as the shared empty array, so the count check
            // below returns without writing.
            IDataObject[] src = GetDataObjectArray(source, tag);
            System.Collections.ArrayList newArray = new System.Collections.ArrayList(src.Length);
            
            foreach (IDataObject obj in src) {
                if (Array.IndexOf(val, obj) < 0) {
                    newArray.Add(obj);
                }
            }
            if (src.Length == newArray.Count) {   // no change no save
                return;
            }
            SetDataObjectArray(source, tag, (IDataObject[])newArray.ToArray(typeof(IDataObject)));
        }
        #endregion Nested data object types
        
        #region Bulk data types
        // Attribute member value setter
        internal void SetBulkData(uint tag, Zentevik.EvvaVex.Public.Interfaces.DataAccess.Bulk.IBulkData val) {
            SetBulkData(source, tag, val);
        }
        
        /// <summary>
        /// Writes a single bulk data item using the tag's looked-up code, replacing any existing
        /// items.
        /// </summary>
        internal static void SetBulkData(IDataObject source, uint tag, Zentevik.EvvaVex.Public.Interfaces.DataAccess.Bulk.IBulkData val) {      
            if (source == null) {
                throw new ArgumentNullException();
            }
            int vrTC = DataObjectUtil.GetVRTypeCode(source, tag);
            (source as IDataObjectWriteAccess).SetBulkData(tag, vrTC, -1, new Zentevik.EvvaVex.Public.Interfaces.DataAccess.Bulk.IBulkData[]{val});
        }
        
        // Attribute member value accessor
        internal Zentevik.EvvaVex.Public.Interfaces.DataAccess.Bulk.IBulkData GetBulkData(uint tag) {
            return GetBulkData(source, tag, null);
        }
        
        internal static Zentevik.EvvaVex.Public.Interfaces.DataAccess.Bulk.IBulkData GetBulkData(IDataObject source, uint tag) {
            return GetBulkData(source, tag, null);
        }
        
        // Attribute member value accessor
        internal Zentevik.EvvaVex.Public.Interfaces.DataAccess.Bulk.IBulkData GetBulkData(uint tag, Zentevik.EvvaVex.Public.Interfaces.DataAccess.Bulk.IBulkData defval) {
            return GetBulkData(source, tag, defval);
        }
        
        /// <summary>
        /// Returns the first bulk data item, or defval when the attribute is missing or empty.
        /// </summary>
        internal static Zentevik.EvvaVex.Public.Interfaces.DataAccess.Bulk.IBulkData GetBulkData(IDataObject source, uint tag, Zentevik.EvvaVex.Public.Interfaces.DataAccess.Bulk.IBulkData defval) {      
            if (!HasAttributeValue(source, tag)) {
                return defval;
            }
            return (source as IDataObjectReadAccess).GetBulkData(tag)[0];
        }
        #endregion Bulk data types

        #endregion Native single value types
       #region DataObject update generic policies
       
        /// <summary>
        /// On an unset source this does nothing, since the static form tolerates null.
        /// </summary>
        internal void BeginUpdate() {
            BeginUpdate(source);
        }
        
        internal void EndUpdate() {
            EndUpdate(source);
        }
        
        /// <summary>
        /// Only objects implementing IUpdateTransaction take part. For any other object, and for a
        /// null src, this does nothing because the 'as' cast yields null. EndUpdate is the matching
        /// call through the same interface.
        /// </summary>
        internal static void BeginUpdate(IDataObject src) {
            IUpdateTransaction doCap = src as IUpdateTransaction;
            if (doCap != null) {
                doCap.BeginUpdate();        
            }
        }
       
        /// <summary>
        /// Same capability test as BeginUpdate; it does nothing for objects without
        /// IUpdateTransaction.
        /// </summary>
        internal static void EndUpdate(IDataObject src) {
            IUpdateTransaction doCap = src as IUpdateTransaction;
            if (doCap != null) {
                doCap.EndUpdate();
            }
        }
        
        #endregion DataObject update generic policies
        
        #region DataObject closure policies
        
        /// <summary>
        /// The instance forms act on the bound source, so an unset source throws
        /// ArgumentNullException.
        /// </summary>
        internal void Enter() {
            Enter(source);
        }

        internal void Leave() {
            Leave(source);
        }
        
        /// <summary>
        /// Unlike BeginUpdate, this rejects a null src. An object without ITransientState is left
        /// alone.
        /// </summary>
        internal static void Enter(IDataObject src) {
            if (src == null) {
                throw new ArgumentNullException();
            }
            ITransientState doClosureCap = src as ITransientState;
            if (doClosureCap != null) {
                doClosureCap.Enter();
            }
        }
       
        /// <summary>
        /// Counterpart of Enter through the same ITransientState capability, with the same null
        /// check.
        /// </summary>
        internal static void Leave(IDataObject src) {
            if (src == null) {
                throw new ArgumentNullException();
            }
            ITransientState doClosureCap = src as ITransientState;
            if (doClosureCap != null) {
                doClosureCap.Leave();
            }
        }
        #endregion DataObject closure policies

        #endregion DataObjectProxy native types
        
    }
}
