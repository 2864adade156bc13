using System;
using System.Collections.Generic;

using Zentevik.EvvaVex.Public.Exceptions;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Brokering
{
    /// <summary>
    /// A named set of broker aliases, each naming the class to create for it. A context may name a
    /// parent context, which the <see cref="Broker"/> asks for the aliases this one lacks.
    /// </summary>
    public sealed class BrokerContext
    {
        #region Fields

        private readonly string name;
        private readonly string parentContextName;

        /// <summary>
        /// Alias name to class target.</summary>
        private readonly Dictionary<string, Broker.BrokerClassTarget> aliases =
            new Dictionary<string, Broker.BrokerClassTarget>(63, StringComparer.Ordinal);

        #endregion

        #region Constructor

        /// <summary>
        /// Creates an empty context.</summary>
        /// <param name="name">Name of the context</param>
        /// <param name="parentContextName">Name of the parent context, or null for none</param>
        public BrokerContext(string name, string parentContextName)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new InitializationException("Broker context may not be empty");
            }
            this.name = name;
            this.parentContextName = string.IsNullOrEmpty(parentContextName) ? null : parentContextName;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Name of the context.</summary>
        public string Name
        {
            get { return name; }
        }

        /// <summary>
        /// Name of the parent context, or null when the context has none.</summary>
        public string ParentContextName
        {
            get { return parentContextName; }
        }

        /// <summary>
        /// The aliases defined in this context itself (not those of its parents), with their class targets.</summary>
        public Dictionary<string, Broker.BrokerClassTarget> AliasesStrings
        {
            get { return aliases; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Defines the class created for an alias.</summary>
        /// <param name="alias">Alias name</param>
        /// <param name="className">Class name, optionally followed by ", assembly name"</param>
        /// <param name="overwrite">Whether an existing definition with another class may be replaced</param>
        /// <exception cref="InitializationException">Empty alias or class, or a redefinition without overwrite.</exception>
        public void RegisterAliasToClass(string alias, string className, bool overwrite)
        {
            if (string.IsNullOrEmpty(alias))
            {
                throw new InitializationException("Broker context " + name + ": alias may not be empty");
            }
            if (string.IsNullOrEmpty(className))
            {
                throw new InitializationException("Broker context " + name + ": class of alias " + alias + " may not be empty");
            }
            alias = alias.Trim();
            className = className.Trim();
            lock (aliases)
            {
                Broker.BrokerClassTarget existing;
                if (aliases.TryGetValue(alias, out existing) && !overwrite
                    && !string.Equals(existing.className, className, StringComparison.Ordinal))
                {
                    throw new InitializationException("Broker context " + name + " tries to redefine alias " + alias
                        + " from " + existing.className + " to " + className + " without Override");
                }
                aliases[alias] = new Broker.BrokerClassTarget(className);
            }
        }

        /// <summary>
        /// Finds the class target of an alias defined in this context itself.</summary>
        /// <param name="alias">Alias name</param>
        /// <returns>The target, or null</returns>
        internal Broker.BrokerClassTarget GetTarget(string alias)
        {
            lock (aliases)
            {
                Broker.BrokerClassTarget target;
                aliases.TryGetValue(alias, out target);
                return target;
            }
        }

        /// <summary>
        /// Name and parent of the context.</summary>
        public override string ToString()
        {
            return parentContextName == null ? name : name + " (parent " + parentContextName + ")";
        }

        #endregion
    }
}
