/*
 * Initialized state of the synchronous variant: Activate delegates to the component and returns
 * whatever it produces, while Initialize and Deactivate fall back to the failure results from
 * State.
 */
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.Services.ComponentControl;

namespace Zentevik.EvvaVex.Private.Base.Utilities.CCStateManager.Synchronous
	{
	/// <summary>
	/// The initialized state; allows activation.
	/// </summary>
	public class InitializedState : State
	{
		public override IDataObject Activate(IDataObject dataObj)
		{
			IDataObject outDO = null;
			outDO = controllerImpl.Activate(dataObj);
			return outDO;
		}


		public InitializedState(ComponentControlImpl impl)
		{
			controllerImpl = impl;
			state = ComponentState.INITIALIZED;
		}

	}
}
