using System;

namespace Zentevik.EvvaVex.Private.Base.Utilities
{
    ///<summary>
    /// Folders of the user profiles on this machine.
    ///</summary>
    public static class UserProfileInfo
    {
        ///<summary>
        /// Special folders that exist for all users of the machine.
        ///</summary>
        public enum SpecialFolder
        {
            ///<summary>
            /// The application data folder shared by all users (e.g. C:\ProgramData).
            ///</summary>
            AppData
        }

        ///<summary>
        /// Gets the path of a special folder shared by all users of the machine.
        ///</summary>
        ///<param name="folder">The special folder</param>
        ///<returns>The path of the folder, without trailing separator</returns>
        public static string GetAllUsersSpecialFolderPath(SpecialFolder folder)
        {
            switch (folder)
            {
                case SpecialFolder.AppData:
                    return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                default:
                    throw new ArgumentOutOfRangeException("folder", folder, "Unknown all users special folder");
            }
        }
    }
}
