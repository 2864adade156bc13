using System;
using System.Collections.Generic;
using System.Text;
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;
using Zentevik.EvvaVex.Private.Base.Utilities.Collections;

namespace Zentevik.EvvaVex.Private.Base.Utilities.BootStrapping
{
    /// <summary>
    /// ACP system wall class</summary>
    /// <remarks>
    /// The Wall gets created in three steps:
    ///
    /// <ol>
    ///     <li>The Wall class can be used by static init methods that cause the class to be loaded.
    ///     A such all Wall calls other than the Root*** methods should return no value or result in
    ///     an ugly assertion, which is fine - it should not happen in well written code.</li>
    /// 
    /// <li>The class BootStrapping.BootStrap will be initialized as soon as an instance of the
    ///     class Utilization.Logging.Log is initialized. During this step the Wall will
    ///     allow registrations but will still return no value on queries other than RootGet
    ///     calls.</li>
    /// 
    /// <li>By then BootStrap calls WallLoader.Init and tells it to load parameters from files.
    ///     The Wall will take this data and answer all queries - even the
    ///     ones made by WallLoader. Note that the class BootStrap is avaliable to read data from
    ///     the base class library dll (which is meant to be copied next to the applications exe
    ///     file) - providing a rather undisturbed startup environment.
    /// </li>
    /// </ol></remarks>
    public sealed class Wall
    {
        /// <summary>
        /// Keys are compared ordinally, so "Timeout" and "timeout" are separate entries. Each key
        /// holds either a value or a nested Wall, never both; a later Put under the same key
        /// replaces whatever was there.
        /// </summary>
        private Dictionary<string, Object> table = new Dictionary<string, object>(21, StringComparer.Ordinal);

        /// <summary>
        /// Force (another instance of Wall) a loaded and ready wall </summary>
        private static bool emptyWall = true;

        /// <summary>
        /// Used to find root r/o .Wall class</summary>
        private static Wall root = new Wall();

        /// <summary>
        /// Used to monitor accesses to the Wall and to identify misconceptions and leaks</summary>
        private static WallMonitor monitor;

        /// <summary>
        /// Start it all</summary>
        private static readonly bool bootStrapped = BootStrap.Init();

        /// <summary>
        /// Alocate Wall - init hash table</summary>
        private Wall()
        {
        }

        //////////////////////////////////////
        // Static access to the root READ ONLY
        //
 
        /// <summary>
        /// Return a string from the root Wall</summary>
        /// <param name="key">The key is used to find a catalog</param>
        /// <param name="fallback">The value to return if key is not registered</param>
        /// <returns>Returns as a string</returns>
        public static string RootGetString(string key, string fallback)
        {
            // Until the first Put or EnableMonitoring, root queries return the fallback without
            // touching the table or the monitor.
            if (emptyWall)
                return fallback ;
            return root.GetString( key, fallback ) ;
        }

        /// <summary>
        /// Return a bool from the root Wall</summary>
        /// <param name="key">The key is used to find a catalog</param>
        /// <param name="fallback">The value to return if key is not registered</param>
        /// <returns>Will return fallback if registered entry is not a Boolean</returns>
        public static bool RootGetBoolean(string key, bool fallback)
        {
            if (emptyWall)
                return fallback;
            return root.GetBoolean(key, fallback);
        }

        /// <summary>
        /// Return an int from the root Wall</summary>
        /// <param name="key">The key is used to find a catalog</param>
        /// <param name="fallback">The value to return if key is not registered</param>
        /// <returns>Will return fallback if registered entry is not an integer</returns>
        public static int RootGetInt(string key, int fallback)
        {
            if (emptyWall)
                return fallback;
            return root.GetInt(key, fallback);
        }

        /// <summary>
        /// Return a big integer from the root Wall</summary>
        /// <param name="key">The key is used to find a catalog</param>
        /// <param name="fallback">The value to return if key is not registered</param>
        /// <returns>Will return fallback if registered entry is not a long integer</returns>
        public static long RootGetLong(string key, long fallback)
        {
            if (emptyWall)
                return fallback;
            return root.GetLong(key, fallback);
        }

        /// <summary>
        /// Return a floating point number value from the root Wall</summary>
        /// <param name="key">The key is used to find a catalog</param>
        /// <param name="fallback">The value to return if key is not registered</param>
        /// <returns>Will return fallback if registered entry is not a double</returns>
        public static double RootGetDouble(string key, double fallback)
        {
            if (emptyWall)
                return fallback;
            return root.GetDouble(key, fallback);
        }

        /// <summary>
        ///  Return a string from a subwall found from the root wall</summary>
        /// <param name="subWallKey">Key identifying subwall</param>
        /// <param name="key">The key is used to find a variable</param>
        /// <param name="fallback">The value to return if key is not registered</param>
        /// <returns>Will return fallback if registered entry is not a String</returns>
        public static string RootGetString(string subWallKey, string key, string fallback)
        {
            if (emptyWall)
                return fallback;
            // When the key holds a plain value, GetExistingWall throws. With a monitor active, a
            // missing subwall is created, so null comes back only without a monitor.
            Wall w = root.GetWall( subWallKey ) ;
            if (w == null) return fallback ;
            return w.GetString( key, fallback ) ;
        }

        /// <summary>
        /// Return a bool from a subwall found from the root wall</summary>
        /// <param name="subWallKey">Key identifying subwall</param>
        /// <param name="key">The key is used to find a variable</param>
        /// <param name="fallback">The value to return if key is not registered</param>
        /// <returns>Returns as a boolean. Will return fallback if registered entry is
        /// not a Boolean or is missing</returns>
        public static bool RootGetBoolean(string subWallKey, string key, bool fallback)
        {
            if (emptyWall)
                return fallback;
            Wall w = root.GetWall(subWallKey);
            if (w == null) return fallback;
            return w.GetBoolean(key, fallback);
        }

        /// <summary>
        /// Return an int from a subwall found from the root wall</summary>
        /// <param name="subWallKey">Key identifying subwall</param>
        /// <param name="key">The key is used to find a variable</param>
        /// <param name="fallback">The value to return if key is not registered</param>
        /// <returns>Will return fallback if registered entry is not an integer</returns>
        public static int RootGetInt(string subWallKey, string key, int fallback)
        {
            if (emptyWall)
                return fallback;
            Wall w = root.GetWall(subWallKey);
            if (w == null) return fallback;
            return w.GetInt(key, fallback);
        }

        /// <summary>
        /// Return a double from a subwall found from the root wall</summary>
        /// <param name="subWallKey">Key identifying subwall</param>
        /// <param name="key">The key is used to find a variable</param>
        /// <param name="fallback">The value to return if key is not registered</param>
        /// <returns>Will return fallback if registered entry is not a double</returns>
        public static double RootGetDouble(string subWallKey, string key, double fallback)
        {
            if (emptyWall)
                return fallback;
            Wall w = root.GetWall(subWallKey);
            if (w == null) return fallback;
            return w.GetDouble(key, fallback);
        }

        /// <summary>
        /// Return a subWall from the root Wall</summary>
        /// <returns>The root wall</returns>
        public static Wall RootGetWall()
        {
            // This overload ignores emptyWall and always returns the root. WallLoader fills the
            // Wall through it while emptyWall is still set, so gating it would block all loading.
            return root;
        }

        /// <summary>
        /// Return a subWall from a subwall found from the root wall</summary>
        /// <param name="key">The key is used to find a subWall</param>
        /// <returns>Returns null if the subWall is not found</returns>
        public static Wall RootGetWall(string key)
        {
            // Returns null while nothing has been put, even if the root table already holds empty
            // subwalls.
            if (emptyWall)
                return null;
            return root.GetWall( key ) ;
        }

        /// <summary>
        /// Create a nested subWall under a subwall found from the ACS base</summary>
        /// <param name="key">The key is used to find a subWall name</param>
        /// <returns>Returns null if the key is null</returns>
        /// <remarks>This method behaves differently from a direct Wall method since this starts from the root Wall.</remarks>
        public static Wall RootGetCreateWall(string key)
        {
            // This bypasses the emptyWall check, so registration works before loading finishes.
            return root.GetCreateWall(key);
        }

        /// <summary>
        /// Put a string</summary>
        /// <param name="key">The key is used to place a value</param>
        /// <param name="val">Value to place</param>
        public static void RootPut(string key, string val)
        {
            root.Put(key, val);
        }

        /// <summary>
        /// Put a boolean</summary>
        /// <param name="key">The key is used to place a value</param>
        /// <param name="val">Value to place</param>
       public static void RootPut(string key, bool val)
        {
            root.Put(key, val);
        }

        /// <summary>
        /// Put an integer</summary>
        /// <param name="key">The key is used to place a value</param>
        /// <param name="val">Value to place</param>
        public static void RootPut(string key, int val)
        {
            root.Put(key, val);
        }

        /// <summary>
        /// Put a long integer</summary>
        /// <param name="key">The key is used to place a value</param>
        /// <param name="val">Value to place</param>
        public static void RootPut(string key, long val)
        {
            root.Put(key, val);
        }

        /// <summary>
        /// Put a double</summary>
        /// <param name="key">The key is used to place a value</param>
        /// <param name="val">Value to place</param>
        public static void RootPut(string key, double val)
        {
            root.Put(key, val);
        }

        /// <summary>
        /// Override an arbitrary bundle with values from the root wall, if any</summary>
        /// <param name="bundle">Bundle to override</param>
        /// <remarks>The key defining a subwall is the bundle class name</remarks>
        public static void OverrideBundle(PropertyBundle bundle)
        {
            // The subwall is keyed by the bundle's full type name, for example "A.B.SomeBundle".
            // While emptyWall is set, this returns null and the bundle stays untouched.
            Wall subWall = RootGetWall( bundle.GetType().FullName );
            if (subWall != null)
            {
                foreach (KeyValuePair<string, Object> e in subWall.table)
                {
                    if (LogEvent.wallOverride.isOn)
                        Log.LogInfo( LogEvent.wallOverride, "Wall OVERRIDES bundle: '" + bundle.GetType().FullName + "." +
                            e.Key + "' = (" + e.Value.GetType().Name + ") '" + e.Value + "'" );
                    // The stored object is handed over as is. A value loaded with type String
                    // reaches the bundle as a string, not converted.
                    bundle[e.Key] = e.Value ;
                }
            }
        }

        /// <summary>
        /// Covert Wall to a printable string</summary>
        public static string RootToString()
        {
            return root.ToString();
        }

        //////////////////////////////////////
        // Static access to a known subwall

        /// <summary>
        /// Return a string from a known subwall from the root wall</summary>
        /// <param name="subWall">Subwall to use</param>
        /// <param name="key">The key is used to find a catalog</param>
        /// <param name="fallback">Value to return when entry is missing</param>
        /// <returns>Wall entry or <c>fallback</c> if entry is missing or <c>subWall</c> is null</returns>
        public static string GetString(Wall subWall, string key, string fallback)
        {
            // A null subwall gives the fallback. This lets callers chain on the result of
            // RootGetWall(key) without checking it.
            if (subWall == null)
                return fallback;
            return subWall.GetString(key, fallback);
        }

        /// <summary>
        /// Return a bool from a subwall found from the root wall</summary>
        /// <param name="subWall">Subwall to use</param>
        /// <param name="key">The key is used to find a variable</param>
        /// <param name="fallback">The value to return if key is not registered</param>
        /// <returns>Wall entry or <c>fallback</c> if entry is missing or is not boolean or <c>subWall</c> is null</returns>
        public static bool GetBoolean(Wall subWall, string key, bool fallback)
        {
            if (subWall == null)
                return fallback;
            return subWall.GetBoolean(key, fallback);
        }

        /// <summary>
        /// Return an integer from a subwall found from the root wall</summary>
        /// <param name="subWall">Subwall to use</param>
        /// <param name="key">The key is used to find a variable</param>
        /// <param name="fallback">The value to return if key is not registered</param>
        /// <returns>Wall entry or <c>fallback</c> if entry is missing or is not an integer or <c>subWall</c> is null</returns>
        public static int GetInt(Wall subWall, string key, int fallback)
        {
            if (subWall == null)
                return fallback;
            return subWall.GetInt(key, fallback);
        }

        /// <summary>
        /// Return a long integer from a subwall found from the root wall</summary>
        /// <param name="subWall">Subwall to use</param>
        /// <param name="key">The key is used to find a variable</param>
        /// <param name="fallback">The value to return if key is not registered</param>
        /// <returns>Wall entry or <c>fallback</c> if entry is missing or is not an integer or <c>subWall</c> is null</returns>
        public static long GetLong(Wall subWall, string key, long fallback)
        {
            if (subWall == null)
                return fallback;
            return subWall.GetLong(key, fallback);
        }
 
        /// <summary>
        /// Return a double from a subwall found from the root wall</summary>
        /// <param name="subWall">Subwall to use</param>
        /// <param name="key">The key is used to find a variable</param>
        /// <param name="fallback">The value to return if key is not registered</param>
        /// <returns>Wall entry or <c>fallback</c> if entry is missing or is not a double or <c>subWall</c> is null</returns>
        public static double GetDouble(Wall subWall, string key, double fallback)
        {
            if (subWall == null)
                return fallback;
            return subWall.GetDouble(key, fallback);
        }

        //////////////////////////////////////
        // Get access to a known (sub) wall ...
        //
        
        /// <summary>
        /// Return a fallback if key is missing</summary>
        /// <param name="key">The key identifies an entry in the table</param>
        /// <param name="fallback">Value to return when entry is missing</param>
        /// <returns>Wall entry or <c>fallback</c> if entry is missing</returns>
        public string GetString(string key, string fallback)
        {
            // The monitor is told before the lookup, so misses are recorded along with the
            // fallback that was asked for.
            if (monitor != null)
                monitor.Get(this, key, fallback);
            Object val ;
            // A null key makes Dictionary.TryGetValue throw ArgumentNullException; only GetWall
            // and Put check for null.
            if (!table.TryGetValue(key, out val)) return fallback ;
            if (val is String) return (String) val ;
            Mismatch(key, val.GetType().FullName, "is not String");
            return fallback ;
        }

        /// <summary>
        /// Get a boolean from registration</summary>
        /// <param name="key">The key is used to find a variable</param>
        /// <param name="fallback">The value to return if key is not registered</param>
        /// <returns>Will return fallback if registered entry is not a Boolean</returns>
        public bool GetBoolean(string key, bool fallback)
        {
            if (monitor != null)
                monitor.Get(this, key, fallback);
            Object val;
            if (!table.TryGetValue(key, out val)) return fallback;
            if (val is Boolean) return (Boolean) val;
            if (val is String) {
                string s = (String) val;
                // The match ignores case, so "TRUE" and "False" are accepted. "yes" or "1" reaches
                // Mismatch and throws.
                if (String.Compare(s, "true", true, System.Globalization.CultureInfo.InvariantCulture) == 0) return true;
                if (String.Compare(s, "false", true, System.Globalization.CultureInfo.InvariantCulture) == 0) return false;
                Mismatch(key, s, "no true/false boolean");
                return fallback;
            }
 
            Mismatch(key, val.GetType().FullName, "is not Boolean");
            return fallback;
        }

        /// <summary>
        /// Get an integer from registration</summary>
        /// <param name="key">The key is used to find a variable</param>
        /// <param name="fallback">The value to return if key is not registered</param>
        /// <returns>Will return fallback if registered entry is not an integer</returns>
        public int GetInt(string key, int fallback)
        {
            if (monitor != null)
                monitor.Get(this, key, fallback);
            Object val;
            if (!table.TryGetValue(key, out val)) return fallback;
            if (val is Int32) return (int) val;
            if (val is String) {
                String s = (String) val;

                try {
                    // NumberStyles.Integer allows surrounding whitespace and a leading sign only.
                    // " -12 " parses, while "1,000", "0x10" and "3000000000" (overflow) throw into
                    // Mismatch.
                    return Int32.Parse( s, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture ) ;
                } catch (Exception ex) {
                    Mismatch(key, s,  "no int: " + ex.Message);
                    return fallback ;
                }
            }

            Mismatch(key, val.GetType().FullName, "is not Integer");
            return fallback;
        }

        /// <summary>
        /// Get a huge integer from registration</summary>
        /// <param name="key">The key is used to find a variable</param>
        /// <param name="fallback">The value to return if key is not registered</param>
        /// <returns>Will return fallback if registered entry is not an long integer</returns>
        public long GetLong(string key, long fallback)
        {
            if (monitor != null)
                monitor.Get(this, key, fallback);
            Object val ;

            if (!table.TryGetValue(key, out val))
                return fallback ;

            // Only a boxed Int64 passes here. A value stored through Put(string, int) is a boxed
            // Int32 and lands in Mismatch, so it throws. GetInt and GetDouble are equally strict
            // about the stored type.
            if (val is Int64) return (long) val;

            if (val is String) {
                String s = (String) val ;
                try {
                    return Int64.Parse( s, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture ) ;
                } catch (Exception ex) {
                    Mismatch(key, s,  "no int: " + ex.Message);
                    return fallback ;
                }
            }
            Mismatch(key, val.GetType().FullName, "is not Integer");
            return fallback ;
        }

        /// <summary>
        /// Get a floating point number value from registration</summary>
        /// <param name="key">The key is used to find a variable</param>
        /// <param name="fallback">The value to return if key is not registered</param>
        /// <returns>Will return fallback if registered entry is not a double</returns>
        public double GetDouble(string key, double fallback)
        {
            if (monitor != null)
                monitor.Get(this, key, fallback);
            Object val ;
            if (!table.TryGetValue(key, out val)) return fallback ;
            if (val is Double) return (double) val ;
            if (val is String) {
                String s = (String) val ;

                try {
                    // This overload uses Float and AllowThousands with the invariant culture.
                    // "2.5" gives 2.5, but "1,5" gives 15 because the comma is read as a group
                    // separator.
                    return Double.Parse( s, System.Globalization.CultureInfo.InvariantCulture ) ;
                } catch (Exception ex) {
                    Mismatch(key, s, "no double: " + ex.Message);
                    return fallback ;
                }
            }
            Mismatch(key, val.GetType().FullName, "is not Double");
            return fallback ;
        }

        /// <summary>
        /// Returns a subwall</summary>
        /// <param name="key">The key is used to find a variable</param>
        /// <returns>null if name is not a wall</returns>
        public Wall GetWall(string key)
        {
            if (key == null)
                return null;
            // Without a monitor, a missing subwall gives null. With a monitor, the branch below
            // creates and stores an empty subwall, so a mere query adds entries under monitoring.
            if (monitor == null)
                return GetExistingWall(key);
            monitor.GetWall(this, key);
            Wall subWall = GetExistingWall(key) ;
            // The first lookup runs without the lock. The lookup is repeated under the lock so two
            // callers cannot both create and store a subwall for the same key.
            if (subWall == null) // race hazard... re-check inside lock
            {
                lock (this) {
                    subWall = GetExistingWall(key);
                    if (subWall == null) {
                        subWall = new Wall();
                        // The monitor is read again inside the lock because it is a static field
                        // that EnableMonitoring can change.
                        if (monitor != null)
                            monitor.PutWall(this, key, subWall);
                        table[key] = subWall;
                    }
                }
            }
            return subWall;
        }

        /// <summary>
        /// Gets a subwall, creating an empty one if need be</summary>
        /// <param name="key">The key is used to find a variable</param>
        /// <returns>null if name is not a wall</returns>
        public Wall GetCreateWall(string key)
        {
            // The null check sits inside the lock but has the same effect outside it. A null key
            // returns null and creates nothing.
            lock (this) {
                if (key == null) return null;
                if (monitor != null)
                    monitor.GetWall(this, key);
                Wall subWall = GetExistingWall(key);
                if (subWall == null) {
                    subWall = new Wall();
                    if (monitor != null)
                        monitor.PutWall(this, key, subWall);
                    // Unlike Put, this does not clear emptyWall. A loaded file holding only empty
                    // Wall blocks still leaves Root queries returning the fallback.
                    table[key] = subWall;
                }
                return subWall;
            }
        }

        //////////////////////////////////////
        // Put access to the (sub) wall
        //

        /// <summary>
        /// Place a string</summary>
        /// <param name="key">The key is used to place a value</param>
        /// <param name="val">Value to place</param>
        public void Put(string key, string val)
        {
            lock (this) {
                // A null key or a null value is ignored without logging. The value-type overloads
                // below check only the key.
                if (key == null || val == null)
                    return;
                if (monitor != null)
                    monitor.Put(this, key, val);
                if (LogEvent.wallPut.isOn)
                    Log.LogInfo(LogEvent.wallPut, "Wall put '" + key + "' = (String) '" + val + "'");
                // emptyWall is static, so a put into any wall, including a nested one, opens every
                // Root query for answers. Creating a subwall alone does not clear it.
                emptyWall = false;
                // Later puts win. Since WallLoader reads directories and files in sequence, a
                // later file overrides an earlier one for the same key.
                table[key] = val;
            }
        }

        /// <summary>
        /// Place a boolean value</summary>
        /// <param name="key">The key is used to place a value</param>
        /// <param name="val">Value to place</param>
        public void Put(string key, bool val)
        {
            lock (this) {
                if (key == null) return;
                if (monitor != null)
                    monitor.Put(this, key, val);
                if (LogEvent.wallPut.isOn)
                    Log.LogInfo(LogEvent.wallPut, "Wall put '" + key + "' = (Boolean) '" + val + "'");
                emptyWall = false;
                table[key] = val;
            }
        }

        /// <summary>
        /// Place an integer</summary>
        /// <param name="key">The key is used to place a value</param>
        /// <param name="val">Value to place</param>
        public void Put(string key, int val)
        {
            lock (this) {
                if (key == null) return;
                if (monitor != null)
                    monitor.Put(this, key, val);
                if (LogEvent.wallPut.isOn)
                    Log.LogInfo(LogEvent.wallPut, "Wall put '" + key + "' = (Integer) '" + val + "'");
                emptyWall = false;
                table[key] = val;
            }
        }

        /// <summary>
        /// Place a long integer</summary>
        /// <param name="key">The key is used to place a value</param>
        /// <param name="val">Value to place</param>
        public void Put(string key, long val)
        {
            lock (this) {
                if (key == null) return;
                if (monitor != null)
                    monitor.Put(this, key, val);
                if (LogEvent.wallPut.isOn)
                    Log.LogInfo(LogEvent.wallPut, "Wall put '" + key + "' = (Long) '" + val + "'");
                emptyWall = false;
                table[key] = val;
            }
        }

        /// <summary>
        /// Place a double</summary>
        /// <param name="key">The key is used to place a value</param>
        /// <param name="val">Value to place</param>
        public void Put(string key, double val)
        {
            lock (this) {
                if (key == null) return;
                if (monitor != null)
                    monitor.Put(this, key, val);
                if (LogEvent.wallPut.isOn)
                    Log.LogInfo(LogEvent.wallPut, "Wall put '" + key + "' = (Double) '" + val + "'");
                emptyWall = false;
                table[key] = val;
            }
        }

        /// <summary>
        /// Return printable Wall</summary>
        public override string ToString()
        {
            StringBuilder ret = new StringBuilder();

            ret.Append("Wall:");
            ret.Append(Config.SystemConstants.eol);
            ret.Append(ToString("  "));
            return ret.ToString();
        }

        /// <summary>
        /// Switch on monitoring</summary>
        /// <param name="monitorToUse">Monitor to register accesses with</param>
        internal static void EnableMonitoring(WallMonitor monitorToUse)
        {
            // The field is assigned before the null test, so passing null switches monitoring off
            // without clearing emptyWall.
            monitor = monitorToUse;
            if (monitor != null) {
                // Monitoring clears emptyWall, so root queries reach the table and the monitor
                // even if nothing was loaded.
                emptyWall = false;
                // The root has no parent and no key, so both are passed as null.
                monitor.InitialWall(null, null, root);
                // Entries put before monitoring started are replayed to the monitor as initial
                // values.
                root.LoadMonitoring();
            }
        }

        /// <summary>
        /// Recursively register all wallValues in these Walls</summary>
        private void LoadMonitoring()
        {
            Object o;
            Wall w;
            // Each wall's lock is held while its children are visited, so locks are taken parent
            // before child.
            lock (this) foreach (KeyValuePair<string, object> e in table)
            {
                o = e.Value;
                w = o as Wall;
                if (w == null)
                    monitor.InitialValue(this, e.Key, o);
                else
                {
                    monitor.InitialWall(this, e.Key, w);
                    w.LoadMonitoring();
                }
            }
        }

    /// <summary>
    /// Converts wall into a String</summary>
    /// <param name="offset">An offset string to be used as preamble</param>
    /// <returns>Wall as a printable string</returns>
        private StringBuilder ToString(string offset)
        {
            StringBuilder ret = new StringBuilder();
            Object val;

            // Each nesting level adds two spaces, for example "  'sub' -> {", then "    'a' =
            // (System.Int32) '5'", then "  }".
            foreach (KeyValuePair<string, object> e in table)
            {
                val = e.Value;
                if (!(val is Wall))
                {
                    ret.Append(offset);
                    ret.Append("'");
                    ret.Append(e.Key);
                    ret.Append("' = (");
                    ret.Append(val.GetType().FullName);
                    ret.Append(") '");
                    ret.Append(val.ToString());
                    ret.Append("'");
                    ret.Append(Config.SystemConstants.eol);
                }
                else
                {
                    ret.Append(offset);
                    ret.Append("'");
                    ret.Append(e.Key);
                    ret.Append("' -> {");
                    ret.Append(Config.SystemConstants.eol);
                    ret.Append(((Wall) val).ToString(offset + "  "));
                    ret.Append(offset);
                    ret.Append("}");
                    ret.Append(Config.SystemConstants.eol);
                }
            }
            return ret;
        }

        /// <summary>
        /// Get a possibly existing wall object</summary>
        /// <param name="key">Key to test</param>
        /// <returns>wall existing at that key, or null</returns>
        private Wall GetExistingWall(string key)
        {
            Object o;

            if (table.TryGetValue(key, out o))
            {
                // A plain value under the key throws through Mismatch, so the cast below only ever
                // sees a Wall.
                if (!(o is Wall)) Mismatch(key, o.ToString(), "is not a nested Wall");
                return (Wall) o;
            }

            return null;
        }

        /// <summary>
        /// Called when the Wall notices problems and raises exception (never returns!)</summary>
        /// <param name="key">The key</param>
        /// <param name="val">The value</param>
        /// <param name="trouble">String identifying trouble</param>
        private static void Mismatch(string key, string val, string trouble)
        {
            string message = "'" + key + "' = '" + val + "' " + trouble ;
            Log.LogUserRecoverableError(LogEvent.wallProblem, message);
            // Always throws after logging. A present entry of the wrong type, or one that cannot
            // be parsed, ends the query with FailException instead of yielding the fallback.
            throw new Zentevik.EvvaVex.Public.Exceptions.FailException(message);
        }
    }
}
