// Stand-in for the platform assembly that holds namespace Zentevik.EvvaVex.Public.Utilities.Base:
// only the members this library calls, declared in the shape its callers use.
using System;

namespace Zentevik.EvvaVex.Public.Utilities.Base
{
    /// <summary>
    /// The platform's log entry point. Stand-in: each entry becomes one line
    /// "time level oid.eventId message [exception]" written to System.Diagnostics.Trace
    /// and appended to <see cref="LogFile"/>.</summary>
    public static class LogUtility
    {
        private static bool stacktrace;
        private static Zentevik.EvvaVex.Public.Interfaces.Log.ILogging logRepository;

        /// <summary>The library's SystemConstants.loggingPath field, or null when the library does not have it.</summary>
        private static readonly Lazy<System.Reflection.FieldInfo> loggingPath = new Lazy<System.Reflection.FieldInfo>(() =>
        {
            Type constants = UtilitiesLibrary.GetType("Config.SystemConstants", false);
            return constants == null ? null : constants.GetField("loggingPath");
        });

        /// <summary>Whether exceptions are written with their stack trace.</summary>
        public static bool Stacktrace
        {
            get { return stacktrace; }
            set { stacktrace = value; }
        }

        /// <summary>The repository that receives the log entries once it is set; until then this stand-in writes each entry to <see cref="LogFile"/> itself.</summary>
        public static Zentevik.EvvaVex.Public.Interfaces.Log.ILogging LogRepository
        {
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
            string entry = line.Replace("\r", " ").Replace("\n", " ").ToString();
            Zentevik.EvvaVex.Public.Interfaces.Log.ILogging repository = logRepository;
            if (repository != null)
            {
                repository.Write(entry);
            }
            else
            {
                AppendToLogFile(entry);
            }
        }

        /// <summary>Appends one line to <see cref="LogFile"/>, when that is known; while a reader holds
        /// the file without sharing it for writing, it waits for it (up to about a second).</summary>
        internal static void AppendToLogFile(string entry)
        {
            string file = LogFile;
            if (file != null)
            {
                lock (typeof(LogUtility))
                {
                    System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file));
                    for (int attempt = 1; ; attempt++)
                    {
                        try
                        {
                            System.IO.File.AppendAllText(file, entry + Environment.NewLine);
                            return;
                        }
                        catch (System.IO.IOException) when (attempt < 100 && System.IO.File.Exists(file))
                        {
                            System.Threading.Thread.Sleep(10);
                        }
                    }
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
                System.Reflection.FieldInfo path = loggingPath.Value;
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
        private static System.Reflection.MethodInfo getBroker;

        /// <summary>The broker of the named context (null or "DEFAULT": the default context).</summary>
        public static Zentevik.EvvaVex.Public.Interfaces.Miscellaneous.IBroker GetBroker(string contextName)
        {
            if (getBroker == null)
            {
                Type brokerType = UtilitiesLibrary.GetType("Brokering.Broker", true);
                getBroker = brokerType.GetMethod("GetBroker",
                    System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static,
                    null, new[] { typeof(string) }, null);
                if (getBroker == null)
                {
                    throw new MissingMethodException(brokerType.AssemblyQualifiedName, "GetBroker(string)");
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

    /// <summary>
    /// The types of the Zentevik.EvvaVex.Private.Base.Utilities library that the stand-ins above use,
    /// looked up by name because this assembly is built before that library.
    /// </summary>
    internal static class UtilitiesLibrary
    {
        private const string Name = "Zentevik.EvvaVex.Private.Base.Utilities";

        /// <summary>The library's type of that name below its root namespace (e.g. "Brokering.Broker").</summary>
        internal static Type GetType(string name, bool throwOnError)
        {
            return Type.GetType(Name + "." + name + ", " + Name, throwOnError);
        }
    }
}
