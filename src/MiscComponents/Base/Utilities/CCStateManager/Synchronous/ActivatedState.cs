/*
 * Activated state of the synchronous variant: Deactivate runs the component's Deactivate on the
 * caller's thread and passes its result object straight back; other transitions return the base
 * failure result.
 */
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.Services.ComponentControl;

namespace Zentevik.EvvaVex.Private.Base.Utilities.CCStateManager.Synchronous
	{
	/// <summary>
	/// The activated state; allows deactivation.
	/// </summary>
	public class ActivatedState : State
	{
		public override IDataObject Deactivate(IDataObject dataObj)
		{
			IDataObject outDO = null;
			outDO = controllerImpl.Deactivate(dataObj);
			return outDO;
		}


		public ActivatedState(ComponentControlImpl impl)
		{
			controllerImpl = impl;
			state = ComponentState.ACTIVATED;
		}

	}
}
