using System;
using System.Diagnostics;
using System.Reflection;

namespace Zentevik.EvvaVex.Private.Base.Utilities
{
    ///<summary>
    /// Constants that describe how this library was built.
    ///</summary>
    public static class ProjectConstants
    {
        #region Fields

        ///<summary>
        /// True iff this library was compiled with optimizations (a release build): its
        /// <see cref="DebuggableAttribute"/> does not disable the JIT optimizer.
        ///</summary>
        public static readonly bool Optimized;

        #endregion

        #region Static constructor

        static ProjectConstants()
        {
            bool jitOptimizerDisabled = false;
            object[] attributes = typeof(ProjectConstants).Assembly.GetCustomAttributes(typeof(DebuggableAttribute), false);
            foreach (DebuggableAttribute debuggable in attributes)
            {
                jitOptimizerDisabled |= debuggable.IsJITOptimizerDisabled;
            }
            Optimized = !jitOptimizerDisabled;
        }

        #endregion

        #region Static methods

        ///<summary>
        /// Provided to force static-init of the class.
        ///</summary>
        public static Type ForceStaticClassInit()
        {
            return typeof(ProjectConstants);
        }

        #endregion
    }
}
