/*
 * Created state: only Initialize is overridden, queuing the component's Initialize with the data
 * object on the thread pool; other transitions fall back to the refusing defaults in State.
 */
using Zentevik.EvvaVex.Private.Base.Utilities.Threading;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.Services.ComponentControl;

namespace Zentevik.EvvaVex.Private.Base.Utilities.CCStateManager.Asynchronous
	{
	/// <summary>
	/// The created state; allows initialization.
	/// </summary>
	public class CreatedState : State
	{
		public override bool Initialize(IDataObject dataObj)
		{
			ThreadUtil.StartInThreadPool(new System.Threading.WaitCallback(controllerImpl.Initialize), dataObj);
			// Returns before initialization finishes.
			return true;
		}

		public CreatedState(ComponentControlImpl impl)
		{
			controllerImpl = impl;
			state = ComponentState.CREATED;
		}

	}
}
