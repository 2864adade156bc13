using System;
using System.Threading;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;
using Zentevik.EvvaVex.Private.Base.Utilities.BootStrapping;
using Zentevik.EvvaVex.Public.Exceptions;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Threading
{
	internal static class MyTrace
	{
		internal static void MethodEntry(string msg)
		{}
		internal static void MethodExit(string msg)
		{}
		internal static void Error(string msg)
		{}
		internal static void Info(string msg)
		{}
	}
	/// <summary>
	/// This is a basic class to carry a task delegate, it's parameters, failure handler
	/// routine for the eventlistener.
	/// </summary>
	internal class TargetInfo
	{
		internal readonly FaultyClientsHandler failureCallbackMethod;
		internal readonly System.Delegate Target;
		internal readonly object[] Args;

		internal TargetInfo(FaultyClientsHandler callbackMethod, System.Delegate d, object[] args)
		{
			failureCallbackMethod = callbackMethod;
			Target = d;
			Args = args;
		}
	}
	/// <summary>
	/// Helper class part of Observer pattern to help "publisher" to manage the publisher
	/// and keep the subscribers information.
	/// All the subscribers get separate queues to post the events.
	/// </summary>
	public class EventsHelper : MarshalByRefObject
	{
		private Dictionary<Delegate, ActiveQueue> mapListenerVsActiveEventsQueue = new Dictionary<Delegate, ActiveQueue>();
		private Int32 parameterCount = -1;
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="parameterCount">By specifying this parameter to EventsHelper we are actually 
		/// blocking the delegates being added with different paramter list.
		/// This will help from crashing because of dynamic invoke.</param>
		public EventsHelper(Int32 parameterCount)
		{
			this.parameterCount = parameterCount;
		}
		/// <summary>
		/// To explicitly dispose any object which is derived from EventsHelper
		/// </summary>
		public void Dispose()
		{
			mapListenerVsActiveEventsQueue.Clear();
		}

		/// <summary>
		/// Subscribers can subscribe the required events by calling this method.
		/// It stores them in hashtable against handler routine.
		/// For each of the effected client a separate queue gets created and any subsequent calls to the 
		/// client callback routine gets added to the same queue as the older ones haven't yet been handled 
		/// by the client.
		/// To prevent unnecessary queue getting created for the same client only one queue gets created if an 
		/// existing client calls subscribes again. The newly passed handler overwrites the older one in
		/// the hashtable.
		/// </summary>
		/// <param name="subscriber">This should be subscribers callback function with having the exact signature
		/// as stored while subscriber initially subscribed the event.</param>
		public void AddSubscriber(Delegate subscriber)
		{
			MyTrace.MethodEntry("EventsHelper::AddSubscriber");
            lock (mapListenerVsActiveEventsQueue)
			{
				mapListenerVsActiveEventsQueue[subscriber] = new ActiveQueue();
			}
			MyTrace.MethodExit("EventsHelper::AddSubscriber");
		}

		/// <summary>
		/// This will remove the respective queue created for the client who calls unsubscribe.
		/// </summary>
		/// <param name="subscriber">THis needs to be the same as with which AddSubscriber was called.
		/// Any kind of mismatch in object reference, or object state (subscribing the event subtleties like passing some kind
		/// of flags etc ) will result into calls not getting processed for events.
		/// </param>
		public void RemoveSubscriber(Delegate subscriber)
		{
			MyTrace.MethodEntry("EventsHelper::RemoveSubscriber");
            lock (mapListenerVsActiveEventsQueue)
			{
				if (mapListenerVsActiveEventsQueue.ContainsKey(subscriber))
				{
					// User explicitly called Unsubscribe
					mapListenerVsActiveEventsQueue.Remove(subscriber);
				}
				else
				{
					MyTrace.Info("Subscriber not present in the list");
				}
			}

			MyTrace.MethodExit("EventsHelper::RemoveSubscriber");
		}

		/// <summary>
		/// Internally it will create the CLR task for each of the clients and pipe the call to 
		/// their respective queues.
		/// It will actually start the actual thread only if the client has been idle,
		/// if client is not idle it will just add the event to the queue this will prevent
		/// thread explosion if target is not able to respond for a long time.
		/// </summary>
		/// <param name="eventData">Client will call this with the parameters it has been called back with.</param>
		public void FireAndForget(params object[] eventData)
		{
			MyTrace.MethodEntry("EventsHelper::FireEvent");
            lock (mapListenerVsActiveEventsQueue)
			{
				foreach (KeyValuePair<Delegate, ActiveQueue> entry in mapListenerVsActiveEventsQueue)
				{
					Delegate eventHandler = entry.Key;
					ActiveQueue pcq = entry.Value;

					pcq.FireAndForget(new TargetInfo(new FaultyClientsHandler(RemoveSubscriber), eventHandler, eventData));

				}
			}
			MyTrace.MethodExit("EventsHelper::FireEvent");
		}
	}

	// Private class which is per client based object. This will help to keep independant queue for the Listener thread
	// Eg: Even if the Publisher is posting 10 events to all subscribers. There is no deadlock / problem in terms of
	// exploding the number of threads if some or one/few of them is not able to obtain CPU or is not able to respond back
	// with the event in time.
	// Also only one ds_thread will be created per client in such cases only. Other threads will keep their Events in the queue
	// so that as and when the CPU gets the cycles it will obtain all the events which has been delivered so far.
	// This is pure fire and forget.
	// Once the client processes all the events from it's own queue will stop the ds_thread and will exit from the thread.

	internal class ActiveQueue
	{
		// Worked to disable multiple worker threads for a client
		// Only one thread per client will serve the both 
		// queues.
		private bool WorkerActive;

		private Queue<TargetInfo> dataQueue = new Queue<TargetInfo>();

		internal void FireAndForget(TargetInfo targetInfo)
		{
			MyTrace.MethodEntry("PerClient FireEvent");
            lock (dataQueue)
			{
				dataQueue.Enqueue(targetInfo);
				
				// if no worker thread is running.. Get one rolling.
				if (!IsWorkerActive)
				{
					IsWorkerActive = true;
					ThreadUtil.StartInThreadPool(new System.Threading.WaitCallback(DynamicInvokeShim));
				}
			}
			MyTrace.MethodExit("PerClient FireEvent");
		}

		bool IsWorkerActive
		{
			get
			{
                lock (this)
                {
                    return WorkerActive;
                }
			}
			set
			{
                lock (this)
                {
                    WorkerActive = value;
                }
			}
		}

		TargetInfo GetDataFromQueue()
		{
            lock (dataQueue)
			{
				if (dataQueue.Count > 0)
				{
					return dataQueue.Dequeue();
				}
				else
				{
					IsWorkerActive = false;
					return null;
				}
			}
		}

		private void DynamicInvokeShim(object obj)
		{
			MyTrace.MethodEntry("PerClient DynamicInvokeShim");
			TargetInfo targetInfo = null;
			try
			{
				while (true)
				{
					targetInfo = GetDataFromQueue();
					if (targetInfo == null)
						break;
					Delegate target = targetInfo.Target;
					try
					{
						if (targetInfo.Args == null)
						{
							target.DynamicInvoke(new Object[] { null });
						}
						else
						{
							target.DynamicInvoke(targetInfo.Args);
						}
					}
					catch (Exception ex1)
					{
						String reason = ex1.Message;
						if (String.IsNullOrEmpty(reason)) reason = "Unknown Exception";
						MyTrace.Error("Unable to reach event listener. Unsubscribe will be called now - " + reason);
						// If the client is not reachable, remove the subscriber for relevant event
						if (targetInfo.failureCallbackMethod != null)
						{
							targetInfo.failureCallbackMethod(targetInfo.Target);
						}
					}
				}
			}
			catch (Exception ex2)
			{
				String reason = ex2.Message;
				if (String.IsNullOrEmpty(reason)) reason = "Unknown Exception";
				MyTrace.Error("Unable to reach event listener. Unsubscribe will be called now - " + reason);
				// If the client is not reachable, remove the subscriber for relevant event
				if (targetInfo.failureCallbackMethod != null)
				{
					targetInfo.failureCallbackMethod(targetInfo.Target);
				}
			}
			MyTrace.MethodExit("PerClient DynamicInvokeShim");
		}
	}

	// -----------------------------------------------------------------------
	// InvokeOnThread
	// -----------------------------------------------------------------------
	/// <summary>
	/// This class puts into relief the awkwardness of events and GUI under MIP.
	/// As invoking GUI operations from an incorrect thread typically causes the Windows 
	/// kernel to fail, a client with GUI must handle its own events.  
	/// InvokeOnThread services this need.  Applications typically begin their 
	/// dispatch thread by calling InvokeCommon with a delegate method.  
	/// Subsequently, if the GUI must be handled, the application first 
	/// checks InvokeRequriedCommon, and then queues a method that should 
	/// be executed on the given thread by invoking InvokeCommonThread with 
	/// the delegate and a parameter async.
	/// </summary>
	/// <h2>Other notes</h2>
	/// <para> This class might be useful for clients writing GUI applications that
	/// do not already have a mechanism for single-threaded GUI access. </para>
	public sealed class InvokeOnThread : IDisposable
	{
		/// <summary>
		/// This is the thread on which DoWork runs.  Within DoWork,
		/// requests are removed from the queue and executed one at a time.
		/// </summary>
		private Thread runner;

		/// <summary>
		/// The common per-process InvokeOnThread object.
		/// </summary>
		private static InvokeOnThread commonThread;

		/// <summary>
		/// All requests are placed into this synchronized queue.  Requests are
		/// removed from here as they are processed.
		/// </summary>
		private Queue<Request> requests = new Queue<Request>(100);

		/// <summary>
		/// If <see langword="true "/>, the invoke thread is running.  Once this value
		/// becomes <see langword="false "/>, the invoke ends.
		/// </summary>
		private bool running = true;

		/// <summary>
		/// Constructs an InvokeOnThread.
		/// </summary>
		private InvokeOnThread()
		{
			SetupRunThread( "InvokeOnThread-common" );
		}

		/// <summary>
		/// Constructs an InvokeOnThread.
		/// </summary>
		/// <param name="threadNamePostfix">the name postfix for the thread.</param> 
		public InvokeOnThread(string threadNamePostfix)
		{
			SetupRunThread(System.String.Format("InvokeOnThread-{0}",threadNamePostfix));
		}

		/// <summary>
		/// <value>
		/// This is a static version of the instance property InvokeRequiredCommon
		/// </value>
		/// </summary>
		public static bool InvokeRequiredCommonThread
		{
			get
			{
				return commonThread == null ||  System.Threading.Thread.CurrentThread != commonThread.runner;
			}
		}

		/// <summary>
		/// Queues <paramref name="method"/> to be called on a shared
		/// <i>invoke </i> thread with the optional <paramref name="args"/>.
		/// </summary>
		/// <param name="method"> A delegate to be called on the invoke thread.</param>
		/// <param name="args">
		/// The (optional) argument list for <paramref name="method"/>.
		/// </param>
		/// <remarks>
		/// <h2> Thread Safety </h2>
		/// If you call BeginInvokeCommon once, the method will be executed once.
		/// If you call it twice, the method will be executed twice.  This method
		/// does not determine if the method parameter is already pending
		/// executing.
		/// <par> 
		/// On the first call to BeginInvokeCommon, it will cause the 
		/// invoke thread to start.  This method is shared between all
		/// contexts.  If separate instances of an InvokeOnThread are desired,
		/// use the instance methods instead.
		/// </par>
		/// <h2> Remarks </h2>
		/// The invoke thread drives the queue of actions that must occur
		/// during the GUI message loop.  Normally, a Application.Run would 
		/// be the first operation that occurred on this thread.  
		/// <par>
		/// An example of how this might be called would be to call it with 
		/// a delegate that triggers a Application.Run for a form that must
		/// be displayed on the invoke thread in response an event that may
		/// not be on the invoke thread.
		/// </par>
		/// </remarks>
		public static void BeginInvokeCommonThread(System.Delegate method, params object[] args)
		{
			if(commonThread == null)
			{
				lock(typeof(InvokeOnThread))
				{
					if(commonThread == null)
					{
						commonThread = new InvokeOnThread();
					}
				}
			}
			commonThread.BeginInvoke(method, args);
		}
		private static Dictionary<string, InvokeOnThread> globalNamedThreads = new Dictionary<string, InvokeOnThread>(5);

		/// <summary>
		/// Gets the named common thread. If this is the first invocation of this method
		/// for the given name a new InvokeOnThread will be created. Each subsequent invocation
		/// will return the same InvokeOnThread for the given name.
		/// </summary>
		/// <param name="name">The name of the common thread.</param>
		/// <returns>A common InvokeOnThread for the given name</returns>
		/// <exception cref="System.ArgumentNullException">Thrown when name equals null</exception>
		public static InvokeOnThread GetNamedCommonThread(string name)
		{
			InvokeOnThread result = null;
			bool found;
			
			if (name == null)
			{
				throw new ArgumentNullException("Name can not be null");
			}

			lock (globalNamedThreads)
			{
				found = globalNamedThreads.TryGetValue(name, out result);
			}

			if (!found)
			{
				lock (globalNamedThreads)
				{
					// Double check with lock.
					if (!globalNamedThreads.TryGetValue(name, out result))
					{
						result = new InvokeOnThread(name);
						globalNamedThreads.Add(name, result);
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Indicates whether the caller calls <see cref="BeginInvoke"/> or 
		/// its method invocation directly.  If the returned value is 
		/// <see langword="true"/>, then the caller must <see langword="BeginInvoke"/>.  
		/// Otherwise, <i>this </i> instance has not yet begun.
		/// </summary>
		/// <value>
		/// <see langword="true"/> if <see langword="BeginInvoke"/> must be 
		/// called; otherwise <see langword="false"/>. 
		/// </value>
		/// <remarks>
		/// The value of this property should never be confused with the 
		/// report of <see langword="Thread.CurrentThread.IsBackground"/>.
		/// </remarks>
		public bool InvokeRequired
		{
			get
			{
				return System.Threading.Thread.CurrentThread != runner;
			}
		}

		/// <summary>
		/// Queues <paramref name="method"/> to be called on <i>invoke </i> thread 
		/// this instance with the optional <paramref name="args"/>.
		/// </summary>
		/// <param name="method"> A delegate to be called.</param>
		/// <param name="args">
		/// The (optional) argument list for <paramref name="method"/>.
		/// </param>
		/// <remarks>
		/// <h2> Thread Safety </h2>
		/// If you call BeginInvoke once, the method will be executed once.
		/// If you call it twice, the method will be executed twice.  This method
		/// does not determine if the method parameter is already pending
		/// executing.
		/// <par> 
		/// On the first call to BeginInvoke, it will cause the 
		/// invoke thread to start.  This method is shared between all
		/// contexts.  If separate instances of an InvokeOnThread are desired,
		/// use the instance methods instead.
		/// </par>
		/// <h2> Remarks </h2>
		/// The invoke thread drives the queue of actions that must occur
		/// during the GUI message loop.  Normally, a Application.Run would 
		/// be the first operation that occurred on this thread.  
		/// <par>
		/// An example of how this might be called would be to call it with 
		/// a delegate that triggers a Application.Run for a form that must
		/// be displayed on the invoke thread in response an event that may
		/// not be on the invoke thread.
		/// </par><par>
		/// The behavior of this function is not expected to be pre-emptive; this
		/// is to say that invoking <paramref name="method"/> may not
		/// happen immediately.
		/// </par>
		/// </remarks>
		public void BeginInvoke(System.Delegate method, params object[] args)
		{
			lock(requests)
			{
				requests.Enqueue(new Request(method, args));
				if(requests.Count == 1)
				{
					Monitor.Pulse(requests);  // notify the thread, that is waiting for requests. 
				}
			}
		}
		/// <summary>
		/// Called to tear down the invoke thread.
		/// </summary>
		public void Dispose()
		{
			BeginInvoke(new MethodInvoker(SignalEnd), null);
		}

		/// <summary>
		/// Helper (private) class to represent the thread.
		/// </summary>
		/// <param name="threadName"></param>
		private void SetupRunThread(string threadName)
		{
			runner = ThreadUtil.CreateThread(new ThreadStart(Runner));
			runner.Name = threadName;
			
			runner.IsBackground = true;
			runner.Start();
		}

		/// <summary>
		/// Helper (private) class to represent Invoke Request.
		/// </summary>
		sealed class Request
		{
			/// <summary>
			/// The method to be executed on the invoke thread.
			/// </summary>
			internal System.Delegate method;

			/// <summary>
			/// The arguments for <see cref="method"/>.
			/// </summary>
			internal object[] args; // MutableField required by thread safety algorithm.

			/// <summary>
			/// Constructs a new Request.
			/// </summary>
			/// <param name="method">Method.</param>
			/// <param name="args">The args for <paramref name="method"/>.</param>
			internal Request(System.Delegate method, object[] args)
			{
				this.method = method;
				this.args = args;
			}
		}

		/// <summary>
		/// The invoke thread is responsible for processing all of the delegate
		/// requests from the requests queue, until it is shut down.  
		/// Most application will not call the thread function directly.
		/// Instead, they will call <see cref="BeginInvoke"/> or
		/// <see cref="BeginInvokeCommonThread"/> to queue up delegate requests and execute them on this thread.
		/// </summary>
		void Runner()
		{
			do
			{
				Request request;
				lock(requests)
				{
					if(requests.Count == 0)
					{
						Monitor.Wait(requests);
					}
					request = requests.Dequeue();
				}
				// invoke delegate at the rear of the requests queue.
				try
				{
					request.method.DynamicInvoke(request.args);
				}
				catch(Exception e)
				{
					UnHandledExceptionUtil.ShowExceptionInTestMode("InvokeOnThread", e);
				}
			}
			while( running);
			requests = null;
		}

		void SignalEnd()
		{
			running = false;
		}
	}
}
