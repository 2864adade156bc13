using System;
using System.Collections;
using Zentevik.EvvaVex.Private.Interfaces.Utilities.Threading;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Threading
{
	/// <summary>
	/// Summary description for TaskSchedulerNode.
	/// </summary>
	public class TaskSchedulerNode: ITaskScheduable, ITaskSchedulerNode, IInitQueueLinkedTaskSchedulerNode
	{
		/// <summary>
		/// Nodes can be chained: a node's completed queue becomes the request queue of the next
		/// node.
		/// </summary>
		private TaskDataQueue taskDatasRequestQueue;
		private TaskDataQueue taskDatasCompletedQueue;
		private ArrayList taskThreadPool;
		private TaskSchedulerNode previousNode;
		private TaskSchedulerNode nextNode;

		// keeps track of the task datas that are currently in the processing cycle
		private ArrayList inProcessTaskDatas;

		#region ITaskSchedulerNode Members

		/// <summary>
		/// Next completed task data, or null when completed task datas are not queued.
		/// </summary>
		public virtual ITaskData CompletedTaskData
		{
			get
			{
				ITaskData ctd = null;
				// Null when the node was initialized without queueing completed task datas.
				if(taskDatasCompletedQueue != null)
				{
					ctd = taskDatasCompletedQueue.NextQueuedTaskData;
				}
				return ctd;
			}
		}
		/// <summary>
		/// Initializes the node with a thread for each of the given tasks.
		/// </summary>
		/// <param name="previousSchedulerNode">node whose completed queue feeds this node, or null</param>
		/// <param name="tasks">tasks to run</param>
		/// <param name="queueCompletedTaskDatas">whether completed task datas are queued</param>
		/// <param name="daemon">whether the threads are background threads</param>
		public virtual void Init(ITaskSchedulerNode previousSchedulerNode, ArrayList tasks, bool queueCompletedTaskDatas, bool daemon)
		{
			InitSchedulerNode((TaskSchedulerNode)previousSchedulerNode, tasks,queueCompletedTaskDatas, daemon);
		}

		/// <summary>
		/// Initializes the node with a thread for the given task.
		/// </summary>
		/// <param name="previousSchedulerNode">node whose completed queue feeds this node, or null</param>
		/// <param name="task">task to run</param>
		/// <param name="queueCompletedTaskDatas">whether completed task datas are queued</param>
		/// <param name="daemon">whether the thread is a background thread</param>
		public virtual void Init(ITaskSchedulerNode previousSchedulerNode, ITask task, bool queueCompletedTaskDatas, bool daemon)
		{
			ArrayList tasks = new ArrayList(10);
			// A null task gives a node with no threads.
			if(task != null)
			{
				tasks.Add(task);
			}
			InitSchedulerNode((TaskSchedulerNode)previousSchedulerNode, tasks, queueCompletedTaskDatas, daemon);
		}

		private void InitSchedulerNode(TaskSchedulerNode previousSchedulerNode, ArrayList tasks, bool queueCompletedTaskDatas, bool daemon)
		{
			inProcessTaskDatas = new ArrayList(10);

			if (previousSchedulerNode != null)
			{
				// This node reads from the previous node's completed queue, so that node must have
				// been initialized with queueCompletedTaskDatas set, or this throws
				// ArgumentException.
				taskDatasRequestQueue = previousSchedulerNode.taskDatasCompletedQueue;
				if (taskDatasRequestQueue == null)
				{
					const string message = "Previous scheduler node must have an outgoing queue";
					throw new ArgumentException(message);
				}
				previousNode = previousSchedulerNode;
				// Linked both ways so CancelAll can walk the chain in both directions.
				previousSchedulerNode.nextNode = this;
			}
			else
			{
				taskDatasRequestQueue = new TaskDataQueue();
			}
			if (queueCompletedTaskDatas)
			{
				taskDatasCompletedQueue = new TaskDataQueue();
			}
			taskThreadPool = new ArrayList(10);
			for(int i = 0; i < tasks.Count; ++i)
			{
				ITask task = (ITask)tasks[i];
				TaskThread taskThread = new TaskThread(task, this);
				taskThreadPool.Add(taskThread);
				// With daemon false these are foreground threads, which keep the process running
				// until they end.
				taskThread.InternalThread.IsBackground = daemon;
				taskThread.Start();
			}
		}
		/// <summary>
		/// Queues a task data for processing.
		/// </summary>
		/// <param name="taskData">task data to process</param>
		public virtual void ScheduleTaskData(ITaskData taskData)
		{
			// Null task datas are ignored.
			if(taskData != null)
				taskDatasRequestQueue.QueueTaskData(taskData);
		}
		/// <summary>
		/// Takes the next scheduled task data and marks it as in process.
		/// </summary>
		/// <returns>the next task data, or null</returns>
		public virtual ITaskData GetScheduledTaskData()
		{
			ITaskData td = null;
			// Dequeue and in-process registration share the lock that CancelAll takes, so at
			// cancellation a task data is either still queued or already listed here.
			lock (taskDatasRequestQueue)
			{
				td = taskDatasRequestQueue.NextQueuedTaskData;
				if(td != null)
				{
					lock(inProcessTaskDatas.SyncRoot)
					{
						inProcessTaskDatas.Add(td);
					}
				}
			}
			return td;
		}
		/// <summary>
		/// Registers a task data as completed.
		/// </summary>
		/// <param name="taskData">the completed task data</param>
		public virtual void RegistrateTaskDataCompleted(ITaskData taskData)
		{
			if(taskData == null)
				return;

			// Without a completed queue this node is the end of the chain and marks the task data
			// completed itself; otherwise the next node or a reader of CompletedTaskData takes it
			// on.
			if (taskDatasCompletedQueue != null)
			{
				lock (taskDatasCompletedQueue)
				{
					taskDatasCompletedQueue.QueueTaskData(taskData);
				}
			} 
			else
			{
				taskData.SetCompleted();
			}
			
			lock(inProcessTaskDatas.SyncRoot)
			{
				inProcessTaskDatas.Remove(taskData);
			}
		}

		/// <summary>
		/// Cancels all task datas in this node and the linked nodes.
		/// </summary>
		public virtual void CancelAll()
		{
			CancelAll(true, true);
		}

		/// <summary>
		/// The flags fix the direction of the walk: earlier nodes are only walked backwards and
		/// later ones only forwards, so the walk never turns back and every node is visited once.
		/// </summary>
		private void CancelAll(bool backwards, bool forward)
		{
			if(backwards && previousNode != null)
			{
				previousNode.CancelAll(true, false);
			}
			lock(taskDatasRequestQueue)
			{
				taskDatasRequestQueue.CancelAll();
				
				lock(inProcessTaskDatas.SyncRoot)
				{
					for(int i = 0; i < inProcessTaskDatas.Count;++i)
					{
						ITaskData td = (ITaskData)inProcessTaskDatas[i];
						if(td != null)
						{
							td.Cancelled = true;
						}
					}
				}
			}
			if(forward && nextNode != null)
			{
				nextNode.CancelAll(false, true);
			}

			// Wakes this node's threads if they are blocked in a wait; TaskThread treats the
			// interrupt as a cue to fetch the next task data.
			InterruptScheduling();
		}

		/// <summary>
		/// Blocks until the number of scheduled task datas drops below the limit.
		/// </summary>
		/// <param name="limit">the size limit</param>
		public virtual void WaitUntilScheduledSizeDropsBelow(int limit)
		{
			taskDatasRequestQueue.WaitUntilSizeDropsBelow(limit);
		}

		/// <summary>
		/// Stops the task threads and closes the queues.
		/// </summary>
		public virtual void StopScheduling()
		{
			lock(taskThreadPool.SyncRoot)
			{
				// Stops are only requested; this method does not wait for the threads to end.
				for(int i = taskThreadPool.Count; i > 0; --i)
				{
					TaskThread taskThread = (TaskThread)taskThreadPool[i - 1];
					if(taskThread != null)
					{
						taskThread.StopRequested();
					}
				}
				taskThreadPool.Clear();
			}
			lock(taskDatasRequestQueue)
			{
				if(taskDatasRequestQueue != null)
				{
					taskDatasRequestQueue.Close();
				}
				if(taskDatasCompletedQueue != null)
				{
					taskDatasCompletedQueue.Close();
				}
				if(inProcessTaskDatas != null)
				{
					inProcessTaskDatas.Clear();
				}
			}
		}

		private void InterruptScheduling()
		{
			lock(taskThreadPool.SyncRoot)
			{
				for(int i = taskThreadPool.Count; i > 0; --i)
				{
					TaskThread taskThread = (TaskThread)taskThreadPool[i - 1];
					if(taskThread != null)
					{
						taskThread.InternalThread.Interrupt();
					}
				}
			}
		}

		#endregion
	}
}
