/*
 * Created state of the synchronous variant: only Initialize is allowed, delegating to the
 * component and returning its result, while Activate and Deactivate return failure results built
 * in State.
 */
using Zentevik.EvvaVex.Public.Interfaces.DataAccess;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.Services.ComponentControl;

namespace Zentevik.EvvaVex.Private.Base.Utilities.CCStateManager.Synchronous
	{
	/// <summary>
	/// The created state; allows initialization.
	/// </summary>
	public class CreatedState : State
	{
		public override IDataObject Initialize(IDataObject dataObj)
		{
			IDataObject outDO = null;

			outDO = controllerImpl.Initialize(dataObj);

			return outDO;
		}

		public CreatedState(ComponentControlImpl impl)
		{
			controllerImpl = impl;
			state = ComponentState.CREATED;
		}

	}
}
