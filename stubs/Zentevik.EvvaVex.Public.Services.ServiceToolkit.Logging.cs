// Stand-in for the platform assembly that holds namespace Zentevik.EvvaVex.Public.Services.ServiceToolkit.Logging:
// only the members this library calls, declared in the shape its callers use.
using System;

namespace Zentevik.EvvaVex.Public.Services.ServiceToolkit.Logging
{
    /// <summary>
    /// Stack trace helpers. Stand-in: the traces come from System.Diagnostics.</summary>
    public static class ExceptionHelper
    {
        private static bool forceExceptionLogging;
        private static bool ignoreSymbolInformation;

        /// <summary>Whether exceptions are logged even when their log event is off.</summary>
        public static bool ForceExceptionLogging
        {
            get { return forceExceptionLogging; }
            set { forceExceptionLogging = value; }
        }

        /// <summary>Whether file and line information is left out of stack traces.</summary>
        public static bool IgnoreSymbolInformation
        {
            get { return ignoreSymbolInformation; }
            set { ignoreSymbolInformation = value; }
        }

        /// <summary>The stack trace of the calling thread.</summary>
        public static string GetStackTraceFromCurrentThread()
        {
            return new System.Diagnostics.StackTrace(1, !ignoreSymbolInformation).ToString();
        }

        /// <summary>The message, then the exception with its stack trace (and inner exceptions).</summary>
        public static string GetStackTraceFromException(string message, Exception exception)
        {
            System.Text.StringBuilder buffer = new System.Text.StringBuilder(512);
            GetStackTraceFromException(ref buffer, message, exception);
            return buffer.ToString();
        }

        /// <summary>Appends the message, then the exception with its stack trace (and inner exceptions).</summary>
        public static void GetStackTraceFromException(ref System.Text.StringBuilder buffer, string message, Exception exception)
        {
            if (buffer == null)
            {
                buffer = new System.Text.StringBuilder(512);
            }
            if (!string.IsNullOrEmpty(message))
            {
                buffer.AppendLine(message);
            }
            if (exception != null)
            {
                buffer.Append(exception.ToString());
            }
        }

        /// <summary>Appends the message and the stack trace of a thread: the calling thread's own trace;
        /// the trace of another thread cannot be taken here, so only its identity is appended.</summary>
        public static void GetStackTraceFromThread(ref System.Text.StringBuilder buffer, string message, System.Threading.Thread thread)
        {
            if (buffer == null)
            {
                buffer = new System.Text.StringBuilder(512);
            }
            if (!string.IsNullOrEmpty(message))
            {
                buffer.AppendLine(message);
            }
            if (thread == null)
            {
                return;
            }
            buffer.Append("Thread '").Append(thread.Name).Append("' (").Append(thread.ManagedThreadId).AppendLine(")");
            if (thread == System.Threading.Thread.CurrentThread)
            {
                buffer.Append(new System.Diagnostics.StackTrace(1, !ignoreSymbolInformation).ToString());
            }
            else
            {
                buffer.Append("   (stack trace of another thread is not available)");
            }
        }
    }

    /// <summary>
    /// Writes to the system event log. Stand-in: there is no Windows event log here, so each entry
    /// becomes one line "logName source type: message" on System.Diagnostics.Trace and standard error.</summary>
    public static class EventLogHelper
    {
        /// <summary>Name of the application event log.</summary>
        public const string ApplicationEventLogName = "Application";

        public static void LogInformationToEventLog(string logName, string source, string message, System.Diagnostics.EventLogEntryType entryType)
        {
            string line = logName + " " + source + " " + entryType + ": " + message;
            System.Diagnostics.Trace.WriteLine(line);
            Console.Error.WriteLine(line);
        }
    }

    /// <summary>
    /// The platform's logging repository, created through the Factory from the LoggingCLSID of the
    /// config init parameters (broker alias "TestLoggingRepository"). Stand-in: it stores each entry
    /// as one line in the log file of LogUtility.</summary>
    public sealed class TestLoggingRepository : Zentevik.EvvaVex.Public.Interfaces.Log.ILogging
    {
        /// <summary>Appends the entry to the log file.</summary>
        public void Write(string entry)
        {
            Zentevik.EvvaVex.Public.Utilities.Base.LogUtility.AppendToLogFile(entry);
        }
    }

    /// <summary>
    /// Writer of the platform's trace log. Stand-in: each record becomes one line on System.Diagnostics.Trace.</summary>
    public sealed class LogWriterInt
    {
        private static readonly LogWriterInt trace = new LogWriterInt("Trace");

        private readonly string channel;

        private LogWriterInt(string channel)
        {
            this.channel = channel;
        }

        /// <summary>The trace channel.</summary>
        public static LogWriterInt Trace
        {
            get { return trace; }
        }

        public void Info(int originatorId, int eventId, Zentevik.EvvaVex.Public.Interfaces.Log.Service.EventType eventType, string message)
        {
            Write(originatorId, eventId, eventType, message, null);
        }

        /// <param name="bexMessage">Machine-readable record (e.g. a "$>" performance record)</param>
        /// <param name="stackTrace">Optional stack traces, or null</param>
        /// <param name="message">Human-readable message</param>
        public void Info(int originatorId, int eventId, Zentevik.EvvaVex.Public.Interfaces.Log.Service.EventType eventType, string bexMessage, string stackTrace, string message)
        {
            Write(originatorId, eventId, eventType, bexMessage + " | " + message, stackTrace);
        }

        private void Write(int originatorId, int eventId, Zentevik.EvvaVex.Public.Interfaces.Log.Service.EventType eventType, string text, string stackTrace)
        {
            string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture)
                + " " + channel + " " + eventType + " " + originatorId + "." + eventId + " " + text;
            if (!string.IsNullOrEmpty(stackTrace))
            {
                line += Environment.NewLine + stackTrace;
            }
            System.Diagnostics.Trace.WriteLine(line);
        }
    }
}
