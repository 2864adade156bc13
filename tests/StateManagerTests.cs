using System.Threading;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.CCStateManager.Asynchronous;
using Zentevik.EvvaVex.Public.Interfaces.Services.ComponentControl;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class StateManagerTests
    {
        /// <summary>A component whose work reports the outcome it is told to through the state manager's callbacks.</summary>
        private sealed class Component : ComponentControlImpl
        {
            public bool Succeeds = true;
            public readonly AutoResetEvent Done = new AutoResetEvent(false);
            public override string ComponentName => "test component";
            public override void Initialize(object dataObj) { StateMgr.OnInitialize(Succeeds); Done.Set(); }
            public override void Activate(object dataObj) { StateMgr.OnActivate(Succeeds); Done.Set(); }
            public override void Deactivate(object dataObj) { StateMgr.OnDeactivate(Succeeds); Done.Set(); }
            public override void Shutdown(object dataObj) { StateMgr.OnShutdown(Succeeds); Done.Set(); }
        }

        [Fact]
        public void Asynchronous_MovesThroughTheStatesAsTheWorkReportsAndFallsBackWhenItFails()
        {
            var component = new Component();
            var manager = new StateManager(component);
            component.StateMgr = manager;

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
            Assert.Equal(ComponentState.INITIALIZED, State(false, () => manager.Activate(null)));
            Assert.Equal(ComponentState.ACTIVATED, State(true, () => manager.Activate(null)));
            Assert.Equal(ComponentState.INITIALIZED, State(true, () => manager.Deactivate(null)));
            Assert.Equal(ComponentState.CREATED, State(true, () => manager.Shutdown(null)));
        }
    }
}
