using Zentevik.EvvaVex.Public.Services.ServiceToolkit.Logging;
using Zentevik.EvvaVex.Public.Utilities.Base;
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using Zentevik.EvvaVex.Private.Base.Utilities.NativeUtilities;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Config
{
	public static partial class SystemConstants
	{

		// True iff this is production is in vigilantMode. In vigilantMode, clients will wait and try again when the server fails.
		private static bool vigilantMode = false;



		/**
		 * True iff the testMode should be used.
		 */
		private static bool testMode = false;

		public static bool TestMode
		{
			set
			{
				testMode = value;
			}
			get
			{
				return testMode;
			}
		}
		/**
		 * True iff vigilant mode should be used.
		 */
		public static bool VigilantMode
		{
			set
			{
				vigilantMode = value;
			}
			get
			{
				return vigilantMode;
			}
		}

		private static bool backDoorsInitialized = false;
		private static bool backDoors = false;

		/**
		 * True iff back doors should be traversable if possible.
		 */
		public static bool BackDoors
		{
			set
			{
				backDoors = value;
				// Only a true assignment is checked. If MIPSECURE is set to any value, the result
				// is forced to false, whatever the caller asked for.
				if (backDoors)
				{
					string envVar = PlatformUtil.GetEnvironmentString("MIPSECURE");
					// if environment-variable is set, don't allow back-doors
					if (envVar != null)
					{
						backDoors = false;
					}
				}
				backDoorsInitialized = true;
			}
			get
			{
				// Lazy probe, run once. Assigning through the property marks it initialized, so
				// the assembly load is never retried. Any load failure, not only a missing file,
				// closes the back doors.
				if (!backDoorsInitialized)
				{
					try {
						// if this assembly was installed, test's won't work
						Assembly.Load("Zentevik.EvvaVex.Private.Tests.Base.Alpha.Component, Version=10.1.1.2, Culture=neutral, PublicKeyToken=223d991ebf2e6ef5");
						BackDoors = true;
					}catch(Exception) {
						BackDoors = false;
					}
				}

				return backDoors;
			}
		}


		// --------------------------------------------------------------------
		// CONFIGURATION STUFF -- DONT EDIT !!!
		// --------------------------------------------------------------------
		public static readonly string fileSeparator = Path.DirectorySeparatorChar.ToString();
		public static readonly string eol = Environment.NewLine;
		public static readonly string userHome;
		private static string userHomeDir = null;
		public static readonly string tempPath;
		private static string tempPathDir = null;
		public static readonly string debugOnOffPath;
		private static string theDebugOnOffPath = null;
		public static readonly string inProcFlagPath;
		private static string theInProcFlagPath = null;
		public static readonly string loggingPath;
		private static string theLoggingPath = null;
		public static readonly string persistencyPath;
		private static string thePersistencyPath = null;
		public static readonly string configurationFileName;
		private static string theConfigurationFileName = null;
		public static readonly string acpWallSearchPath;
		private static string theAcpWallSearchPath = null;
		private static string fileName = "SystemConstants.apf";
		public static readonly string os = Environment.OSVersion.Platform.ToString();

		private static bool thisOS = true;
		// --------------------------------------------------------------------
		// CONFIGURATION STUFF END
		// --------------------------------------------------------------------


		// In general we need separate publickey, because testing methods are in subclasses.
		// Requirement: A piece of production code A should preclude testing code of another piece of production code B.
		// But production code A does want to use testing code of A.
		// So separate publickeys for separate testing-methods: When strongnamed with one developer's publickey, that testing method
		// can not be accesible from the main class. This way a developer can pass a string into a method only if this string is not necessary generated
		// by the testing code. And another developer's main code may not contain any code from testing-methods from classes that do not belong to it.
		// Between tests there is a lot of redundant code, but that can easily be refactored to one where testclasses make use of a testModel.
		private static bool checkPublicKeysInitialized = false;
		private static bool checkPublicKeys = false;

		/**
		 * True iff the Publickeys are to be checked.
		 */
		public static bool CheckPublicKeys
		{
			set
			{
				// Unlike BackDoors, MIPSECURE_PUBLICKEYS can only raise the flag. Any value of the
				// variable turns a false assignment into true.
				checkPublicKeys = value;
				if (!checkPublicKeys)
				{
					string envVar = PlatformUtil.GetEnvironmentString("MIPSECURE_PUBLICKEYS");
					if (envVar != null)
					{
						checkPublicKeys = true;
					}
				}
				checkPublicKeysInitialized = true;
			}
			get
			{
				// Reading this may trigger the BackDoors probe first. Open back doors always
				// disable the check, without looking for the config test assembly.
				if (!checkPublicKeysInitialized)
				{
					// back-doors must be traversable always
					if (BackDoors)
					{
						CheckPublicKeys = false;
					}
					else
					{
						try
						{
							// if this assembly was installed, test's won't work
							Assembly.Load("Zentevik.EvvaVex.Private.Tests.Base.Alpha.ConfigComponent, Version=10.1.1.2, Culture=neutral, PublicKeyToken=223d991ebf2e6ef5");
							CheckPublicKeys = false;
						}
						catch (Exception)
						{
							CheckPublicKeys = true;
						}
					}
				}
				return checkPublicKeys;
			}
		}

		// True iff anti debugging is to be performed (i.e. login-dialog on service that was started in debug mode directly
		private static bool antiDebuggingInitialized = false;
		private static bool antiDebugging = false;

		/**
		 * True iff anti debugging should be performed.
		 */
		public static bool AntiDebugging
		{
			set
			{
				antiDebugging = value;
				if (!antiDebugging)
				{
					string envVar = PlatformUtil.GetEnvironmentString("MIPSECURE_ANTIDEBUGGING");
					if (envVar != null)
					{
						antiDebugging = true;
					}
				}
				antiDebuggingInitialized = true;
			}
			get
			{
				// Same rule as CheckPublicKeys: open back doors win, and otherwise a missing test
				// assembly turns anti debugging on.
				if (!antiDebuggingInitialized)
				{
					// back-doors must be traversable always
					if (BackDoors)
					{
						AntiDebugging = false;
					}
					else
					{
						try
						{
							// if this assembly was installed, test's won't work => BrokerTestLaunch will handle the TestFiles
							// so we assumme windows-authenication is to be used
							Assembly.Load("Zentevik.EvvaVex.Private.Tests.Base.Alpha.BrokerTest, Version=10.1.1.2, Culture=neutral, PublicKeyToken=223d991ebf2e6ef5");
							AntiDebugging = false;
						}
						catch (Exception)
						{
							AntiDebugging = true;
						}
					}
				}

				return antiDebugging;
			}
		}

		private static bool resourcesFromDllInitialized = false;
		private static bool resourcesFromDll = false;

		/**
		 * True iff internal resources should be obtained using a Localization-dll.
		 */
		public static bool ResourcesFromDll
		{
			set
			{
				resourcesFromDll = value;
				if (!resourcesFromDll)
				{
					string envVar = PlatformUtil.GetEnvironmentString("MIPSECURE_RESOURCES_FROM_DLL");
					if (envVar != null)
					{
						resourcesFromDll = true;
					}
				}
				resourcesFromDllInitialized = true;
			}
			get
			{
				if (!resourcesFromDllInitialized)
				{
					// No probe here, so this stays false unless MIPSECURE_RESOURCES_FROM_DLL is
					// set.
					ResourcesFromDll = false;
				}

				return resourcesFromDll;
			}
		}

		private static bool comDisabledInitialized = false;
		private static bool comDisabled = false;

		/**
		 * True iff Com2Dotnet bridge is to be removed
		 */
		public static bool ComDisabled
		{
			set
			{
				comDisabled = value;
				if (!comDisabled)
				{
					string envVar = PlatformUtil.GetEnvironmentString("MIPSECURE_COM_DISABLED");
					if (envVar != null)
					{
						comDisabled = true;
					}
				}
				comDisabledInitialized = true;
			}
			get
			{
				if (!comDisabledInitialized)
				{
					// This probes a product assembly, not a test one. If it cannot be loaded, the
					// bridge counts as disabled. MIPSECURE_COM_DISABLED can force it disabled even
					// when loading succeeds.
					try
					{
						Assembly.Load("Zentevik.EvvaVex.Private.Base.Com2Dotnet.Interface, Version=10.1.1.2, Culture=neutral, PublicKeyToken=223d991ebf2e6ef5");
						ComDisabled = false;
					}
					catch (Exception)
					{
						ComDisabled = true;
					}
				}
				return comDisabled;
			}
		}

		private static bool endUserDeploymentInitialized = false;
		/// <summary>
		/// Defaults to true. The probe can lower it, but MIPSECURE_END_USER_DEPLOYMENT forces it
		/// back to true.
		/// </summary>
		private static bool endUserDeployment = true;

		/**
		 * True iff production-clients may be launched by user as internal clients.
		 */
		public static bool EndUserDeployment
		{
			set
			{
				endUserDeployment = value;
				if (!endUserDeployment)
				{
					string envVar = PlatformUtil.GetEnvironmentString("MIPSECURE_END_USER_DEPLOYMENT");
					if (envVar != null)
					{
						endUserDeployment = true;
					}
				}
				endUserDeploymentInitialized = true;
			}
			get
			{
				if (!endUserDeploymentInitialized)
				{
					try
					{
						// if this assembly was installed, test's won't work
						Assembly.Load("Zentevik.EvvaVex.Private.Tests.ProcessingService.Auto.MessageBroker.RemoteMB, Version=10.1.1.2, Culture=neutral, PublicKeyToken=223d991ebf2e6ef5");
						EndUserDeployment = false;
					}
					catch (Exception)
					{
						EndUserDeployment = true;
					}
				}

				return endUserDeployment;
			}
		}

		private static bool logToConsoleInitialized = false;
		private static bool logToConsoleOnly = false;

		/**
		 * True iff Exceptions should be logged to the console only.
		 * This may be true for production and can be activated using the environment-variable.
		 */
		public static bool LogToConsoleOnly
		{
			get
			{
				// Read once and cached. There is no setter, so only the environment variable's
				// presence decides this, not its value.
				if (!logToConsoleInitialized)
				{
					string envVar = PlatformUtil.GetEnvironmentString("MIP_LOG_TO_CONSOLE_ONLY");
					logToConsoleOnly = (null != envVar);
					logToConsoleInitialized = true;
				}
				return logToConsoleOnly;
			}
		}

		// may we also log DICOM datasets without passing compliance-tests first?
		private static bool allowIllegalDICOM = true;

		public static bool AllowIllegalDICOM
		{
			get
			{
				return allowIllegalDICOM;
			}
		}


		// should licensing-checks be performed?
		private static bool checkLicensesInitialized = false;
		private static bool checkLicenses = false;

		/**
		 * True iff all licenses should be checked.
		 */
		public static bool CheckLicenses
		{
			get
			{
				if (!checkLicensesInitialized)
				{
					// if backdoors are opened always don't check licenses to enable unit-tests
					if (BackDoors)
					{
						CheckLicenses = false;
					}
					else
					{
						try
						{
							// if this assembly was installed, test's won't work
							Assembly.Load("Zentevik.EvvaVex.Private.Tests.Services.FlexLMStub, Version=10.1.1.2, Culture=neutral, PublicKeyToken=223d991ebf2e6ef5");
							CheckLicenses = false;
						}
						catch (Exception)
						{
							CheckLicenses = true;
						}
					}
				}
				return checkLicenses;
			}

			set
			{
				checkLicenses = value;
				if (false == checkLicenses)
				{
					string envVar = PlatformUtil.GetEnvironmentString("MIPSECURE_CHECK_LICENSES");
					if (null != envVar)
					{
						checkLicenses = true;
					}
				}
				checkLicensesInitialized = true;
			}
		}

		// if no front-end is present and acp needs an fsfSessionId for login, must we go on in test-mode and grant a dummy key?
		private static bool alwaysGrantFSFSessionInitialized = false;
		private static bool alwaysGrantFSFSession = false;

		/**
		 * True iff even in vigilant-Mode a fsfSessionId should be granted.
		 * There are cases when it is convenient to log in directly without having a front-end, especially if one is debugging a service that
		 * needs a front-end as router-slave-service, but does not need this front-router data directly.
		 */
		public static bool AlwaysGrantFSFSession
		{
			set
			{
				alwaysGrantFSFSession = value;
				// Here the environment variable works the other way round:
				// MIPSECURE_DONOT_GRANT_DEFAULT_FSF_SESSION can only lower a true assignment to
				// false.
				if (alwaysGrantFSFSession)
				{
					string envVar = PlatformUtil.GetEnvironmentString("MIPSECURE_DONOT_GRANT_DEFAULT_FSF_SESSION");
					if (envVar != null)
					{
						alwaysGrantFSFSession = false;
					}
				}
				alwaysGrantFSFSessionInitialized = true;
			}
			get
			{
				if (!alwaysGrantFSFSessionInitialized)
				{
					try
					{
						// if this assembly was installed, test's won't work
						Assembly.Load("Zentevik.EvvaVex.Private.Tests.Services.FSF.UnitTest.SiteLogPS, Version=10.1.1.2, Culture=neutral, PublicKeyToken=223d991ebf2e6ef5");
						AlwaysGrantFSFSession = true;
					}
					catch (Exception)
					{
						AlwaysGrantFSFSession = false;
					}
				}

				return alwaysGrantFSFSession;
			}
		}

		/// <summary>
		/// Gets the Name of the Process in the Process Alias.
		/// </summary>
		public static string ProcessAlias
		{
			get
			{
				return EvvaVexEnvironmentSettings.ProcessAlias;
			}
		}


		// the Name of the Process
		public static string ProcessName
		{
			get
			{
				return EvvaVexEnvironmentSettings.ProcessName;
			}
		}

		// ========================================================
		// STATIC METHODS
		// ========================================================

		/**
		 * Provided to force static-init of the class.
		 */
		public static Type ForceStaticClassInit()
		{
			// Calling this static member is what runs the static constructor. The returned Type
			// only gives the call something to return.
			return typeof(SystemConstants);
		}


		// ========================================================
		// PRIVATE STATIC METHODS
		// ========================================================
		private static bool debugIsOn = false;
		private static bool showInfo = false;

		/**
		 * Look for a file in the following locations: environment (activated debug only); current dir, user's root
		 */
		private static FileInfo LookForConstantsFile()
		{
			// Only debug contains functionality to modify environment-variables => if not debug, don't even look in the environment var
			if (!BackDoors)
			{
				return null;
			}

			FileInfo theConfigFile;

			// Search order: the ACP_CONSTANTS_LOCATION variable, then the current directory, then
			// USERPROFILE. The first hit wins. A directory of that name also counts as found.
			string configFileLoc = PlatformUtil.GetEnvironmentString("ACP_CONSTANTS_LOCATION"); // for NT
			if (null != configFileLoc)
			{
				theConfigFile = new FileInfo(configFileLoc);
				if (File.Exists(theConfigFile.FullName) || Directory.Exists(theConfigFile.FullName))
				{
					if (debugIsOn)
					{
						Log("Found file defined in Environment: " + theConfigFile.FullName);
					}
					return theConfigFile;
				}
			}

			theConfigFile = new FileInfo(Environment.CurrentDirectory + "\\" + fileName);
			if (File.Exists(theConfigFile.FullName) || Directory.Exists(theConfigFile.FullName))
			{
				if (debugIsOn)
				{
					Log("Found file in cur dir: " + theConfigFile.FullName);
				}
				return theConfigFile;
			}
			theConfigFile = new FileInfo(PlatformUtil.GetEnvironmentString("USERPROFILE") + "\\" + fileName);
			if (File.Exists(theConfigFile.FullName) || Directory.Exists(theConfigFile.FullName))
			{
				if (debugIsOn)
				{
					Log("Found file in user.home: " + theConfigFile.FullName);
				}
				return theConfigFile;
			}

			if (debugIsOn)
			{
				Log("File NOT found in one of the locations; using default constant values");
			}
			return null;
		}

		/**
		 * Parse a given file.
		 */
		private static bool Parse(FileInfo parseFile)
		{
			StreamReader bin = null;
			try
			{
				// Read UTF-7 Decoding, because in Greek or Russian no umlauts...
				bin = new StreamReader(new StreamReader(parseFile.FullName).BaseStream, Encoding.UTF7);

				string line = bin.ReadLine();
				while (line != null)
				{
					ParseLine(line);
					line = bin.ReadLine();
				}

			}
			catch (FileNotFoundException)
			{
				if (debugIsOn)
				{
					Log("Couldn't find file: " + parseFile.ToString());
					return false;
				}
			}
			catch (IOException e2)
			{
				if (debugIsOn)
				{
					Log("Error while reading file: " + parseFile.ToString());
					Console.Error.Write(e2.StackTrace);
					Console.Error.Flush();
					return false;
				}
			}
			finally
			{
				try
				{
					// Any exception from closing is ignored, including when the reader was never
					// created.
					bin.Close(); // close bin or nothing for sure
				}
				catch (Exception)
				{
				}
			}
			return true;
		}


		private static void ParseLine(string line)
		{
			// cut off comment (if there is one)
			int comment = line.IndexOf('#'); // shell-style
			if (comment >= 0)
			{
				line = line.Substring(0, comment);
			}
			comment = line.IndexOf("//"); // c-style
			if (comment >= 0)
			{
				line = line.Substring(0, comment);
			}

			line = line.Trim();
			if (line.Length > 0)
			{
				string name = null;
				string value = null;
				// Splits at the first '=', so the value may itself contain '='. "name=" yields an
				// empty value, not null, and that empty value is still assigned.
				int equal = line.IndexOf('=');
				if (equal >= 0)
				{
					name = line.Substring(0, equal).Trim();
					value = line.Substring(equal + 1).Trim();
				}
				else
				{
					// A line with no '=' has a null value. Only the SHOW_INFO or showInfo flag can
					// act on it.
					name = line;
				}

				if (EqualsIgnoreCase(name, "SHOW_INFO") || EqualsIgnoreCase(name, "showInfo"))
				{
					showInfo = true;
				}

				// "os" is matched case-sensitively and works like a section switch: it decides
				// whether the lines that follow it apply, until the next "os" line.
				if (name.Equals("os") && value != null)
				{
					thisOS = CheckOS(value);
				}
				else if (thisOS & value != null)
				{
					// Test for name of Var and set if ok
					if (EqualsIgnoreCase(name, "USER_HOME") || EqualsIgnoreCase(name, "userHome"))
					{
						userHomeDir = value;
					}
					else if (EqualsIgnoreCase(name, "TEMP_PATH") || EqualsIgnoreCase(name, "tempPath"))
					{
						tempPathDir = value;
					}
					else if (EqualsIgnoreCase(name, "debugOnOffPath") || EqualsIgnoreCase(name, "theDebugOnOffPath"))
					{
						theDebugOnOffPath = value;
					}
					else if (EqualsIgnoreCase(name, "inProcFlagPath") || EqualsIgnoreCase(name, "theInProcFlagPath"))
					{
						theInProcFlagPath = value;
					}
					else if (EqualsIgnoreCase(name, "loggingPath") || EqualsIgnoreCase(name, "theLoggingPath"))
					{
						theLoggingPath = value;
					}
					else if (EqualsIgnoreCase(name, "persistencyPath") || EqualsIgnoreCase(name, "thePersistencyPath"))
					{
						thePersistencyPath = value;
					}
					else if (EqualsIgnoreCase(name, "configurationFileName") || EqualsIgnoreCase(name, "theConfigurationFileName"))
					{
						theConfigurationFileName = value;
					}
					else if (EqualsIgnoreCase(name, "acpWallSearchPath") || EqualsIgnoreCase(name, "theAcpWallSearchPath"))
					{
						theAcpWallSearchPath = value;
					}
					else if (debugIsOn)
					{
						Log("Encountered non-recognized constant name: " + name + '=' + value + "; in file: " + fileName);
					}
				}
			}
		}

		private static bool CheckOS(string OSName)
		{
			string curOs = Environment.OSVersion.Platform.ToString().ToLower(CultureInfo.InvariantCulture);
			string onlyOs = OSName.ToLower(CultureInfo.InvariantCulture);
			// Environment.OSVersion.Platform on Windows is "Win32NT", so any "os" value starting
			// with "win" or "nt" matches there. Other platforms need the exact lowercase platform
			// name.
			if (curOs.StartsWith("win"))
			{
				return onlyOs.StartsWith("win") || onlyOs.StartsWith("nt");
			}
			else if (curOs.Equals(onlyOs))
			{
				return true;
			}
			return false;
		}

		private static string Info()
		{
			StringBuilder buf = new StringBuilder();

			buf.Append("Adjustable constants:" + eol);
			buf.Append("=====================" + eol);
			buf.Append("USER_HOME                = " + userHome + eol);
			buf.Append("TEMP_PATH                = " + tempPath + eol);
			buf.Append("DEBUG_ON_OFF_PATH        = " + debugOnOffPath + eol);
			buf.Append("inProcFlagPath          = " + inProcFlagPath + eol);
			buf.Append("loggingPath             = " + loggingPath + eol);
			buf.Append("persistencyPath         = " + persistencyPath + eol);
			buf.Append("configurationFileName  = " + configurationFileName + eol);
			buf.Append(eol);

			buf.Append("NON-Adjustable constants:" + eol);
			buf.Append("=========================" + eol);
			// The eol line is printed only for "\n" or "\r\n"; any other newline sequence is left
			// out.
			if (eol.Equals("\n"))
			{
				buf.Append("eol                  = \\n" + eol);
			}
			if (eol.Equals("\r\n"))
			{
				buf.Append("eol                  = \\r\\n" + eol);
			}
			buf.Append("fileSeparator       = " + fileSeparator + eol);

			return buf.ToString();
		}

		private static void Log(string s)
		{
			Console.Out.WriteLine("SystemConstants LOG => " + s);
		}

		/// <summary>
		/// All readonly path fields can only be assigned here, so the order matters: parse the file
		/// into the private fields, fill in defaults for anything still null, then copy into the
		/// public readonly fields. Field initializers have already run, so reading BackDoors here
		/// runs its assembly probe during type initialization.
		/// </summary>
		static SystemConstants()
		{
			try
			{
				FileInfo configFile = LookForConstantsFile();
				if (configFile != null)
				{
					Parse(configFile);
				}

				// init the variables that are set with the constants - possibly changed - because next call accesses variables directly (and thus constants if variables are null)
				if (userHomeDir == null)
				{
					userHomeDir = "C:\\";
				}
				if (tempPathDir == null)
				{
					tempPathDir = PlatformUtil.GetEnvironmentString("MIPTEMP");
					// MIPTEMP is tried first. TEMP is consulted only when back doors are closed.
					// The last fallback is userHomeDir + "temp", e.g. "C:\" + "temp" = "C:\temp"
					// with the default home.
					if (string.IsNullOrEmpty(tempPathDir) && !BackDoors)
					{
						tempPathDir = PlatformUtil.GetEnvironmentString("TEMP");
					}
					if (string.IsNullOrEmpty(tempPathDir))
					{
						tempPathDir = userHomeDir + "temp";
					}
				}
				// Writes the chosen temp directory back under MIPTEMP, whether it came from the
				// file, an environment variable or the fallback.
				PlatformUtil.SetEnvironmentString("MIPTEMP", tempPathDir);
				if (theDebugOnOffPath == null)
				{
					// Derived from tempPathDir, e.g. "C:\temp" + "\" + "mcsDebugOnOff" =
					// "C:\temp\mcsDebugOnOff".
					theDebugOnOffPath = tempPathDir + fileSeparator + "mcsDebugOnOff";
				}
				if (theInProcFlagPath == null)
				{
					theInProcFlagPath = tempPathDir + fileSeparator + "inprocFlags";
				}
				if (theLoggingPath == null)
				{
					theLoggingPath = tempPathDir + fileSeparator + "acpLogging";
				}
				if (thePersistencyPath == null)
				{
					thePersistencyPath = tempPathDir + fileSeparator + "acpLogging";
				}
				if (theConfigurationFileName == null)
				{
					theConfigurationFileName = "SetupRegistry.xml";
				}
				if (theAcpWallSearchPath == null)
				{
					// A ';'-separated list whose second entry is ".", e.g. "C:\temp\acpWall;.".
					theAcpWallSearchPath = tempPathDir + fileSeparator + "acpWall;.";
				}

				userHome = userHomeDir;
				tempPath = tempPathDir;
				debugOnOffPath = theDebugOnOffPath;
				inProcFlagPath = theInProcFlagPath;
				loggingPath = theLoggingPath;
				persistencyPath = thePersistencyPath;
				configurationFileName = theConfigurationFileName;
				acpWallSearchPath = theAcpWallSearchPath;


				if (debugIsOn || showInfo)
				{
					Log(Info());
				}
			}
			catch (Exception ex)
			{
				// Failures are written to the application event log under the source "BootsTrap"
				// and not rethrown. Readonly fields not reached before the failure keep their
				// default null.
				string stackTrace = ExceptionHelper.GetStackTraceFromException("An unexcepted error occured initializing static System State", ex);
				EventLogHelper.LogInformationToEventLog(
						EventLogHelper.ApplicationEventLogName,
						"BootsTrap",
						stackTrace,
						System.Diagnostics.EventLogEntryType.Error);
			}

		}

		/**
		 * returns true iff a and b are equal when treated case-insensitve
		 */
		private static bool EqualsIgnoreCase(string a, string b)
		{
			// Culture-invariant, case-insensitive comparison, so "showinfo" and "SHOW_INFO" both
			// match their lowercase or uppercase forms.
			return (0 == String.Compare(a, b, StringComparison.InvariantCultureIgnoreCase));
		}
	}
}
