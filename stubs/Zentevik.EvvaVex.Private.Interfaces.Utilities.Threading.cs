// Stand-in for the platform assembly that holds namespace Zentevik.EvvaVex.Private.Interfaces.Utilities.Threading:
// only the members this library calls, declared in the shape its callers use.
using System;

namespace Zentevik.EvvaVex.Private.Interfaces.Utilities.Threading
{
    public partial interface IInitQueueLinkedTaskSchedulerNode
    {
    }

    public partial interface ISynchronizeReadWrite
    {
    }

    public partial interface ITask
    {
    }

    public partial interface ITaskData
    {
    }

    public partial interface ITaskDataQueue
    {
    }

    public partial interface ITaskSchedulerNode
    {
    }

}
