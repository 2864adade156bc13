/*
 * Static front end for logging. Each Log method passes an event's originator key, event key and
 * message to the matching LogUtility level, optionally prefixing the event name. Loading the class
 * runs the bootstrap and reads the prependNamespace setting from the Logging wall. Startup code
 * sets the repository LogUtility writes to, taken either from the host broker or from a class id
 * in the init parameters. Init then sets up stack traces and symbol handling and writes the
 * opening line, and Exit logs a closing warning and ends the process.
 */
using System.Text;

using Zentevik.EvvaVex.Private.Base.Utilities.Brokering;
using Zentevik.EvvaVex.Private.Base.Utilities.BootStrapping;
using Zentevik.EvvaVex.Private.Base.Utilities.Config;
using Zentevik.EvvaVex.Private.Base.Utilities.Metrics;
using Zentevik.EvvaVex.Private.Base.Utilities.NativeUtilities;
using Zentevik.EvvaVex.Public.Interfaces.Log;
using Zentevik.EvvaVex.Public.Utilities.Base;
using Zentevik.EvvaVex.Public.Services.ServiceToolkit.Logging;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Logging
{
	public static class Log
    {
        /// <summary>
        /// Separator that Expand places between the event name and the message.
        /// </summary>
        private const string DOUBLE_POINT = ": ";
        /// <summary>
        /// Fixed message that LogStackTrace sends along with the exception.
        /// </summary>
        private const string STACKTRACE = "LogStackTrace";

        /// <summary>
        /// For windows native logevents.
        /// </summary>
        private const string NTSymbolPathEnvironmentVariableName = "_NT_SYMBOL_PATH";

        /// <summary>
        /// Static initializers run in textual order, so the bootstrap runs before the wall lookups
        /// below read configuration.
        /// </summary>
        private static bool initialized = BootStrap.Init();
        
        private static Wall myWall = Wall.RootGetWall("Logging");
	    /// <summary>
	    /// Read once when the class loads; the PrependNamespace setter can change it later, and
	    /// Expand checks it on every call.
	    /// </summary>
	    private static bool prependNamespace = Wall.GetBoolean(myWall, "prependNamespace", SystemConstants.BackDoors);

        #region ForceStaticClassInit

        /// <summary>
        /// Calling this is enough to make the runtime run the static initializers above, including
        /// BootStrap.Init; it returns that call's result.
        /// </summary>
        public static bool ForceStaticClassInit()
        {
            return initialized;
        }

        #endregion

        #region Init

        /// <summary>
        /// In this timeframe, the delegates of LogUtility have not been initialized, so do not log debug messages here!!
        /// </summary>
        public static void Init()
        {
            // Stack traces are switched on in LogUtility only when the stacktrace event is on;
            // nothing here switches them off.
            if (LogEvent.stacktrace.isOn)
            {
                LogUtility.Stacktrace = true;
            }
						
			string nativeSymbolPathEV = PlatformUtil.GetEnvironmentString(NTSymbolPathEnvironmentVariableName);
			// Symbol information is kept if _NT_SYMBOL_PATH has a value or back doors are on; it
			// is ignored only when both are absent.
			ExceptionHelper.IgnoreSymbolInformation = string.IsNullOrEmpty(nativeSymbolPathEV) && !SystemConstants.BackDoors;

            LogInfo(LogEvent.logEvent, "====== open log repository =====");
            VMInfo.LogInfo();
        }

        /// <summary>
        /// Picks the repository source: the host broker when a host is configured, otherwise the
        /// class id from the init parameters.
        /// </summary>
        public static void InitLogRepository()
        {
            if (HostSystem.IsConfigured)
            {
                LogUtility.LogRepository = GetLoggingFromHost();
            }
            else
            {
                LogUtility.LogRepository = GetLoggingFromInitParameters();
            }
        }

        /// <summary>
        /// Goes straight to the init parameters and skips the host check.
        /// </summary>
        public static void CreateDefaultLogRepository()
        {
            LogUtility.LogRepository = GetLoggingFromInitParameters();
        }

        /// <summary>
        /// Returns the field that only GetLoggingFromInitParameters assigns; the host path sets
        /// LogUtility.LogRepository without updating this field.
        /// </summary>
        public static ILogging LogRepository
        {
            get { return logRepository; }
        }

        /// <summary>
        /// If the class id is missing or creation fails, the field keeps its previous value and
        /// that value is returned, so the result can be null.
        /// </summary>
        private static ILogging GetLoggingFromInitParameters()
        {
            string loggingCLSID = ConfigRepositoryInitParameters.LoggingCLSID;
            if (loggingCLSID != null)
            {
                try
                {
                    // Factory builds the repository from its class id string; an object that is
                    // not ILogging fails the cast and lands in the catch.
                    logRepository = (ILogging)Factory.CreateInstance(loggingCLSID);
                }
                catch (System.Exception excep)
                {
                    // A creation failure is logged at info level and swallowed.
                    LogInfo(LogEvent.logEvent, "Failure in creating logRepository from: " + loggingCLSID, excep);
                }
            }
            else
            {
                LogFatalError(LogEvent.logEvent,
                "Could not determine logRepository CLSID");
            }
            return logRepository;
        }

        private static ILogging GetLoggingFromHost()
        {
            // Stays null when the host broker throws; the failure is logged as fatal and not
            // rethrown.
            ILogging loggingRepository = null;
            try
            {
                string loggingSpecification = "Host:LoggingRepository";
                loggingRepository = (ILogging)HostSystem.HostBroker.CreateInstance(loggingSpecification);
            }
            catch (System.Exception excep)
            {
                LogFatalError(LogEvent.logEvent,
                              "Could not get Logging instance from host", excep);
            }
            return loggingRepository;
        }

        #endregion

        #region Attributes

        public static bool PrependNamespace
        {
            get { return prependNamespace; }
            set { prependNamespace = value; }
        }

        #endregion

        #region Log methods (exposed methods are not compiled with debug flag)

        /// <summary>
        /// Example: an event named Core with code 3 logs Core:==== Logging closed, exit code 3 ====
        /// as a warning, and Expand may prefix the name again.
        /// </summary>
        public static void Exit(BaseLogEvent e, int code)
        {
            StringBuilder exitMessage = new StringBuilder(256);

            exitMessage.Append(e.Name);
            exitMessage.Append(":==== Logging closed, exit code ");
            exitMessage.Append(code);
            exitMessage.Append(" ====");

            try
            {
                // The exit sits in finally, so the process ends with the given code even if
                // writing the warning throws.
                LogUtility.Warning(e.originatorKey, e.eventKey, Expand(e, exitMessage.ToString()), null);
            }
            finally
            {
                // That's it, we go down...
                System.Environment.Exit(code);
            }
        }


        /// <summary>
        /// Both debug overloads drop the message unless the event is on, and those that pass go out
        /// at info level; every other Log method writes unconditionally.
        /// </summary>
        public static void LogDebug(BaseLogEvent e, string d)
        {
            if (e.IsOn)
            {
                LogUtility.Info(e.originatorKey, e.eventKey, Expand(e, d), null);
            }
        }

        public static void LogDebug(BaseLogEvent e, string d, System.Exception exception)
        {
            if (e.IsOn)
            {
                LogUtility.Info(e.originatorKey, e.eventKey, Expand(e, d), exception);
            }
        }

        public static void LogInfo(BaseLogEvent e, string d)
        {
            LogUtility.Info(e.originatorKey, e.eventKey, Expand(e, d), null);
        }

        public static void LogInfo(BaseLogEvent e, string d, System.Exception exception)
        {
            LogUtility.Info(e.originatorKey, e.eventKey, Expand(e, d), exception);
        }

        public static void LogInfoAlways(BaseLogEvent e, string d)
        {
            LogUtility.InfoAlways(e.originatorKey, e.eventKey, Expand(e, d), null);
        }

        public static void LogInfoAlways(BaseLogEvent e, string d, System.Exception exception)
        {
            LogUtility.InfoAlways(e.originatorKey, e.eventKey, Expand(e, d), exception);
        }

        public static void LogWarning(BaseLogEvent e, string d)
        {
            LogUtility.Warning(e.originatorKey, e.eventKey, Expand(e, d), null);
        }

        public static void LogWarning(BaseLogEvent e, string d, System.Exception exception)
        {
            LogUtility.Warning(e.originatorKey, e.eventKey, Expand(e, d), exception);
        }

        public static void LogUserRecoverableError(BaseLogEvent e, string d)
        {
            LogUtility.UserRecoverableError(e.originatorKey, e.eventKey, Expand(e, d), null);
        }

        public static void LogUserRecoverableError(BaseLogEvent e, string d, System.Exception exception)
        {
            LogUtility.UserRecoverableError(e.originatorKey, e.eventKey, Expand(e, d), exception);
        }

        public static void LogNonRecoverableError(BaseLogEvent e, string d)
        {
            LogUtility.NonRecoverableError(e.originatorKey, e.eventKey, Expand(e, d), null);
        }

        public static void LogNonRecoverableError(BaseLogEvent e, string d, System.Exception exception)
        {
            LogUtility.NonRecoverableError(e.originatorKey, e.eventKey, Expand(e, d), exception);
        }

        public static void LogFatalError(BaseLogEvent e, string d)
        {
            LogUtility.FatalError(e.originatorKey, e.eventKey, Expand(e, d), null);
        }

        public static void LogFatalError(BaseLogEvent e, string d, System.Exception exception)
        {
            LogUtility.FatalError(e.originatorKey, e.eventKey, Expand(e, d), exception);
        }

        public static void LogSuccess(BaseLogEvent e, string d)
        {
            LogUtility.Success(e.originatorKey, e.eventKey, Expand(e, d), null);
        }

        public static void LogSuccess(BaseLogEvent e, string d, System.Exception exception)
        {
            LogUtility.Success(e.originatorKey, e.eventKey, Expand(e, d), exception);
        }

        public static void LogCancelled(BaseLogEvent e, string d)
        {
            LogUtility.Cancelled(e.originatorKey, e.eventKey, Expand(e, d), null);
        }

        public static void LogCancelled(BaseLogEvent e, string d, System.Exception exception)
        {
            LogUtility.Cancelled(e.originatorKey, e.eventKey, Expand(e, d), exception);
        }

        public static void LogFailed(BaseLogEvent e, string d)
        {
            LogUtility.Failed(e.originatorKey, e.eventKey, Expand(e, d), null);
        }

        public static void LogFailed(BaseLogEvent e, string d, System.Exception exception)
        {
            LogUtility.Failed(e.originatorKey, e.eventKey, Expand(e, d), exception);
        }

        public static void LogTestSuccess(BaseLogEvent e, string d)
        {
            LogUtility.TestSuccess(e.originatorKey, e.eventKey, Expand(e, d), null);
        }

        public static void LogTestSuccess(BaseLogEvent e, string d, System.Exception exception)
        {
            LogUtility.TestSuccess(e.originatorKey, e.eventKey, Expand(e, d), exception);
        }

        public static void LogTestError(BaseLogEvent e, string d)
        {
            LogUtility.TestError(e.originatorKey, e.eventKey, Expand(e, d), null);
        }

        public static void LogTestError(BaseLogEvent e, string d, System.Exception exception)
        {
            LogUtility.TestError(e.originatorKey, e.eventKey, Expand(e, d), exception);
        }

        public static void LogStatistics(BaseLogEvent e, string d)
        {
            LogUtility.Statistics(e.originatorKey, e.eventKey, Expand(e, d), null);
        }

        /// <summary>
        /// The message is always the fixed LogStackTrace text, passed through Expand like any
        /// other.
        /// </summary>
        public static void LogStackTrace(BaseLogEvent e, System.Exception exception)
        {
            LogUtility.StackTrace(e.originatorKey, e.eventKey, Expand(e, STACKTRACE), exception);
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// Example: with prefixing on, name Net and message timeout give Net: timeout, and the
        /// buffer capacity is 2 for the separator plus both lengths. A null name or message adds
        /// nothing. With prefixing off, the message is returned as is, even when null.
        /// </summary>
        private static string Expand(BaseLogEvent e, string d)
        {
            if (prependNamespace)
            {
                string eventName = e.Name;
                int buflen = 2;
                if (eventName != null)
                {
                    buflen += eventName.Length;
                }
                if (d != null)
                {
                    buflen += d.Length;
                }
                StringBuilder sb = new StringBuilder(buflen);
                sb.Append(eventName);
                sb.Append(DOUBLE_POINT);
                sb.Append(d);
                return sb.ToString();
            }
            return d;
        }

        #endregion


        /// <summary>
        /// Declared last, so its null initializer runs after the bootstrap call at the top of the
        /// class.
        /// </summary>
        private static Public.Interfaces.Log.ILogging logRepository = null;
	}
}
