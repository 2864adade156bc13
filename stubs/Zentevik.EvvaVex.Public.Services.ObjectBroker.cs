// Stand-in for the platform's object brokers (the classes that the Broker aliases "ProcessBroker" and
// "WellKnownObjectBroker" name, used by Factory.CreateInstance for the PRB: and WKO: qualifiers): only the
// members this library calls. Both read the alias from the input broker data object (tag 805397022).
// The process broker serves the components that this process publishes as well-known services
// (RemotingConfiguration.RegisterWellKnownServiceType, object URI = alias); the well-known object broker
// connects to the remote objects registered as well-known client types (RemotingConfiguration.
// RegisterWellKnownClientType, URL ending in "/" + alias).
using System;
using System.Collections.Generic;
using System.Runtime.Remoting;
using Zentevik.EvvaVex.Public.Exceptions;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.Services.ObjectBroker;

namespace Zentevik.EvvaVex.Public.Services.ObjectBroker
{
    /// <summary>Tags of the input broker data object.</summary>
    internal static class BrokerDataTags
    {
        /// <summary>Alias of the object asked for (string).</summary>
        internal const uint Alias = 805397022u;

        /// <summary>1 when the caller asks for the cached object (unsigned 16 bit).</summary>
        internal const uint Cache = 805397025u;

        /// <summary>The alias that the broker data asks for.</summary>
        internal static string GetAlias(IDataObject brokerData)
        {
            IDataObjectReadAccess read = brokerData as IDataObjectReadAccess;
            string[] alias = read == null ? null : read.GetString(Alias);
            if (alias == null || alias.Length == 0 || string.IsNullOrEmpty(alias[0]))
            {
                throw new ArgumentException("Broker data without an alias", "brokerData");
            }
            return alias[0];
        }
    }

    /// <summary>Creates the components this process publishes as well-known services.</summary>
    public class ProcessBroker : IObjectBroker
    {
        private readonly Dictionary<string, object> cache = new Dictionary<string, object>(StringComparer.Ordinal);

        public object GetObject(IDataObject brokerData)
        {
            string alias = BrokerDataTags.GetAlias(brokerData);
            ushort[] cached = ((IDataObjectReadAccess)brokerData).GetUInt16(BrokerDataTags.Cache);
            foreach (WellKnownServiceTypeEntry entry in RemotingConfiguration.GetRegisteredWellKnownServiceTypes())
            {
                if (!string.Equals(entry.ObjectUri, alias, StringComparison.Ordinal))
                {
                    continue;
                }
                bool shared = entry.Mode == WellKnownObjectMode.Singleton || (cached != null && cached.Length > 0 && cached[0] == 1);
                lock (cache)
                {
                    object component;
                    if (!shared || !cache.TryGetValue(alias, out component))
                    {
                        component = Activator.CreateInstance(entry.ObjectType);
                        if (shared)
                        {
                            cache[alias] = component;
                        }
                    }
                    return component;
                }
            }
            // the message by which the platform's process broker says that it does not serve the alias
            throw new BrokerObjectCreationException("Could not find BrokerObject configuration in ConfigRepository");
        }
    }

    /// <summary>Connects to the remote objects registered as well-known client types.</summary>
    public class WellKnownObjectBroker : IObjectBroker
    {
        public object GetObject(IDataObject brokerData)
        {
            string alias = BrokerDataTags.GetAlias(brokerData);
            foreach (WellKnownClientTypeEntry entry in RemotingConfiguration.GetRegisteredWellKnownClientTypes())
            {
                if (entry.ObjectUrl.EndsWith("/" + alias, StringComparison.Ordinal))
                {
                    return Activator.GetObject(entry.ObjectType, entry.ObjectUrl);
                }
            }
            throw new BrokerObjectCreationException("No well-known object registered for alias " + alias);
        }
    }
}
