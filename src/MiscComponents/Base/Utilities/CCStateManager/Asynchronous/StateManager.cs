using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.Services.ComponentControl;

namespace Zentevik.EvvaVex.Private.Base.Utilities.CCStateManager.Asynchronous
	{
	/// <summary>
	/// Manages the state transitions of an asynchronous component control.
	/// </summary>
	public class StateManager
	{
		// Transition state data
		State fromState;
		/// <summary>
		/// fromState and toState describe the pending transition for GetComponentState; while it
		/// runs, currentState is transitionState.
		/// </summary>
		State toState;
		State currentState;

		ComponentControlImpl impl;

		// Basic state instances
		readonly CreatedState		createdState;
		readonly InitializedState	initializedState;
		readonly ActivatedState		activatedState;
		readonly TransitionState	transitionState;

		readonly private object		lockObject = new object();

		public object StateTransitionLockObject {get {return lockObject;}}

		public StateManager(ComponentControlImpl asyncImpl)
		{
			impl = asyncImpl;
			createdState = new CreatedState(impl);
			initializedState = new InitializedState(impl);
			activatedState = new ActivatedState(impl);
			transitionState = new TransitionState(impl);
			// Starts in the created state with no transition pending.
			fromState = toState = currentState = createdState;
		}

		public bool Initialize(IDataObject dataObj)
		{
			bool success = false;

			lock (lockObject)
			{
				// A state object initiates the asynchronous operations
				// Will also change state to an intermediate state
				if (currentState.Initialize(dataObj))
				{
					// Runs under the lock after the async call has started. ChangeState and
					// TransitionFailed take the same lock, so a callback that finishes early waits
					// until these assignments are done. A second request meanwhile meets
					// TransitionState and is rejected.
					currentState = transitionState;
					fromState = createdState;
					toState = initializedState;
					success = true;
				}
			}

			return success;
		}

		public bool Activate(IDataObject dataObj)
		{
			bool success = false;

			lock (lockObject)
			{
				if (currentState.Activate(dataObj))
				{
					currentState = transitionState;
					fromState = initializedState;
					toState = activatedState;
					success = true;
				}
			}

			return success;
		}

		public bool Deactivate(IDataObject dataObj)
		{
			bool success = false;

			lock (lockObject)
			{
				if (currentState.Deactivate(dataObj))
				{
					currentState = transitionState;
					fromState = activatedState;
					toState = initializedState;
					success = true;
				}
			}

			return success;
		}

		public bool Shutdown(IDataObject dataObj)
		{
			// A shutdown method existing for the following reason:
			// Some components my be forced to shutdown externally, regardless of their toState.
			// Hence, this particular method in addition allows for initiating
			// async shutdown.
			bool success = false;

			// fromState is left unchanged, so a failed shutdown reverts to the state it started
			// from.
			if (currentState.Shutdown(dataObj))
			{
				lock (lockObject)
				{
					currentState = transitionState;
					toState = createdState;
				}

				success = true;
			}

			return success;
		}

		/// <summary>
		/// Returns the target state and passes back the origin; both are equal when no transition
		/// is pending.
		/// </summary>
		public ComponentState GetComponentState(out ComponentState frmState)
		{
			frmState = fromState.GetState();
			return toState.GetState();
		}

		/// <summary>
		/// Completion callback for an initialize started by the manager; false reverts to the
		/// origin state.
		/// </summary>
		public void OnInitialize(bool callSuccess)
		{
			if (callSuccess)
			{
				ChangeState(initializedState);
			}
			else
			{
				// Reset state
				TransitionFailed();
			}
		}

		public void OnActivate(bool callSuccess)
		{
			if (callSuccess)
			{
				ChangeState(activatedState);
			}
			else
			{
				// Reset state
				TransitionFailed();
			}
		}

		public void OnDeactivate(bool callSuccess)
		{
			if (callSuccess)
			{
				ChangeState(initializedState);
			}
			else
			{
				// Reset state
				TransitionFailed();
			}
		}

		public void OnShutdown(bool callSuccess)
		{
			if (callSuccess)
			{
				ChangeState(createdState);
			}
			else
			{
				// Reset state
				TransitionFailed();
			}
		}

		private void ChangeState(State state)
		{
			lock (lockObject)
			{
				fromState = state;
				toState = state;
				currentState = state;
			}
		}

		/// <summary>
		/// Reverts to where the transition began; fromState itself is unchanged.
		/// </summary>
		private void TransitionFailed()
		{
			lock (lockObject)
			{
				currentState = fromState;
				toState = fromState;
			}

		}
	}
}
