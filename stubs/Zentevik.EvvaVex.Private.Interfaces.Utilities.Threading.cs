// Stand-in for the platform assembly that holds namespace Zentevik.EvvaVex.Private.Interfaces.Utilities.Threading:
// only the members this library calls, declared in the shape its callers use.
using System;

namespace Zentevik.EvvaVex.Private.Interfaces.Utilities.Threading
{
    /// <summary>A scheduler node that is initialized linked to the completed queue of a previous node.</summary>
    public partial interface IInitQueueLinkedTaskSchedulerNode
    {
    }

    /// <summary>Synchronizes concurrent readers and writers.</summary>
    public partial interface ISynchronizeReadWrite
    {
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
    }

    /// <summary>A thread-safe queue of task datas.</summary>
    public partial interface ITaskDataQueue
    {
    }

    /// <summary>A node of a pipeline of task threads.</summary>
    public partial interface ITaskSchedulerNode
    {
    }

    /// <summary>A queue of objects.</summary>
    public partial interface IObjectQueue
    {
    }

    /// <summary>Something that can be suspended and resumed.</summary>
    public partial interface ISuspendable
    {
    }

    /// <summary>Something that can be stopped or cancelled.</summary>
    public partial interface IStoppable
    {
    }

}
