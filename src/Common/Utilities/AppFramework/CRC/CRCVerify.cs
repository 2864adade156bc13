using Zentevik.EvvaVex.Private.Base.Utilities.Logging;
using Zentevik.EvvaVex.Public.Exceptions;
using Zentevik.EvvaVex.Public.Types.DataAccess.DataObject;
using Zentevik.EvvaVex.Private.Interfaces.CRC;

using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Zentevik.EvvaVex.Private.Interfaces.DataAccess.DataObject;
using System.Collections;
using System.Globalization;

namespace Zentevik.EvvaVex.Private.Base.Utilities.CRC
{
    /// <summary>
    /// The class used for Verifying the CRC
    /// </summary>
    public class CRCVerify : ICRCVerify, ICRCVerifyAttributes
    {
        /// <summary>
        /// The instance of CRCCalculate, used for calculating CRC
        /// </summary>
        ICRCCalculate crcCalculate;

        /// <summary>
        /// The List containing the corrupt files
        /// </summary>
        IList<string> corruptFileList;

        /// <summary>
        /// The List containing the Missing files
        /// </summary>
        IList<string> missingFileList;

        /// <summary>
        /// The List containing the Added files
        /// </summary>
        IList<string> addedFileList;

        /// <summary>
        /// If Initialised then true otherwise false.
        /// </summary>
        bool isInitialised = false;

        /// <summary>
        /// The given crc check file.
        /// </summary>
        string crcCheckFile;

        /// <summary>
        /// Initialise the object
        /// </summary>
        /// <param name="theCRCCalculator">The CRC Calculator used for Calculating CRC for Files</param>
        public virtual void Init(ICRCCalculate theCRCCalculator)
        {
            // Init must run before either VerifyCRCForFolder overload can be used. Until then
            // isInitialised stays false and both overloads throw FailException.
            if (theCRCCalculator == null)
            {
                Log.LogNonRecoverableError(LogEvent.crcVerification, "The CRC Calculator object provided cannot be null.");
                throw new ArgumentNullException("The CRC Calculator object provided cannot be null.");
            }

            crcCalculate = theCRCCalculator;
            // The flag is raised only after the calculator is stored, so a null argument leaves
            // the object unusable rather than half set up.
            isInitialised = true;
            Log.LogInfo(LogEvent.crcVerification, "The CRC Verifier Initialisation successfull.");
        }

        /// <summary>
        /// Verifies the CRC for the given folder.
        /// </summary>
        /// <param name="theFolderPath">The Folder Path whose files CRC to be checked</param>
        /// <param name="theIsRecursive">If true then the checking happens for the files and the folders under the given folders recusively, otherwise only for the files in the given folder.</param>
        /// <param name="theCRCCheckList">The CRC Details for checking the files. FilePath => CRC correct value. All the values of the folder have to be in this List.</param>
        /// <returns>The Result of Checking</returns>
        public virtual CRCVerifyResult VerifyCRCForFolder(string theFolderPath, bool theIsRecursive, IDictionary<string, ulong> theCRCCheckList)
        {
            if (!isInitialised)
            {
                Log.LogNonRecoverableError(LogEvent.crcVerification, "Object not initialised properly.");
                throw new FailException("Object not initialised properly.");
            }

            if (theFolderPath == null)
            {
                Log.LogNonRecoverableError(LogEvent.crcVerification, "FolderPath provided cannot be null");
                throw new ArgumentNullException("FolderPath provided cannot be null");
            }

            if (theCRCCheckList == null)
            {
                Log.LogNonRecoverableError(LogEvent.crcVerification, "CRCCheckList provided cannot be null");
                throw new ArgumentNullException("CRCCheckList provided cannot be null");
            }

            // Environment variables are expanded before the existence check, so a path starting
            // with %TEMP% is tested and walked in its expanded form.
            string theFolderPathEVs = Environment.ExpandEnvironmentVariables(theFolderPath);

            if (!Directory.Exists(theFolderPathEVs))
            {
                Log.LogNonRecoverableError(LogEvent.crcVerification, "The Folder provided cannot be found :: " + theFolderPathEVs);
                throw new DirectoryNotFoundException("The Folder provided cannot be found :: " + theFolderPathEVs);
            }

            // This check comes after the folder check, so a missing folder is reported first. A
            // check file that declares zero entries also ends up here once it is parsed.
            if (theCRCCheckList.Count == 0)
            {
                Log.LogNonRecoverableError(LogEvent.crcVerification, "The CRC Check List provided cannot be empty.");
                throw new ArgumentException("The CRC Check List provided cannot be empty.");
            }


            Log.LogInfo(LogEvent.crcVerification, "Starting CRC Verification...");

            // These wall-clock ticks feed only the timing log line below; 10,000 ticks make one
            // millisecond.
            long ticks;
            ticks = DateTime.Now.Ticks;

            // Keys are FileInfo.FullName values, and this Dictionary uses the default ordinal,
            // case-sensitive comparer. Check list entries therefore pair up with these only when
            // the path text matches exactly, case included.
            IDictionary<string, ulong> calculatedCRCList = new Dictionary<string, ulong>();

            CalculateCRC(theFolderPathEVs, theIsRecursive, calculatedCRCList);

            // CrossCheckTheCRCValues replaces the three lists behind AddedFiles, CorruptFiles and
            // MissingFiles, so those properties reflect only the latest call.
            CRCVerifyResult crcVerifyResult = CrossCheckTheCRCValues(calculatedCRCList, theCRCCheckList);

            Log.LogInfo(LogEvent.crcVerification, "Time taken for CRC Verification = " + new TimeSpan(DateTime.Now.Ticks - ticks).TotalMilliseconds.ToString() + " MS.");

            Log.LogInfo(LogEvent.crcVerification, "CRC Verification completed.");


            return crcVerifyResult;
        }

        /// <summary>
        /// Verifies the CRC for the given folder.
        /// </summary>
        /// <param name="theFolderPath">The Folder Path whose files CRC to be checked.</param>
        /// <param name="theIsRecursive">If true then the checking happens for the files and the folders under the given folders recusively, otherwise only for the files in the given folder.</param>
        /// <param name="theCRCCheckFile">The CRC Check File is used for reading the CRC Details for checking the files. FilePath => CRC correct value. All the values of the folder have to be in this File.</param>
        /// <returns>The Result of Checking</returns>
        public virtual CRCVerifyResult VerifyCRCForFolder(string theFolderPath, bool theIsRecursive, string theCRCCheckFile)
        {
            if (!isInitialised)
            {
                Log.LogNonRecoverableError(LogEvent.crcVerification, "Object not initialised properly.");
                throw new FailException("Object not initialised properly.");
            }

            // Unlike the dictionary overload, an empty folder path is rejected here as well.
            if (string.IsNullOrEmpty(theFolderPath))
            {
                Log.LogNonRecoverableError(LogEvent.crcVerification, "FolderPath provided cannot be null or empty");
                throw new ArgumentNullException("FolderPath provided cannot be null  or empty");
            }

            if (theCRCCheckFile == null)
            {
                Log.LogNonRecoverableError(LogEvent.crcVerification, "CRC Check File provided cannot be null");
                throw new ArgumentNullException("CRC Check File provided cannot be null");
            }

            string theFolderPathEVs = Environment.ExpandEnvironmentVariables(theFolderPath);

            if (!Directory.Exists(theFolderPathEVs))
            {
                Log.LogNonRecoverableError(LogEvent.crcVerification, "The Folder provided cannot be found :: " + theFolderPathEVs);
                throw new DirectoryNotFoundException("The Folder provided cannot be found :: " + theFolderPathEVs);
            }

            string theCRCCheckFileEVs = Environment.ExpandEnvironmentVariables(theCRCCheckFile);

            //To ensure that the CRC File given does not include itself.
            FileInfo crcCheckFileInfo = new FileInfo(theCRCCheckFileEVs);
            // The full path is kept on the instance. LoopAndCalculateCRCForFiles skips this file
            // and CrossCheckTheCRCValues keeps it out of the added list. It is set before the
            // existence check below and stays set for later calls on this instance.
            this.crcCheckFile = crcCheckFileInfo.FullName;

            crcCheckFileInfo = null;

            if (!File.Exists(theCRCCheckFileEVs))
            {
                Log.LogNonRecoverableError(LogEvent.crcVerification, "The CRC Check File provided cannot be found :: " + theCRCCheckFileEVs);
                throw new FileNotFoundException("The CRC Check File provided cannot be found :: " + theCRCCheckFileEVs);
            }

            // Parsing verifies the file's trailing checksum first. It throws FailException if that
            // checksum does not match or the file cannot be read.
            IDictionary<string, ulong> crcCheckList = ParseTheCRCCheckFile(this.crcCheckFile, true);

            // The path passed on is already expanded. The dictionary overload expands it again and
            // repeats its own argument checks.
            CRCVerifyResult crcVerifyResult = VerifyCRCForFolder(theFolderPathEVs, theIsRecursive, crcCheckList);

            return crcVerifyResult;

        }
        
        /// <summary>
        /// Checks the integrity of the given CRC Check File with the value denoted in it.
        /// </summary>
        /// <param name="theCRCCheckFilePath">The CRC Check File to be checked for integrity</param>
        /// <returns>If the file is OK then true otherwise false.</returns>
        public virtual bool CheckCRCCheckFileIntegrity(string theCRCCheckFilePath)
        {
            // The file ends with an 8-byte checksum of every byte before it. For a 100-byte file,
            // bytes 0 to 91 are hashed and compared with the UInt64 held in bytes 92 to 99.
            Log.LogInfo(LogEvent.crcVerification, "Starting checking the CRC File Integrity...");

            if (theCRCCheckFilePath == null)
            {
                Log.LogNonRecoverableError(LogEvent.crcVerification, "The CRCCheckFilePath provided cannot be null.");
                throw new ArgumentNullException("The CRCCheckFilePath provided cannot be null.");
            }

            string strTemp = Environment.ExpandEnvironmentVariables(theCRCCheckFilePath);

            theCRCCheckFilePath = strTemp;

            if (!File.Exists(theCRCCheckFilePath))
            {
                throw new FileNotFoundException("The given CRC Check File does not exist.");
            }

            UInt64 bytesRead = 0;
            byte[] byteArr;

            using (BinaryReader bReader = new BinaryReader(File.Open(theCRCCheckFilePath, FileMode.Open, FileAccess.Read)))
            {
                FileStream fStream = (FileStream)bReader.BaseStream;

                long length = fStream.Length;

                // A file shorter than 8 bytes gives a negative size here and the allocation
                // throws. ParseTheCRCCheckFile turns that into FailException.
                byteArr = new byte[length - sizeof(UInt64)];

                // read the array excluding the last 8 bytes, wherein the CRC is stored
                fStream.Read(byteArr, 0, (int)length - sizeof(UInt64));

                //get the file position back to the start of the file
                fStream.Seek(0, SeekOrigin.Begin);

                //get to the position where the last 8 bytes are stored and read
                fStream.Seek(-(sizeof(UInt64)), SeekOrigin.End);
                // BinaryReader reads little-endian on every platform, so the trailing value must
                // have been written in that order.
                bytesRead = bReader.ReadUInt64();
            }
            
            // crcCalculate is set only by Init, and this method does not check isInitialised
            // itself.
            ulong calculatedCRC = crcCalculate.CalculateCRCForBytes(byteArr);
            
            if (calculatedCRC != bytesRead)
            {
                Log.LogNonRecoverableError(LogEvent.crcVerification, "CRC Check File provided is corrupt.");
                return false;
            }

            Log.LogInfo(LogEvent.crcVerification, "Checking the CRC File Integrity successfull.");

            return true;
        }

        /// <summary>
        /// The List of files that are Added, when comapred to the crc check file.
        /// </summary>
        public IList<string> AddedFiles
        {
            get
            {
                // Returns null, not an empty list, when nothing was found or no verification has
                // run, so callers must test for null. The list handed out is the live one and is
                // replaced by the next verification.
                if (addedFileList == null || addedFileList.Count == 0)
                {
                    return null;
                }

                return addedFileList;
            }
        }
        
        /// <summary>
        /// The List of files that are Corrupt, when comapred to the crc check file.
        /// </summary>
        public IList<string> CorruptFiles
        {
            get
            {
                // Same null-for-empty rule as AddedFiles.
                if (corruptFileList == null || corruptFileList.Count == 0)
                {
                    return null;
                }

                return corruptFileList;
            }
        }

        /// <summary>
        /// The List of files that are Missing, when comapred to the crc check file.
        /// </summary>
        public IList<string> MissingFiles
        {
            get
            {
                // Same null-for-empty rule as AddedFiles.
                if (missingFileList == null || missingFileList.Count == 0)
                {
                    return null;
                }

                return missingFileList;
            }
        }
        
        /// <summary>
        /// Calculates the CRC for the given Folder Path.
        /// </summary>
        /// <param name="theFolderPath">The Folder Path whose files CRC to be checked</param>
        /// <param name="theIsRecursive">If true then the checking happens for the files and the folders under the given folders recusively, otherwise only for the files in the given folder.</param>
        /// <param name="theCRCCalculatedList">The List of Calculated values of the file CRC for the given folder.</param>
        private void CalculateCRC(string theFolderPath, bool theIsRecursive, IDictionary<string, ulong> theCRCCalculatedList)
        {
            Log.LogInfo(LogEvent.crcVerification, "Starting CRC Calculation...");

            // Recursive mode handles the root's own files first, then every subfolder depth first.
            // Both modes key entries by full path.
            if (theIsRecursive)
            {
                LoopAndCalculateCRCForFiles(theFolderPath, theCRCCalculatedList);

                LoopAndCalculateCRCForEntireDirectory(theFolderPath, theCRCCalculatedList);
            }
            else
            {
                LoopAndCalculateCRCForFiles(theFolderPath, theCRCCalculatedList);
            }

            Log.LogInfo(LogEvent.crcVerification, "CRC Calculation successfull.");
        }

        /// <summary>
        /// Loops throug entire folders recursively and calculates the CRC for the files in them.
        /// </summary>
        /// <param name="theDirectoryPath">The root directory</param>
        /// <param name="theCRCCalculatedList">The CRC Calculated List for the files</param>
        private void LoopAndCalculateCRCForEntireDirectory(string theDirectoryPath, IDictionary<string, ulong> theCRCCalculatedList)
        {
            // Each subfolder's own files are added before its subfolders are visited. A folder
            // that cannot be listed throws out of the whole calculation.
            foreach (string str in Directory.GetDirectories(theDirectoryPath))
            {
                LoopAndCalculateCRCForFiles(str, theCRCCalculatedList);

                LoopAndCalculateCRCForEntireDirectory(str, theCRCCalculatedList);
            }
        }

        /// <summary>
        /// Loops throug the files in the given folder and calculates the CRC for the files in them.
        /// </summary>
        /// <param name="theDirectoryPath">The folder path </param>
        /// <param name="theCRCCalculatedList">The CRC Calculated List for the files</param>
        private void LoopAndCalculateCRCForFiles(string theDirectoryPath, IDictionary<string, ulong> theCRCCalculatedList)
        {
            string strFileName = string.Empty;
            DirectoryInfo dInfo = new DirectoryInfo(theDirectoryPath);

            // GetFiles is evaluated once into an array, so setting dInfo to null in the finally
            // block does not end the loop.
            foreach (FileInfo fileInfo in dInfo.GetFiles())
            {
                // 0 stays as the recorded value when the file is skipped or its calculation
                // throws.
                ulong crcForFile = 0;

                try
                {
                    //check if the given file is the crc check file, Skip it in this CRC check.
                    //This condition is checked for the below condition, where we are  providing crc check file info.
                    //Here, the present instance of the crc check file will be skipped from CRCChecking and be checked at the next moment.
                    if (this.crcCheckFile != null && string.Compare(fileInfo.FullName, this.crcCheckFile, true, CultureInfo.InvariantCulture) == 0)
                    {
                        // continue still runs the finally block, so the check file is recorded
                        // with CRC 0. CrossCheckTheCRCValues then leaves it out of the added list.
                        continue;                        
                    }

                    // Set before the calculation so the catch blocks below can name the failing
                    // file.
                    strFileName = fileInfo.FullName;
                    crcForFile = crcCalculate.CalculateCRCForFile(fileInfo.FullName);
                }
                catch (IOException ioException)
                {
                    // Don't RETHROW.Instead If inIeException is encountered while reading the file, Log the exception.
                    Log.LogWarning(LogEvent.crcVerification, "IO Exception in Calculating CRC for the file :: \n" +
                                                         " FileName :: " + strFileName + "\n Message : " + ioException.Message + "\n...Continuing with other files...", ioException);
                }
                catch (ArgumentException argException)
                {
                    // Don't RETHROW.Instead Log the exception.
                    Log.LogInfo(LogEvent.crcVerification, "The file sent in for CRC Calculation is of Zero Length (i.e. Empty) :: \n" +
                                                     " FileName :: " + strFileName + "\n Message : " + argException.Message + "\n...Skipping the file and Continuing with the other files...", argException);                }
                finally
                {
                    // Every file is recorded, even after a caught exception. A file that could not
                    // be read is therefore reported as corrupt unless its expected value is 0.
                    // Exceptions other than IOException and ArgumentException still leave the
                    // method after this runs.
                    theCRCCalculatedList.Add(fileInfo.FullName, crcForFile);
                    dInfo = null;
                }
            }
        }

        /// <summary>
        /// Cross check the bVerify values of files with the calculated crc values
        /// </summary>
        /// <param name="theCRCCalculatedList">The Calaculated CRC list.</param>
        /// <param name="theCRCCheckList">The CRC Check List</param>
        protected virtual CRCVerifyResult CrossCheckTheCRCValues(IDictionary<string, ulong> theCRCCalculatedList, IDictionary<string, ulong> theCRCCheckList)
        {
            // Fresh lists are created on every call, so the properties expose only what this call
            // finds.
            corruptFileList = new List<string>();
            missingFileList = new List<string>();
            addedFileList = new List<string>();


            string[] filesInCRCCalculated = new string[theCRCCalculatedList.Keys.Count];
            theCRCCalculatedList.Keys.CopyTo(filesInCRCCalculated, 0);

            for (int i = 0; i < filesInCRCCalculated.Length; i++)
            {
                // A path present in both lists with different values counts as corrupt. A path
                // found only on disk counts as added, and a path found only in the check list
                // counts as missing (see the second loop).
                if (theCRCCheckList.Keys.Contains(filesInCRCCalculated[i]))
                {
                    if (theCRCCheckList[filesInCRCCalculated[i]] != theCRCCalculatedList[filesInCRCCalculated[i]])
                    {
                        corruptFileList.Add(filesInCRCCalculated[i]);
                    }
                }
                else 
                {
                    // string.Compare ranks null below any string. With no check file set, every
                    // unmatched path therefore counts as added.
                    if (string.Compare(crcCheckFile, filesInCRCCalculated[i], true, CultureInfo.InvariantCulture) != 0)
                    {
                        addedFileList.Add(filesInCRCCalculated[i]);
                    }
                }
            }
                       
            string[] fileInCRCCheckList = new string[theCRCCheckList.Keys.Count];
            theCRCCheckList.Keys.CopyTo(fileInCRCCheckList, 0);

            for (int i = 0; i < fileInCRCCheckList.Length; i++)
            {
                if (!theCRCCalculatedList.Keys.Contains(fileInCRCCheckList[i]))
                {
                    missingFileList.Add(fileInCRCCheckList[i]);
                }
            }

            // Logging happens before the result is chosen and uses the lists filled above.
            this.LogDiscripencies();

            // A single kind of discrepancy yields its own result. Any mix, such as 1 corrupt and 1
            // missing file, yields UNEXPECTED.
            if (corruptFileList.Count == 0 && addedFileList.Count == 0 && missingFileList.Count == 0)
            {
                return CRCVerifyResult.OK;
            }
            else if (corruptFileList.Count != 0 && addedFileList.Count == 0 && missingFileList.Count == 0)
            {
                return CRCVerifyResult.CORRUPT;
            }
            else if (corruptFileList.Count == 0 && addedFileList.Count != 0 && missingFileList.Count == 0)
            {
                return CRCVerifyResult.ADDED;
            }
            else if (corruptFileList.Count == 0 && addedFileList.Count == 0 && missingFileList.Count != 0)
            {
                return CRCVerifyResult.MISSING;
            }
            else
            {
                return CRCVerifyResult.UNEXPECTED;
            }
        }
        
        /// <summary>
        /// Logs the CRC Discripencies.
        /// </summary>
        private void LogDiscripencies()
        {
            StringBuilder strBuilder = new StringBuilder();

            strBuilder.AppendLine("The number of  Corupt files = " + corruptFileList.Count + " . ");
            strBuilder.AppendLine("The number of  Added files = " + addedFileList.Count + " . ");
            strBuilder.AppendLine("The number of  Missing files = " + missingFileList.Count + " . ");
            strBuilder.AppendLine();

            // A clean run is logged with LogInfoAlways. Any discrepancy is logged as a
            // user-recoverable error together with the file names.
            if (corruptFileList.Count == 0 && addedFileList.Count == 0 && missingFileList.Count == 0)
            {
                Log.LogInfoAlways(LogEvent.crcVerification, strBuilder.ToString());
                strBuilder = null;

                return;
            }

            strBuilder.AppendLine("And the file list is as follows : ");

            if (corruptFileList.Count != 0)
            {
                LogFileList(strBuilder, 1);
            }

            if (addedFileList.Count != 0)
            {
                LogFileList(strBuilder, 2);
            }

            if (missingFileList.Count != 0)
            {
                LogFileList(strBuilder, 3);
            }

            strBuilder.AppendLine();
            Log.LogUserRecoverableError(LogEvent.crcVerification, strBuilder.ToString());
            strBuilder = null;
        }

        /// <summary>
        /// Loops through the files in the given list and logs it.
        /// </summary>
        /// <param name="theSb">The StringBuilder used to form the text to be logged.</param>
        /// <param name="theReason">The List given to print is added for which reason? </param>
        private void LogFileList(StringBuilder theSb, int theReason)
        {
            // theReason selects one list: 1 for corrupt, 2 for added and 3 for missing. Any other
            // value appends nothing.
            string strTemp = "The ";

            if (theReason == 1)
            {
                strTemp = "Corrupted files list : Count = " + corruptFileList.Count;

                theSb.AppendLine(strTemp);
                theSb.AppendLine();
                theSb.AppendLine("<FileList>");

                foreach (string str in corruptFileList)
                {
                    theSb.AppendLine("\t<FileName> " + str + " </FileName>");
                }

                theSb.AppendLine("</FileList>");
                theSb.AppendLine();
            }

            if (theReason == 2)
            {
                strTemp = "Added files list : Count = " + addedFileList.Count;

                theSb.AppendLine(strTemp);
                theSb.AppendLine();
                theSb.AppendLine("<FileList>");

                foreach (string str in addedFileList)
                {
                    theSb.AppendLine("\t<FileName> " + str + " </FileName>");
                }

                theSb.AppendLine("</FileList>");
                theSb.AppendLine();
            }


            if (theReason == 3)
            {
                strTemp = "Missing files list : Count = " + missingFileList.Count;

                theSb.AppendLine(strTemp);
                theSb.AppendLine();
                theSb.AppendLine("<FileList>");

                foreach (string str in missingFileList)
                {
                    theSb.AppendLine("\t<FileName> " + str + " </FileName>");
                }

                theSb.AppendLine("</FileList>");
            }
        }

        /// <summary>
        /// Parses the give CRC Check File
        /// </summary>
        /// <param name="theCRCCheckFilePath">File containing the CRC Check Values.</param>
        /// <param name="theVerifyCRCFileIntegrity">CRC Check files' integrity is verified if true.</param>
        /// <returns>The CRC Check List</returns>
        protected virtual IDictionary<string, ulong> ParseTheCRCCheckFile(string theCRCCheckFilePath, bool theVerifyCRCFileIntegrity)
        {
            // File layout: a UInt64 entry count, then for each entry a length-prefixed string path
            // followed by its UInt64 CRC. After the entries comes the trailing checksum that
            // CheckCRCCheckFileIntegrity verifies.
            Log.LogInfo(LogEvent.crcVerification, "Starting Parsing of CRC Check file...");

            if (!File.Exists(theCRCCheckFilePath))
            {
                Log.LogNonRecoverableError(LogEvent.crcVerification, "The given CRC File does not exist :: " + theCRCCheckFilePath);
                throw new FileNotFoundException("The given CRC File does not exist :: " + theCRCCheckFilePath);
            }

            if (theVerifyCRCFileIntegrity)
            {
                bool integrityCheck = true;

                try
                {
                    integrityCheck = CheckCRCCheckFileIntegrity(theCRCCheckFilePath);
                }
                catch (Exception ex)
                {
                    // Any failure while reading is rewrapped as FailException, with the original
                    // kept as the inner exception.
                    string strError = "Problem in accessing/reading the CRC Check File provided." + ex.Message;

                    Log.LogFatalError(LogEvent.crcVerification, strError, ex);
                    throw new FailException(strError, ex);
                }

                if (!integrityCheck)
                {
                    Log.LogNonRecoverableError(LogEvent.crcVerification, "The CRC Check File provided is corrupt.");
                    throw new FailException("The CRC Check File provided is corrupt.");
                }
            }

            IDictionary<string, ulong> crcCheckList = new Dictionary<string, ulong>();

            using (BinaryReader readFile = new BinaryReader(File.Open(theCRCCheckFilePath, FileMode.Open, FileAccess.Read)))
            {
                // A count of 2 followed by two path and CRC pairs gives a two-entry dictionary. A
                // count of 0 gives an empty dictionary, which VerifyCRCForFolder then rejects.
                ulong numOfFilesInFile = readFile.ReadUInt64();

                while (numOfFilesInFile != 0)
                {
                    // C# evaluates arguments left to right, so each path is read before its CRC,
                    // as the format requires. A path repeated in the file makes Add throw
                    // ArgumentException.
                    crcCheckList.Add(readFile.ReadString(), readFile.ReadUInt64());
                    numOfFilesInFile--;
                }
            }

            Log.LogInfo(LogEvent.crcVerification, "Parsing of CRC Check file successfull.");

            return crcCheckList;

        }

    }
}
