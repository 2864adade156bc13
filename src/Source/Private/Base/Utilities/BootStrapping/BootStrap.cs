/*
 * Runs one-time process start-up from the static constructor of BootStrap. It first calls an
 * optional Setup hook in the entry assembly, then the private constructor initializes constants,
 * reads Wall settings, sets the culture and starts Log. After that it hooks assembly loading,
 * initializes the log repository on a background thread, starts periodic GC, and can launch the
 * Cockpit and the ExceptionCatcher. Each stage has its own try/catch, so a failure is written to
 * the Windows event log and the later stages still run. Init reports whether the sequence reached
 * the periodic-GC step. Trace passes each loaded assembly to EvvaVex.@_, and FailThread ends the
 * process when CheckPublicKeys is set.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using Microsoft.Win32;
using Zentevik.EvvaVex.Private.Base.Utilities.Brokering;
using Zentevik.EvvaVex.Private.Base.Utilities.Collections;
using Zentevik.EvvaVex.Private.Base.Utilities.Config;
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;
using Zentevik.EvvaVex.Private.Base.Utilities.Metrics;
using Zentevik.EvvaVex.Private.Base.Utilities.Threading;
using Zentevik.EvvaVex.Private.Interfaces.Services.SystemController;
using Zentevik.EvvaVex.Private.Interfaces.Stream;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Services.ServiceToolkit.Logging;
using Zentevik.EvvaVex.Public.Utilities.Base;

namespace Zentevik.EvvaVex.Private.Base.Utilities.BootStrapping
{
    public sealed class BootStrap
    {
        /// <summary>
        /// Copied once in the static constructor, so turning assemblyLoadTrace on or off later does
        /// not change what Trace does.
        /// </summary>
        private static bool traceOn;
        private static BaseLogEvent traceLog;
        /// <summary>
        /// Starts true and may be replaced by the Wall value "LogUntrustedAssembly"; while true,
        /// ReportUntrustedAssembly logs a fatal error even when CheckPublicKeys is off.
        /// </summary>
        private static bool secureMode;
        /// <summary>
        /// Set only after StartPeriodicGC returns; Init reads it, and OnAssemblyLoad uses it to
        /// decide whether to prefix a timestamp.
        /// </summary>
        private static bool initialized;
        private static BootStrap bootStrap;

        /// <summary>
        /// Runs once per AppDomain on first use of BootStrap, so a call to Init is enough to
        /// trigger the whole start-up; it takes the same lock that Init takes.
        /// </summary>
        static BootStrap()
        {
            traceOn = LogEvent.assemblyLoadTrace.IsOn;
            traceLog = LogEvent.assemblyLoadTrace;
            secureMode = true;
            initialized = false;
            lock (typeof(BootStrap))
            {
                try
                {
                    // GetEntryAssembly can return null, for example when the runtime is hosted
                    // from unmanaged code, and then no custom settings are looked for.
                    Assembly thisAssembly = Assembly.GetEntryAssembly();
                    Type customSetting = null;
                    if (thisAssembly != null)
                    {
                        //load the custom settings, if present, from the entry assembly.
                        customSetting = thisAssembly.GetType("BootStrapCustomSetting");
                    }
                    if (customSetting != null)
                    {
                        // Only a public static parameterless Setup is invoked; a missing type or
                        // method is skipped, and an exception thrown inside Setup is swallowed by
                        // the catch below.
                        MethodInfo setupMethod = customSetting.GetMethod("Setup", BindingFlags.Public | BindingFlags.Static);
                        if (setupMethod != null)
                        {
                            setupMethod.Invoke(null, null);    // Static method, no parameters
                        }
                    }
                }
                catch (Exception)
                {
                    // custom settings are optional, carry on without them
                }
                // The constructor catches its own failures stage by stage, so bootStrap is
                // normally non-null afterwards even when some stages failed.
                BootStrap.bootStrap = new BootStrap();
            }
        }

        private BootStrap()
        {
            try
            {
                TimingTrace("bootstrap start");
                // These static initializers are forced in this fixed order, before WallLoader.Init
                // and before any Wall setting is read.
                ProjectConstants.ForceStaticClassInit();
                SystemConstants.ForceStaticClassInit();
                Log.ForceStaticClassInit();

                /** WALL START **/

                TimingTrace("wall");
                WallLoader.Init();
                // Breaking into the debugger needs both the Wall flag and
                // SystemConstants.BackDoors; either one alone does nothing.
                bool breakNow = Wall.RootGetBoolean("DebugBreakAtBootstrap", false);
                if (breakNow && SystemConstants.BackDoors)
                {
                    System.Diagnostics.Debugger.Break();
                }

                // Both modes are set before PropertyBundle.ForceStaticClassInit runs below.
                SystemConstants.TestMode = Wall.RootGetBoolean("TestMode", false);
                SystemConstants.VigilantMode = Wall.RootGetBoolean("VigilantMode", false);
                PropertyBundle.ForceStaticClassInit();

                /** WALL END **/

                secureMode = Wall.RootGetBoolean("LogUntrustedAssembly", secureMode);
                // A null or empty value leaves the culture unchanged; an unknown culture name
                // makes the CultureInfo constructor throw, which skips Log.Init and every later
                // step in this try block.
                string wallCulture = Wall.RootGetString("Culture", null);
                if (!string.IsNullOrEmpty(wallCulture))
                {
                    CultureInfo newCulture = new CultureInfo(wallCulture);
                    System.Windows.Forms.Application.CurrentCulture = newCulture;
                    System.Threading.Thread.CurrentThread.CurrentUICulture = newCulture;
                }
                
                // Until this call, failures in this constructor can only reach the Windows event
                // log.
                Log.Init();
                
                /** Log is suppose to be usable after here **/

                UnHandledExceptionUtil.ForceStaticClassInit();
                
                TimingTrace("resource/assembly");
                AssemblyUtil.ForceStaticClassInit();

                // Installs the AssemblyLoad handler and checks the assemblies already loaded at
                // this point.
                Trace.Hook();
                TimingTrace("broker");
                
                //fail early
                ITextStreamable tx = (ITextStreamable)Broker.CreateInstance("TextStream", "DEFAULT");
            }
            catch (Exception e)
            { // close your eyes and move on, we take no recovery action anyway

                // An exception anywhere above skips the rest of this block, including Log.Init or
                // Trace.Hook, but the blocks below still run.
                string error = ExceptionHelper.GetStackTraceFromException("An unexcepted error occured initializing the application", e);
                EventLogHelper.LogInformationToEventLog(EventLogHelper.ApplicationEventLogName, "PMW", error, System.Diagnostics.EventLogEntryType.Error);
            }


            TimingTrace("setup async log init");
            try
            {
                // A background thread does not keep the process alive, and nothing joins it, so
                // the log repository may not be ready when the constructor returns.
                Thread logRespositoryThread = ThreadUtil.CreateThread(new ThreadStart(new InitLogRepositoryThread().Run));
                logRespositoryThread.IsBackground = true;
                logRespositoryThread.Name = "LogRepositoryThread";
                ThreadUtil.StartThread(logRespositoryThread);  // do not wait for the logging facility to be initialized...
            }
            catch (Exception t)
            {

                Log.LogNonRecoverableError(LogEvent.bootstrapTrace, "An unexpected error occured while starting the Log Initialization thread.", t);

                string error = ExceptionHelper.GetStackTraceFromException("An unexpected error occured while starting the Log Initialization thread.", t);
                EventLogHelper.LogInformationToEventLog(EventLogHelper.ApplicationEventLogName, "PMW", error, System.Diagnostics.EventLogEntryType.Error);
            }

            try
            {
                // initialized depends only on this call succeeding; failures in the earlier blocks
                // do not stop it from becoming true.
                GarbageCollector.StartPeriodicGC();
                initialized = true;
            }
            catch (Exception e)
            {
                string error = ExceptionHelper.GetStackTraceFromException("An unexcepted error occured initializing the application", e);
                EventLogHelper.LogInformationToEventLog(EventLogHelper.ApplicationEventLogName, "PMW", error, System.Diagnostics.EventLogEntryType.Error);
            }

            try
            {
                // The Cockpit is created through Broker by its registered name, with a null second
                // argument.
                if (Wall.RootGetBoolean("LaunchCockpitAtBootStrap", false))
                {
                    Broker.CreateInstance("DelayedCockpitLauncher", null);
                }
            }
            catch (Exception e)
            {

                Log.LogNonRecoverableError(LogEvent.bootstrapTrace, "Failed to Launch Cockpit", e);


                string error = ExceptionHelper.GetStackTraceFromException("An unexcepted error occured launching the Cockpit", e);
                EventLogHelper.LogInformationToEventLog(EventLogHelper.ApplicationEventLogName, "PMW", error, System.Diagnostics.EventLogEntryType.Error);
            }
            try
            {
                // When AntiDebugging is set, the ExceptionCatcher is never started, whatever
                // LaunchExceptionCatcher says.
                if (!SystemConstants.AntiDebugging && Wall.RootGetBoolean("LaunchExceptionCatcher", false))
                {
                    StartExceptionCatcher();
                }
            }
            catch (Exception e)
            {

                Log.LogNonRecoverableError(LogEvent.bootstrapTrace, "Failed to start ExceptionCatcher", e);


                string error = ExceptionHelper.GetStackTraceFromException("An unexcepted error occured launching ExceptionCatcher", e);
                EventLogHelper.LogInformationToEventLog(EventLogHelper.ApplicationEventLogName, "PMW", error, System.Diagnostics.EventLogEntryType.Error);
            }

            TimingTrace("bootstrap ends (synchronous part)");
        }

        private void StartExceptionCatcher()
        {
            // The NView process started below has both words on its command line, so it does not
            // start yet another catcher for itself.
            if (!(Environment.CommandLine.Contains("ExceptionCatcher") && Environment.CommandLine.Contains("NView")))
            {
                String portName = "ExceptionCatcherPort10.1.1.2";
                // If the IPC port is free, a new NView host is started with this process id;
                // otherwise this process id is registered with the catcher already listening on
                // that port.
                if (!PublishedCockpitInfoProviders.IsIpcPortNameUsed(portName))
                {
                    // launch nview
                    Process nview = new Process();
                    ProcessStartInfo ps = new ProcessStartInfo("Zentevik.EvvaVex.Private.Base.Utilities.NView.exe");
                    String pid = Process.GetCurrentProcess().Id.ToString();
                    ps.Arguments = " Zentevik.EvvaVex.Private.Tools.Base.ExceptionCatcher.ExceptionCatcher " + pid + " -alias ExceptionCatcher";
                    nview.StartInfo = ps;
                    nview.Start();
                }
                else
                {
                    string uriPath = "ipc://" + portName + "/" + "ExceptionCatcher";
                    // Activator.GetObject only builds a remoting proxy, so a connection failure
                    // shows up at RegisterComponent and is caught in the constructor.
                    IRegisterComponent registerComponent = (IRegisterComponent)Activator.GetObject(typeof(IRegisterComponent), uriPath);
                    registerComponent.RegisterComponent(Process.GetCurrentProcess().Id, null);
                }
            }
        }

        /// <summary>
        /// NoInlining keeps this method from being inlined into its callers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Init()
        {
            lock (typeof(BootStrap))
            {
                // Returns false, rather than throwing, when the constructor did not reach the
                // periodic-GC step.
                return initialized && bootStrap != null;
            }
        }

        /// <summary>
        /// Does nothing unless bootstrapTrace is on; each entry is prefixed with the time in hours,
        /// minutes, seconds and milliseconds.
        /// </summary>
        private static void TimingTrace(string whereAmI)
        {
            if (LogEvent.bootstrapTrace.IsOn)
            {
                Log.LogInfo(LogEvent.bootstrapTrace, TimeStamp.Now.ToString("HH:mm:ss.fff ") + whereAmI);
            }
        }
        private class InitLogRepositoryThread
        {
            /// <summary>
            /// Runs on LogRepositoryThread; a failure here can only go to the Windows event log.
            /// </summary>
            public virtual void Run()
            {
                TimingTrace("async start logging");
                
                try
                {
                    Log.InitLogRepository();
                }
                catch (Exception e)
                {
                    string error = ExceptionHelper.GetStackTraceFromException("An unexcepted error occured initializing the logging facility", e);
                    EventLogHelper.LogInformationToEventLog(EventLogHelper.ApplicationEventLogName, "PMW", error, System.Diagnostics.EventLogEntryType.Error);
                }

                TimingTrace("async end");
            }
        }

        #region Trace

        [DebuggerStepThrough]
        internal sealed class Trace
        {
            [DebuggerHidden]
            [DebuggerStepThrough]
            internal static void Hook()
            {
                // When the parameterless EvvaVex.@_ returns false, an untrusted-assembly report is
                // made before any assembly is examined.
                if (!EvvaVex.@_())
                {
                    ReportUntrustedAssembly();
                }
                AppDomain currentDomain = AppDomain.CurrentDomain;
                // The handler is subscribed before the loop, so an assembly loaded while the loop
                // runs still reaches OnAssemblyLoad.
                currentDomain.AssemblyLoad += new AssemblyLoadEventHandler(OnAssemblyLoad);

                StringBuilder b = null;
                // b is created only when traceOn is set, and every later use checks the same flag,
                // so it is never used while null.
                if (traceOn)
                {
                    b = new StringBuilder(1024);
                    b.AppendLine("Initially Loaded Assemblies");
                    b.AppendLine(TimeStamp.Now.ToString("HH:mm:ss.fff "));
                }
                foreach (Assembly assembly in currentDomain.GetAssemblies())
                {
                    if (!EvvaVex.@_(assembly))
                    {
                        ReportUntrustedAssembly();
                    }
                    if (traceOn)
                    {
                        EvvaVex.@_(b, assembly);
                        b.Append("\n");
                    }
                }

                if (traceOn)
                {
                    // The text is logged on the thread pool, so Hook does not wait for Log.
                    ThreadUtil.StartInThreadPool(delegate(object message)
                    {
                        Log.LogInfo(traceLog, (string)message);
                    }, b.ToString());
                }
            }

            [DebuggerHidden]
            [DebuggerStepThrough]
            private static void OnAssemblyLoad(object sender, AssemblyLoadEventArgs arg)
            {
                Assembly loadedAssembly = arg.LoadedAssembly;
                if (!EvvaVex.@_())
                {
                    ReportUntrustedAssembly();
                }
                if (!EvvaVex.@_(loadedAssembly))
                {
                    ReportUntrustedAssembly();
                }
                if (traceOn)
                {
                    StringBuilder builder = new StringBuilder(512);
                    // Before initialization the entry gets a timestamp prefix; after it, the entry
                    // is written without one.
                    if (initialized)
                    {
                        EvvaVex.@_(builder, loadedAssembly);
                    }
                    else
                    {
                        builder.Append(TimeStamp.Now.ToString("HH:mm:ss.fff "));
                        EvvaVex.@_(builder, loadedAssembly);
                    }
                    builder.AppendLine();
                    // The current thread's stack trace is appended, showing which code caused the
                    // load.
                    builder.AppendLine(ExceptionHelper.GetStackTraceFromCurrentThread());
                    ThreadUtil.StartInThreadPool(delegate(object message)
                    {
                        Log.LogInfo(traceLog, (string)message);
                    }, builder.ToString());
                }
            }

            [DebuggerHidden]
            [DebuggerStepThrough]
            private static void ReportUntrustedAssembly()
            {
                string errorText = "Fatal Error, Untrusted Assembly " + Wall.RootGetString("U", "?");
                if (Assembly.GetEntryAssembly() != null)
                {
                    errorText += " found in " + Assembly.GetEntryAssembly().FullName;
                }
                // Logging happens when either flag is set, but the process is ended only when
                // CheckPublicKeys is set; each call starts its own fail thread.
                if (secureMode || SystemConstants.CheckPublicKeys)
                {
                    Log.LogFatalError(traceLog, errorText);
                }
                if (SystemConstants.CheckPublicKeys)
                {
                    Thread failThread = ThreadUtil.CreateThread(new ThreadStart(new FailThread().Run));
                    failThread.Name = "failThread";
                    ThreadUtil.StartThread(failThread);        // exit very soon, hopefully before a suprise exception occurs
                }
            }
        }

        #endregion // Trace

        [DebuggerStepThrough]
        private class FailThread {
            [DebuggerStepThrough]
            [DebuggerHidden]
            public virtual void Run() {
                string errorText = "Fatal Error, Untrusted Assembly " + Wall.RootGetString("U", "?");
                if (Assembly.GetEntryAssembly() != null) {
                    errorText += " found in " + Assembly.GetEntryAssembly().FullName;
                }
                Log.LogFatalError(traceLog, errorText);
                // The fatal error logged above gets up to 30 seconds (30 * 1000 ms) before
                // FailFast ends the process without running finally blocks or finalizers.
                lock(this) {
                    Monitor.Wait(this, 30 * 1000);
                }
                Environment.FailFast(errorText);
            }
        }

        #region DebugOverrides

        public static class DebugOverrides
        {
            /// <summary>
            /// Stays TimeSpan.Zero when the DebugOverrides section is missing, so
            /// ServiceCommunicationTimeout then always returns its argument.
            /// </summary>
            private static TimeSpan communicationTimeout;
            static DebugOverrides()
            {
                communicationTimeout = TimeSpan.Zero;
                Init();
            }
            private static void Init()
            {
                Wall w = Wall.RootGetWall("DebugOverrides");
                if (w != null)
                {
                    // The value is in minutes and defaults to 0; a setting of 5 gives a
                    // five-minute override.
                    int timeout = w.GetInt("ServiceCommunicationTimeout", 0);        // in minutes.
                    communicationTimeout = TimeSpan.FromMinutes(timeout);
                }
            }
            /// <summary>
            /// Returns the larger of the two values, so an override can only lengthen a timeout:
            /// with an override of 5 minutes, a 2-minute default gives 5 minutes and a 10-minute
            /// default stays at 10.
            /// </summary>
            public static TimeSpan ServiceCommunicationTimeout(TimeSpan defaultValue)
            {
                if (communicationTimeout > defaultValue)
                {
                    return communicationTimeout;
                }
                return defaultValue;
            }
        }

        #endregion // DebugOverrides
    }

    /// <summary>
    /// Plain static holders with no validation here; they start as false and null until something
    /// sets them.
    /// </summary>
    public static class BootStrapSettings
    {
        private static bool retrieveFromAssembly;
        private static Assembly assemblyToRetrieveFrom;

        public static bool RetrieveFromAssembly
        {
            get { return retrieveFromAssembly; }
            set { retrieveFromAssembly = value; }
        }

        public static Assembly AssemblyToRetrieveFrom
        {
            get { return assemblyToRetrieveFrom; }
            set { assemblyToRetrieveFrom = value; }
        }
    }

}
