using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Text;
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;
using Log = Zentevik.EvvaVex.Private.Base.Utilities.Logging.Log;

namespace Zentevik.EvvaVex.Private.Base.Utilities
{
    ///<summary>
    /// This class creates Video stream (avi file) and adds contnet to the the stream.
    ///</summary>
    public class AVIUtilities: IDisposable
    {
        /// <summary>
        /// Every native entry point shares one process-wide stream, so each call below goes through
        /// syncObject and isInitialized.
        /// </summary>
        [DllImport("Zentevik.EvvaVex.Private.Base.Native.AviUtilities.dll", EntryPoint = "AVIInit", ExactSpelling = true, CharSet = CharSet.Unicode)]
        private static extern int AVIInit(string aviFileName, int frameRate, IntPtr hBitmap,
            bool showCompressDlg, string compressionCodec, int compressionQuality);

        [DllImport("Zentevik.EvvaVex.Private.Base.Native.AviUtilities.dll", EntryPoint = "AVIRelease")]
        private static extern void AVIRelease(Boolean deleteFile);

        [DllImport("Zentevik.EvvaVex.Private.Base.Native.AviUtilities.dll", EntryPoint = "AVIAddFrame")]
        private static extern int AVIAddFrame(IntPtr hBitmap);

        [DllImport("Zentevik.EvvaVex.Private.Base.Native.AviUtilities.dll", EntryPoint = "AVIGetLastErrorMessage", ExactSpelling = true,
            CharSet = CharSet.Unicode)]
        private static extern void AVIGetLastErrorMessage(StringBuilder errorStr, int maxCount);

        ///<summary>
        /// Delete a GDI object
        ///</summary>
        ///<param name="hObject">Object to be deleted</param>
        ///<returns></returns>
        [DllImport("gdi32.dll", EntryPoint = "DeleteObject")]
        public static extern bool DeleteObject(IntPtr hObject);


        /// <summary>
        /// Static, so one stream serves the whole process; it is read and written only under
        /// syncObject.
        /// </summary>
        private static bool isInitialized = false;

        private static object syncObject = new object();

        ///<summary>
        /// Creates avi file stream.
        ///</summary>
        ///<param name="aviFileName">Name of the avi file</param>
        ///<param name="frameRate">Frames per second</param>
        ///<param name="hBitmap">
        /// If the video stream is an compressed, pass the device independent bitmap handle of the first frame. 
        /// The stream is uncomressed if the handle value is zero.
        ///</param>
        ///<param name="showCompressDlg"> if true, displays the compression dialog letting the users to select a compressor</param>
        ///<param name="compressionCodec">If user chooses not to display the compression dialog then specify a 4 letter code of 
        /// the installed compression codec</param>
        ///<param name="compressionQuality"> Quality of the compression</param>
        ///<returns>1 on success and 0 on failure</returns>
        public static int Init(string aviFileName, int frameRate,
                                        IntPtr hBitmap, bool showCompressDlg,
                                        string compressionCodec, int compressionQuality)
        {
            int returnValue = 0;
            lock (syncObject)
            {
                // Closes any stream still open from an earlier Init, keeping its file, so the
                // native side never holds two streams.
                Release(false);
                if (LogEvent.aviDetails.isOn) Log.LogInfo(LogEvent.aviDetails, "AVIInit");
                returnValue = AVIInit(aviFileName, frameRate, hBitmap, showCompressDlg, compressionCodec, compressionQuality);
                // Set whatever AVIInit returns, so after a 0 result a later Release still calls
                // AVIRelease and AddFrame reaches the native call instead of throwing.
                isInitialized = true;
            }

            return returnValue;
        }
        ///<summary>
        /// Closes the handle to video stream. Deletes AVI file if deleteFile is passed
        ///</summary>
        ///<param name="deleteFile">Flag to delete the AVI file</param>
        public static void Release(Boolean deleteFile)
        {
            lock (syncObject)
            {
                if (isInitialized)
                {
                    if (LogEvent.aviDetails.isOn) Log.LogInfo(LogEvent.aviDetails, "AVIRelease");
                    AVIRelease(deleteFile);
                    isInitialized = false;
                }
            }
        }
        ///<summary>
        /// Adds frame to video stream.
        ///</summary>
        ///<param name="hBitmap">Device independant bitmap handle</param>
        ///<returns> 1 on success, 0 on failure</returns>
        public static int AddFrame(IntPtr hBitmap)
        {
            int returnValue = 0;

            lock (syncObject)
            {
                // With no open stream this throws IOException rather than returning 0.
                if (isInitialized)
                {
                    if (LogEvent.aviDetails.isOn) Log.LogInfo(LogEvent.aviDetails, "AVIAddFrame");
                    returnValue = AVIAddFrame(hBitmap);
                    return returnValue;
                }

                throw new IOException("AVI Stream is not initialized. Cannot add Frame. ");
            }
        }
        ///<summary>
        /// Gets the string describing the last error during the Add Frame operation.
        ///</summary>
        ///<returns> Stirng containing the last error </returns>
        public static string GetLastErrorMessage()
        {
            StringBuilder errString;
            string errorMessage;
            lock (syncObject)
            {
                // Capacity and maximum capacity are both 512, and that capacity is the limit
                // handed to the native call.
                errString = new StringBuilder(512, 512);
                AVIGetLastErrorMessage(errString, errString.Capacity);
                errorMessage = errString.ToString();
            }
            return errorMessage;
        }
   
        /// <summary>
        /// Implementation of IDisposeable
        /// </summary>   
        public void Dispose()
        {
            // Releases the static stream shared by every instance, so disposing any one instance
            // closes it for all callers.
            Release(false);
            GC.SuppressFinalize(this);
        }
    }
}
