using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;

namespace Zentevik.EvvaVex.Private.Base.Utilities.CCStateManager.Asynchronous
	{
	/// <summary>
	/// The intermediate state while an asynchronous transition is running.
	/// </summary>
	public class TransitionState : State
	{
		/// <summary>
		/// state is not set, so GetState returns the ComponentState default while a transition
		/// runs.
		/// </summary>
		public TransitionState(ComponentControlImpl impl)
		{
			controllerImpl = impl;
		}

		/// <summary>
		/// Makes every rejected request report INTRANSITION instead of a wrong-state message.
		/// </summary>
		public override bool InTransition()
		{
			return true;
		}
	}
}
