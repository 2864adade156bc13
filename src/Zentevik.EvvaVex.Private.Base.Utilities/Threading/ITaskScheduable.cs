using Zentevik.EvvaVex.Private.Interfaces.Utilities.Threading;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Threading
{
    /// <summary>
    /// Interface for geting the task
    /// </summary>
    public interface ITaskScheduable
    {
        /// <summary>
        /// Get the scheduled task data
        /// </summary>
        /// <returns>task data</returns>
        ITaskData GetScheduledTaskData();

        /// <summary>
        /// Register the task as complete
        /// </summary>
        /// <param name="taskData">task data contians information of completed task</param>
        void RegistrateTaskDataCompleted(ITaskData taskData);

        /// <summary>
        /// Cancels the task
        /// </summary>
        void CancelAll();
    }
}
