/*
 * Implements IBroker for a host process by answering two host aliases itself and passing every
 * other alias to the EvvaVex.DirectCreation broker. The logging alias yields the log repository,
 * and the first CreateInstance call in the process sets up the default one. The config alias
 * yields a new default config repository built from ConfigRepositoryInitParameters.
 */
namespace Zentevik.EvvaVex.Private.Base.Utilities.Brokering
{
    using Zentevik.EvvaVex.Public.Interfaces.Miscellaneous;
    using Zentevik.EvvaVex.Private.Base.Utilities.Logging;



    public class HostBroker : IBroker
    {
        private IBroker defaultBroker = Broker.GetBroker("EvvaVex.DirectCreation");
        /// <summary>
        /// Static, so the default log repository is set up once per process across all HostBroker
        /// instances; CreateInstanceFromCache never sets it up.
        /// </summary>
        private static bool setupLogDone = false;

        #region IBroker Members

        public string ContextName
        {
            get
            {
                return defaultBroker.ContextName;
            }
        }

        public object CreateInstance( string alias )
        {
            switch ( alias )
            {
                case HostSystem.HostLoggingRepositoryAlias:
                    if ( !setupLogDone )
                    {
                        setupLogDone = true;
                        Log.CreateDefaultLogRepository();
                    }
                    return Log.LogRepository;

                case HostSystem.HostConfigRepositoryAlias:
                    return Factory.CreateDefaultConfigRepository();

                default:
                    return defaultBroker.CreateInstance( alias );
            }
        }

        public object CreateInstanceFromCache( string alias )
        {
            switch ( alias )
            {
                case HostSystem.HostLoggingRepositoryAlias:
                    return Log.LogRepository;

                case HostSystem.HostConfigRepositoryAlias:
                    return Factory.CreateDefaultConfigRepository();

                default:
                    return defaultBroker.CreateInstanceFromCache( alias );
            }
        }

        public bool HasAlias( string alias )
        {
            // The two host aliases count as known even when the wrapped broker lacks them.
            return defaultBroker.HasAlias( alias ) || alias == HostSystem.HostLoggingRepositoryAlias || alias == HostSystem.HostConfigRepositoryAlias;
        }

        #endregion
    }
}
