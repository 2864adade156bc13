/*
 * Finds out once per process whether a host broker is configured. It reads an environment variable
 * whose name depends on process bitness and instantiates the named type through reflection. The
 * resulting IBroker, or null, is exposed through HostBroker and IsConfigured, which Factory uses
 * to decide where the config repository comes from. Also holds the two host alias constants and a
 * list of component names.
 */
namespace Zentevik.EvvaVex.Private.Base.Utilities.Brokering
{
    using Zentevik.EvvaVex.Public.Interfaces.Miscellaneous;
    using Zentevik.EvvaVex.Private.Base.Utilities.NativeUtilities;
    using Zentevik.EvvaVex.Private.Base.Utilities.Logging;

    using System.Collections.Generic;
    using System;



    public static class HostSystem
    {
        #region Host Constants

        public const string HostLoggingRepositoryAlias = "Host:LoggingRepository";
        public const string HostConfigRepositoryAlias = "Host:ConfigRepository";

        /// <summary>
        /// A 64-bit process (IntPtr.Size 8) reads the _X64 variable, so 32-bit and 64-bit processes
        /// can name different broker types.
        /// </summary>
        public static string HostBrokerEnvironmentVariable
        {
            get
            {
                return IntPtr.Size == 8 ? "Zentevik.EvvaVex.HostBroker_X64" : "Zentevik.EvvaVex.HostBroker";
            }
        }
        #endregion

        #region Host services

        /// <summary>
        /// Returns a new fixed-size array on every read, so callers cannot change a shared list.
        /// </summary>
        internal static IList<string> ComponentsFromHost
        {
            get
            {
                return new String[] {
                                        "DataRepositoryFactory",
                                        "MemoryManager",
                                        "ProcessMonitor",
                                        "ProcessBroker",
                                        "MessageBroker",
                                        "TaskConfigurationDataObjects",
                                        "ILogStore",
                                        "CLB_SessionManager",
                                        "LicenseManager",
                                        "PrintingService",
                                        "DeviceAccessFactory",
                                    };
            }
        }
        #endregion

        #region Host detection

        private static IBroker hostBroker;
        private static bool hostBrokerInitialized = false;

        internal static bool IsConfigured
        {
            get
            {
                return HostBroker != null;
            }
        }

        public static IBroker HostBroker
        {
            get
            {
                // Double-checked lock on typeof(Broker). The flag is set after detection even when
                // nothing was found or creation failed, so detection is not repeated and
                // HostBroker then stays null.
                if ( !hostBrokerInitialized )
                {
                    lock ( typeof( Broker ) )
                    {
                        if ( !hostBrokerInitialized )
                        {
                            DetermineHostBroker();
                            hostBrokerInitialized = true;
                        }
                    }
                }

                return hostBroker;
            }
        }

        private static void DetermineHostBroker()
        {
            string value = PlatformUtil.GetEnvironmentString( HostBrokerEnvironmentVariable );
            if ( value != null )
            {
                try
                {
                    // A type that does not implement IBroker yields null through the 'as' cast,
                    // the same as an unknown type or an unset variable. A construction failure is
                    // logged as a warning and also leaves null.
                    hostBroker = Factory.CreateInstanceViaReflection( value ) as IBroker;
                }
                catch ( Exception ex )
                {
                    string message = HostBrokerEnvironmentVariable + " environment variable equals " + value + ", but this class cannot be instantiated";
                    Log.LogWarning( LogEvent.internally, message, ex );
                }
            }
        }

        #endregion
    }
}
