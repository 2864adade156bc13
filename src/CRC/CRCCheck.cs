using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;

using Zentevik.EvvaVex.Private.Interfaces.CRC;
using Zentevik.EvvaVex.Public.Exceptions;
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;


namespace Zentevik.EvvaVex.Private.Base.Utilities.CRC
{
	/// <summary>
	/// Calculates or verifies the CRC values of the files under a directory.
	/// </summary>
	public class CRCCheck : ICRCCheck, ICRCVerifyAttributes
	{
		#region Member Variables
		private bool calculateCRC = true;
		private IDictionary<string, ulong> crcCalculatedList = new Dictionary<string, ulong>();
		/// <summary>
		/// Null means neither -d nor -rd was given. They may not both be given, and
		/// CheckInputConditions turns null into true, which means recursive.
		/// </summary>
		private bool? recurseDirectory = null;
		private string crcInputPath;
		private string crcOutPutFilePath;
		private string crcCheckFilePath;
		private ICRCCalculate crcCalculate;
		private ICRCVerify crcVerify;
		private bool isInitialised;

		#endregion

		/// <summary>
		/// Enum to define the log levels.
		/// </summary>
		private enum LogLevel
		{
			/// <summary>
			/// To be used for Debug type messages.
			/// </summary>
			Debug,
			/// <summary>
			/// To be used for Information type messages.
			/// </summary>
			Info,
			/// <summary>
			/// To be used for Warning type messages.
			/// </summary>
			Warning,
			/// <summary>
			/// To be used for Error type messages.
			/// </summary>
			Error,
		}

		#region ICRCCheck methods
		/// <summary>
		/// This method sets up the object before any CRC operation is called.
		/// This method will parse the input arguments and will internally decide which operation to call. 
		/// </summary>
		/// <param name="theInputParameters">The input parameters sent in as a string which has all the inputs separated by space.</param>
		public virtual void Init(string theInputParameters, ICRCCalculate theCRCCalculator, ICRCVerify theCRCVerifier)
		{
			// Consecutive spaces produce empty tokens, which the parser skips. A null string fails
			// here with NullReferenceException before the array overload runs its checks.
			string[] inputArgs = theInputParameters.Split(' ');
			Init(inputArgs, theCRCCalculator, theCRCVerifier);
		}

		/// <summary>
		/// This method sets up the object before any CRC operation is called.
		/// This method will parse the input arguments and will internally decide which operation to call. 
		/// </summary>
		/// <param name="theInputParameters">The input parameters sent in as a string array.</param>
		public virtual void Init(string[] theInputParameters, ICRCCalculate theCRCCalculator, ICRCVerify theCRCVerifier)
		{
			// Which of the two objects is required depends on the mode, which is known only after
			// parsing, so both are stored first and checked afterwards.
			crcCalculate = theCRCCalculator;
			crcVerify = theCRCVerifier;

			if (theInputParameters == null)
			{
				LogMessage("The sent in Input Parameters cannot be null.", LogLevel.Error);
				throw new ArgumentNullException("The sent in Input Parameters cannot be null.");
			}

			if (theInputParameters.Length == 0)
			{
				LogMessage("The sent in Input Parameters cannot be empty.", LogLevel.Error);
				throw new InitializationException("The sent in Input Parameters cannot be empty.");
			}

			// Reset must come before parsing. The duplicate-option checks rely on the path fields
			// being null, and a repeated Init must start again from calculation mode.
			Reset();

			if (!ParseInputParameters(theInputParameters))
			{
				LogMessage("Parsing of Input Arguments failed...Cannot continue further...", LogLevel.Error);
				throw new InitializationException("Some of the Mandatory parameters are missing.Please see the Log.");
			}

			if (theCRCCalculator == null && calculateCRC == true)
			{
				LogMessage("The CRC Calcultor object sent in cannot be null.", LogLevel.Error);
				throw new ArgumentNullException("The CRC Calcultor object sent in cannot be null.");
			}

			if (theCRCVerifier == null && calculateCRC == false)
			{
				LogMessage("The CRC Verifier object sent in cannot be null.", LogLevel.Error);
				throw new ArgumentNullException("The CRC Verifier object sent in cannot be null.");
			}

			// Run refuses to work until this point is reached.
			isInitialised = true;
		}


		/// <summary>
		/// This method excecutes the normal login of this Class i.e. either calculation or verification of CRC.
		/// </summary>
		/// <returns></returns>
		public virtual bool Run()
		{
			if (isInitialised == false)
			{
				throw new FailException("Object not initialised Properly.");
			}

			try
			{
				if (calculateCRC == true)
				{
					return CalculateCRC();
				}

				return VerifyCRC();
			}
			catch (Exception ex)
			{
				// Any exception from either mode is wrapped in a FailException with the original
				// as inner exception. Differences found by verification come back as false, not as
				// an exception.
				string temp = "CRC " + ((calculateCRC == true) ? "Calculation" : "Verification");

				throw new FailException("Exception in " + temp, ex);
			}
		}

		/// <summary>
		/// Returns a Bool indicating whether the object is initialized for CRC Calculation or CRC Verification.
		/// </summary>
		public virtual bool IsCRCCalculation
		{
			get
			{
				return calculateCRC;
			}
		}
		#endregion

		#region ICRCVerifyAttributes Methods
		/// <summary>
		/// This property returns whether there are any newly added files after the CRC Verification is called.
		/// </summary>
		public IList<string> AddedFiles
		{
			get
			{
				// In verification mode the lists come from the verifier, which must also implement
				// ICRCVerifyAttributes or the cast throws InvalidCastException.
				if (calculateCRC == true)
				{
					return null;
				}

				return ((ICRCVerifyAttributes)crcVerify).AddedFiles;
			}
		}

		/// <summary>
		/// This property returns the Corrutpted Files found during CRC Verification.
		/// This Property will return null if CRC Verification is not called.
		/// </summary>
		public IList<string> CorruptFiles
		{
			get
			{
				if (calculateCRC == true)
				{
					return null;
				}

				return ((ICRCVerifyAttributes)crcVerify).CorruptFiles;
			}
		}

		/// <summary>
		/// This property returns the Missing Files after CRC Verification is called.
		/// </summary>
		public IList<string> MissingFiles
		{
			get
			{
				if (calculateCRC == true)
				{
					return null;
				}

				return ((ICRCVerifyAttributes)crcVerify).MissingFiles;
			}
		}
		#endregion

		/// <summary>
		/// This method parses the input parameters and initializes the object sent in as a string array.
		/// </summary>
		/// <param name="theInputArguments">Input parameters as a string array.</param>
		/// <returns></returns>
		protected virtual bool ParseInputParameters(string[] theInputArguments)
		{
			try
			{
				int argLength = theInputArguments.Length;
				for (int cnt = 0; cnt < argLength; cnt++)
				{
					if (String.Compare(theInputArguments[cnt], "-indir", true, System.Globalization.CultureInfo.InvariantCulture) == 0)
					{
						if (crcInputPath != null)
						{
							LogMessage("Input Directory specified already.", LogLevel.Error);
							return false;
						}

						// A value option takes the next token. Given as the last token, it throws
						// IndexOutOfRangeException, which is logged and rethrown below.
						crcInputPath = theInputArguments[cnt+1];
						cnt++;
					}
					else if (String.Compare(theInputArguments[cnt], "-out", true, System.Globalization.CultureInfo.InvariantCulture) == 0)
					{
						if (crcOutPutFilePath != null)
						{
							LogMessage("Output File specified already.", LogLevel.Error);
							return false;
						}

						crcOutPutFilePath = theInputArguments[cnt + 1];
						cnt++;
					}
					else if (String.Compare(theInputArguments[cnt], "-calculate", true, System.Globalization.CultureInfo.InvariantCulture) == 0)
					{
						// -calculate and -verify may both appear and the last one wins. The mode
						// also selects the log event used by LogMessage.
						calculateCRC = true;
					}
					else if (String.Compare(theInputArguments[cnt], "-verify", true, System.Globalization.CultureInfo.InvariantCulture) == 0)
					{
						calculateCRC = false;
						LogMessage("CRC Verification is not supported officially.", LogLevel.Warning);

					}
					else if (String.Compare(theInputArguments[cnt], "-crccheckfile", true, System.Globalization.CultureInfo.InvariantCulture) == 0)
					{
						// Unlike -indir and -out, a repeated -crccheckfile overwrites the earlier
						// value.
						crcCheckFilePath = theInputArguments[cnt+1];

						cnt++;
					}
					else if (String.Compare(theInputArguments[cnt], "-d", true, System.Globalization.CultureInfo.InvariantCulture) == 0)
					{
						if (recurseDirectory != null)
						{
							LogMessage("Recurse directory (-rd) specified already.", LogLevel.Error);
							return false;
						}

						recurseDirectory = false;
					}
					else if (String.Compare(theInputArguments[cnt], "-rd", true, System.Globalization.CultureInfo.InvariantCulture) == 0)
					{
						if (recurseDirectory != null)
						{
							LogMessage("Non-Recurse directory (-d) specified already.", LogLevel.Error);
							return false;
						}

						recurseDirectory = true;
					}
					else if (string.IsNullOrEmpty(theInputArguments[cnt]) || (theInputArguments[cnt].Equals(" ")))
					{
						//Do Nothing
					}
					else
					{
						LogMessage("Invalid argument passed.", LogLevel.Error);
						return false;
					}
				}

				LogMessage(@"-", LogLevel.Info);
				LogMessage(@"The input arguments provided are : -----> ", LogLevel.Info);
				foreach (string inputArg in theInputArguments)
				{
					LogMessage(inputArg, LogLevel.Info);
				}
				LogMessage(@"Parsing the Input Arguments....", LogLevel.Info);

				// Validation runs only after every token is read, since it depends on the final
				// mode.
				if (!CheckInputConditions())
				{
					LogMessage(@"Problems in parsing the Input Arguments provided...", LogLevel.Error);
					return false;
				}

				LogMessage(@"Parsing the Input arguments successfull.", LogLevel.Info);

				return true;
			}
			catch (Exception ex)
			{
				LogMessage(@"Exception in Parsing the Input Arguments...", LogLevel.Error);
				LogMessage(ex.Message, LogLevel.Error);
				throw;
			}
		}

		/// <summary>
		/// This method validates the input parameters parsed by the ParseInputConditions Method.
		/// </summary>
		/// <returns></returns>
		protected virtual bool CheckInputConditions()
		{
			// Without -indir the path is null, so this throws ArgumentNullException, which is
			// logged and rethrown by the parser.
			crcInputPath = Environment.ExpandEnvironmentVariables(crcInputPath);

			if (Directory.Exists(crcInputPath) == false)
			{
				LogMessage("The Directory specified for Input does not exist...", LogLevel.Error);
				throw new DirectoryNotFoundException("The input directory specified does not exist");
			}

			if ((crcCheckFilePath != null) && File.Exists(crcCheckFilePath) == false)
			{
				LogMessage("The File specified for CRC Check does not exist...", LogLevel.Error);
				throw new FileNotFoundException("The File specified for CRC Check does not exist.");
			}

			if (recurseDirectory == null)
			{
				recurseDirectory = true;
			}

			if (calculateCRC == true)
			{
				if (crcOutPutFilePath == null)
				{
					LogMessage("No output file specified for CRC Calculation.", LogLevel.Error);
					throw new ArgumentException("No output file specified for CRC Calculation.");
				}
				else
				{
					crcOutPutFilePath = Environment.ExpandEnvironmentVariables(crcOutPutFilePath);
				}

				// The old output file is deleted here, during Init and before any calculation.
				// FullName turns a relative path into an absolute one.
				if ((crcOutPutFilePath != null) && (File.Exists(crcOutPutFilePath) == true))
				{

					LogMessage("The CRC OutPut file specified already exists.Deleting the file...\n FileName :: " + crcOutPutFilePath, LogLevel.Warning);
					FileInfo fileInfo = new FileInfo(crcOutPutFilePath);
					crcOutPutFilePath = fileInfo.FullName;
					fileInfo = null;
					File.Delete(crcOutPutFilePath);
				}
			}

			if ((calculateCRC == false) && (String.IsNullOrEmpty(crcCheckFilePath) == true))
			{
				LogMessage("CRCCheckFile Not Specified...", LogLevel.Error);
				throw new ArgumentException("CRCCheckFile Not Specified.");
			}

			// In verification mode the integrity of the check file is tested during Init, and
			// failing it makes Init throw.
			if ((calculateCRC == false) && (string.IsNullOrEmpty(crcCheckFilePath) == false) && (ReadAndParseCRCCheckFile() == false))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// This methods writes the Calculated CRC of the Input------> Output file as mentioned in the CRC Check Technical Document.
		/// </summary>
		protected virtual void DumpCRCValues()
		{
			// The output layout is: an 8-byte file count, then for each file a length-prefixed
			// BinaryWriter string and an 8-byte CRC. EncryptOutFile then appends an 8-byte CRC of
			// all the bytes before it.
			if ((File.Exists(crcOutPutFilePath) == true))
			{

				LogMessage("The CRC OutPut file specified already exists.Deleting the file...\n FileName :: " + crcOutPutFilePath, LogLevel.Warning);

				File.Delete(crcOutPutFilePath);
			}

			using (FileStream writeStream = new FileStream(crcOutPutFilePath, FileMode.Create))
			{
				using (BinaryWriter writer = new BinaryWriter(writeStream))
				{
					UInt64 fileCount = (ulong)(crcCalculatedList.Count);
					writer.Write(fileCount);								// Write file Count.

					// Keys are copied to an array so that each name and its value are written as a
					// pair in one fixed order.
					string[] files = new string[crcCalculatedList.Count];
					crcCalculatedList.Keys.CopyTo(files, 0);

					for (int i = 0; i < crcCalculatedList.Count; i++)
					{
						writer.Write(files[i]);					// Write filename.
						writer.Write(crcCalculatedList[files[i]]);	// Write File CRC.
						
					}
				}
			}

			// As a security measure, this calculates the CRC for the entire file just written and appends it at the end of the file.
			// This value can later be used to detect modification in the file...
			EncryptOutFile();
		}

		/// <summary>
		/// Appends the CRC of the output file to it to detect tampering with the output CRC Information file.
		/// </summary>
		protected virtual void EncryptOutFile()
		{
			UInt64 CRCValue = 0;

			// The whole file is read into memory, and fs.Length is cast to int. The trailer uses
			// the calculator's configured algorithm, so a verifier must use the same one.
			FileStream fs = new FileStream(crcOutPutFilePath, FileMode.Open);
			try
			{
				Byte[] buffer = new byte[fs.Length];
				fs.Read(buffer, 0, (int)fs.Length);

				CRCValue = crcCalculate.CalculateCRCForBytes(buffer);

				using (System.IO.BinaryWriter writer = new System.IO.BinaryWriter(fs))
				{
					// The position after Read is already the end. Seeking to the end makes the
					// append explicit, and disposing the writer also closes fs.
					writer.Seek(0, SeekOrigin.End);
					writer.Write(CRCValue);
				}
			}
			finally
			{
				if (fs != null)
				{
					fs.Dispose();
				}
			}
		}

		/// <summary>
		/// This method parses the CRC File sent in for CRC Verification.
		/// This method also validates the File for corruption( Both Tag and File CRC )
		/// </summary>
		/// <returns></returns>
		protected virtual bool ReadAndParseCRCCheckFile()
		{
			if (crcVerify.CheckCRCCheckFileIntegrity(crcCheckFilePath) == false)
			{
				LogMessage("The CRC Check File Provided is corrupt.", LogLevel.Error);
				return false;
			}

			return true;
		}
		 
		/// <summary>
		/// This method loops through the files under the Input directory specified and calculates the CRC for all the files.
		/// It internally calls LoopAndCalculateCRCForEntireDirectory to calculate the CRC recursively.
		/// </summary>
		/// <returns></returns>
		private bool CalculateCRC()
		{
			try
			{
				if (isInitialised == false)
				{
					LogMessage("The arguments are not initialised correctly.", LogLevel.Error);
					throw new ApplicationException("The arguments are not initialised correctly.");
				}

				if (calculateCRC == false)
				{
					throw new ApplicationException("The actual request sent in through Parameters is for CRC Verification,NOT for CRC Calculation.");
				}

				LogMessage("Starting the CRC Calculation...", LogLevel.Info);

				// This is wall-clock time, used only for the duration log message.
				long startTicks = DateTime.Now.Ticks;

				// Process main directory...
				if (recurseDirectory == true)
				{
					// Top-level files come first. The recursion then handles each subdirectory's
					// files before that subdirectory's own subdirectories.
					LoopAndCalculateCRCForFiles(crcInputPath);
					LoopAndCalculateCRCForEntireDirectory(crcInputPath);
				}
				else
				{
					LoopAndCalculateCRCForFiles(crcInputPath);
				}
				long endTicks = DateTime.Now.Ticks;

				TimeSpan CRCCalcDuration = new TimeSpan(endTicks - startTicks);

				LogMessage("Time taken for CRC Calculation = " + CRCCalcDuration.TotalMilliseconds.ToString() + " MS.", LogLevel.Info);

				DumpCRCValues();

				LogMessage("CRC Calculation successfull.", LogLevel.Info);

				return true;
			}
			catch (Exception ex)
			{
				LogMessage("Exception occured in CRC Calculation...", LogLevel.Error);
				LogMessage(ex.Message, LogLevel.Error);
				throw;
			}
		}

		/// <summary>
		/// This method loops through the Input Directory and its subdirectories recursively.
		/// </summary>
		/// <param name="theDirectoryPath"></param>
		private void LoopAndCalculateCRCForEntireDirectory(string theDirectoryPath)
		{
			// An error listing directories is not caught here, so it stops the whole calculation.
			// Run then wraps it in a FailException.
			string[] subDirList = Directory.GetDirectories(theDirectoryPath);

			foreach (string subDir in subDirList)
			{
				LoopAndCalculateCRCForFiles(subDir);
				LoopAndCalculateCRCForEntireDirectory(subDir);

			}
		}

		/// <summary>
		/// This method calculates the CRC for files under the specified directory.
		/// </summary>
		/// <param name="theDirectoryPath"></param>
		private void LoopAndCalculateCRCForFiles(string theDirectoryPath)
		{
			string fileName = string.Empty;
			DirectoryInfo dirInfo = new DirectoryInfo(theDirectoryPath);

			//Loop For files..
			foreach (FileInfo fileInformation in dirInfo.GetFiles())
			{
				// No need to calculate CRC for the output information file itself.
				ulong CRCValue = 0;
				try
				{
					fileName = fileInformation.FullName;
					if (String.Compare(fileInformation.FullName, crcOutPutFilePath, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
					{
						continue;
					}

					// An IOException, or the ArgumentException thrown for an empty file, is
					// logged, and the file is still recorded with CRC 0 by the finally block. Run
					// must follow a fresh Init each time, since the list is cleared only in Reset
					// and Add throws on a repeated path.
					CRCValue = crcCalculate.CalculateCRCForFile(fileInformation.FullName);

				}
				catch (IOException ioEx)
				{
					LogMessage("IO Exception in Calculating CRC for the file :: \n FileName :: " + fileName + "\n Message : " + ioEx.Message + "\n...Continuing with other files...", LogLevel.Warning);
				}
				catch (ArgumentException argEx)
				{
					LogMessage("The file sent in for CRC Calculation is of Zero Length (i.e. Empty) :: \n FileName :: " + fileName + "\n Message : " + argEx.Message + "\n...Skipping the file and Continuing with the other files...", LogLevel.Info);
				}
				finally
				{
					//cache CRC.
					crcCalculatedList.Add(fileInformation.FullName, CRCValue);
					dirInfo = null;
				}
			}
		}

		private bool VerifyCRC()
		{
			try
			{
				if (isInitialised == false)
				{
					LogMessage("The arguments are not initialised correctly.", LogLevel.Error);
					throw new ApplicationException("The arguments are not initialised correctly.");
				}

				if (calculateCRC == true)
				{
					throw new ApplicationException("The actual request sent in through Parameters is for CRC Calculation, NOT for CRC Verification.");

				}

                LogMessage("Starting CRC Verification...", LogLevel.Info);

				long startTicks = DateTime.Now.Ticks;

				CRCVerifyResult vRes;
				// The cast cannot fail here because CheckInputConditions has replaced null with
				// true.
				vRes = crcVerify.VerifyCRCForFolder(crcInputPath, (bool)recurseDirectory, crcCheckFilePath);

				long endTicks = DateTime.Now.Ticks;

				TimeSpan CRCCalcDuration = new TimeSpan(endTicks - startTicks);

				LogMessage("Time taken for CRC Verification = " + CRCCalcDuration.TotalMilliseconds.ToString() + " MS.", LogLevel.Info);

				// Differences are only logged as warnings. The details are read through
				// AddedFiles, CorruptFiles and MissingFiles.
				if (vRes != CRCVerifyResult.TotalVerificationSuccessful)
				{
					LogMessage("CRCVerification failed...", LogLevel.Warning);
					LogMessage("There are corrupt/added/missing files.Check the log.", LogLevel.Warning);
				}

				LogMessage("CRC Verification successfull.", LogLevel.Info);
				return (vRes == CRCVerifyResult.TotalVerificationSuccessful);
			}
			catch (Exception ex)
			{
				LogMessage("Exception occured in CRC Verification...", LogLevel.Error);
				LogMessage(ex.Message, LogLevel.Error);
				throw;
			}
		}

		/// <summary>
		/// This method resets all the parameters of the Object.
		/// </summary>
		private void Reset()
		{
			isInitialised = false;
			calculateCRC = true;
			crcCalculatedList = new System.Collections.Generic.Dictionary<string, ulong>();
			crcCheckFilePath = null;
			crcInputPath = null;
			crcOutPutFilePath = null;
			recurseDirectory = null;
		}

		/// <summary>
		/// This method creates a log message.
		/// </summary>
		/// <param name="theMessage"></param>
		/// <param name="theLogLevel"></param>
		private void LogMessage(string theMessage, LogLevel theLogLevel)
		{
            BaseLogEvent logEvent;
            // The event follows the current mode, so messages logged before -verify is parsed go
            // under crcGeneration.
            if(calculateCRC == true)
            {
                logEvent = LogEvent.crcGeneration;
            }
            else
            {
                logEvent = LogEvent.crcVerification;
            }

            switch (theLogLevel)
            {
                case LogLevel.Debug:
                    Log.LogDebug(logEvent, theMessage);
                    break;

                case LogLevel.Info:
                    Log.LogInfo(logEvent, theMessage);
                    break;

                case LogLevel.Error:
                    // Error-level messages go to LogNonRecoverableError.
                    Log.LogNonRecoverableError(logEvent, theMessage);
                    break;

                case LogLevel.Warning:
                    Log.LogWarning(logEvent, theMessage);
                    break;
                
            }
		}
	}
}
