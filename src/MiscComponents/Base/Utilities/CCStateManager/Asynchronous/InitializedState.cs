/*
 * Initialized state: Activate queues the component's Activate on the thread pool and returns true
 * immediately, while Initialize and Deactivate keep State's refusing defaults.
 */
using Zentevik.EvvaVex.Private.Base.Utilities.Threading;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.Services.ComponentControl;

namespace Zentevik.EvvaVex.Private.Base.Utilities.CCStateManager.Asynchronous
	{
	/// <summary>
	/// The initialized state; allows activation.
	/// </summary>
	public class InitializedState : State
	{
		public override bool Activate(IDataObject dataObj)
		{
			ThreadUtil.StartInThreadPool(new System.Threading.WaitCallback(controllerImpl.Activate), dataObj);
			// True only means the work was queued, not that activation succeeded.
			return true;
		}


		public InitializedState(ComponentControlImpl impl)
		{
			controllerImpl = impl;
			state = ComponentState.INITIALIZED;
		}

	}
}
