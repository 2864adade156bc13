/*
 * Base for the asynchronous states: by default each transition is refused by building a failed
 * result data object and logging the reason, while Shutdown is accepted. Derived states override
 * just the transitions they permit. TransitionState only overrides InTransition, so any request
 * made while a transition runs gets the in-transition message instead of the failure message that
 * names the state.
 */
#region Using directives

using System;

using Zentevik.EvvaVex.Private.Base.Utilities.Logging;
using Zentevik.EvvaVex.Private.Base.Utilities.Threading;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.Services.ComponentControl;

#endregion

namespace Zentevik.EvvaVex.Private.Base.Utilities.CCStateManager.Asynchronous
	{
	/// <summary>
	/// Base state of the asynchronous component control; rejects transitions by default.
	/// </summary>
	public abstract class State
	{
		protected ComponentState state;
		protected ComponentControlImpl controllerImpl;
		
		public virtual bool Initialize(IDataObject dataObj)
		{
			String responseMsg = null;

			// TransitionState never assigns state, so a fixed in-transition message replaces the
			// one that names the current state.
			if  (InTransition())
				responseMsg = CCUtil.ResourceManager.GetString("INTRANSITION");
			else
				responseMsg = string.Format(CCUtil.ResourceManager.GetString("INITIALIZEFAILED"),
					GetState());

			CCUtil.CreateCompCntrlResultDO(0, responseMsg, controllerImpl.ComponentName);
			Log.LogFailed(LogEvent.ccstatemanager, responseMsg);

			return false;
		}

		public virtual bool Activate(IDataObject dataObj)
		{
			String responseMsg = null;

			if  (InTransition())
				responseMsg = CCUtil.ResourceManager.GetString("INTRANSITION");
			else
				responseMsg = string.Format(CCUtil.ResourceManager.GetString("ACTIVATEFAILED"), GetState());

			CCUtil.CreateCompCntrlResultDO(0, responseMsg, controllerImpl.ComponentName);
			Log.LogFailed(LogEvent.ccstatemanager, responseMsg);

			return false;
		}

		public virtual bool Deactivate(IDataObject dataObj)
		{
			String responseMsg = null;

			if  (InTransition())
				responseMsg = CCUtil.ResourceManager.GetString("INTRANSITION");
			else
				responseMsg = string.Format(CCUtil.ResourceManager.GetString("DEACTIVATEFAILED"), GetState());

			CCUtil.CreateCompCntrlResultDO(0, responseMsg, controllerImpl.ComponentName);
			Log.LogFailed(LogEvent.ccstatemanager, responseMsg);

			return false;
		}

		public virtual bool Shutdown(IDataObject dataObj)
		{
			// Guards against a state built without a controller; true is still returned, so
			// StateManager.Shutdown enters the transition state either way.
			if (controllerImpl != null)
			{
				ThreadUtil.StartInThreadPool(new System.Threading.WaitCallback(controllerImpl.Shutdown), dataObj);
			}

			return true;
		}

		public ComponentState GetState()
		{
			return state;
		}

		/// <summary>
		/// Overridden by TransitionState to return true.
		/// </summary>
		public virtual bool InTransition()
		{
			return false;
		}
	}
}
