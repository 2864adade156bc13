using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Runtime.InteropServices;
using System.Threading;
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;
using Log = Zentevik.EvvaVex.Private.Base.Utilities.Logging.Log;

namespace Zentevik.EvvaVex.Private.Base.Utilities
{
    ///<summary>
    /// Class to get logged on user information.
    ///</summary>
    public static class AccountInfo
    {
        /// <summary>
        /// Equals uint.MaxValue, the same bit pattern as the int -1 that marks "no console session"
        /// below.
        /// </summary>
        private const uint NoSessionAttached = 4294967295u;
        private const int WTSCurrentServerHandle = 0;

        /// <summary>
        /// An empty userName selects the interactive user, whose group list is matched
        /// case-insensitively. Any other name is checked through ADSI IsMember, and any lookup
        /// failure becomes ArgumentException.
        /// </summary>
        private static bool IsUserMemberOfLocalGroup(string userName, string groupName)
        {
            bool isMember = false;
            if (string.IsNullOrEmpty(userName))
            {
                IList<String> groupMembershipList = GetInteractiveUserLocalGroupMembershipList();
                if (groupMembershipList == null)
                {
                    throw new InvalidOperationException("Internal error: UserInfo is invalid");
                }
                for (int index = 0; index < groupMembershipList.Count; index++)
                {
                    if (groupMembershipList[index].Equals(groupName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        isMember = true;
                        break;
                    }
                }
            }
            else
            {
                DirectoryEntry localMachine =
                    new DirectoryEntry("WinNT://" + Environment.MachineName + ",computer");

                try
                {
                    // Children.Find throws when no entry has that name; the catch rethrows that as
                    // ArgumentException naming both the user and the group.
                    DirectoryEntry groupDirEntry = localMachine.Children.Find(groupName, "group");
                    DirectoryEntry userDirEntry = localMachine.Children.Find(userName);
                    // IsMember takes the member's ADsPath, not its short name.
                    isMember = (bool)groupDirEntry.Invoke("IsMember", new Object[] { userDirEntry.Path });
                }
                catch (Exception exception)
                {
                    if (LogEvent.accountInfo.isOn) Log.LogInfo(LogEvent.accountInfo,string.Format("Error retrieving account info for user {0} in group {1}", userName, groupName), exception);
                    throw new ArgumentException(string.Format("Error retrieving User {0} or Group {1} information [{2}]", userName, groupName, exception.Message), exception);
                }
                finally
                {
                    localMachine.Close();
                }
            }
            return isMember;
        }

        /// <summary>
        /// Prefers the shared record, then falls back to the WTS user name plus an ADSI lookup.
        /// When no user name is found the result is an empty list.
        /// </summary>
        private static IList<String> GetInteractiveUserLocalGroupMembershipList()
        {
            IList<string> groupMembershipList = null;
            UserAccountInfo userAccountInfo = InteractiveUserAccountInfo;

            if (userAccountInfo != null)
            {
                groupMembershipList = new List<string>();
                ((List<string>)groupMembershipList).AddRange(userAccountInfo.groupMembership);
            }
            else
            {
                // No shared user information available: fetch the session user
                // without querying the Explorer process.
                string userName = GetInteractiveUserNameUsingWts();
                if (!string.IsNullOrEmpty(userName))
                {
                    groupMembershipList = GetLocalGroupMembershipList(userName);
                }
                else
                {
                    //If username is empty initialize group membership list.
                    groupMembershipList = new List<string>(); 
                }
            }

            return groupMembershipList;
        }

        /// <summary>
        /// Two passes: first the user's own Groups(), and only if that yields nothing, a scan of
        /// every local group's Members(). Every failure is logged and swallowed, so the result is
        /// never null but may be empty.
        /// </summary>
        private static IList<string> GetLocalGroupMembershipList(string userName)
        {
            // Get the Local groups for which the given user is a member of.
            // Get the membership list of the user.
            // If user membership list is empty then get the user membership list for all the local group using IADsMembers interface.
            // If yet its not able to find then return empty list.
            List<string> groupMembershipList = new List<string>();
            try
            {
                DirectoryEntry localMachine = null;
                try
                {
                    localMachine = new DirectoryEntry("WinNT://" + Environment.MachineName + ",computer");
                    DirectoryEntry userDirEntry = localMachine.Children.Find(userName);
                    ActiveDS.IADsUser iadsUser = (ActiveDS.IADsUser)userDirEntry.NativeObject;
                    if (iadsUser != null)
                    {
                        foreach (ActiveDS.IADsGroup iadsGroup in iadsUser.Groups())
                        {
                            groupMembershipList.Add(iadsGroup.Name);
                        }
                    }

                }
                catch (Exception ex)
                {
                    if (LogEvent.accountInfo.isOn) Log.LogFailed(LogEvent.accountInfo, "Error retrieving membership list for user " + userName, ex);
                }
                finally
                {
                    if (localMachine != null)
                    {
                        localMachine.Close();
                        localMachine = null;
                    }
                }

                // Also reached when the first pass threw, because its catch only logs.
                if (groupMembershipList.Count == 0)
                {
                    try
                    {
                        localMachine = new DirectoryEntry("WinNT://" + Environment.MachineName + ",computer");
                        foreach (DirectoryEntry localGroup in localMachine.Children)
                        {
                            ActiveDS.IADsGroup iads = localGroup.NativeObject as ActiveDS.IADsGroup;
                            if (iads != null)
                            {
                                // groupName
                                string groupName = iads.Name;
                                ActiveDS.IADsMembers members = iads.Members();
                                foreach (object obj in members)
                                {
                                    ActiveDS.IADsUser iusr = obj as ActiveDS.IADsUser;
                                    if (iusr != null)
                                    {
                                        //username
                                        string username = iusr.Name;
                                        // Exact, case-sensitive match on the short name, unlike
                                        // the case-insensitive group match in
                                        // IsUserMemberOfLocalGroup.
                                        if (username == userName)
                                        {
                                            groupMembershipList.Add(groupName);
                                            // One match settles this group; the scan moves on to
                                            // the next group.
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        if (LogEvent.accountInfo.isOn) Log.LogFailed(LogEvent.accountInfo, "Error retrieving membership list for user " + userName, ex);
                    }
                    finally
                    {
                        if (localMachine != null)
                        {
                            localMachine.Close();
                            localMachine = null;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (LogEvent.accountInfo.isOn) Log.LogFailed(LogEvent.accountInfo, "Error retrieving membership list for user " + userName, ex);
            }
            return groupMembershipList;
        }

        ///<summary>
        /// Get logged on user's account information by reading it from the shared memory map
        ///</summary>
        ///<returns>logged on user's account information, or null</returns>        
        private static UserAccountInfo InteractiveUserAccountInfo
        {
            // Order: open the named mapping; if it is absent, map the file copy under the same
            // name; then map a view and parse it. Any failure returns null, including exceptions,
            // which are logged.
            get
            {
                UserAccountInfo userAccInfo = null;
                IntPtr hMapFile = IntPtr.Zero;
                IntPtr pBuf = IntPtr.Zero;
                IntPtr hFile = IntPtr.Zero;
                
                try
                {
                    hMapFile = NativeUtilities.Win32Native.OpenFileMapping(NativeUtilities.Win32Native.FileMap.FILE_MAP_READ, false, "LoggedOnUserAccountInfo");

                    // No mapping of that name exists yet, so the record is read from the file
                    // instead.
                    if (hMapFile == IntPtr.Zero)
                    {
                        uint errorValue = NativeUtilities.Win32Native.GetLastError();
                        Log.LogDebug(LogEvent.accountInfo, "OpenFileMapping failed with error " + errorValue);

                        string servicesTracePath = UserProfileInfo.GetAllUsersSpecialFolderPath(UserProfileInfo.SpecialFolder.AppData) +
                                                   "\\PMS\\PMW\\" + NativeUtilities.PlatformUtil.GetEnvironmentString("PMW_VERSION") +
                                                   "\\FieldService\\Trace\\InteractiveUserInfo.dat";

                        hFile = NativeUtilities.Win32Native.CreateFile(servicesTracePath, NativeUtilities.Win32Native.GENERIC_READ, NativeUtilities.Win32Native.FILE_SHARE_READ, IntPtr.Zero, NativeUtilities.Win32Native.OPEN_EXISTING, NativeUtilities.Win32Native.FILE_ATTRIBUTE_NORMAL, IntPtr.Zero);

                        // CreateFile reports failure as -1 (INVALID_HANDLE_VALUE); zero is treated
                        // as failure too.
                        if (hFile == IntPtr.Zero || (int)hFile == -1)
                        {
                            Log.LogDebug(LogEvent.accountInfo, "CreateFile failed with error code: " +
                                            NativeUtilities.Win32Native.GetLastError());
                            return null;
                        }

                        // Sizes 0, 0 map the whole file, and the name lets later calls find it
                        // with OpenFileMapping.
                        hMapFile = NativeUtilities.Win32Native.CreateFileMapping(hFile, IntPtr.Zero, NativeUtilities.Win32Native.ProtectionLevel.PAGE_READONLY, 0, 0, "LoggedOnUserAccountInfo");

                        if (hMapFile == IntPtr.Zero)
                        {
                            Log.LogDebug(LogEvent.accountInfo, "CreateFileMapping failed with error " +
                                                                            NativeUtilities.Win32Native.GetLastError());
                            return null;
                        }
                    }

                    // Offset 0 and length 0 map the entire object.
                    pBuf = NativeUtilities.Win32Native.MapViewOfFile(hMapFile, NativeUtilities.Win32Native.FileMap.FILE_MAP_READ, 0, 0, 0);

                    if (pBuf == IntPtr.Zero)
                    {
                        Log.LogDebug(LogEvent.accountInfo, "MapViewOfFile failed with error " +
                                                                        NativeUtilities.Win32Native.GetLastError());
                        return null;
                    }
                    
                    userAccInfo = new UserAccountInfo();
                    userAccInfo.Populate(pBuf);
                }
                catch (Exception exception)
                {
                    Log.LogFailed(LogEvent.accountInfo, "Could'nt extract logged on user's details from the file mapping.", exception);
                }
                finally
                {
                    // Resources are released in reverse order of acquisition: view, mapping, then
                    // file.
                    if (pBuf != IntPtr.Zero)
                    {
                        NativeUtilities.Win32Native.UnmapViewOfFile(pBuf);
                    }
                    if (hMapFile != IntPtr.Zero)
                    {
                        NativeUtilities.Win32Native.CloseHandle(hMapFile);
                    }
                    if (hFile != IntPtr.Zero)
                    {
                        NativeUtilities.Win32Native.CloseHandle(hFile);
                    }
                }

                return userAccInfo;
            }
        }


        /// <summary>
        /// Filled by Populate from raw offsets, not by marshalling. Layout: the user name in a
        /// 1040-byte slot at 0, a UInt32 count at 1040, then group slots of 1040 bytes from 1044.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal class UserAccountInfo
        {
            internal string userName;
            internal string[] groupMembership;
            internal uint groupCount;

            //userName and each group name take 520 wide chars, i.e. 1040 bytes.
            const int MaxCharsOffset = 1040;

            //The group list starts after the UInt32 group count.
            const int GroupListStartPoint = MaxCharsOffset + 4;

            /// <summary>
            /// Each slot must hold a null-terminated string within its 520 chars, because
            /// PtrToStringUni reads up to the first null.
            /// </summary>
            internal void Populate(IntPtr userAccPtr)
            {
                //First member is username 520 chars in length
                userName = Marshal.PtrToStringUni(userAccPtr);
                
                //Second member is Uint32 containing groupCount directly after the user name.
                groupCount = (uint)Marshal.ReadInt32(userAccPtr + MaxCharsOffset);

                //Third member is list of groups each of 520 chars in length.
                groupMembership = new string[groupCount];
                // The count read from the buffer alone decides how many slots are read.
                int currOffset = GroupListStartPoint;
                for (int i = 0; i < groupCount; i++)
                {
                    groupMembership[i] = Marshal.PtrToStringUni(userAccPtr + currOffset);
                    // Example: group 0 at 1044, group 1 at 2084, group 2 at 3124.
                    currOffset += MaxCharsOffset; // New group name after offset of 1040;                    
                }
            }
        }

        /// <summary>
        /// Positional: the order must match the native WTS_INFO_CLASS, where WTSUserName is 5, so
        /// no member may be inserted or moved.
        /// </summary>
        private enum WTSInfoClass
        {
            WTSInitialProgram,
            WTSApplicationName,
            WTSWorkingDirectory,
            WTSOEMId,
            WTSSessionId,
            WTSUserName,
            WTSWinStationName,
            WTSDomainName,
            WTSConnectState,
            WTSClientBuildNumber,
            WTSClientName,
            WTSClientDirectory,
            WTSClientProductId,
            WTSClientHardwareId,
            WTSClientAddress,
            WTSClientDisplay,
            WTSClientProtocolType
        }

        [DllImport("Wtsapi32.dll", EntryPoint = "WTSQuerySessionInformationW", ExactSpelling = true, SetLastError = true)]
        static extern bool WTSQuerySessionInformation(
        IntPtr hServer,
        int sessionId,
        WTSInfoClass wtsInfoClass,
        out IntPtr ppBuffer,
        ref int pBytesReturned);

        [DllImport("Kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern int WTSGetActiveConsoleSessionId();

        [DllImport("Wtsapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern void WTSFreeMemory(IntPtr pMemory);

        // To get logged on user name for remote session.
        private enum WtsConnectstateClass : uint
        {
            /// <summary>
            /// A user is logged on to the WinStation.
            /// This state occurs when a user is signed in and actively connected to the device.
            /// </summary>
            WtsActive,
            /// <summary>
            /// The WinStation is in the process of connecting to a client.
            /// </summary>
            WtsConnected,
            /// <summary>
            /// The WinStation is in the process of connecting to a client.
            /// </summary>
            WtsConnectQuery,
            /// <summary>
            /// The WinStation is shadowing another WinStation.
            /// </summary>
            WtsShadow,
            /// <summary>
            /// A user is logged on to the WinStation.
            /// This state occurs when a user is signed in but not actively connected to the device.
            /// </summary>
            WtsDisconnected,
            /// <summary>
            /// The WinStation is waiting for a client to connect.
            /// </summary>
            WtsIdle,
            /// <summary>
            /// The WinStation is listening for a connection. A listener session waits for requests for new client connections.
            /// No user is logged on a listener session. A listener session cannot be reset, shadowed, or changed to a regular client session.
            /// </summary>
            WtsListen,
            /// <summary>
            /// The WinStation is being reset.
            /// </summary>
            WtsReset,
            /// <summary>
            /// The WinStation is down due to an error.
            /// </summary>
            WtsDown,
            /// <summary>
            /// The WinStation is initializing.
            /// </summary>
            WtsInit
        }

        /// <summary>
        /// Must match the native WTS_SESSION_INFO layout so that sessionInfo[i] steps by the native
        /// element size.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct WtsSessionInfo
        {
            /// <summary>
            /// A unique session identifier.
            /// </summary>
            internal Int32 SessionId;
            /// <summary>
            /// The name of the WinStation for this session.
            /// This member can be one of the following standard names or a custom name:
            /// Console - The console session
            /// Services - The session that is running the Services control
            /// RDP-Tcp#nn - An RDP client session where nn is an incrementing number.
            /// </summary>
            internal unsafe char* pWinStationName;
            /// <summary>
            /// A value of the WTS_CONNECTSTATE_CLASS enumerated type that indicates the connection state of the specified session.
            /// </summary>
            internal WtsConnectstateClass State;
        }
        
        [DllImport("Wtsapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern unsafe bool WTSEnumerateSessions(
             
            IntPtr hServer,

            [MarshalAs(UnmanagedType.U4)]
            Int32 reserved,
            [MarshalAs(UnmanagedType.U4)]
            Int32 version,
            ref WtsSessionInfo* ppBuffer,
            [MarshalAs(UnmanagedType.U4)]
            ref Int32 nrOfSessionsReturned);

        /// <summary>
        /// Retries up to five times, 100 ms apart, while the query fails or the name is empty.
        /// Afterwards it returns null or empty; exceptions are logged, not thrown.
        /// </summary>
        private static string GetUserNameFromWtsSession(int sessionId)
        {
            string username = null;
            IntPtr username1 = IntPtr.Zero;
            try
            {
                int maxRetryCount = 5;
                Boolean doRetry = true;
                while (doRetry && maxRetryCount > 0)
                {
                    int bytesReturned = 0;
                    try
                    {
                        /* Use WTSQuerySessionInformation to get the User Name.
                            *   hServer - WTS_CURRENT_SERVER_HANDLE
                            *   sessionId - sessionId of the session to query
                            *   WTS_INFO_CLASS - WTSUserName
                            *   out username  - The allocated Memory 
                            *   byteCountReturned - Length of the allocated memory is returned in this variable 
                            */
                        bool lpBufferRead = WTSQuerySessionInformation(new IntPtr(WTSCurrentServerHandle), 
                                                                    sessionId,
                                                                    WTSInfoClass.WTSUserName, 
                                                                    out username1, 
                                                                    ref bytesReturned);

                        // A failed query is logged and then retried the same way as an empty name.
                        if (!lpBufferRead)
                        {
                            int lastWin32Error = Marshal.GetLastWin32Error();
                            if (LogEvent.accountInfo.isOn) Log.LogWarning(LogEvent.accountInfo, "Error occurred while retrieving the logged on user's name : " + lastWin32Error);
                        }
                        else
                        {
                            // Marshal will marshall the pointer values into a string type.
                            username = Marshal.PtrToStringUni(username1);
                        }

                        if (String.IsNullOrEmpty(username))
                        {
                            // It is possible for the user name to be empty if the frosted
                            // state is still being set up (and explorer.exe is not yet running)
                            // Sleep for a small amount of time to give the OS a chance to do 
                            // so and query one more time.
                            maxRetryCount--;
                            // At most five sleeps, about half a second in total.
                            Thread.Sleep(100);
                        }
                        else
                        {
                            doRetry = false;
                        }
                    }
                    finally
                    {
                        // Freed on every attempt so the retries do not leak the WTS buffer.
                        if (username1 != IntPtr.Zero)
                        {
                            // Free the memory allocated for the queried user name.
                            WTSFreeMemory(username1);
                            username1 = IntPtr.Zero;
                        }
                    }
                }
                // Still true here only when all five attempts gave no name.
                if (doRetry)
                {
                    Log.LogWarning(LogEvent.accountInfo, "Getting logged on user's name as empty string");
                }
            }

            catch (Exception ex)
            {
                Log.LogFailed(LogEvent.accountInfo, "Error occurred while retrieving the logged on user's name : " + ex.Message, ex);
            }

            return username;
        }
        /// <summary>
        /// Looks only at the console session. With both test flags set, it falls back to the first
        /// active session and then to the process account name.
        /// </summary>
        private static string GetInteractiveUserNameUsingWts()
        {
            string username = null;
            try
            {
                // Session id of the user logged on to the console; -1 if no session is attached.
                int userSessionId = WTSGetActiveConsoleSessionId();
                // Compared as int, so -1 here is the same value as NoSessionAttached.
                if (userSessionId != -1)
                {
                    username = GetUserNameFromWtsSession(userSessionId);
                }
                else
                {
                    Log.LogWarning(LogEvent.accountInfo, "Currently there is no session attached to the console");
                }
            }
            catch (Exception exception)
            {
                Log.LogFailed(LogEvent.accountInfo, "Error occurred while retrieving the logged on user's name : " + exception.Message, exception);
            }

            // Applies only when both flags are set; otherwise a machine with no console user
            // yields null.
            if (Config.SystemConstants.TestMode && Config.SystemConstants.BackDoors)
            {
                if (String.IsNullOrEmpty(username))
                {
                    username = GetRemoteDesktopUserNameUsingWts();
                }

                if (String.IsNullOrEmpty(username))
                {
                    username = Environment.UserName;
                }
            }

            return username;
        }

        private static unsafe string GetRemoteDesktopUserNameUsingWts()
        {
            string username = null;
            try
            {
                IntPtr hService = new IntPtr(0);
                WtsSessionInfo* sessionInfo = null;
                Int32 count = 0;
                try
                {
                    // WTSEnumerateSessions requires reserved 0 and version 1.
                    if (WTSEnumerateSessions(hService, 0, 1, ref sessionInfo, ref count))
                    {

                        // Only an active session has a user signed in and connected to the device.
                        for (int i = 0; i < count && username == null; i++)
                        {
                            WtsSessionInfo session = sessionInfo[i];
                            if (session.State != WtsConnectstateClass.WtsActive)
                            {
                                continue;
                            }

                            // An empty name also ends the loop, since only null continues it, and
                            // the warning below is then skipped.
                            username = GetUserNameFromWtsSession(session.SessionId);
                        }

                        if (username == null)
                        {
                            Log.LogWarning(LogEvent.accountInfo, "Tried Remote Desktop Session: Getting logged on user's name as empty string");
                        }
                    }
                    else
                    {
                        Log.LogWarning(LogEvent.accountInfo, "WTSEnumerateSessions failed.");
                    }
                }
                finally
                {
                    // Freed whenever the pointer was set, whether or not the enumeration
                    // succeeded.
                    if (sessionInfo != (WtsSessionInfo*)(0))
                    {
                        WTSFreeMemory(new IntPtr(sessionInfo));
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogFailed(LogEvent.accountInfo, "Error occurred while retrieving the logged on user's name : " + ex.Message, ex);
            }

            return username;
        }
        
        ///<summary>
        /// Return logged on user's name.
        ///</summary>
        public static string InteractiveUserName
        {
            get
            {
                // Reads the shared record first and asks WTS only when the record is absent or its
                // name is empty.
                UserAccountInfo userAccountInfo = InteractiveUserAccountInfo;
                string userName = null;
                if (userAccountInfo != null)
                {
                    userName = userAccountInfo.userName;
                }

                if (string.IsNullOrEmpty(userName))
                {
                    // Using WTS Api to get user session information.
                    Log.LogDebug(LogEvent.accountInfo, "Trying to get logged on user's name using  WTS");
                    userName = GetInteractiveUserNameUsingWts();
                }

                return userName;
            }
        }

        ///<summary>
        /// Is interactive user member of the given group?
        ///</summary>
        ///<param name="groupName">group name to check for membership</param>
        ///<exception cref="ArgumentException">If group name is null or empty string</exception>
        ///<returns>true if interactive user member of the group else false</returns>
        public static bool IsInteractiveUserMemberOf(string groupName)
        {
            if (String.IsNullOrEmpty(groupName))
            {
                throw new ArgumentException(String.Format("Invalid groupName specified {0}", groupName));
            }

            // Passing null selects the interactive-user path.
            return IsUserMemberOfLocalGroup(null, groupName);
        }

        ///<summary>
        /// Is the user member of the given group?
        ///</summary>
        ///<param name="userName">user name</param>
        ///<param name="groupName">group name</param>
        ///<exception cref="ArgumentException">If group name or user name is null or empty string</exception>
        ///<returns></returns>
        public static bool IsUserMemberOf(string userName, string groupName)
        {
            if (String.IsNullOrEmpty(userName))
            {
                throw new ArgumentException(String.Format("Invalid username specified {0}", userName));                
            }

            if (String.IsNullOrEmpty(groupName))
            {
                throw new ArgumentException(String.Format("Invalid groupName specified {0}", groupName));
            }

            return IsUserMemberOfLocalGroup(userName, groupName);
        }

        ///<summary>
        /// Return interactive user's local group list
        ///</summary>        
        public static IList<string> InteractiveUserGroups()
        {
            return GetInteractiveUserLocalGroupMembershipList();
        }

        ///<summary>
        /// Get a list of groups to which the user belongs.
        ///</summary>
        ///<param name="userName">name of the user</param>
        ///<returns>list of groups as string</returns>
        public static IList<string> Groups(string userName)
        {
            if (String.IsNullOrEmpty(userName))
            {
                throw new ArgumentException(String.Format("Invalid username specified {0}", userName));
            }

            // Lookup errors give an empty list, not an exception.
            return GetLocalGroupMembershipList(userName);
        }

        /// <summary>
        /// 520 wide chars equal 1040 bytes, the slot size used by MaxCharsOffset.
        /// </summary>
        private const int MAX_USERNAME_LENGTH = 520;
        private const int MAX_GROUP_LENGTH = 520;
    }
}
