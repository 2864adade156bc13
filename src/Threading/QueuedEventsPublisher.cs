using System;
using System.Collections.Generic;
using System.Runtime.Remoting;
using System.Text.RegularExpressions;
using IQueuedEventsSource = Zentevik.EvvaVex.Private.Interfaces.Utilities.IQueuedEventsSource;
using CallbackMessage = Zentevik.EvvaVex.Private.Interfaces.Utilities.CallbackMessage;
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;


namespace Zentevik.EvvaVex.Private.Base.Utilities.Threading
{
    /// <summary>
    /// This Class implements publisher part on Publisher/Subscriber Model
    /// </summary>
    public class QueuedEventsPublisher
    {
        /// <summary>
        /// Created once when the type is loaded; the private constructor prevents other instances.
        /// </summary>
        private static QueuedEventsPublisher instance = new QueuedEventsPublisher();
        /// <summary>
        /// Keyed by the client's channel URI; holds a queue only for remote clients that could not
        /// be connected to at registration.
        /// </summary>
        private Dictionary<string, PerClientHelper> dictionary = new Dictionary<string, PerClientHelper>();

        /// <summary>
        /// Matches AsyncMethodCall so it can be run through BeginInvoke on a thread-pool thread.
        /// </summary>
        private delegate void AsyncMethodCaller(
            Delegate eventDelegate,
            Delegate target,
            TargetUnreachableCallback failureCallback,
            params object[] eventArgs);

        /// <summary>
        /// TargetUnreachableCallback
        /// </summary>
        /// <param name="eventDelegate">the published event delegate</param>
        /// <param name="unreachableTarget">the target that could not be invoked</param>
        /// <param name="exception">the exception raised by the invocation</param>
        public delegate void TargetUnreachableCallback(Delegate eventDelegate, Delegate unreachableTarget, Exception exception);

        /// <summary>
        /// Instance
        /// </summary>
        public static QueuedEventsPublisher Instance
        {
            get
            {
                return instance;
            }
        }

        private QueuedEventsPublisher()
        {
        }

        /// <summary>
        /// This method is a helper method to publish the notifications
        /// to the registered clients. The clients which are directly
        /// reachable get the notifications in asynchronous fashion and
        /// the rest of clients enqueue the messages
        /// </summary>
        /// <param name="eventDelegate">delegate holding the subscribers</param>
        /// <param name="unreachableCallback">called when a subscriber cannot be invoked</param>
        /// <param name="eventArgs">arguments of the event</param>
        public void PublishEvents(Delegate eventDelegate, TargetUnreachableCallback unreachableCallback, params object[] eventArgs)
        {
            try
            {
                if (eventDelegate != null)
                {
                    foreach (Delegate del in eventDelegate.GetInvocationList())
                    {
                        // Only remoting proxies can have a queue; local targets always get a
                        // direct asynchronous call.
                        if (RemotingServices.IsTransparentProxy(del.Target))
                        {
                            // The lookup and the post happen under one lock, so UnRegisterClient
                            // cannot dispose and remove the helper in between.
                            lock (dictionary)
                            {
                                string clientAddress = GetClientAddress((MarshalByRefObject)del.Target);
                                if (dictionary.ContainsKey(clientAddress))
                                {
                                    // Nothing is invoked here; the client receives the message the
                                    // next time it calls Ping.
                                    dictionary[clientAddress].PostMessage(del, eventArgs);
                                }
                                else
                                {
                                    AsyncMethodCaller caller = new AsyncMethodCaller(AsyncMethodCall);
                                    // The caller is passed as state so AsyncMethodCallCompleted
                                    // can call EndInvoke on it.
                                    caller.BeginInvoke(eventDelegate, del, unreachableCallback, eventArgs, new AsyncCallback(AsyncMethodCallCompleted), caller);
                                }
                            }
                        }
                        else
                        {
                            AsyncMethodCaller caller = new AsyncMethodCaller(AsyncMethodCall);
                            caller.BeginInvoke(eventDelegate, del, unreachableCallback, eventArgs, new AsyncCallback(AsyncMethodCallCompleted),caller);
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        

        #region IPublisher implementation

        /// <summary>
        /// This is a helper function for the client to call during registration so
        /// that a PerClientHelper object is created on the server. This helper
        /// object is used for further syancronous callbacks to this client. Client
        /// calls this function when he calls a database server for registration 
        /// or enrollment of events
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>PerClientHelper object as IQueuedEventsSource interface</returns>
        public IQueuedEventsSource RegisterClient(MarshalByRefObject obj)
        {
            // A helper is always returned, but only helpers of unreachable remote clients are
            // stored; nothing posts to the others, so their Ping returns an empty array.
            PerClientHelper perClientHelper = new PerClientHelper();
            if (RemotingServices.IsTransparentProxy(obj))
            {
                string ipAddress_port_pair = GetClientAddress(obj);
                // The connection test runs before taking the lock, since a network connect can
                // block.
                if (!IsDirectlyReachable(ipAddress_port_pair))
                {
                    lock (dictionary)
                    {
                        // Assigning through the indexer replaces a helper already registered for
                        // the same address.
                        dictionary[ipAddress_port_pair] = perClientHelper;
                    }
                }
            }
            return perClientHelper;
        }
        /// <summary>
        /// Helper function for the client to call when he calls the database server
        /// for unregistration. The PerClientHelper is disposed in this method. The 
        /// client had no use for further events. More calls to PostMessage in the 
        /// IQueuedEventsSource interface is useless after this point.
        /// </summary>
        /// <param name="obj"></param>
        public void UnRegisterClient(MarshalByRefObject obj)
        {
            if (RemotingServices.IsTransparentProxy(obj))
            {
                string ipAddress_port_pair = GetClientAddress(obj);
                lock (dictionary)
                {
                    if (dictionary.ContainsKey(ipAddress_port_pair))
                    {
                        // Disposing clears any undelivered messages before the entry is dropped.
                        dictionary[ipAddress_port_pair].Dispose();
                        dictionary.Remove(ipAddress_port_pair);
                    }
                }
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// This method returns the client address in the format
        /// IP:PORT (For ex. 127.0.0.1:45678)
        /// </summary>
        /// <param name="obj">object of the type MarshalByRefObject used in different remoting methods</param>
        /// <returns>IP Address and Port number in specified format</returns>
        private static string GetClientAddress(MarshalByRefObject obj)
        {
            // Takes the first URI of the second channel data entry of the proxy's ObjRef; the cast
            // throws if that entry is not a ChannelDataStore.
            return ((System.Runtime.Remoting.Channels.ChannelDataStore)RemotingServices.GetObjRefForProxy(obj).ChannelInfo.ChannelData[1]).ChannelUris[0]; ;
        }

        /// <summary>
        /// This method determines if the client is reachable directly by 
        /// the serer and if yes then server uses async method invocation
        /// </summary>
        /// <param name="clientAddress">IP:PORT</param>
        /// <returns>true if the cliente is reachable, false otherwise</returns>
        private static bool IsDirectlyReachable(string clientAddress)
        {
            Log.LogDebug(LogEvent.unknown, "ClientAddress = " + clientAddress);

            bool result = false;

            try
            {
                // IPC channel URIs count as reachable without a connection test.
                if (clientAddress.StartsWith("ipc", StringComparison.OrdinalIgnoreCase))
                {
                    result = true;
                }
                else
                {
                    Match m = Regex.Match(clientAddress, @"(((\d{1,3}\.){3}\d{1,3})|([a-zA-Z0-9._-]*)):(\d{1,5})");

                    // With no match the value is empty and values[1] throws, so the client ends up
                    // in the catch as not reachable.
                    string[] values = m.Value.Split(new char[] { ':' });

                    Log.LogInfo(LogEvent.unknown, "IPAddress/Hostname = " + values[0] + " Port = " + values[1]);

                    System.Net.Sockets.Socket s = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);

                    System.Net.IPAddress ip = System.Net.IPAddress.None;

                    bool isIP = System.Net.IPAddress.TryParse(values[0], out ip);

                    int port = int.Parse(values[1]);

                    if (isIP)
                    {
                        Log.LogDebug(LogEvent.unknown, "IPAddress = " + ip.ToString() + " Port = " + port.ToString());
                        // A successful TCP connect is the whole test; the connection is dropped
                        // right after.
                        s.Connect(ip, port);
                    }
                    else
                    {
                        Log.LogDebug(LogEvent.unknown, "HostName = " + values[0] + " Port = " + port.ToString());
                        s.Connect(values[0], port);
                    }

                    s.Disconnect(true);
                    result = true;
                }
            }
            catch (Exception e)
            {
                
                // Any failure, whether in parsing, a port above 65535 or the connect itself, marks
                // the client as not reachable, so its events get queued.
                Log.LogWarning(LogEvent.unknown, e.ToString(), e);
                result = false;
            }

            return result;
        }

        /// <summary>
        /// This method invokes the delegate 'target' of the
        /// the eventDelegate delegate synchronously. This means in turn
        /// calling the remote client interface synchronously which is 
        /// allowed because the server is able to reach the client. 
        /// </summary>
        /// <param name="eventDelegate">eventDelegate may contain list of delegates</param>
        /// <param name="target">Delegate to asynchronously call. Client implementing the interface specified by the delegate</param>
        /// <param name="unreachableCallback">Called when the target cannot be invoked</param>
        /// <param name="eventArgs">Parameters to the target delegate</param>
        private static void AsyncMethodCall(Delegate eventDelegate, Delegate target, TargetUnreachableCallback unreachableCallback, object[] eventArgs)
        {
            try
            {
                if (eventDelegate != null)
                {
                    foreach (Delegate del in eventDelegate.GetInvocationList())
                    {
                        if (del.Equals(target))
                        {
                            // This runs on a pool thread, so a slow or hanging client holds only
                            // that thread.
                            target.DynamicInvoke(eventArgs);
                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Every failure, including DynamicInvoke's TargetInvocationException wrapper, is
                // handed to the callback unfiltered.
                if (unreachableCallback != null)
                {
                    unreachableCallback(eventDelegate, target, e);
                }
            }
        }

        /// <summary>
        /// EndInvoke completes the asynchronous call; the only exception it can rethrow comes from
        /// the unreachable callback, and it is discarded.
        /// </summary>
        private static void AsyncMethodCallCompleted(IAsyncResult result)
        {
            try
            {
                AsyncMethodCaller caller = (AsyncMethodCaller)result.AsyncState;
                caller.EndInvoke(result);
            }
            catch { }
        }
        #endregion
    }

    /// <summary>
    /// Per-client mailbox that the remote client sees as IQueuedEventsSource and drains by calling
    /// Ping.
    /// </summary>
    internal class PerClientHelper : MarshalByRefObject, IQueuedEventsSource
    {
        private Queue<CallbackMessage> eventQueue = new Queue<CallbackMessage>();

        internal void PostMessage(Delegate target, params object[] eventArgs)
        {
            CallbackMessage message = new CallbackMessage(target, eventArgs);

            lock (eventQueue)
            {
                eventQueue.Enqueue(message);
            }
            
        }

        #region IQueuedEventsSource Members
        
        public void Dispose()
        {
            eventQueue.Clear();
        }

        public CallbackMessage[] Ping()
        {
            CallbackMessage[] result;

            lock (eventQueue)
            {
                // Copy and clear happen under one lock, so a message posted at the same time comes
                // back in this call or the next, never lost and never twice.
                result = eventQueue.ToArray();

                eventQueue.Clear();
            }

            return result;
        }
        #endregion
    }
}
