// Stand-in for the platform assembly that holds namespace Zentevik.EvvaVex.Private.Interfaces.Utilities.Threading:
// only the members this library calls, declared in the shape its callers use.
using System;
using System.Collections;

namespace Zentevik.EvvaVex.Private.Interfaces.Utilities.Threading
{
    /// <summary>A scheduler node that is initialized linked to the completed queue of a previous node.</summary>
    public partial interface IInitQueueLinkedTaskSchedulerNode
    {
        void Init(ITaskSchedulerNode previousSchedulerNode, ArrayList tasks, bool queueCompletedTaskDatas, bool daemon);

        void Init(ITaskSchedulerNode previousSchedulerNode, ITask task, bool queueCompletedTaskDatas, bool daemon);
    }

    /// <summary>Synchronizes concurrent readers and writers.</summary>
    public partial interface ISynchronizeReadWrite
    {
        void BeginRead();

        void EndRead();

        void BeginWrite();

        void EndWrite();
    }

    /// <summary>A task performed on task datas.</summary>
    public partial interface ITask
    {
        /// <summary>Performs the task on <paramref name="data"/>; false when it failed.</summary>
        bool Perform(ITaskData data);
    }

    /// <summary>The data a task works on.</summary>
    public partial interface ITaskData
    {
        bool Cancelled { get; set; }

        void SetCompleted();

        bool IsCompleted();
    }

    /// <summary>A thread-safe queue of task datas.</summary>
    public partial interface ITaskDataQueue
    {
        /// <summary>The next task data (waits for one), or null when the queue is closed.</summary>
        ITaskData NextQueuedTaskData { get; }

        void QueueTaskData(ITaskData taskData);

        void CancelAll();

        int Size();

        void WaitUntilSizeDropsBelow(int limit);

        void Close();
    }

    /// <summary>A node of a pipeline of task threads.</summary>
    public partial interface ITaskSchedulerNode
    {
        /// <summary>The next completed task data, or null when completed task datas are not queued.</summary>
        ITaskData CompletedTaskData { get; }

        void ScheduleTaskData(ITaskData taskData);

        void CancelAll();

        void WaitUntilScheduledSizeDropsBelow(int limit);

        void StopScheduling();
    }

    /// <summary>A queue of objects.</summary>
    public partial interface IObjectQueue
    {
        ArrayList QueueSnapshot { get; }

        Exception CancelException { get; }

        void Push(object data);

        void PushList(ArrayList objectList);

        object Pop();

        ArrayList PopList(int timeoutInMilliseconds);

        int Size();
    }

    /// <summary>Something that can be suspended and resumed.</summary>
    public partial interface ISuspendable
    {
        void Suspend();

        void Resume();
    }

    /// <summary>Something that can be stopped or cancelled.</summary>
    public partial interface IStoppable
    {
        bool Stopped { get; }

        bool Cancelled { get; }

        void Stop();

        void Cancel();

        void Cancel(Exception e);
    }

}
