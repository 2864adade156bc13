using System;
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;
using Log = Zentevik.EvvaVex.Private.Base.Utilities.Logging.Log;

namespace Zentevik.EvvaVex.Private.Base.Utilities
{
    ///<summary>
    /// This exception is thrown when the Assert method fails
    ///</summary>
    public class AssertException : SystemException
    {
        ///<summary>
        /// Initializes a new instance of the AssertException class with a
        /// message that describes the error
        ///</summary>
        public AssertException(string aString)
            : base(aString)
        {
            // Every instance is logged at debug when constructed, even one that is never thrown.
            if (LogEvent.assertException.isOn) Log.LogDebug(LogEvent.assertException, aString);
        }
    }

    ///<summary>
    /// Class Assertion. User should use the Assert method
    ///</summary>
    public static class Assertion 
    {
#region Implementation of Assert
        ///<summary>
        /// Throws an AssertException when the condition is false
        ///</summary>
        ///<param name="condition">boolean condition to check. Throws if false</param>
        ///<param name="errorMessage">user provided error Message</param>
        ///<remarks>
        /// Use of this method may pose a security risk because it can disclose 
        /// confidential information about the application.
        ///
        /// This method throws a .NET Exception instead of showing an error dialog 
        /// to the user or the developer
        ///
        /// Use Assert only to identify Bugs that are fatal and which would lead the 
        /// product to crash. Use Assert whenever you handle users data.
        ///
        /// Use exception handling to handle error conditions within the application 
        ///</remarks>
        public static void Assert(bool condition, string errorMessage)
        {
            // The message is prefixed "Assertion failed: " before it is logged and thrown.
            if (!condition)
            {
                try
                {
                    // Thrown and caught locally so the exception carries a stack trace when it is
                    // logged.
                    throw new AssertException("Assertion failed: " + errorMessage);
                }
                catch (AssertException ae)
                {
                    Log.LogFatalError(LogEvent.assertException, "Logging assert exception before throw", ae);
                    // The bare throw keeps that stack trace, and callers receive the
                    // AssertException itself.
                    throw;
                }
            }
        }
#endregion
    }

}
