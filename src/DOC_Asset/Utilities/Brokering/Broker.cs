using System;
using System.Collections.Generic;
using System.Reflection;

using Zentevik.EvvaVex.Private.Base.Utilities.Logging;
using Zentevik.EvvaVex.Public.Exceptions;
using Zentevik.EvvaVex.Public.Interfaces.Miscellaneous;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Brokering
{
    /// <summary>
    /// Creates objects by alias. Each broker serves one named <see cref="BrokerContext"/>; an alias
    /// that the context does not define is looked up in its parent context, and so on.
    /// </summary>
    /// <remarks>
    /// The contexts are read, on first use, from the broker definitions named by the index
    /// <see cref="BrokerDefinitionsIndex"/> (see <see cref="BrokerStreamUtil"/> for the formats):
    /// a file beside the installation or a resource of this assembly. A context that no definition
    /// names is served as an empty context whose parent is <see cref="BrokerConstants.defaultContext"/>.
    /// When a host broker is configured (<see cref="HostSystem"/>), the components the host provides
    /// are taken from it, except in the direct creation context that the host broker itself uses.
    /// </remarks>
    public class Broker : IBroker
    {
        #region Nested types

        /// <summary>
        /// The class an alias stands for; the type is resolved on first use.</summary>
        public sealed class BrokerClassTarget
        {
            /// <summary>
            /// Class name, optionally followed by ", assembly name".</summary>
            public readonly string className;

            /// <summary>
            /// Resolved type, null until first resolved.</summary>
            private Type type;

            /// <summary>
            /// Creates the target of a class name.</summary>
            /// <param name="className">Class name, optionally followed by ", assembly name"</param>
            public BrokerClassTarget(string className)
            {
                this.className = className;
            }

            /// <summary>
            /// Resolves the type of the class.</summary>
            /// <returns>The type, or null if it cannot be found</returns>
            internal Type GetTargetType()
            {
                if (type == null)
                {
                    try
                    {
                        // Searches the item locations, the named assembly, then the framework (Type.GetType).
                        type = AssemblyUtil.GetType(className);
                    }
                    catch (SystemException)
                    {
                        // AssemblyUtil.GetType wraps what stopped its search: asking the framework once more
                        // gives null (not found) or raises the framework's own load error.
                        type = Type.GetType(className, false);
                    }
                }
                return type;
            }

            /// <summary>
            /// The class name.</summary>
            public override string ToString()
            {
                return className;
            }
        }

        #endregion

        #region Constants

        /// <summary>
        /// Index (.apf) of the broker definition files read at first use.</summary>
        public const string BrokerDefinitionsIndex = "BrokerDefinitions.apf";

        /// <summary>
        /// Context used by the host broker: creates directly, never asks the host.</summary>
        public const string DirectCreationContext = "EvvaVex.DirectCreation";

        #endregion

        #region Static fields

        /// <summary>
        /// All brokers, by context name.</summary>
        private static readonly Dictionary<string, Broker> contextTable = new Dictionary<string, Broker>(127, StringComparer.Ordinal);

        /// <summary>
        /// Set once the definitions have been (or are being) read.</summary>
        private static bool definitionsLoaded = false;

        /// <summary>
        /// True while the definitions are read.</summary>
        private static bool loadingDefinitions = false;

        /// <summary>
        /// Objects created by <see cref="GetSingleton"/>, by class name: one per process.</summary>
        private static readonly Dictionary<string, object> singletons = new Dictionary<string, object>(StringComparer.Ordinal);

        #endregion

        #region Instance fields

        private readonly BrokerContext context;

        /// <summary>
        /// Objects created by <see cref="CreateInstanceFromCache(string)"/>, by alias: one per context.</summary>
        private readonly Dictionary<string, object> cache = new Dictionary<string, object>(StringComparer.Ordinal);

        /// <summary>
        /// Targets already resolved through the context chain, by key.</summary>
        private readonly Dictionary<BrokerKey, BrokerClassTarget> resolvedKeys = new Dictionary<BrokerKey, BrokerClassTarget>();

        #endregion

        #region Constructor

        /// <summary>
        /// Creates the broker of a context.</summary>
        /// <param name="context">The context served</param>
        public Broker(BrokerContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            this.context = context;
        }

        #endregion

        #region Static access

        /// <summary>
        /// Returns the broker of a context.</summary>
        /// <param name="contextName">Context name; null for the default context</param>
        /// <returns>The broker of the context (an empty context under the default one if no definition names it)</returns>
        public static Broker GetBroker(string contextName)
        {
            if (contextName == null)
            {
                contextName = BrokerConstants.defaultContext;
            }
            LoadDefinitions();
            lock (contextTable)
            {
                Broker broker;
                if (!contextTable.TryGetValue(contextName, out broker))
                {
                    string parent = contextName == BrokerConstants.defaultContext ? null : BrokerConstants.defaultContext;
                    broker = new Broker(new BrokerContext(contextName, parent));
                    // A context asked for while the definitions are read (by code the reading runs)
                    // is not kept, so the definitions can still define it.
                    if (!loadingDefinitions)
                    {
                        contextTable[contextName] = broker;
                    }
                }
                return broker;
            }
        }

        /// <summary>
        /// Creates a new object for an alias of a context.</summary>
        /// <param name="alias">Alias</param>
        /// <param name="contextName">Context name; null for the default context</param>
        /// <returns>The new object</returns>
        /// <exception cref="BrokerObjectCreationException">Unknown alias or the class cannot be created.</exception>
        public static object CreateInstance(string alias, string contextName)
        {
            return GetBroker(contextName).CreateInstance(alias);
        }

        /// <summary>
        /// Returns the cached object for an alias of a context, creating it on first use.</summary>
        /// <param name="alias">Alias</param>
        /// <param name="contextName">Context name; null for the default context</param>
        /// <returns>The cached object</returns>
        /// <exception cref="BrokerObjectCreationException">Unknown alias or the class cannot be created.</exception>
        public static object CreateInstanceFromCache(string alias, string contextName)
        {
            return GetBroker(contextName).CreateInstanceFromCache(alias);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Name of the context served.</summary>
        public string ContextName
        {
            get { return context.Name; }
        }

        /// <summary>
        /// The context served.</summary>
        public BrokerContext Context
        {
            get { return context; }
        }

        /// <summary>
        /// The broker of the parent context, or null.</summary>
        private Broker Parent
        {
            get
            {
                string parentName = context.ParentContextName;
                if (parentName == null || parentName == context.Name)
                {
                    return null;
                }
                return GetBroker(parentName);
            }
        }

        #endregion

        #region Creation

        /// <summary>
        /// Does this context or one of its parents define the alias?</summary>
        /// <param name="alias">Alias</param>
        /// <returns>True if defined</returns>
        public bool HasAlias(string alias)
        {
            return alias != null && FindTarget(alias) != null;
        }

        /// <summary>
        /// Creates a new object for an alias.</summary>
        /// <param name="alias">Alias</param>
        /// <returns>The new object</returns>
        /// <exception cref="BrokerObjectCreationException">Unknown alias or the class cannot be created.</exception>
        public object CreateInstance(string alias)
        {
            if (IsFromHost(alias))
            {
                return HostSystem.HostBroker.CreateInstance(alias);
            }
            return Create(alias, FindTargetOrThrow(alias));
        }

        /// <summary>
        /// Creates a new object for an alias given by its key.</summary>
        /// <param name="key">Key of the alias</param>
        /// <returns>The new object</returns>
        /// <exception cref="BrokerObjectCreationException">Unknown alias or the class cannot be created.</exception>
        public object CreateInstance(BrokerKey key)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }
            string alias = key.Alias;
            if (IsFromHost(alias))
            {
                return HostSystem.HostBroker.CreateInstance(alias);
            }
            BrokerClassTarget target;
            lock (resolvedKeys)
            {
                resolvedKeys.TryGetValue(key, out target);
            }
            if (target == null)
            {
                target = FindTargetOrThrow(alias);
                lock (resolvedKeys)
                {
                    resolvedKeys[key] = target;
                }
            }
            return Create(alias, target);
        }

        /// <summary>
        /// Returns the object of this context for an alias, creating it on first use.</summary>
        /// <param name="alias">Alias</param>
        /// <returns>The cached object</returns>
        /// <exception cref="BrokerObjectCreationException">Unknown alias or the class cannot be created.</exception>
        public object CreateInstanceFromCache(string alias)
        {
            if (IsFromHost(alias))
            {
                return HostSystem.HostBroker.CreateInstanceFromCache(alias);
            }
            lock (cache)
            {
                object instance;
                if (!cache.TryGetValue(alias, out instance))
                {
                    instance = Create(alias, FindTargetOrThrow(alias));
                    cache[alias] = instance;
                }
                return instance;
            }
        }

        /// <summary>
        /// Returns the one object of the process for the class of an alias, creating it on first use.
        /// Contexts whose aliases name the same class share that object.</summary>
        /// <param name="alias">Alias</param>
        /// <returns>The singleton</returns>
        /// <exception cref="BrokerObjectCreationException">Unknown alias or the class cannot be created.</exception>
        public object GetSingleton(string alias)
        {
            if (IsFromHost(alias))
            {
                return HostSystem.HostBroker.CreateInstanceFromCache(alias);
            }
            BrokerClassTarget target = FindTargetOrThrow(alias);
            lock (singletons)
            {
                object instance;
                if (!singletons.TryGetValue(target.className, out instance))
                {
                    instance = Create(alias, target);
                    singletons[target.className] = instance;
                }
                return instance;
            }
        }

        /// <summary>
        /// Context name.</summary>
        public override string ToString()
        {
            return "Broker " + context;
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// Reads the broker definitions once.</summary>
        private static void LoadDefinitions()
        {
            if (definitionsLoaded)
            {
                return;
            }
            lock (contextTable)
            {
                if (definitionsLoaded)
                {
                    return;
                }
                // Set first: creating objects while loading may ask for a broker again.
                definitionsLoaded = true;
                Exception problem = null;
                loadingDefinitions = true;
                try
                {
                    BrokerStreamUtil.LoadBrokerDefinitions(BrokerDefinitionsIndex, contextTable, Assembly.GetExecutingAssembly());
                }
                catch (Exception ex)
                {
                    problem = ex;
                }
                finally
                {
                    loadingDefinitions = false;
                }
                if (problem != null)
                {
                    Log.LogNonRecoverableError(LogEvent.internally, "Broker definitions " + BrokerDefinitionsIndex + " could not be read", problem);
                }
            }
        }

        /// <summary>
        /// Is the alias a component that the configured host provides?</summary>
        private bool IsFromHost(string alias)
        {
            if (context.Name == DirectCreationContext || alias == null)
            {
                return false;
            }
            return HostSystem.IsConfigured && HostSystem.ComponentsFromHost.Contains(alias);
        }

        /// <summary>
        /// Finds the target of an alias in this context or its parents.</summary>
        private BrokerClassTarget FindTarget(string alias)
        {
            Broker broker = this;
            // Guard against a cycle of parents.
            for (int depth = 0; broker != null && depth < 64; depth++)
            {
                BrokerClassTarget target = broker.context.GetTarget(alias);
                if (target != null)
                {
                    return target;
                }
                broker = broker.Parent;
            }
            return null;
        }

        private BrokerClassTarget FindTargetOrThrow(string alias)
        {
            if (alias == null)
            {
                throw new ArgumentNullException("alias");
            }
            BrokerClassTarget target = FindTarget(alias);
            if (target == null)
            {
                throw CreationFailure("Alias " + alias + " is not defined in broker context " + context.Name, null);
            }
            return target;
        }

        /// <summary>
        /// Creates an object of the class of a target.</summary>
        private object Create(string alias, BrokerClassTarget target)
        {
            Type type = target.GetTargetType();
            if (type == null)
            {
                throw CreationFailure("Class " + target.className + " of alias " + alias + " (broker context " + context.Name + ") not found", null);
            }
            try
            {
                return Activator.CreateInstance(type, true);
            }
            catch (Exception ex)
            {
                Exception cause = ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
                throw CreationFailure("Could not create " + target.className + " for alias " + alias + " (broker context " + context.Name + ")", cause);
            }
        }

        /// <summary>
        /// Logs (when the event is on) and returns the exception for an object that cannot be created.</summary>
        /// <param name="message">What failed</param>
        /// <param name="cause">The underlying problem, or null</param>
        private static BrokerObjectCreationException CreationFailure(string message, Exception cause)
        {
            if (LogEvent.brokerObjectCreationException.isOn)
            {
                Log.LogDebug(LogEvent.brokerObjectCreationException, message, cause);
            }
            return new BrokerObjectCreationException(message, cause);
        }

        #endregion
    }
}
