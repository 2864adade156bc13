/*
 * Drives TaskSchedulerNode on its own and chained to a second node. Step appends its tag and
 * whether it runs on a thread named TaskThread-, so each trace shows both the order of steps and
 * where they ran. Gated blocks until released and then reports failure. A two-node pipeline passes
 * every item through both steps and hands them out at the last node in scheduling order. A failing
 * task cancels all scheduled data, and the items waiting behind it complete without being
 * performed.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Threading;
using Zentevik.EvvaVex.Private.Interfaces.Utilities.Threading;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class TaskSchedulerNodeTests
    {
        private sealed class Item : AbstractTaskData
        {
            public int Id;
            public string Trace = "";
        }

        private sealed class Step : ITask
        {
            private readonly string tag;
            public Step(string tag)
            {
                this.tag = tag;
            }
            public bool Perform(ITaskData data)
            {
                ((Item)data).Trace += tag + Thread.CurrentThread.Name.StartsWith("TaskThread-") + ";";
                return true;
            }
        }

        private sealed class Gated : ITask
        {
            public readonly ManualResetEvent Gate = new ManualResetEvent(false);
            public readonly List<int> Performed = new List<int>();
            public bool Perform(ITaskData data)
            {
                Gate.WaitOne();
                Performed.Add(((Item)data).Id);
                // Returning false reports failure, which makes the node cancel every scheduled
                // item.
                return false;
            }
        }

        [Fact]
        public void Pipeline_PassesEachScheduledDataThroughEveryNodeInOrder()
        {
            var first = new TaskSchedulerNode();
            first.Init(null, new Step("a"), true, true);
            var last = new TaskSchedulerNode();
            // The first node is passed as the predecessor, and here the tasks are given as an
            // ArrayList.
            last.Init(first, new ArrayList { new Step("b") }, true, true);

            var items = new[] { new Item { Id = 1 }, new Item { Id = 2 }, new Item { Id = 3 } };
            foreach (Item item in items)
            {
                first.ScheduleTaskData(item);
            }
            foreach (Item item in items)
            {
                // Each read returns the next completed item in the order the items were scheduled.
                Assert.Same(item, last.CompletedTaskData);
                Assert.Equal("aTrue;bTrue;", item.Trace);
            }

            first.StopScheduling();
            last.StopScheduling();
            // After both nodes stop, CompletedTaskData gives null.
            Assert.Null(last.CompletedTaskData);
        }

        [Fact]
        public void FailingTask_CancelsAllDataAndTheWaitingOnesCompleteWithoutBeingPerformed()
        {
            var task = new Gated();
            var node = new TaskSchedulerNode();
            node.Init(null, task, false, true);
            var items = new[] { new Item { Id = 1 }, new Item { Id = 2 }, new Item { Id = 3 } };
            foreach (Item item in items)
            {
                node.ScheduleTaskData(item);
            }
            // Item 1 is held at the gate: within a second, nothing has been performed and it has
            // not completed.
            Assert.True(SpinWait.SpinUntil(() => task.Performed.Count == 0 && !items[0].IsCompleted(), 1000));
            // Opening the gate lets item 1 be performed. Its false result cancels all three items,
            // so Performed ends as {1}.
            task.Gate.Set();
            node.WaitUntilScheduledSizeDropsBelow(1);

            // The spin waits up to five seconds for the last cancelled item to complete.
            Assert.True(SpinWait.SpinUntil(() => items[2].IsCompleted(), 5000));
            Assert.Equal(new[] { 1 }, task.Performed);
            Assert.True(items[0].Cancelled && items[1].Cancelled && items[2].Cancelled);
            Assert.True(items[0].IsCompleted() && items[1].IsCompleted());
            node.StopScheduling();
        }
    }
}
