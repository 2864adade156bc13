/*
 * Keeps a single per-process list of ICockpitInfoProvider objects and offers it to other processes
 * over IPC remoting. The static constructor derives the process name and id. Outside end-user
 * deployment, it also registers an IPC channel and, if the well-known publisher's named pipe
 * exists, gets a proxy to that publisher. It then creates the singleton, whose constructor
 * registers itself with the proxy and seeds the list with a ProcessInfoProvider. Local code adds
 * providers with Publish and reads them with GetAllProviders. Remote callers use
 * GetAllRemoteProviders, which wraps each provider. Remoting setup failures are swallowed, so
 * local publishing still works without remoting.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Serialization.Formatters;
using System.Runtime.CompilerServices;
using Zentevik.EvvaVex.Private.Base.Utilities.Config;
using Zentevik.EvvaVex.Private.Interfaces.Utilities.Metrics;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Metrics
{
	public sealed class PublishedCockpitInfoProviders : MarshalByRefObject
	{
		private static string processName = null;
		private static int pid;

		private List<ICockpitInfoProvider> infoSources = new List<ICockpitInfoProvider>();

		private static Zentevik.EvvaVex.Private.Interfaces.Services.SystemController.IRegisterComponent wellKnownCockpitInfoPublisher = null;

		private static PublishedCockpitInfoProviders instance = null;

		/// <summary>
		/// Initializes a new instance of the <see cref="PublishedCockpitInfoProviders"/> class.
		/// </summary>
		private PublishedCockpitInfoProviders()
		{
			// The proxy is null when remoting setup was skipped or no publisher pipe was found; in
			// that case the instance is simply not registered. A failed registration is ignored
			// for the same reason.
			if (wellKnownCockpitInfoPublisher != null)
			{
				try
				{
					wellKnownCockpitInfoPublisher.RegisterComponent(this, null);
				}
				// ReSharper disable once EmptyGeneralCatchClause
				catch
				{
				}
			}

			// Every instance starts with a ProcessInfoProvider as its first entry, before anything
			// is added through Publish.
			infoSources.Add(new ProcessInfoProvider());
		}

		/// <summary>
		/// Opens the pipe with OPEN_EXISTING: a valid handle means the pipe exists. If the pipe is
		/// busy, it waits up to 10 ms and retries, for at most three attempts. Any other open
		/// error, or a wait that fails for a reason other than timeout, gives false. If all three
		/// attempts end busy, result keeps its false value, and an exception also leaves it false.
		/// </summary>
		private static bool NamedPipeInUse(string pipeName)
		{
			Int32 hPipe = 0;
			bool result = false;
			try
			{
				for (int i = 0; i < 3; i++) // guard loop in case wait does not work the first time
				{
					//Create a file for the pipe
					hPipe = NativeUtilities.FileAccessor.CreateFile
						("\\\\.\\pipe\\" + pipeName, 0, 0, 0, NativeUtilities.FileAccessor.OPEN_EXISTING, 0, 0);
					if (hPipe == -1)
					{
						if (Marshal.GetLastWin32Error() != NativeUtilities.FileAccessor.ERROR_PIPE_BUSY)//pipe does not exist
						{
							result = false;
							break;
						}
						//The pipe exists and is busy.. wait 10 ms
						if (NativeUtilities.FileAccessor.WaitNamedPipe("\\\\.\\pipe\\" + pipeName, 10) ||
							Marshal.GetLastWin32Error() == NativeUtilities.FileAccessor.ERROR_SEM_TIMEOUT)
						{
							continue; // the retry
						}

						result = false; // wait has failed, so the pipe is not available
						break;
					}
					else
					{
						result = true; // no exception and valid handle, pipe exists
						break;
					}
				} // end of guard loop
			}
			// ReSharper disable once EmptyGeneralCatchClause
			catch
			{
			}

			finally
			{
				if (hPipe != 0)
				{
					// close the handle
					NativeUtilities.FileAccessor.CloseHandle(hPipe);
				}
			}
			return result;
		}

		internal static bool IsIpcPortNameUsed(string portName)
		{
			return NamedPipeInUse(portName);
		}

		/// <summary>
		/// Initializes static members of the <see cref="PublishedCockpitInfoProviders"/> class.
		/// </summary>
		static PublishedCockpitInfoProviders()
		{
            Process currentProcess = Process.GetCurrentProcess();
			processName = currentProcess.ProcessName;
			// Keeps only the text after the last dot, so "Host.Worker" becomes "Worker". A dot at
			// index 0 is left in place because of the check against greater than zero.
			int period = processName.LastIndexOf(".",System.StringComparison.InvariantCulture);
			if (period > 0)
			{
				int length = processName.Length;
				processName = processName.Substring((period + 1), length - period - 1);
			}
            pid = currentProcess.Id;

			if (!SystemConstants.EndUserDeployment)
			{
				try
				{
					// Combines the process name and id so that each process gets its own port name
					// for the local channel.
					string oid = "PublishedCockpitInfoProvider" + processName + currentProcess.Id;
                    channel = RegisterChannel(oid);
                    // Includes the release version in the port name, so publishers of different
                    // releases listen on different pipes.
                    string portName = "WellKnownCockpitInfoPublisherPort" + SystemConstants.ReleaseVersion;

                    // Activator.GetObject does not contact the server until the first call, so the
                    // pipe is checked first to avoid holding a proxy to a publisher that is not
                    // running.
                    if (IsIpcPortNameUsed(portName))
					{
						string url = "ipc://" + portName + "/" + "WellKnownCockpitInfoPublisher";
						wellKnownCockpitInfoPublisher = (Zentevik.EvvaVex.Private.Interfaces.Services.SystemController.IRegisterComponent)Activator.GetObject(typeof(Zentevik.EvvaVex.Private.Interfaces.Services.SystemController.IRegisterComponent), url);
					}
				}
				// ReSharper disable once EmptyGeneralCatchClause
				catch
				{
				}
			}
			// Static field initializers such as channel and instance have already run at this
			// point. The singleton is created last so that its constructor sees the publisher
			// proxy, if there is one.
			instance = new PublishedCockpitInfoProviders();
		}

        private static IChannel channel = null;

        private static IChannel RegisterChannel(String portName)
        {
            // Both ends use binary formatting. TypeFilterLevel.Low limits server-side
            // deserialization to the low-level set of types.
            IClientChannelSinkProvider clientProvider = new BinaryClientFormatterSinkProvider();
            IServerChannelSinkProvider serverProvider = new BinaryServerFormatterSinkProvider();
            ((BinaryServerFormatterSinkProvider)serverProvider).TypeFilterLevel = TypeFilterLevel.Low;

            System.Collections.IDictionary props = new System.Collections.Hashtable();
            props["name"] = "PublishedCockpitInfoProvider";
            // With exclusiveAddressUse false, the pipe is not opened exclusively. authorizedGroup
            // sets which accounts may connect to the channel.
            props["exclusiveAddressUse"] = false;
            props["portName"] = portName;
            props["authorizedGroup"] = ConfigUtil.EveryOne;

            IChannel localchannel = new IpcChannel(props, clientProvider, serverProvider);
            ChannelServices.RegisterChannel(localchannel, false);

            return localchannel;
        }

		/// <summary>
		/// Raised with a null sender and null arguments after each successful Publish.
		/// </summary>
		public static event EventHandler Changed;

		/// <summary>
		/// Does nothing before the singleton exists. There is no duplicate check, so publishing the
		/// same provider twice lists it twice.
		/// </summary>
		public static void Publish(ICockpitInfoProvider provider)
		{
			if (instance != null)
			{
				instance.infoSources.Add(provider);
				if (Changed != null)
				{
					Changed(null, null);
				}
			}
		}

		/// <summary>
		/// Returns null, not an empty array, when there is no instance. Otherwise it returns a
		/// snapshot copy that later Publish calls do not change.
		/// </summary>
		public static ICockpitInfoProvider[] GetAllProviders()
		{
			ICockpitInfoProvider[] result = null;
			if (instance != null)
			{
				result = instance.infoSources.ToArray();
			}
			return result;
		}

		/// <summary>
		/// Remote callers reach this through a proxy to the singleton. The wrappers are
		/// MarshalByRefObject, so the providers stay in this process and calls on them come back
		/// here.
		/// </summary>
		public ICockpitInfoProvider[] GetAllRemoteProviders()
		{
			ICockpitInfoProvider[] result =  infoSources.ToArray();
			CockpitInfoProviderWrapper[] wrappedResult = new CockpitInfoProviderWrapper[result.Length];
			for (int i = 0; i < result.Length; i++)
			{
				wrappedResult[i] = new CockpitInfoProviderWrapper(result[i]);
			}
			return wrappedResult;
		}

		private string instanceName = null;

		/// <summary>
		/// Built once on first read, for example "Worker-" followed by SystemConstants.ProcessName,
		/// "-" and the pid.
		/// </summary>
		public string Name
		{
			get
			{
				if (instanceName == null)
				{
					instanceName = processName + "-" + SystemConstants.ProcessName + "-" 
						+ pid.ToString();
				}
				return instanceName;
			}
		}

		#region ILease Members

		/// <summary>
		/// An infinite lease keeps the singleton reachable by remote callers for the life of the
		/// process.
		/// </summary>
		public override Object InitializeLifetimeService()
		{
			return null;
		}

		#endregion
	}
}
