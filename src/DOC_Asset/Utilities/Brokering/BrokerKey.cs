using System;
using System.Collections.Generic;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Brokering
{
    /// <summary>
    /// An interned broker alias. There is one <see cref="BrokerKey"/> per alias name, so a broker
    /// can keep what it resolved for the key and find it again without string lookups.
    /// </summary>
    public sealed class BrokerKey
    {
        #region Fields

        /// <summary>
        /// All keys handed out, by alias name.</summary>
        private static readonly Dictionary<string, BrokerKey> keys = new Dictionary<string, BrokerKey>(127, StringComparer.Ordinal);

        /// <summary>
        /// The alias name.</summary>
        private readonly string alias;

        #endregion

        #region Constructor

        private BrokerKey(string alias)
        {
            this.alias = alias;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns the one key of the given alias, creating it on first use.</summary>
        /// <param name="alias">Broker alias</param>
        /// <returns>The key of the alias</returns>
        public static BrokerKey GetBrokerKey(string alias)
        {
            if (alias == null)
            {
                throw new ArgumentNullException("alias");
            }
            lock (keys)
            {
                BrokerKey key;
                if (!keys.TryGetValue(alias, out key))
                {
                    key = new BrokerKey(alias);
                    keys[alias] = key;
                }
                return key;
            }
        }

        /// <summary>
        /// The alias name.</summary>
        public string Alias
        {
            get { return alias; }
        }

        /// <summary>
        /// The alias name.</summary>
        public override string ToString()
        {
            return alias;
        }

        #endregion
    }
}
