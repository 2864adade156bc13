using System;
using System.Collections.Generic;
using System.Globalization;

using Zentevik.EvvaVex.Private.Base.Utilities.BootStrapping;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Logging
{
    /// <summary>
    /// Base class of all log events. A log event is identified by its originator id (one per
    /// namespace, see <see cref="LogOriginatorIds"/>) and its event id within that originator.
    /// </summary>
    /// <remarks>
    /// Every initialized event is kept in one global registry. Whether an event is on or off
    /// comes from the sub wall "Logging" of the <see cref="Wall"/>:
    /// <list type="bullet">
    /// <item>key "&lt;namespace&gt;.&lt;event name&gt;" (true/false) (or "&lt;originator id&gt;.&lt;event id&gt;"):
    /// the event is set explicitly (<see cref="SetExplicitly"/>);</item>
    /// <item>else key "&lt;namespace&gt;" (or "&lt;originator id&gt;"): the event inherits the
    /// setting of its originator;</item>
    /// <item>else the event is off.</item>
    /// </list>
    /// Registering an event never starts the wall (and with it the boot strap): log events are
    /// initialized from static fields, often while the start-up itself runs. The settings are
    /// found by the first <see cref="IsOn"/> asked once the wall holds its "Logging" settings;
    /// then all registered events read them, and so does every event registered later. Setting
    /// <see cref="TouchAllLogEvent"/> to <c>true</c> reads them again for all events.
    /// </remarks>
    public class BaseLogEvent
    {
        #region Constants

        /// <summary>
        /// Name of the sub wall that holds the logging settings.</summary>
        private const string LoggingWallName = "Logging";

        #endregion

        #region Static fields

        /// <summary>
        /// All registered log events, by (originator id, event id).</summary>
        private static readonly Dictionary<long, BaseLogEvent> logEvents = new Dictionary<long, BaseLogEvent>(512);

        /// <summary>
        /// Lock for the registry and the static state.</summary>
        private static readonly object registryLock = new object();

        /// <summary>
        /// Whether the settings of all events are (re)applied.</summary>
        private static bool touchAllLogEvent = true;

        /// <summary>
        /// Problems found while registering events, collected until someone reads and clears them.</summary>
        private static string exceptionString = String.Empty;

        /// <summary>
        /// The "Logging" sub wall once found; null before.</summary>
        private static volatile Wall loggingSettings;

        #endregion

        #region Instance fields

        /// <summary>
        /// Is the log event on? Read directly by code that checks before it builds a message.</summary>
        public bool isOn;

        /// <summary>
        /// Originator id, as passed to the log service.</summary>
        public int originatorKey;

        /// <summary>
        /// Event id, as passed to the log service.</summary>
        public int eventKey;

        /// <summary>
        /// Name of the event.</summary>
        private string name;

        /// <summary>
        /// True when the on/off state comes from a setting for this very event.</summary>
        private bool setExplicitly;

        #endregion

        #region Constructor and initialization

        /// <summary>
        /// Created by the LogEvent class of a namespace, which calls <see cref="Init"/>.</summary>
        protected BaseLogEvent()
        {
        }

        /// <summary>
        /// Registers this log event and reads its on/off setting.</summary>
        /// <param name="oid">Originator id (one per namespace)</param>
        /// <param name="id">Event id within the originator</param>
        /// <param name="eventName">Name of the event</param>
        /// <returns>This log event</returns>
        public BaseLogEvent Init(int oid, int id, string eventName)
        {
            Register(oid, id, eventName);
            return this;
        }

        /// <summary>
        /// Registers this log event under (oid, id) and reads its on/off setting.
        /// A second event with the same ids but another name is reported in <see cref="ExceptionString"/>.</summary>
        /// <param name="oid">Originator id (one per namespace)</param>
        /// <param name="id">Event id within the originator</param>
        /// <param name="eventName">Name of the event</param>
        protected void Register(int oid, int id, string eventName)
        {
            originatorKey = oid;
            eventKey = id;
            name = eventName;

            long key = Key(oid, id);
            lock (registryLock)
            {
                BaseLogEvent registered;
                if (logEvents.TryGetValue(key, out registered) && registered != this
                    && !String.Equals(registered.name, eventName, StringComparison.Ordinal))
                {
                    exceptionString += String.Format(CultureInfo.InvariantCulture,
                        "Log event {0}.{1} '{2}' redefined as '{3}'{4}",
                        oid, id, registered.name, eventName, Environment.NewLine);
                }
                logEvents[key] = this;
            }
            ApplySetting(loggingSettings);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Is the log event on?</summary>
        public bool IsOn
        {
            get
            {
                if (loggingSettings == null)
                {
                    FindLoggingSettings();
                }
                return isOn;
            }
        }

        /// <summary>
        /// True when the state of this event was set for the event itself, not inherited from its originator.</summary>
        public bool SetExplicitly
        {
            get { return setExplicitly; }
        }

        /// <summary>
        /// Originator id.</summary>
        public int OriginatorId
        {
            get { return originatorKey; }
        }

        /// <summary>
        /// Event id within the originator.</summary>
        public int EventId
        {
            get { return eventKey; }
        }

        /// <summary>
        /// Name of the event.</summary>
        public string Name
        {
            get { return name; }
        }

        /// <summary>
        /// Setting it to <c>true</c> (re)reads the on/off setting of every registered log event;
        /// <c>false</c> only records that the events are not touched now (e.g. while they are being loaded).</summary>
        public static bool TouchAllLogEvent
        {
            get { return touchAllLogEvent; }
            set
            {
                touchAllLogEvent = value;
                if (value)
                {
                    Wall loggingWall = GetLoggingWall();
                    if (loggingWall != null)
                    {
                        loggingSettings = loggingWall;
                    }
                    ApplySettingToAll(loggingSettings);
                }
            }
        }

        /// <summary>
        /// Problems found while registering log events (empty if none).</summary>
        public static string ExceptionString
        {
            get
            {
                lock (registryLock)
                {
                    return exceptionString;
                }
            }
            set
            {
                lock (registryLock)
                {
                    exceptionString = value ?? String.Empty;
                }
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Namespace, name and ids of the event.</summary>
        public override string ToString()
        {
            return String.Format(CultureInfo.InvariantCulture, "{0}.{1} ({2}.{3}) {4}",
                NameSpace, name, originatorKey, eventKey, isOn ? "on" : "off");
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// The namespace of the originator: from the originator table, else from the class of the event.</summary>
        private string NameSpace
        {
            get
            {
                string nameSpace = LogOriginatorIds.GetNameSpace(originatorKey);
                return nameSpace ?? GetType().Namespace;
            }
        }

        /// <summary>
        /// One key for an (originator id, event id) pair.</summary>
        internal static long Key(int oid, int id)
        {
            return ((long)oid << 32) | (uint)id;
        }

        /// <summary>
        /// Looks for the logging settings; once found, all registered events read them.</summary>
        private static void FindLoggingSettings()
        {
            Wall loggingWall = GetLoggingWall();
            if (loggingWall != null && loggingSettings == null)
            {
                loggingSettings = loggingWall;
                ApplySettingToAll(loggingWall);
            }
        }

        /// <summary>
        /// Every registered event reads its setting.</summary>
        private static void ApplySettingToAll(Wall loggingWall)
        {
            if (loggingWall == null)
            {
                return;
            }
            List<BaseLogEvent> all;
            lock (registryLock)
            {
                all = new List<BaseLogEvent>(logEvents.Values);
            }
            foreach (BaseLogEvent logEvent in all)
            {
                logEvent.ApplySetting(loggingWall);
            }
        }

        /// <summary>
        /// The "Logging" sub wall, or null when the wall holds no logging settings (yet).</summary>
        private static Wall GetLoggingWall()
        {
            try
            {
                return Wall.RootGetWall(LoggingWallName);
            }
            catch (TypeInitializationException)
            {
                // The wall is not available while the start-up is still under way.
                return null;
            }
        }

        /// <summary>
        /// Reads the on/off state of this event from the logging settings.</summary>
        private void ApplySetting(Wall loggingWall)
        {
            if (loggingWall == null)
            {
                return;
            }
            string nameSpace = NameSpace;
            string oid = originatorKey.ToString(CultureInfo.InvariantCulture);
            bool setting;
            if (TryGetSetting(loggingWall, nameSpace + "." + name, out setting)
                || TryGetSetting(loggingWall, oid + "." + eventKey.ToString(CultureInfo.InvariantCulture), out setting))
            {
                setExplicitly = true;
                isOn = setting;
                return;
            }
            setExplicitly = false;
            isOn = (TryGetSetting(loggingWall, nameSpace, out setting) || TryGetSetting(loggingWall, oid, out setting))
                && setting;
        }

        /// <summary>
        /// Reads a boolean setting; false when the key is absent or holds no boolean.</summary>
        private static bool TryGetSetting(Wall loggingWall, string key, out bool setting)
        {
            setting = false;
            try
            {
                bool whenAbsentFalse = loggingWall.GetBoolean(key, false);
                bool whenAbsentTrue = loggingWall.GetBoolean(key, true);
                if (whenAbsentFalse != whenAbsentTrue)
                {
                    return false;
                }
                setting = whenAbsentFalse;
                return true;
            }
            catch (Exception)
            {
                // Not a boolean: the wall has reported it; the event keeps its inherited state.
                return false;
            }
        }

        #endregion
    }
}
