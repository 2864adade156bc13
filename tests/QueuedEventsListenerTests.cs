using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Threading;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Threading;
using Zentevik.EvvaVex.Private.Interfaces.Utilities;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class QueuedEventsListenerTests
    {
        /// <summary>
        /// The server, in an application domain of its own: it registers its clients with the publisher and
        /// publishes its event to them.
        /// </summary>
        public sealed class Server : MarshalByRefObject, IQueuedEventsRegisterClient
        {
            /// <summary>
            /// This holds all subscribers as one multicast delegate. Publish hands the whole
            /// delegate to the publisher.
            /// </summary>
            private Action<string> subscribers;

            public Server()
            {
                // Mono runs no module initializer in a new domain by itself: run TestSetup's here, before BootStrap
                RuntimeHelpers.RunModuleConstructor(typeof(Server).Module.ModuleHandle);
            }

            public IQueuedEventsSource RegisterClient(MarshalByRefObject client)
            {
                // This runs in the server domain, so it reaches that domain's publisher instance.
                return QueuedEventsPublisher.Instance.RegisterClient(client);
            }

            public void UnRegisterClient(MarshalByRefObject client)
            {
                QueuedEventsPublisher.Instance.UnRegisterClient(client);
            }

            public void Subscribe(Action<string> subscriber)
            {
                subscribers += subscriber;
            }

            public void Publish(string e)
            {
                // No callback is given for unreachable targets.
                QueuedEventsPublisher.Instance.PublishEvents(subscribers, null, e);
            }
        }

        /// <summary>
        /// The client, in an application domain of its own, whose TCP address the server cannot connect back to.
        /// </summary>
        public sealed class Client : MarshalByRefObject
        {
            private readonly BlockingCollection<Tuple<string, int>> received = new BlockingCollection<Tuple<string, int>>();
            private readonly ManualResetEvent serverLost = new ManualResetEvent(false);
            private QueuedEventsListener listener;

            public Client()
            {
                // As in Server, the module initializer runs first in this domain.
                RuntimeHelpers.RunModuleConstructor(typeof(Client).Module.ModuleHandle);
            }

            public void Listen(Server server)
            {
                // the client's address (tcp://127.0.0.1:port) stays in its channel data while nothing listens there:
                // the server cannot connect back, as to a client behind a firewall, so it queues the client's events
                var properties = new Hashtable { ["port"] = 0, ["bindTo"] = "127.0.0.1", ["machineName"] = "127.0.0.1" };
                var channel = new TcpChannel(properties, null, null);
                ChannelServices.RegisterChannel(channel, false);
                channel.StopListening(null);

                // The lost-server callback sets serverLost, which ServerLost waits on.
                listener = new QueuedEventsListener(server, 10, () => serverLost.Set());
                // OnEvent reaches the server as a delegate to an object in this domain. A direct
                // call back to it cannot connect, so its events are queued for polling.
                server.Subscribe(OnEvent);
                listener.StartPolling();
            }

            public void OnEvent(string e)
            {
                received.Add(Tuple.Create(e + " in " + AppDomain.CurrentDomain.FriendlyName, Thread.CurrentThread.ManagedThreadId));
            }

            /// <summary>The next event and the thread that delivered it.</summary>
            public Tuple<string, int> Take()
            {
                // This gives null after 30 s, so a missing event fails the test instead of
                // blocking it.
                return received.TryTake(out Tuple<string, int> e, 30000) ? e : null;
            }

            public bool ServerLost()
            {
                return serverLost.WaitOne(30000);
            }

            public void Stop()
            {
                listener.StopPolling();
            }
        }

        [Fact]
        public void Listener_PollsTheEventsTheServerQueuedAndReportsTheServerGone()
        {
            // Server and client each get a domain of their own. The test's domain is neither.
            AppDomain serverDomain = AppDomain.CreateDomain("server", null, AppDomain.CurrentDomain.SetupInformation);
            AppDomain clientDomain = AppDomain.CreateDomain("client", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                var server = (Server)serverDomain.CreateInstanceAndUnwrap(typeof(Server).Assembly.FullName, typeof(Server).FullName);
                var client = (Client)clientDomain.CreateInstanceAndUnwrap(typeof(Client).Assembly.FullName, typeof(Client).FullName);
                client.Listen(server);

                server.Publish("first");
                server.Publish("second");
                // the server queued them: the client's listener polled them and called the client on its own thread
                Tuple<string, int> first = client.Take(), second = client.Take();
                Assert.Equal("first in client", first.Item1);
                Assert.Equal("second in client", second.Item1);
                // Delivery happens on a thread other than the test's, which shows the events came
                // through polling and not through the calling thread.
                Assert.NotEqual(Thread.CurrentThread.ManagedThreadId, first.Item2);

                AppDomain.Unload(serverDomain);
                // Cleared so finally does not unload it a second time. Unloading an already
                // unloaded domain throws.
                serverDomain = null;
                // Only polling can notice the unloaded server. This waits up to 30 s for it.
                Assert.True(client.ServerLost());
                // Polling stops before the client domain is unloaded in finally.
                client.Stop();
            }
            finally
            {
                if (serverDomain != null)
                {
                    AppDomain.Unload(serverDomain);
                }
                AppDomain.Unload(clientDomain);
            }
        }
    }
}
