/*
 * Base for the synchronous states: refused transitions return a failure result object whose
 * message names the current state, and Shutdown calls through to the component. Unlike the
 * asynchronous base it neither logs nor checks for a running transition, since each call completes
 * before it returns.
 */
using System;
using System.Resources;

using Zentevik.EvvaVex.Private.Base.Utilities.Threading;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.Services.ComponentControl;

namespace Zentevik.EvvaVex.Private.Base.Utilities.CCStateManager.Synchronous
	{
	/// <summary>
	/// Base state of the synchronous component control; rejects transitions by default.
	/// </summary>
	public class State
	{
		protected ComponentState		state;

		/// <summary>
		/// Each derived constructor assigns this; the base methods dereference it, so it must be
		/// set before any call.
		/// </summary>
		protected ComponentControlImpl controllerImpl = null;
		
		public virtual IDataObject Initialize(IDataObject dataObj)
		{
			String responseMsg = string.Format(CCUtil.ResourceManager.GetString("INITIALIZEFAILED"),
				GetState());

			IDataObject retVal = CCUtil.CreateCompCntrlResultDO(0, responseMsg, controllerImpl.ComponentName);

			return retVal;
		}

		public virtual IDataObject Activate(IDataObject dataObj)
		{
			String responseMsg = string.Format(CCUtil.ResourceManager.GetString("ACTIVATEFAILED"),
				GetState());

			IDataObject retVal = CCUtil.CreateCompCntrlResultDO(0, responseMsg, controllerImpl.ComponentName);

			return retVal;
		}

		public virtual IDataObject Deactivate(IDataObject dataObj)
		{
			String responseMsg = string.Format(CCUtil.ResourceManager.GetString("DEACTIVATEFAILED"),
				GetState());

			IDataObject retVal = CCUtil.CreateCompCntrlResultDO(0, responseMsg, controllerImpl.ComponentName);

			return retVal;
		}

		/// <summary>
		/// No derived state overrides this, so shutdown reaches the component from the created,
		/// initialized and activated states alike.
		/// </summary>
		public virtual IDataObject Shutdown(IDataObject dataObj)
		{
			IDataObject outDO = null;

			outDO = controllerImpl.Shutdown(dataObj);

			return outDO;
		}

		public ComponentState GetState()
		{
			return state;
		}
	}
}
