using System;
using System.Threading;
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;
using IQueuedEventsRegisterClient = Zentevik.EvvaVex.Private.Interfaces.Utilities.IQueuedEventsRegisterClient;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Threading
{
    /// <summary>
    /// This class implements the 'client' side of the publish-subscriber
    /// model. This class has two threads. One which polls messages from
    /// the server at the polling interval and enqueues them in the queue and another
    /// thread which simply dequeues the message from the queue and processes
    /// it.
    /// The server enqueues the message for the subscribing client 
    /// to this queue intstead of making asynchronous remote calls. The
    /// polling interval is given by the client and can be changed later.
    /// </summary>
    public class QueuedEventsListener : MarshalByRefObject, IDisposable
    {
        private IQueuedEventsRegisterClient iQueuedEventsRegisterClient;
        private Interfaces.Utilities.IQueuedEventsSource iQueuedEventsSource;
        private ServerUnreachableHandler serverUnreachableHandler;
        private BlockingQueue blockingQueue = new BlockingQueue();
        private bool stopPolling;
        private int pollingInterval;
        private Thread pollingThread;
        private Thread callbackThread;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="server">reference to the IQueuedEventsRegisterClient object</param>
        /// <param name="pollingInterval">the interval in milliseconds to poll the messages</param>
        /// <param name="serverUnreachableHandler">Delegate to call is the server is not reachable</param>
        public QueuedEventsListener(IQueuedEventsRegisterClient server, int pollingInterval, ServerUnreachableHandler serverUnreachableHandler)
        {
            this.iQueuedEventsRegisterClient = server;
            // Registration happens here, before any polling; the returned source is what Ping is
            // called on.
            this.iQueuedEventsSource = iQueuedEventsRegisterClient.RegisterClient(this);
            this.pollingInterval = pollingInterval;
            this.serverUnreachableHandler = serverUnreachableHandler;
            // Both threads are only created here; StartPolling starts them.
            this.pollingThread = ThreadUtil.CreateThread(new ThreadStart(PollingThreadProc));
            this.callbackThread = ThreadUtil.CreateThread(new ThreadStart(CallbackThreadProc));
        }

        private void PollingThreadProc()
        {
            while (!stopPolling)
            {
                // Sleep comes before each ping, so the first poll waits one full interval; a new
                // PollingInterval applies from the next sleep.
                Thread.Sleep(pollingInterval);

                // Checked again after sleeping so a StopPolling during the sleep prevents one more
                // ping.
                if (!stopPolling)
                {
                    try
                    {
                        Interfaces.Utilities.CallbackMessage[] callbackMessages = iQueuedEventsSource.Ping();
                        if (callbackMessages != null && callbackMessages.GetLength(0) > 0)
                        {
                            foreach (Interfaces.Utilities.CallbackMessage message in callbackMessages)
                            {
                                blockingQueue.Enqueue(message);
                            }
                        }
                    }
                    catch
                    {
                        // Any failure of Ping ends polling for good; the callback thread keeps
                        // waiting until StopPolling queues its null marker.
                        stopPolling = true;
						serverUnreachableHandler();
                    }
                }
            }
        }

        private void CallbackThreadProc()
        {
            Interfaces.Utilities.CallbackMessage callbackMessage;

            // A null entry is the stop marker queued by StopPolling; messages queued before it are
            // still delivered.
            while ((callbackMessage = (Interfaces.Utilities.CallbackMessage)blockingQueue.Dequeue()) != null)
            {
                try
                {
                    // Exceptions from a callback are swallowed so one failing handler does not end
                    // the callback thread.
                    callbackMessage.callbackDelegate.DynamicInvoke(callbackMessage.data);
                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// Start polling messages from queue
        /// </summary>
        public void StartPolling()
        {
            // A Thread can be started only once, so calling this a second time throws.
            pollingThread.Start();
            callbackThread.Start();
        }

        /// <summary>
        /// Stop polling messages from queue
        /// </summary>
        public void StopPolling()
        {
            // The flag stops the polling thread at its next check; the null entry wakes and ends
            // the callback thread.
            this.stopPolling = true;
            this.blockingQueue.Enqueue(null);
        }

        /// <summary>
        /// Set or get the polling interval. If the property is 
        /// changed when the polling thread is running, the 
        /// poling thread uses the new value for future sleep
        /// cycle
        /// </summary>
        public int PollingInterval
        {
            get { return this.pollingInterval; }
            set { this.pollingInterval = value; }
        }
        /// <summary>
        /// Dispose for the polling client
        /// </summary>
        public void Dispose()
        {
            StopPolling();
            this.iQueuedEventsRegisterClient.UnRegisterClient(this);
        }
    }
}
