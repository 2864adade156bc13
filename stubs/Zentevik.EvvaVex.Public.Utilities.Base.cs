// Stand-in for the platform assembly that holds namespace Zentevik.EvvaVex.Public.Utilities.Base:
// only the members this library calls, declared in the shape its callers use.
using System;

namespace Zentevik.EvvaVex.Public.Utilities.Base
{
    /// <summary>Keeps this namespace present; the library imports it.</summary>
    internal static class NamespaceMarker
    {
    }

    /// <summary>
    /// The platform's log entry point. Stand-in: each entry becomes one line
    /// "time level oid.eventId message [exception]" written to System.Diagnostics.Trace
    /// and appended to <see cref="LogFile"/>;
    /// when a log repository is set, the entry is also handed to it.</summary>
    public static class LogUtility
    {
        private static bool stacktrace;
        private static Zentevik.EvvaVex.Public.Interfaces.Log.ILogging logRepository;

        /// <summary>Whether exceptions are written with their stack trace.</summary>
        public static bool Stacktrace
        {
            get { return stacktrace; }
            set { stacktrace = value; }
        }

        /// <summary>The repository that receives the log entries.</summary>
        public static Zentevik.EvvaVex.Public.Interfaces.Log.ILogging LogRepository
        {
            get { return logRepository; }
            set { logRepository = value; }
        }

        public static void Info(int originatorId, int eventId, string message) { Write("Info", originatorId, eventId, message, null); }
        public static void Info(int originatorId, int eventId, string message, Exception exception) { Write("Info", originatorId, eventId, message, exception); }
        public static void InfoAlways(int originatorId, int eventId, string message, Exception exception) { Write("InfoAlways", originatorId, eventId, message, exception); }
        public static void Warning(int originatorId, int eventId, string message, Exception exception) { Write("Warning", originatorId, eventId, message, exception); }
        public static void UserRecoverableError(int originatorId, int eventId, string message, Exception exception) { Write("UserRecoverableError", originatorId, eventId, message, exception); }
        public static void NonRecoverableError(int originatorId, int eventId, string message, Exception exception) { Write("NonRecoverableError", originatorId, eventId, message, exception); }
        public static void FatalError(int originatorId, int eventId, string message, Exception exception) { Write("FatalError", originatorId, eventId, message, exception); }
        public static void Success(int originatorId, int eventId, string message, Exception exception) { Write("Success", originatorId, eventId, message, exception); }
        public static void Cancelled(int originatorId, int eventId, string message, Exception exception) { Write("Cancelled", originatorId, eventId, message, exception); }
        public static void Failed(int originatorId, int eventId, string message, Exception exception) { Write("Failed", originatorId, eventId, message, exception); }
        public static void TestSuccess(int originatorId, int eventId, string message, Exception exception) { Write("TestSuccess", originatorId, eventId, message, exception); }
        public static void TestError(int originatorId, int eventId, string message, Exception exception) { Write("TestError", originatorId, eventId, message, exception); }
        public static void Statistics(int originatorId, int eventId, string message, Exception exception) { Write("Statistics", originatorId, eventId, message, exception); }
        public static void StackTrace(int originatorId, int eventId, string message, Exception exception) { Write("StackTrace", originatorId, eventId, message, exception); }

        private static void Write(string level, int originatorId, int eventId, string message, Exception exception)
        {
            System.Text.StringBuilder line = new System.Text.StringBuilder(128);
            line.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture));
            line.Append(' ').Append(level).Append(' ').Append(originatorId).Append('.').Append(eventId).Append(' ').Append(message);
            if (exception != null)
            {
                line.Append(" [").Append(stacktrace ? exception.ToString() : exception.GetType().FullName + ": " + exception.Message).Append(']');
            }
            System.Diagnostics.Trace.WriteLine(line.ToString());
            string file = LogFile;
            if (file != null)
            {
                lock (typeof(LogUtility))
                {
                    System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file));
                    System.IO.File.AppendAllText(file, line.Replace("\r", " ").Replace("\n", " ").Append(Environment.NewLine).ToString());
                }
            }
        }

        /// <summary>The log file, EvvaVex.log in the library's SystemConstants.loggingPath (read by name:
        /// this assembly is built before that library; a relative path is taken under the system temp
        /// folder); null when that path is not known.</summary>
        public static string LogFile
        {
            get
            {
                Type constants = Type.GetType("Zentevik.EvvaVex.Private.Base.Utilities.Config.SystemConstants, Zentevik.EvvaVex.Private.Base.Utilities", false);
                System.Reflection.FieldInfo path = constants == null ? null : constants.GetField("loggingPath");
                string dir = path == null ? null : (string)path.GetValue(null);
                if (string.IsNullOrEmpty(dir))
                {
                    return null;
                }
                // a path that is not rooted here (e.g. "C:\temp\acpLogging" off Windows) goes under the system temp folder
                return System.IO.Path.Combine(System.IO.Path.GetTempPath(), dir, "EvvaVex.log");
            }
        }
    }

    /// <summary>
    /// The platform's access to the brokers of named contexts. The brokers themselves are the
    /// Zentevik.EvvaVex.Private.Base.Utilities library's Brokering.Broker (GetBroker(contextName)),
    /// reached by name because this assembly is built before that library.
    /// </summary>
    public static class BrokerUtilities
    {
        private const string BrokerTypeName =
            "Zentevik.EvvaVex.Private.Base.Utilities.Brokering.Broker, Zentevik.EvvaVex.Private.Base.Utilities";

        private static System.Reflection.MethodInfo getBroker;

        /// <summary>The broker of the named context (null or "DEFAULT": the default context).</summary>
        public static Zentevik.EvvaVex.Public.Interfaces.Miscellaneous.IBroker GetBroker(string contextName)
        {
            if (getBroker == null)
            {
                Type brokerType = Type.GetType(BrokerTypeName, true);
                getBroker = brokerType.GetMethod("GetBroker",
                    System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static,
                    null, new[] { typeof(string) }, null);
                if (getBroker == null)
                {
                    throw new MissingMethodException(BrokerTypeName, "GetBroker(string)");
                }
            }
            try
            {
                return (Zentevik.EvvaVex.Public.Interfaces.Miscellaneous.IBroker)getBroker.Invoke(null, new object[] { contextName });
            }
            catch (System.Reflection.TargetInvocationException e) when (e.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }
    }
}
