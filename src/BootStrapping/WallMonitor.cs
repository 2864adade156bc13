/*
 * Records, for a tree of Wall objects, which keys are set up, read and written, and renders that
 * record as an indented text report. A process-wide singleton created through Instance receives
 * each event under one shared lock. It finds the WallTracker registered for the Wall in a static
 * table and passes the key to it, where one WallItemTracker per key collects counts, value types
 * and fallback values. Nested walls are entries that hold a child WallTracker, whose constructor
 * registers the child Wall, so a wall must be announced before events for it can be recorded.
 * Every event raises a change counter, which lets the static Info method, reached through the
 * published cockpit provider, reuse its last report until something changes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Zentevik.EvvaVex.Private.Interfaces.Utilities.Collections;
using Zentevik.EvvaVex.Private.Interfaces.Utilities.Metrics;
using Zentevik.EvvaVex.Private.Interfaces.Utilities.Properties;
using Zentevik.EvvaVex.Private.Interfaces.Utilities.Streaming;
using Zentevik.EvvaVex.Private.Base.Utilities.Metrics;

namespace Zentevik.EvvaVex.Private.Base.Utilities.BootStrapping
{
    /// <summary>
    /// Singleton class providing a simple mechansim to remember the content
    /// of the walls (just called when WallMonitor=true in any wall) and to
    /// track which of the wall values actually get accessed (call Get).
    /// The (static) Info method returns an accumulated report of information
    /// gathered by the WallMonitor.
    /// </summary>
    public sealed class WallMonitor
    {
        /// <summary>
        /// Maps each monitored Wall to its tracker. Entries are added only by the WallTracker(Wall)
        /// constructor, and a later registration for the same Wall replaces the earlier tracker.
        /// Every event method looks the wall up with the indexer, so an event for a wall never
        /// registered throws KeyNotFoundException.
        /// </summary>
        private static Dictionary<Wall, WallTracker> wallTable = new Dictionary<Wall, WallTracker>(41);
        /// <summary>
        /// Created lazily by Instance; Info treats a non-null instance as the sign that monitoring
        /// was switched on.
        /// </summary>
        private static WallMonitor instance;
        /// <summary>
        /// One lock for all static state here: the trackers, the counters and the cached report.
        /// Every event method and Info take it.
        /// </summary>
        private static object adminLock = new object();
        /// <summary>
        /// Raised by each recorded event; Info compares it with changeCountSeen to decide whether
        /// the cached report is still current.
        /// </summary>
        private static int changeCount = 0;
        /// <summary>
        /// Starts at -1, below any count, so the first Info call builds a report even when no event
        /// has been recorded yet.
        /// </summary>
        private static int changeCountSeen = -1;
        /// <summary>
        /// Top of the report tree, set by InitialWall when no parent is given; Info starts its walk
        /// here.
        /// </summary>
        private static WallTracker rootWall;
        /// <summary>
        /// Last report text, paired with the details flag it was built with.
        /// </summary>
        private static string previousInfo;
        private static bool previousInfoDetails;
        /// <summary>
        /// Private so that only Instance creates the object.
        /// </summary>
        private WallMonitor()
        {
        }

        internal static WallMonitor Instance
        {
            get
            {
                // Double-checked locking: the unlocked test skips the lock once the instance
                // exists, and the second test inside the lock stops two racing threads from both
                // creating an instance and publishing the provider twice.
                if (instance == null)
                {
                    lock (adminLock)
                    {
                        if (instance == null)
                        {
                            instance = new WallMonitor();

                            // Publishing happens once, together with creation, so the report is
                            // offered to the cockpit from the first use of the monitor.
                            PublishedCockpitInfoProviders.Publish(new CockpitInfoProvider());
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Records a read of a sub-wall under key; a key seen for the first time gets an entry
        /// flagged as a wall.
        /// </summary>
        internal void GetWall(Wall wall, string key)
        {
            WallTracker wallTracker;
            lock (adminLock)
            {
                ++changeCount;
                wallTracker = wallTable[wall];
                wallTracker.TrackGetWall(key);
            }
        }

        /// <summary>
        /// Records a write of subwall under key; the item tracker builds a new WallTracker for
        /// subwall, which registers it so later events on subwall can be looked up.
        /// </summary>
        internal void PutWall(Wall wall, string key, Wall subwall)
        {
            WallTracker wallTracker;
            lock (adminLock)
            {
                ++changeCount;
                wallTracker = wallTable[wall];
                wallTracker.TrackPutWall(key, subwall);
            }
        }

        /// <summary>
        /// Announces a wall at start-up. With a null parent, subWall becomes the root of the report
        /// and key is not used. Otherwise the key's entry in the parent is replaced by a new wall
        /// entry whose child tracker registers subWall.
        /// </summary>
        internal void InitialWall(Wall parentWall, string key, Wall subWall)
        {
            WallTracker wallTracker;
            lock (adminLock)
            {
                ++changeCount;
                if (parentWall == null)
                {   // root wall
                    rootWall = new WallTracker(subWall);
                }
                else
                {
                    wallTracker = wallTable[parentWall];
                    wallTracker.InitialWall(key, subWall);
                }
            }
        }

        internal void OverrideBundle(Zentevik.EvvaVex.Private.Base.Utilities.Collections.PropertyBundle bundle)
        {
            lock (adminLock)
            {
            }

        }

        /// <summary>
        /// Records the start-up value of key; any earlier entry for that key is replaced, so its
        /// counts start again from zero.
        /// </summary>
        internal void InitialValue(Wall wall, string key, object value)
        {
            WallTracker wallTracker;
            lock (adminLock)
            {
                ++changeCount;
                wallTracker = wallTable[wall];
                wallTracker.InitialValue(key, value);
            }
        }
        #region Wall accessor tracker

        /// <summary>
        /// Each Get overload records one read of key with the fallback the caller supplied. The
        /// type bit comes from the overload, not from the fallback, so a null string fallback still
        /// counts as string rather than as other.
        /// </summary>
        internal void Get(Wall wall, string key, string fallback)
        {
            WallTracker wallTracker;
            lock (adminLock)
            {
                ++changeCount;
                wallTracker = wallTable[wall];
                wallTracker.TrackGet(key, fallback, ValueTypeBits.stringBit);
            }
        }


        internal void Get(Wall wall, string key, bool fallback)
        {
            WallTracker wallTracker;
            lock (adminLock)
            {
                ++changeCount;
                wallTracker = wallTable[wall];
                wallTracker.TrackGet(key, fallback, ValueTypeBits.booleanBit);
            }
        }

        internal void Get(Wall wall, string key, int fallback)
        {
            WallTracker wallTracker;
            lock (adminLock)
            {
                ++changeCount;
                wallTracker = wallTable[wall];
                wallTracker.TrackGet(key, fallback, ValueTypeBits.intBit);
            }
        }

        internal void Get(Wall wall, string key, long fallback)
        {
            WallTracker wallTracker;
            lock (adminLock)
            {
                ++changeCount;
                wallTracker = wallTable[wall];
                wallTracker.TrackGet(key, fallback, ValueTypeBits.longBit);
            }
        }
        internal void Get(Wall wall, string key, double fallback)
        {
            WallTracker wallTracker;
            lock (adminLock)
            {
                ++changeCount;
                wallTracker = wallTable[wall];
                wallTracker.TrackGet(key, fallback, ValueTypeBits.doubleBit);
            }
        }

        /// <summary>
        /// Each Put overload records one write. The item tracker derives the type bit from the
        /// value, and the value becomes the one shown in the report.
        /// </summary>
        internal void Put(Wall wall, string key, string value)
        {
            WallTracker wallTracker;
            lock (adminLock)
            {
                ++changeCount;
                wallTracker = wallTable[wall];
                wallTracker.TrackPut(key, value);
            }
        }

        internal void Put(Wall wall, string key, bool value)
        {
            WallTracker wallTracker;
            lock (adminLock)
            {
                ++changeCount;
                wallTracker = wallTable[wall];
                wallTracker.TrackPut(key, value);
            }
        }

        internal void Put(Wall wall, string key, int value)
        {
            WallTracker wallTracker;
            lock (adminLock)
            {
                ++changeCount;
                wallTracker = wallTable[wall];
                wallTracker.TrackPut(key, value);
            }
        }
        internal void Put(Wall wall, string key, long value)
        {
            WallTracker wallTracker;
            lock (adminLock)
            {
                ++changeCount;
                wallTracker = wallTable[wall];
                wallTracker.TrackPut(key, value);
            }
        }

        internal void Put(Wall wall, string key, double value)
        {
            WallTracker wallTracker;
            lock (adminLock)
            {
                ++changeCount;
                wallTracker = wallTable[wall];
                wallTracker.TrackPut(key, value);
            }
        }
        #endregion


        #region wall monitor info output
        /// <summary>
        /// Filled by WallTracker.Info during one report build and cleared at its start; the
        /// toplevel counts include only direct entries of the root wall.
        /// </summary>
        private static int nrWalls;
        private static int nrTopWalls;
        private static int nrWallEntries;
        private static int nrTopWallEntries;
        /// <summary>
        /// Builds the report or returns the cached one. Reuse needs both an unchanged change count
        /// and the same details flag, so switching the flag forces a rebuild even with no new
        /// events.
        /// </summary>
        private static string Info(bool details)
        {
            StringBuilder info;
            lock (adminLock)
            {
                if (changeCount == changeCountSeen && details == previousInfoDetails)
                {
                    return previousInfo;
                }

                changeCountSeen = changeCount;
                previousInfoDetails = details;
                // With no instance or no recorded event, a short hint text is cached and returned
                // instead of a report.
                if (instance != null && changeCount > 0)
                {
                    nrWalls = 0;
                    nrTopWalls = 0;
                    nrWallEntries = 0;
                    nrTopWallEntries = 0;
                    info = new StringBuilder(16000);
                    info.Append("WallMonitor (Changecount=");
                    info.Append(changeCountSeen);
                    info.AppendLine("):");
                    info.AppendLine();
                    // Walks the tree from the root with no indent and toplevel set, which fills
                    // the four counters used in the summary below.
                    rootWall.Info(ref info, "", details, true);
                    info.AppendLine();
                    info.Append("<");
                    info.Append(nrWallEntries);
                    info.Append(" wall entries, of which ");
                    info.Append(nrTopWallEntries);
                    info.Append(" are toplevel; ");
                    info.Append(nrWalls);
                    info.Append(" subWalls, of which ");
                    info.Append(nrTopWalls);
                    info.Append(" are toplevel>");
                    info.AppendLine();
                    info.Append("<Length: ");
                    // Length is read after "<Length: " is appended, so the figure counts every
                    // character up to that label but not the number itself or the closing bracket.
                    info.Append(info.Length);
                    info.Append(">");
                    previousInfo = info.ToString();
                }
                else
                {
                    previousInfo = "no WallMonitor enabled via Wall," + Environment.NewLine + " use \'WallMonitor = (boolean)true\'";
                }
                return previousInfo;
            }
        }
        #endregion

        #region supporting methods

        /// <summary>
        /// One bit per kind of value, so the kinds seen for a key can be OR-ed together; a key read
        /// as int and written as double holds 0x4 | 0x8 = 0xC.
        /// </summary>
        internal enum ValueTypeBits
        {
            stringBit = 0x1,
            booleanBit = 0x2,
            intBit = 0x4,
            doubleBit = 0x8,
            wallBit = 0x10,
            otherBit = 0x20,
            longBit = 0x40
        };
        /// <summary>
        /// Maps a value, despite the parameter name, to its bit. The tested types do not overlap,
        /// so the order of tests does not change the result; null and any type not listed, such as
        /// float, give otherBit.
        /// </summary>
        private static ValueTypeBits TypeBitOf(object type)
        {
            ValueTypeBits typeBit;
            if (type is string)
            {
                typeBit = ValueTypeBits.stringBit;
            }
            else if (type is bool)
            {
                typeBit = ValueTypeBits.booleanBit;
            }
            else if (type is int)
            {
                typeBit = ValueTypeBits.intBit;
            }
            else if (type is double)
            {
                typeBit = ValueTypeBits.doubleBit;
            }
            else if (type is Wall)
            {
                typeBit = ValueTypeBits.wallBit;
            }
            else if (type is long)
            {
                typeBit = ValueTypeBits.longBit;
            }
            else
            {
                typeBit = ValueTypeBits.otherBit;
            }
            return typeBit;
        }
        /// <summary>
        /// Turns a bit set into type names and reports through nrBitsSet how many bits were set. A
        /// single bit or zero is answered directly, zero giving an empty string. A mix is joined
        /// with "|" in the fixed order string, boolean, int, long, double, Wall, &lt;OTHER&gt;; 0xC
        /// gives "int|double" with nrBitsSet 2.
        /// </summary>
        private static string TypeBitsToString(ValueTypeBits bits, out int nrBitsSet)
        {
            if (bits == ValueTypeBits.stringBit)
            {
                nrBitsSet = 1;
                return "string";
            }
            if (bits == ValueTypeBits.booleanBit)
            {
                nrBitsSet = 1;
                return "boolean";
            }
            if (bits == ValueTypeBits.intBit)
            {
                nrBitsSet = 1;
                return "int";
            }
            if (bits == ValueTypeBits.longBit)
            {
                nrBitsSet = 1;
                return "long";
            }
            if (bits == ValueTypeBits.doubleBit)
            {
                nrBitsSet = 1;
                return "double";
            }
            if (bits == ValueTypeBits.wallBit)
            {
                nrBitsSet = 1;
                return "Wall";
            }
            if (bits == ValueTypeBits.otherBit)
            {
                nrBitsSet = 1;
                return "<OTHER>";
            }
            if (bits == 0)
            {
                nrBitsSet = 0;
                return "";
            }
            // Starts as null so that the first name found is taken without a leading separator.
            string str = null;
            nrBitsSet = 0;
            if ((bits & ValueTypeBits.stringBit) != 0)
            {
                ++nrBitsSet;
                str = "string";
            }
            if ((bits & ValueTypeBits.booleanBit) != 0)
            {
                ++nrBitsSet;
                str = str == null ? "boolean" : str + "|boolean";
            }
            if ((bits & ValueTypeBits.intBit) != 0)
            {
                ++nrBitsSet;
                str = str == null ? "int" : str + "|int";
            }
            if ((bits & ValueTypeBits.longBit) != 0)
            {
                ++nrBitsSet;
                str = str == null ? "long" : str + "|long";
            }
            if ((bits & ValueTypeBits.doubleBit) != 0)
            {
                ++nrBitsSet;
                str = str == null ? "double" : str + "|double";
            }
            if ((bits & ValueTypeBits.wallBit) != 0)
            {
                ++nrBitsSet;
                str = str == null ? "Wall" : str + "|Wall";
            }
            if ((bits & ValueTypeBits.otherBit) != 0)
            {
                ++nrBitsSet;
                str = str == null ? "<OTHER>" : str + "|<OTHER>";
            }
            return str;
        }
        /// <summary>
        /// Holds the per-key trackers of one Wall and writes that wall's part of the report.
        /// </summary>
        private sealed class WallTracker
        {
            /// <summary>
            /// Sorted, so the report lists keys in the order of the default string comparer no
            /// matter in which order they were used.
            /// </summary>
            private SortedDictionary<string, WallItemTracker> table = new SortedDictionary<string, WallItemTracker>();

            /// <summary>
            /// This constructor registers nothing, so a tracker made this way cannot be reached
            /// through wallTable.
            /// </summary>
            internal WallTracker()
            {
            }

            /// <summary>
            /// Constructing a tracker is what makes a Wall known to the event methods.
            /// </summary>
            internal WallTracker(Wall wall)
            {
                wallTable[wall] = this;
            }

            /// <summary>
            /// A missing key gets an entry already flagged as a wall, so the report prints it as a
            /// block.
            /// </summary>
            internal void TrackGetWall(string key)
            {
                WallItemTracker wallItemTracker;
                if (!table.TryGetValue(key, out wallItemTracker))
                {
                    wallItemTracker = new WallItemTracker();
                    wallItemTracker.isWall = true;
                    table[key] = wallItemTracker;
                }
                wallItemTracker.TrackGetWall();
            }

            internal void TrackPutWall(string key, Wall subwall)
            {
                WallItemTracker wallItemTracker;
                if (!table.TryGetValue(key, out wallItemTracker))
                {
                    wallItemTracker = new WallItemTracker();
                    wallItemTracker.isWall = true;
                    table[key] = wallItemTracker;
                }
                wallItemTracker.TrackPutWall(subwall);
            }

            /// <summary>
            /// Replaces any existing entry for key, so earlier counts and fallbacks for it are
            /// dropped.
            /// </summary>
            internal void InitialWall(string key, Wall subwall)
            {
                WallItemTracker wallItemTracker = new WallItemTracker();
                table[key] = wallItemTracker;
                wallItemTracker.InitialWall(subwall);
            }

            /// <summary>
            /// A missing key gets a plain entry; an existing entry keeps its wall flag.
            /// </summary>
            internal void TrackGet(string key, object fallbackValue, ValueTypeBits typeBit)
            {
                WallItemTracker wallItemTracker;
                if (!table.TryGetValue(key, out wallItemTracker))
                {
                    wallItemTracker = new WallItemTracker();
                    table[key] = wallItemTracker;
                }
                wallItemTracker.TrackGet(fallbackValue, typeBit);
            }

            internal void TrackPut(string key, object value)
            {
                WallItemTracker wallItemTracker;
                if (!table.TryGetValue(key, out wallItemTracker))
                {
                    wallItemTracker = new WallItemTracker();
                    table[key] = wallItemTracker;
                }
                wallItemTracker.TrackPut(value);
            }

            internal void InitialValue(string key, object value)
            {
                WallItemTracker wallItemTracker = new WallItemTracker();
                table[key] = wallItemTracker;
                wallItemTracker.Initial(value);
            }

            /// <summary>
            /// Appends this wall's entries, indented by offset. Entries that were never read or
            /// written are left out unless details is set, so values that were only set up appear
            /// just in the detailed report.
            /// </summary>
            internal void Info(ref StringBuilder info, string offset, bool details, bool toplevel)
            {
                bool afterEntry = false;
                WallItemTracker wallItemTracker;
                foreach (KeyValuePair<string, WallItemTracker> keyValuePair in table)
                {
                    wallItemTracker = keyValuePair.Value;
                    if (details || wallItemTracker.nrGet != 0 || wallItemTracker.nrPut != 0)
                    {
                        if (!wallItemTracker.isWall)
                        {
                            ++nrWallEntries;
                            if (toplevel)
                            {
                                ++nrTopWallEntries;
                            }
                            info.Append(offset);
                            info.Append(keyValuePair.Key);
                            wallItemTracker.Info(ref info, details);
                            afterEntry = true;
                        }
                        else
                        {
                            ++nrWalls;
                            if (toplevel)
                            {
                                ++nrTopWalls;
                            }
                            // A blank line separates a wall block from plain entries printed right
                            // before it; the flag is cleared so walls that follow each other get
                            // no blank line between them.
                            if (afterEntry)
                            {
                                info.AppendLine();
                                afterEntry = false;
                            }
                            info.Append(offset);
                            info.Append(keyValuePair.Key);
                            if (details)
                            {
                                info.Append(" = (Wall) {     [Get:");
                                info.Append(wallItemTracker.nrGet);
                                info.Append(" Put:");
                                info.Append(wallItemTracker.nrPut);
                                info.AppendLine("]");
                            }
                            else
                            {
                                info.AppendLine(" = (Wall) {");
                            }
                            // Only entries filled by InitialWall or PutWall hold a child tracker;
                            // a sub-wall that was only read prints an empty block. The child is
                            // indented two more spaces and does not count as toplevel.
                            if (wallItemTracker.actualValue is WallTracker)
                            {
                                ((WallTracker)wallItemTracker.actualValue).Info(ref info, offset + "  ", details, false);
                            }
                            info.Append(offset);
                            info.AppendLine("}");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Collects everything recorded for one key: counts, type bits per source, the current
        /// value and the fallbacks used.
        /// </summary>
        private sealed class WallItemTracker
        {
            /// <summary>
            /// Last value set or written, or the child WallTracker for wall entries.
            /// </summary>
            internal object actualValue;
            internal int nrGet;
            internal int nrPut;
            /// <summary>
            /// Types seen at set-up, on reads and on writes are kept apart so the detailed output
            /// can show the read and write types separately.
            /// </summary>
            private ValueTypeBits defaultTypeBits;
            private ValueTypeBits getTypeBits;
            private ValueTypeBits putTypeBits;
            internal bool isWall;
            /// <summary>
            /// Distinct fallbacks, in the order they were first used.
            /// </summary>
            private List<object> fallbackValues = new List<object>();

            internal WallItemTracker()
            {
            }

            internal void TrackGetWall()
            {
                ++nrGet;
                isWall = true;
                getTypeBits |= ValueTypeBits.wallBit;
            }

            /// <summary>
            /// Each write replaces the child tracker and registers the wall again, so whatever was
            /// recorded for that Wall under an earlier tracker no longer shows in the report.
            /// </summary>
            internal void TrackPutWall(Wall wall)
            {
                ++nrPut;
                actualValue = new WallTracker(wall);
                isWall = true;
                putTypeBits |= ValueTypeBits.wallBit;
            }

            internal void InitialWall(Wall wall)
            {
                actualValue = new WallTracker(wall);
                isWall = true;
                defaultTypeBits |= ValueTypeBits.wallBit;
            }

            internal void TrackGet(object fallbackValue, ValueTypeBits typeBit)
            {
                ++nrGet;
                getTypeBits |= typeBit;
                // Contains uses Equals, so a boxed 5 passed twice is stored once, while an int 5
                // and a long 5 are both kept.
                if (!fallbackValues.Contains(fallbackValue))
                {
                    fallbackValues.Add(fallbackValue);
                }
            }

            internal void TrackPut(object value)
            {
                ++nrPut;
                actualValue = value;
                putTypeBits |= TypeBitOf(value);
            }

            internal void Initial(object value)
            {
                actualValue = value;
                defaultTypeBits |= TypeBitOf(value);
            }

            internal void Info(ref StringBuilder info, bool details)
            {
                int nrBitsSet;
                // The union of all three sets gives the type label; more than one bit means the
                // key was used with mixed types, which turns on the breakdown below.
                string result = TypeBitsToString(defaultTypeBits | getTypeBits | putTypeBits, out nrBitsSet);
                info.Append(" = (");
                info.Append(result);
                info.Append(") ");
                // Shows the current value if there is one, else the first fallback if it is not
                // null, else nothing.
                if (actualValue != null)
                {
                    info.Append(actualValue.ToString());
                }
                else if (fallbackValues.Count > 0 && fallbackValues[0] != null)
                {
                    info.Append(fallbackValues[0].ToString());
                }
                if (details)
                {
                    // Example: a key read once as int and once as double, never written, prints "
                    // [Get<int|double>:2 Put:0]".
                    if (nrGet > 0 && nrBitsSet > 1)
                    {
                        info.Append("   [Get<");
                        int nrBitsSet2;
                        info.Append(TypeBitsToString(getTypeBits, out nrBitsSet2));
                        info.Append(">:");
                    }
                    else
                    {
                        info.Append("   [Get:");
                    }
                    info.Append(nrGet);
                    if (nrPut > 0 && nrBitsSet > 1)
                    {
                        info.Append(" Put<");
                        int nrBitsSet3;
                        info.Append(TypeBitsToString(putTypeBits, out nrBitsSet3));
                        info.Append(">:");
                    }
                    else
                    {
                        info.Append(" Put:");
                    }
                    info.Append(nrPut);
                    info.Append("]");
                    if (fallbackValues.Count > 0)
                    {
                        bool first = true;
                        foreach (object fallbackValue in fallbackValues)
                        {
                            // A fallback is listed after one has already been printed, or when no
                            // value is shown in its place: it is skipped while the first fallback
                            // is non-null and no value was set or written, since that fallback is
                            // already shown as the value, so then no list appears; it is also
                            // skipped when it is the same object as the current value. With value
                            // 7 and fallbacks 10 and 20 the line ends "  defaults[2]: 10 | 20".
                            if (!first || (fallbackValue == null || actualValue == null || fallbackValue != actualValue) && (actualValue != null || fallbackValues.Count <= 0 || fallbackValues[0] == null))
                            {
                                if (!first)
                                {
                                    info.Append(" | ");
                                }
                                else
                                {
                                    first = false;
                                    if (fallbackValues.Count == 1)
                                    {
                                        info.Append("  default: ");
                                    }
                                    else
                                    {
                                        info.Append("  defaults[");
                                        info.Append(fallbackValues.Count);
                                        info.Append("]: ");
                                    }
                                }
                                info.Append(fallbackValue);
                            }
                        }
                    }
                }
                // Each plain entry ends its line here; wall headers end theirs with AppendLine.
                info.AppendLine();
            }
        }

        /// <summary>
        /// Exposes the report to the cockpit under the same short and long name. A detailed view is
        /// offered, a reset is not.
        /// </summary>
        private sealed class CockpitInfoProvider : ICockpitInfoProvider
        {
            public string ShortName
            {
                get { return "WallMonitor"; }
            }

            public string LongName
            {
                get { return "WallMonitor"; }
            }

            /// <summary>
            /// Uses the static Info, so every caller shares the same cached report.
            /// </summary>
            public string Info(bool details)
            {
                return WallMonitor.Info(details);
            }

            public bool HasDetails
            {
                get { return true; }
            }

            public bool CanReset
            {
                // Matches Reset below, which does nothing.
                get { return false; }
            }

            public void Reset()
            {
            }
        }
        #endregion
    }
}
