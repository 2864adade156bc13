/*
 * Holds key-value settings that fall back to a chain of parent bundles for keys not found here,
 * and creates concrete bundles from a type name. GetBundle builds an instance through reflection,
 * lets it fill itself through InitializeContents, and passes it to Wall.OverrideBundle.
 * GetBundleOrNull logs a failed load instead of throwing. Reads through the indexer walk up the
 * parent chain, while writes land only in the bundle itself.
 */
using System;
using Zentevik.EvvaVex.Private.Interfaces.Utilities;
using Zentevik.EvvaVex.Private.Base.Utilities.Config;
using Zentevik.EvvaVex.Private.Base.Utilities.Brokering;
using Zentevik.EvvaVex.Private.Base.Utilities.BootStrapping;
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;
using Zentevik.EvvaVex.Public.Exceptions;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Collections
{
    /// <summary>
    /// This class is not intended as a general utility class.
    /// It has the following limited aim:
    /// It allows to read bundles inside each other (only inheritance, no overriding):
    /// a key that is not found in this bundle is looked up in the parent bundles.
    /// </summary>
    public abstract class PropertyBundle : CachedHashtable, IPropertyBundle
    {
        public static Type ForceStaticClassInit()
        {
            return (typeof(PropertyBundle));
        }

        protected PropertyBundle()
            : base()
        {
        }

        public virtual PropertyBundle Parent
        {
            get { return parent; }
            set { parent = value; }
        }
        /// <summary>
        /// A null key, or a key found nowhere in the chain, yields null. Because a stored null is
        /// treated as missing, a key set to null here still shows the parent's value. Each level
        /// locks itself in turn, child before parent.
        /// </summary>
        public object GetValue(object key)
        {
            lock (this)
            {
                object value = null;
                // If higher priority Keys where not found 
                // look in parent InfoBundle's
                if (key != null)
                {
                    value = base[key];
                    if (value == null)
                    {
                        if (parent != null)
                        {
                            value = parent.GetValue(key);
                        }
                    }
                }
                return value;
            }
        }

        public abstract void InitializeContents();

        /// <summary>
        /// Each call creates and initializes a new instance; nothing is cached here.
        /// </summary>
        public static PropertyBundle GetBundle(string baseName)
        {
            PropertyBundle bundle = null;

            // Load or find the requested Bundle
            bundle = FindBundle(baseName);

            if (bundle == null)
            {
                // FindBundle turns any failure to resolve or construct the type into null, so all
                // such failures end up in this exception.
                throw new InitializationException("Can't find resource bundle for " + baseName);
            }

            bundle.InitializeContents();

            //Make this bundle the new Bundle in the Wall
            Wall.OverrideBundle(bundle);

            return bundle;
        }

        public static PropertyBundle GetBundleOrNull(string baseName)
        {
            PropertyBundle bundle = null;

            try
            {
                bundle = GetBundle(baseName);
            }
            catch (InitializationException e)
            {
                Log.LogStackTrace(LogEvent.I_PMS_RESOURCE_BUNDLE_INIT_FAILED, e);
            }

            return bundle;
        }

        /// <summary>
        /// Any exception from looking up or constructing the type is swallowed, so callers see only
        /// null. A type that is created but is not a PropertyBundle fails the cast below, which
        /// lies outside the try block.
        /// </summary>
        private static PropertyBundle FindBundle(string name)
        {
            object bundle = null;
            try
            {
                Type PropertyBundle = AssemblyUtil.GetType(name);
                bundle = Activator.CreateInstance(PropertyBundle);
            }
            catch (Exception)
            {
            }

            if (bundle == null)
            {
                return null;
            }

            return (PropertyBundle)bundle;
        }
        /// <summary>
        /// Parents are written first. For a chain root, middle, child, the text reads root, then
        /// middle, then child, with each part separated by SystemConstants.eol.
        /// </summary>
        public override string ToString()
        {
            lock (this)
            {
                string s = null;
                if (parent != null)
                {
                    string eol = SystemConstants.eol;
                    s = parent.ToString() + eol;
                }

                s = s != null ? s + base.ToString() : base.ToString();
                return s;
            }
        }
        /// <summary>
        /// Reads consult the parents through GetValue; taking the lock again on the same object is
        /// allowed because Monitor locks are re-entrant. Writes go only to this bundle's own table.
        /// </summary>
        public override object this[object key]
        {
            get
            {
                lock (this)
                {
                    return GetValue(key);
                }
            }

            set
            {
                lock (this)
                {
                    base[key] = value;
                }
            }
        }

        #region Fields

        private PropertyBundle parent = null;

        #endregion
    }
}
