/*
 * Checks two state managers that move a component between CREATED, INITIALIZED and ACTIVATED. The
 * asynchronous manager starts the component's work, and the component reports its outcome back
 * through the manager's On callbacks. A success moves to the next state, a failure leaves the
 * state as it was, and requests made while a transition is running are refused. The synchronous
 * manager calls the component directly and answers every request with a result data object. It
 * refuses any request not allowed in the current state without calling the component.
 */
using System.Threading;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.CCStateManager;
using Zentevik.EvvaVex.Private.Base.Utilities.CCStateManager.Asynchronous;
using Zentevik.EvvaVex.Private.Base.Utilities.DataAccess;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.Services.ComponentControl;
using Sync = Zentevik.EvvaVex.Private.Base.Utilities.CCStateManager.Synchronous;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class StateManagerTests
    {
        /// <summary>A component whose work reports the outcome it is told to through the state manager's callbacks.</summary>
        private sealed class Component : ComponentControlImpl
        {
            /// <summary>
            /// Decides whether the next callback reports success or failure.
            /// </summary>
            public bool Succeeds = true;
            /// <summary>
            /// Set after each callback so the test can wait for work the manager runs apart from
            /// the caller.
            /// </summary>
            public readonly AutoResetEvent Done = new AutoResetEvent(false);
            /// <summary>
            /// When set, Initialize waits on it for up to 10 seconds before reporting, which holds
            /// the transition open.
            /// </summary>
            public WaitHandle Gate;
            public override string ComponentName => "test component";
            /// <summary>
            /// The manager is told of the outcome before Done is set, so the state is settled by
            /// the time the test wakes.
            /// </summary>
            public override void Initialize(object dataObj) { Gate?.WaitOne(10000); StateMgr.OnInitialize(Succeeds); Done.Set(); }
            public override void Activate(object dataObj) { StateMgr.OnActivate(Succeeds); Done.Set(); }
            public override void Deactivate(object dataObj) { StateMgr.OnDeactivate(Succeeds); Done.Set(); }
            public override void Shutdown(object dataObj) { StateMgr.OnShutdown(Succeeds); Done.Set(); }
        }

        [Fact]
        public void Asynchronous_MovesThroughTheStatesAsTheWorkReportsAndFallsBackWhenItFails()
        {
            var component = new Component();
            var manager = new StateManager(component);
            // The component needs the manager to report back, so it is wired up after both exist.
            component.StateMgr = manager;

            // Runs one request with a chosen outcome. The request must be accepted and the work
            // must finish within 10 seconds. Afterwards, the state returned by GetComponentState
            // and the one from its out parameter must agree, showing no transition is still
            // pending.
            ComponentState State(bool succeeds, System.Func<bool> call)
            {
                component.Succeeds = succeeds;
                Assert.True(call());
                Assert.True(component.Done.WaitOne(10000));
                ComponentState to = manager.GetComponentState(out ComponentState from);
                Assert.Equal(from, to);
                return to;
            }

            Assert.Equal(ComponentState.INITIALIZED, State(true, () => manager.Initialize(null)));
            // A failed activation leaves the component INITIALIZED.
            Assert.Equal(ComponentState.INITIALIZED, State(false, () => manager.Activate(null)));
            Assert.Equal(ComponentState.ACTIVATED, State(true, () => manager.Activate(null)));
            Assert.Equal(ComponentState.INITIALIZED, State(true, () => manager.Deactivate(null)));
            // Shutdown from INITIALIZED returns the component to CREATED.
            Assert.Equal(ComponentState.CREATED, State(true, () => manager.Shutdown(null)));
        }
    
        [Fact]
        public void Asynchronous_RefusesRequestsWhileATransitionRuns()
        {
            var component = new Component();
            var manager = new StateManager(component);
            component.StateMgr = manager;
            // The gate keeps Initialize blocked, so the following requests arrive while the
            // transition is running.
            var gate = new ManualResetEvent(false);
            component.Gate = gate;

            Assert.True(manager.Initialize(null));
            // the initialization is still running: every other request is refused
            Assert.False(manager.Activate(null));
            // Even a repeat of the running request is refused.
            Assert.False(manager.Initialize(null));
            Assert.False(manager.Deactivate(null));
            // Releasing the gate lets the initialization finish and report success.
            gate.Set();
            Assert.True(component.Done.WaitOne(10000));
            Assert.Equal(ComponentState.INITIALIZED, manager.GetComponentState(out ComponentState _));
        }

        /// <summary>A synchronous component whose work succeeds or fails as it is told, counting its calls.</summary>
        private sealed class SyncComponent : Sync.ComponentControlImpl
        {
            public bool Succeeds = true;
            /// <summary>
            /// Counts each call that reaches the component.
            /// </summary>
            public int Calls;
            public override string ComponentName => "sync component";
            /// <summary>
            /// A success gives indicator 1 and a message ending in ' done', and a failure gives 0
            /// and ' failed'. The component name goes in as the source.
            /// </summary>
            private IDataObject Result(string what) => CCUtil.CreateCompCntrlResultDO((ushort)(Succeeds ? 1 : 0), what + (Succeeds ? " done" : " failed"), ComponentName);
            public override IDataObject Initialize(IDataObject dataObj) { Calls++; return Result("initialize"); }
            public override IDataObject Activate(IDataObject dataObj) { Calls++; return Result("activate"); }
            public override IDataObject Deactivate(IDataObject dataObj) { Calls++; return Result("deactivate"); }
            public override IDataObject Shutdown(IDataObject dataObj) { Calls++; return Result("shutdown"); }
        }

        [Fact]
        public void Synchronous_AllowsOnlyTheNextStepAndAnswersEachRequestWithAResult()
        {
            var component = new SyncComponent();
            // No back reference is set here, because results come back as return values.
            var manager = new Sync.StateManager(component);

            // (completion indicator, message, source) of a result, and the state after it
            string Step(bool succeeds, System.Func<IDataObject> call)
            {
                component.Succeeds = succeeds;
                IDataObject result = call();
                Assert.Equal("ComponentControlResult", result.Type);
                // Refused requests also name the component as the source.
                Assert.Equal("sync component", DAIUtil.GetStringValue(result, 0x40015003));
                return DAIUtil.GetUInt16Value(result, 0x40015001) + " " + DAIUtil.GetStringValue(result, 0x40015002) + " -> " + manager.GetComponentState();
            }

            // A refusal has indicator 0 and a manager-built message naming the request and the
            // current state, and the state does not move.
            Assert.Equal("0 Activate is not allowed in state CREATED. -> CREATED", Step(true, () => manager.Activate(null)));
            Assert.Equal("1 initialize done -> INITIALIZED", Step(true, () => manager.Initialize(null)));
            Assert.Equal("0 Initialize is not allowed in state INITIALIZED. -> INITIALIZED", Step(true, () => manager.Initialize(null)));
            // A failure reported by the component keeps the state, as it does in the asynchronous
            // manager.
            Assert.Equal("0 activate failed -> INITIALIZED", Step(false, () => manager.Activate(null)));
            Assert.Equal("1 activate done -> ACTIVATED", Step(true, () => manager.Activate(null)));
            Assert.Equal("1 deactivate done -> INITIALIZED", Step(true, () => manager.Deactivate(null)));
            // Deactivate is accepted only from ACTIVATED.
            Assert.Equal("0 Deactivate is not allowed in state INITIALIZED. -> INITIALIZED", Step(true, () => manager.Deactivate(null)));
            // This is the fifth call to reach the component: four successes plus the failed
            // activation, with the three refusals not counted.
            Assert.Equal("1 shutdown done -> CREATED", Step(true, () => manager.Shutdown(null)));
            // the refused requests never reached the component
            Assert.Equal(5, component.Calls);
        }
    }
}
