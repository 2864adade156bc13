/*
 * Drives a component through created, initialized and activated states by forwarding each
 * lifecycle call to the current state object. It moves to the next state only when the returned
 * data object reports success. The three state objects are built once around the same component
 * implementation and reused, and a new manager starts in the created state. Initialize and
 * Deactivate lead to the initialized state, Activate to the activated state and Shutdown back to
 * created.
 */
namespace Zentevik.EvvaVex.Private.Base.Utilities.CCStateManager.Synchronous {
    using Zentevik.EvvaVex.Public.Interfaces.Services.ComponentControl;
    using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
    using Zentevik.EvvaVex.Private.Base.Utilities.DataAccess;

    public class StateManager {
        /// <summary>
        /// Parameter id read from each returned data object; its UInt16 value must equal 1 for a
        /// transition to take effect.
        /// </summary>
        private const uint SuccessStatusParameter = 1073827841u;

        private State currentState;
        private ComponentControlImpl impl;
        private readonly CreatedState createdState;

        private readonly InitializedState initializedState;

        private readonly ActivatedState activatedState;

        public StateManager(ComponentControlImpl ccimpl) {
            this.impl = ccimpl;
            this.createdState = new CreatedState(this.impl);
            this.initializedState = new InitializedState(this.impl);
            this.activatedState = new ActivatedState(this.impl);
            this.currentState = createdState;
        }

        public IDataObject Initialize(IDataObject dataObj) {
            IDataObject returnData = this.currentState.Initialize(dataObj);
            // Any other value leaves the current state as it was, but the data object is still
            // returned so the caller can inspect the result.
            bool status = DAIUtil.GetUInt16Value(returnData, SuccessStatusParameter) == 1;
            if (status) {
                ChangeState(this.initializedState);
            }
            return returnData;
        }

        public IDataObject Activate(IDataObject dataObj) {
            IDataObject returnData = this.currentState.Activate(dataObj);
            bool status = DAIUtil.GetUInt16Value(returnData, SuccessStatusParameter) == 1;
            if (status) {
                ChangeState(this.activatedState);
            }
            return returnData;
        }

        public IDataObject Deactivate(IDataObject dataObj) {
            IDataObject returnData = this.currentState.Deactivate(dataObj);
            bool status = DAIUtil.GetUInt16Value(returnData, SuccessStatusParameter) == 1;
            if (status) {
                ChangeState(this.initializedState);
            }
            return returnData;
        }

        public IDataObject Shutdown(IDataObject dataObj) {
            IDataObject returnData = this.currentState.Shutdown(dataObj);
            bool status = DAIUtil.GetUInt16Value(returnData, SuccessStatusParameter) == 1;
            if (status) {
                ChangeState(this.createdState);
            }
            return returnData;
        }

        public ComponentState GetComponentState() {
            return currentState.GetState();
        }

        private void ChangeState(State state) {
            lock (this) {
                currentState = state;
            }
        }
    }
}
