using System.Runtime.CompilerServices;
using Zentevik.EvvaVex.Private.Base.Utilities.Config;

namespace System.Runtime.CompilerServices
{
    /// <summary>Lets the compiler emit a module initializer on net48 (the attribute ships with newer frameworks).</summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    /// <summary>
    /// The one place where the tests step behind the assembly trust check (see README, The assembly trust check): the test
    /// assemblies are rebuilt and unsigned, so with the check on BootStrap would end the test process.
    /// Runs when this assembly loads, before any test touches BootStrap.
    /// </summary>
    internal static class TestSetup
    {
        /// <summary>
        /// A module initializer runs when the assembly loads in a domain, so the flag is set before
        /// any test code, also in the fresh domains SystemConstantsTests creates.
        /// </summary>
        [ModuleInitializer]
        internal static void Init()
        {
            SystemConstants.CheckPublicKeys = false;
        }
    }
}
