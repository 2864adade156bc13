/*
 * Activated state: Deactivate hands the component's own Deactivate to the thread pool and reports
 * true at once, before that work has finished.
 */
using Zentevik.EvvaVex.Private.Base.Utilities.Threading;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.Services.ComponentControl;

namespace Zentevik.EvvaVex.Private.Base.Utilities.CCStateManager.Asynchronous
	{
	/// <summary>
	/// The activated state; allows deactivation.
	/// </summary>
	public class ActivatedState : State
	{
		public override bool Deactivate(IDataObject dataObj)
		{
			ThreadUtil.StartInThreadPool(new System.Threading.WaitCallback(controllerImpl.Deactivate), dataObj);
			// True lets StateManager.Deactivate switch to the transition state.
			return true;
		}


		public ActivatedState(ComponentControlImpl impl)
		{
			controllerImpl = impl;
			state = ComponentState.ACTIVATED;
		}

	}
}
