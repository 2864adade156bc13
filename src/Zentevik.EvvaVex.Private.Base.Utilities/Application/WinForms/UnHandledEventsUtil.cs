using System;
using System.Diagnostics;
using System.Threading;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using System.Text;
using System.Windows.Forms;
using Zentevik.EvvaVex.Private.Base.Utilities.BootStrapping;
using Zentevik.EvvaVex.Private.Base.Utilities.Config;
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;
using Zentevik.EvvaVex.Public.Services.ServiceToolkit.Logging;
using Zentevik.EvvaVex.Public.Utilities.Base;

namespace Zentevik.EvvaVex.Private.Base.Utilities {
	/// <summary>
	/// <para>
	/// This utility class listens to all unhandled exceptions in UI threads and also those in non UI
	/// threads/code in an application :
	/// </para>
	/// 1. The handler for the UI threads - UnHandledUIException:
	///	<para>
	/// The Application class in the System.Windows.Forms namespace has a ThreadException handler. This handler
	///	is not set by default and should be set using Application.ThreadException += new

	/// ThreadExceptionEventHandler(existingHandlerSignature) function. It is always a good practice to register
	/// your application thread/threads[created by you] to listen to this UI specific exception handling mechanism 
	/// using the RegisterMessageLoopThread.
	/// In addition to logging the exception, this handler also delivers the event to all the handlers registered
	/// to the public event UnHandledUIException
	///	</para>
	///	<para>
	/// By default you will find that as part of the initial UnHandledExceptionUtil class loading for Zentevik PMS
	/// products, the current thread is also registered to listen to the Application class ThreadException
	/// event (using the Init function - from code). This will eliminate most of the unhandled exceptions/case.
	///	</para>
	///
	///	2. The handler for ALL threads - (UI and Non UI)- default AppDomain - UnHandledConsoleException:

	///	<para>
	/// The AppDomain class in the System namespace has a UnhandledException handler. This handler is set by
	/// default and an attempt to set to another handler will fail. All applications and services that use
	/// the PMS.BaseServices.UnHandledExceptionUtil will have this exception handler built into it by default.
	/// The way it behaves could differ for a UI or Non UI application/service. In additional to logging the
	/// exception, this handler also delivers the event to all the handlers registered to the public event
	/// UnHandledConsoleException
	///	</para>
	///	<para>
	/// By default you will find that as part of the initial UnHandledExceptionUtil class loading for Zentevik
	/// PMS products, the current thread is also registered to listen to the AppDomain class.UnhandledException
	/// event (inside the static constructor). This will eliminate most of the unhandled exceptions/case.
	///	</para>

	/// 
	///	<para>
	/// <b>Criteria for UI/Non UI</b>
	/// Any code that is in a form is a UI code or also uses System.Drawing(Bitmap class or Icon) is in general
	/// considered UI code.
	/// </para>
	///	<h4>FAQ</h4>
	///	<para>
	/// I am the Application developer/I am the assembly developer. How do I implement a centralized Exceptionlog ?
	/// Answer:
	/// </para>
	///	<para>
	/// 1) For UI:
	/// At the very first load at application - if it is a form, the first thing in the form_load should be:
	///	UnhandledExceptionUtil.RegisterMessageLoopThread();
	/// 2) For non UI:
	/// At the first Console.write - if it is a console application, in the first console.write put the following code
	///	UnhandledExceptionUtil.OnUnhandledException but you should make sure that the assembly that has
	/// the code UnhandledExceptionUtil.OnUnhandledExceptionis is registered in app. That is the code in the
	/// registered class is called before it crashes the application/system. To know whether you have succeeded,
	/// click the close button of the application/console and check the log file if there is an unhandled exception in it.
	/// </para>
	///	<para>
	/// The above two steps are ok - if you have called these function within the thread that runs the message loop (UI)
	/// </para>
	///	<para>
	/// For the Service Developer - who wants the whole service (including the class that inherits from
	/// ServiceBase class - The OnStart(...) and OnStop(...))
	/// Just put these 2 lines in the constructor (public NameUSSService(){} of the Service component:
	///	UnhandledExceptionUtil.RegisterMessageLoopThread ();
	/// 	AppDomain.CurrentDomain.UnhandledException +=new UnhandledExceptionEventHandler(OnUnhandledAppDomainException);
	/// </para>
	///	<h4>Very IMPORTANT</h4>
	///	<para>
	/// <Excerpts from MSDN for AppDomain>
	/// Specify security permissions for the event: UnmanagedCode .Demand for the event left out in all domains except the primary application domain. 
	/// Note: Event permission demands do not work in the client scenario.  
	///  
	/// Exceptions	Exception	Condition
	/// System.Security.SecurityException	UnhandledException is set in a non default domain.
	/// UnmanagedCode is not granted to the caller of add.
	/// 
	/// </Excerpts from MSDN for AppDomain>
	/// </para>
	/// <para>
	/// This means before the unhandled exception occurs in your class/assembly, your code must have setup the unhandled
	/// exception handling mechanism
	///	through a call to UnhandledExceptionUtil.OnUnhandledException. Otherwise, it (the unhandled exception) will not
	///	fire in your assembly and hence not registered in the logs - but will only display in the current console.
	/// </para>
	/// </summary>
	/// <date>27/6/07</date>
	/// <version>
	/// 0.1
	/// </version>
	public static class UnHandledExceptionUtil {
		/// <summary>
		/// The static constructor runs on first use of the class. ForceStaticClassInit exists only
		/// to trigger it, so that BootStrap.Init runs before any handler is attached.
		/// </summary>
		static UnHandledExceptionUtil() {
			BootStrap.Init();
			AppDomain currentAppDomain = AppDomain.CurrentDomain;
			currentAppDomain.UnhandledException += new UnhandledExceptionEventHandler(OnUnhandledException);
			RegisterMessageLoopThread();
		}

		private static System.Threading.ThreadExceptionEventHandler onUnHandledUIExceptionDelegate;

		public static event System.Threading.ThreadExceptionEventHandler UnHandledUIException {
			// For a static member, Synchronized locks on the type object. That is the same monitor
			// the AppDomain handler waits on, so add and remove block while that handler holds it.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				onUnHandledUIExceptionDelegate += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				onUnHandledUIExceptionDelegate -= value;
			}
		}

		private static System.UnhandledExceptionEventHandler onUnHandledConsoleExceptionDelegate;

		public static event System.UnhandledExceptionEventHandler UnHandledConsoleException {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				onUnHandledConsoleExceptionDelegate += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				onUnHandledConsoleExceptionDelegate -= value;
			}
		}

		/// <summary>
		/// This function registers the current thread to listen for all the unhandled exceptions that occur in the Application
		/// class ThreadException. This is very critical for an application (UI or UI-Non UI
		/// Hybrid) that needs to handle all the unhandled exceptions.
		/// </summary>
		public static void RegisterMessageLoopThread() {
			// Add the event handler for handling UI thread exceptions to the event.
			Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(OnThreadException);
		}

		/// <summary>
		/// This function un-registers the current thread. This is useful when you are not interested in the unhandled exceptions.
		/// </summary>
		public static void UnregisterMessageLoopThread() {
			// Delegates to the same static method compare equal, so this removes one earlier
			// registration.
			Application.ThreadException -= new System.Threading.ThreadExceptionEventHandler(OnThreadException);
		}

		public static void ShowExceptionInTestMode(Exception e) {
			ShowExceptionInTestMode(null, e);
		}

		/// <summary>
		/// A unified way to display an error message dialog box in the developer's environment (test environment).
		/// This would be usually associated with a System.Exception.
		/// </summary>
		/// <param name="message"></param>
		/// <param name="e"></param>
		public static void ShowExceptionInTestMode(String message, Exception e) {
			ShowExceptionInTestMode(LogEvent.unHandledAppDomainExceptions, message, e);
		}

		public static void ShowExceptionInTestMode(BaseLogEvent logEvent, String message, Exception e) {
			bool currentStackTraceSetting = LogUtility.Stacktrace;
			// Stack traces and exception logging are forced only for this warning, and the
			// caller's settings are put back afterwards.
			LogUtility.Stacktrace = true;

			bool curExceptionHelperLoggingSetting = ExceptionHelper.ForceExceptionLogging;
			ExceptionHelper.ForceExceptionLogging = true;
			Log.LogWarning(logEvent, message ?? "Unhandled Exception", e);
			ExceptionHelper.ForceExceptionLogging = curExceptionHelperLoggingSetting;
			LogUtility.Stacktrace = currentStackTraceSetting;

			if (SystemConstants.TestMode) {
				// e must not be null here, because Message and StackTrace are read from it.
				System.Windows.Forms.MessageBox.Show(
					String.Format("Unhandled exception : {0}\nAdditional Info: {1}\n\nStackTrace:\n{2}", e.Message, message ?? "-", e.StackTrace),
					"Developer message (Test Mode)");
			}
		}

		public static void ShowMessageInTestMode(BaseLogEvent logEvent, String message, String additionalInfo) {
			Log.LogWarning(logEvent, message);
			Log.LogWarning(logEvent, additionalInfo);

			if (SystemConstants.TestMode) {
				System.Windows.Forms.MessageBox.Show(
					String.Format("Warning : {0}", message ?? "-"),
					"Developer message (Test Mode)");
			}
		}

		/// <summary>
		/// This exists to force this static class initialization before the class that uses it.
		/// </summary>
		internal static void ForceStaticClassInit() {}

		/// <summary>
		/// Callback to  the Application ThreadException handler - in the UI thread we ensure that the exception is logged and allow others to log.
		/// </summary>
		private static void OnThreadException(object sender, ThreadExceptionEventArgs uhte) {
			// Both settings are captured before the try, so finally restores them even if logging
			// or a listener throws.
			bool currentStackTraceSetting = LogUtility.Stacktrace;
			bool curExceptionHelperLoggingSetting = ExceptionHelper.ForceExceptionLogging;
			try {
				LogUtility.Stacktrace = true;
				ExceptionHelper.ForceExceptionLogging = true;
				StringBuilder logMessage = new StringBuilder(300);
				logMessage.Append("\nAn unhandled exception is seen in the application");
				logMessage.Append("\n\tThread Object [");
				logMessage.Append(sender);
				logMessage.Append("]\n\tThread Name [");
				logMessage.Append(System.Threading.Thread.CurrentThread.Name);
				logMessage.Append("]  is Background Thread [");
				logMessage.Append(System.Threading.Thread.CurrentThread.IsBackground);
				logMessage.Append("]");
				Exception ex = uhte.Exception;
				Log.LogNonRecoverableError(LogEvent.unHandledAppDomainExceptions, logMessage.ToString(), ex);
				if (onUnHandledUIExceptionDelegate != null) {
					Log.LogInfoAlways(LogEvent.unHandledAppDomainExceptions, "Calling other registered UI exception listeners before exit");
					// Listeners run only after this class has logged the exception. Anything they
					// throw is swallowed by the empty catch below.
					onUnHandledUIExceptionDelegate(sender, uhte); // can other apps deal with it ?
				}
			} catch (Exception) {
			} finally {
				LogUtility.Stacktrace = currentStackTraceSetting;
				ExceptionHelper.ForceExceptionLogging = curExceptionHelperLoggingSetting;
			}
		}

		/// <summary>
		/// Callback to  the AppDomain UnhandledException handler - in a non-UI application or a non UI thread
		/// </summary>
		private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs uhe) {
			// sender is the AppDomain that raised the event. Only the default domain ends the
			// process below.
			bool defaultAppDomain = ((AppDomain)sender).IsDefaultAppDomain();
			try {
				LogUtility.Stacktrace = true;
				ExceptionHelper.ForceExceptionLogging = true;
				StringBuilder logMessage = new StringBuilder(300);
				logMessage.Append("\nAn unhandled exception is seen in the application");
				logMessage.Append("\n\tApplication Object [");
				logMessage.Append(((AppDomain)sender).FriendlyName);
				logMessage.Append("]\n\t\tIs Terminating [");
				logMessage.Append(uhe.IsTerminating);
				logMessage.Append("]");
				logMessage.Append("\tIs default AppDomain [");
				logMessage.Append(defaultAppDomain);
				logMessage.Append("]");
				logMessage.Append(defaultAppDomain ? "\tTerminating application" : "\tNot terminating application");

				// ExceptionObject need not be an Exception; in that case ex is null.
				Exception ex = uhe.ExceptionObject as Exception;
				Log.LogNonRecoverableError(LogEvent.unHandledAppDomainExceptions, logMessage.ToString(), ex);
				// The stack trace is added to the same builder after the log call, so the event
				// log entry holds more than the log.
				ExceptionHelper.GetStackTraceFromException(ref logMessage, null, ex);
				Zentevik.EvvaVex.Public.Services.ServiceToolkit.Logging.EventLogHelper.LogInformationToEventLog(EventLogHelper.ApplicationEventLogName, "PMW", logMessage.ToString(), System.Diagnostics.EventLogEntryType.Error);
				if (onUnHandledConsoleExceptionDelegate != null) {
					onUnHandledConsoleExceptionDelegate(sender, uhe); // can other apps deal with it ?
				}
			} catch (Exception) {
			} finally {
				object monitor = typeof(UnHandledExceptionUtil);
				// Wait releases the lock and holds this thread for up to 30000 ms (30 s) unless
				// the type object is pulsed. This happens after any debugger break.
				lock (monitor) {
					if (Debugger.IsAttached) {
						Debugger.Break();
					}
					Monitor.Wait(monitor, 30000);
				}
				// Only the default domain exits, with code -1; an exception in another domain just
				// returns from the handler.
				if (defaultAppDomain) {
					// if we do NOT stop this monster here, there are more monsters popping   
					// up. We need this in debug mode to be informed at build time that 
					// something is wrong. (Missing assembly GAC file, for example, or when 
					// not using security bootstrapping).  
					Environment.Exit(-1); // for the devenv IDE    
				}
			}
		}
	}
}
