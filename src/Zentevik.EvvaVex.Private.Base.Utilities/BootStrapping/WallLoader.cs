using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using Zentevik.EvvaVex.Private.Interfaces;
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;
using Zentevik.EvvaVex.Private.Base.Utilities.Config;

namespace Zentevik.EvvaVex.Private.Base.Utilities.BootStrapping
{
    /// <summary>
    /// Class used to read parameters into the Wall the first time it is used</summary>
    /// <remarks>Contains user level N-Layer code and will crash if error reporting code is not callable.
    ///
    /// The file acpWall.apf is located using a search path that can be specified by reading an environment variable.</remarks>
    internal sealed class WallLoader
    {
        /// <summary>
        /// Comment starters in params file</summary>
        private const string commentStarters = "/$!#" ;

        /// <summary>
        /// Current wall context</summary>
        private Wall activeWall ;

        /// <summary>
        /// Stack of nested walls</summary>
        private ArrayList wallStack ;

        /// <summary>
        /// Stack pointer</summary>
        private int wallStackIndex ;

        /// <summary>
        /// Was anything added to the Wall?</summary>
        private bool didLoad ;

        /// <summary>
        /// Init local workspace</summary>
        private WallLoader()
        {
            wallStack = new ArrayList(10) ;
        }

        /// <summary>
        /// Static method to start init process</summary>
        public static void Init()
        {
            // A fresh instance per call means no stack or active wall carries over between Init
            // calls.
            new WallLoader().InitIt() ;
        }

        /// <summary>
        /// All code goes into this method as there are no static variables in this class</summary>
        private void InitIt()
        {
            // Nothing is read unless BackDoors is set; didLoad then stays false.
            LoadDirs() ;
            if (didLoad)
                Log.LogInfoAlways(LogEvent.wallLoaderResult, "The Wall is in use (possible non-standard system behavior)");

            if (didLoad) {
                if (LogEvent.wallLoaderResult.isOn || Wall.RootGetBoolean("showWallLoaderResult", true)) {
                    Log.LogInfo( LogEvent.wallLoaderResult, Wall.RootToString() ) ;
                }
            }

            // This is read after loading, so a parameter file can switch monitoring on.
            if (Wall.RootGetBoolean("WallMonitor", false))
                Wall.EnableMonitoring(WallMonitor.Instance);
            else if (SystemConstants.BackDoors)
                _ = WallMonitor.Instance ;
        }

        /// <summary>
        /// Look for wall files to be loaded</summary>
        private void LoadDirs()
        {
 
            // Read windows environment variable...
            if (!SystemConstants.BackDoors) // BY SPECIAL REQUEST ONLY!
                return ;

            // Entries are separated by ";", and blank entries are skipped. For a base directory D,
            // the order is D, D/process, D/10, D/10/process, D/process/10, so later and more
            // specific files override earlier ones.
            string dirList = SystemConstants.acpWallSearchPath ;
            string[] wallDirs = dirList.Split(';') ;
            string p = SystemConstants.ProcessName ;
            string pv = "10";
            foreach (string wd in wallDirs) {
                string wallDir = wd.Trim() ;
                if (String.IsNullOrEmpty(wallDir))
                    continue;
                LoadFiles(wallDir) ;
                if (!String.IsNullOrEmpty(p))
                    LoadFiles(Path.Combine(wallDir, p));
                if (!String.IsNullOrEmpty(pv)) {
                    LoadFiles(Path.Combine(wallDir, pv));
                    if (!String.IsNullOrEmpty(p)) {
                        LoadFiles(Path.Combine(Path.Combine(wallDir, pv), p));
                        LoadFiles(Path.Combine(Path.Combine(wallDir, p), pv));
                    }
                }
            }
        }

        /// <summary>
        /// Load all the possible parameter files in a given directory</summary>
        /// <param name="dir">The directory to look in</param>
        private void LoadFiles(string dir)
        {    
            if (LogEvent.wallLoaderFiles.isOn)
                Log.LogInfo( LogEvent.wallLoaderFiles, "Look for loading Wall in " + dir ) ;                
            if (Directory.Exists(dir)) {
                string[] fileNames = Directory.GetFiles(dir, "*.apf");
                for (int i = 0; i < fileNames.Length; i++) {
                    // The name is lowercased only for matching, so "ACPWall.APF" qualifies. The
                    // extension test keeps exact ".apf" names that the wildcard search would also
                    // return for longer extensions.
                    FileInfo file = new FileInfo(fileNames[i].ToLower()) ;
                    string name = file.Name ;
                    if (file.Extension == ".apf" && name.IndexOf("acpwall") >= 0)
                        LoadFile(fileNames[i]);
                }
            }
        }

        /// <summary>
        /// Load a file into memory for later quick access, the format is free format line based
        /// using the keywords <font face="Courier New">String, Integer, Boolean</font> to guide
        /// the interpretation of the variable following after the variable name... Lines
        /// starting with a "/", "$", "#", "!" are taken as commentlines.</summary>
        private void LoadFile(string fileName)
        {
            if (LogEvent.wallLoaderFiles.isOn)
                Log.LogInfo( LogEvent.wallLoaderFiles, "Loading Wall from " + fileName ) ;            
            try {
                using ( System.IO.Stream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read)) {
                    using (StreamReader reader = new StreamReader(fs, Encoding.UTF7)) {
                        activeWall = Wall.RootGetWall();
                        int lineno = 1;
                        for (string data = reader.ReadLine(); data != null; data = reader.ReadLine()) {
                            LoadLine(data, lineno++);
                        }
                    }
                }
            }
            catch (Exception ex) {
                // Any failure ends this file only. Lines already applied from it stay in the Wall.
                Log.LogUserRecoverableError( LogEvent.wallLoaderFiles, "Failed loading Wall from " + fileName + ":" + ex.Message, ex ) ;
            }
        }

        /// <summary>
        /// Load a line from the tag file - Wall keyword... name... value</summary>
        /// <param name="line">The line to parse</param>
        /// <param name="lineno">Line number used in case of error logging</param>
        private void LoadLine(string line, int lineno)
        {
            string w = null;
            string t = null;
            string v = null;
            string delimiterChars = "= ()\t";

            StringBuilder sb = new StringBuilder(line);

            // Split string and remove empty segments
            List<string> splitInput = new List<string>();
            // "=", space, "(", ")" and tab all split, so "timeout (Integer) = 30" gives "timeout",
            // "Integer", "30".
            splitInput.AddRange(line.Split(delimiterChars.ToCharArray()));
            for (int i = 0; i < splitInput.Count; i++) {
                if (String.IsNullOrEmpty(splitInput[i])) {
                    splitInput.RemoveAt(i);
                    i--;
                }
            }

            // Find and remove fist word
            if (splitInput.Count > 0) {
                w = splitInput[0];
                splitInput.RemoveAt(0);
                // The first occurrence of the word and the delimiters after it are cut from the
                // raw line. This keeps the original spacing of the value in sb.
                sb.Remove(sb.ToString().IndexOf(w), w.Length);
                while (sb.Length > 0 && sb[0].ToString().IndexOfAny(delimiterChars.ToCharArray()) > -1) {
                    sb.Remove(0, 1);
                }
            }

            // There must always be a word
            if (String.IsNullOrEmpty(w)) {
                return;
            }

            char c = w[0] ;
            // "}" pops one level. An extra "}" at the top level is ignored, and the next file
            // always starts at the root.
            if (c == '}') {
                if (wallStackIndex > 0)
                    activeWall = (Wall)wallStack[--wallStackIndex];
                return;
            }

            // A comment is recognised by the first character of the first token, so leading blanks
            // or "=" before "#" still make a comment.
            if (!Char.IsLetterOrDigit(c)) {
                if (commentStarters.IndexOf(c) < 0)
                    DoNotUnderstand(line, lineno);
                return;
            }

            // Find and remove second word
            if (splitInput.Count > 0) {
                t = splitInput[0];
                splitInput.RemoveAt(0);
                sb.Remove(sb.ToString().IndexOf(t), t.Length);
                while (sb.Length > 0 && sb[0].ToString().IndexOfAny(delimiterChars.ToCharArray()) > -1) {
                    sb.Remove(0, 1);
                }
            }

            // There must always be a second word
            if (String.IsNullOrEmpty(t)) {
                DoNotUnderstand(line, lineno);
                return;
            }

            // Find and remove third word
            if (splitInput.Count > 0) {
                splitInput = new List<string>();
                // The value runs from after the type up to the first ")". "title (String) = 'a b
                // c'" gives "a b c", but a ")" inside a value cuts it short.
                splitInput.AddRange(sb.ToString().Split(")".ToCharArray()));
                if (splitInput.Count > 0) {
                    for (int i = 0; i < splitInput.Count; i++) {
                        if (String.IsNullOrEmpty(splitInput[i])) {
                            splitInput.RemoveAt(i);
                            i--;
                        }
                    }
                    if (splitInput.Count > 0) {
                        v = splitInput[0];
                    }
                }
            }

            // There must always be a third word
            if (String.IsNullOrEmpty(v)) {
                // A Wall line needs a third word too, as in "net Wall {". Without it, the line is
                // rejected and no block is opened.
                DoNotUnderstand(line, lineno);
                return;
            }

            // Trim v
            v = v.Trim();
            // The quotes are removed only when both ends match. "''" stores an empty string, and
            // "'a" is kept as is.
            if (v.Length >= 2) {
                if ((v.StartsWith("'") && v.EndsWith("'")) || (v.StartsWith("\"") && v.EndsWith("\""))) {
                    v = v.Substring(1, v.Length - 1 - 1);
                }
            }

            // Add keywords to Wall
            if (String.Compare(t, "string", true, System.Globalization.CultureInfo.InvariantCulture) == 0) {
                activeWall.Put(w, v);
                didLoad = true ;
                return;
            }
            if (String.Compare(t, "boolean", true, System.Globalization.CultureInfo.InvariantCulture) == 0) {
                if (String.Compare(v, "true", true, System.Globalization.CultureInfo.InvariantCulture) == 0) {
                    activeWall.Put(w, true);
                    didLoad = true ;
                    return;
                }
                if (String.Compare(v, "false", true, System.Globalization.CultureInfo.InvariantCulture) == 0) {
                    activeWall.Put(w, false);
                    didLoad = true ;
                    return;
                }
            }
            else if ( (String.Compare(t, "integer", true, System.Globalization.CultureInfo.InvariantCulture) == 0) || 
	         		  (String.Compare(t, "int", true, System.Globalization.CultureInfo.InvariantCulture) == 0) || 
	            	  (String.Compare(t, "int32", true, System.Globalization.CultureInfo.InvariantCulture) == 0) )
            {
                try {
                    activeWall.Put(w, Int32.Parse(v, System.Globalization.CultureInfo.InvariantCulture));
                    didLoad = true ;
                }
                catch(Exception) {
                    DoNotUnderstand(line, lineno) ;
                }
            }
            else if ( (String.Compare(t, "long", true, System.Globalization.CultureInfo.InvariantCulture) == 0) || 
	              	  (String.Compare(t, "int64", true, System.Globalization.CultureInfo.InvariantCulture) == 0) )
            {
                try {
                    activeWall.Put(w, Int64.Parse(v, System.Globalization.CultureInfo.InvariantCulture));
                    didLoad = true ;
                }
                catch(Exception) {
                    DoNotUnderstand(line, lineno) ;
                }
            }
            else if (String.Compare(t, "double", true, System.Globalization.CultureInfo.InvariantCulture) == 0) {
                try {
                    activeWall.Put(w, Double.Parse(v, System.Globalization.CultureInfo.InvariantCulture));
                    didLoad = true ;
                }
                catch(Exception) {
                    DoNotUnderstand(line, lineno) ;
                }
            }
            else if (String.Compare(t, "Wall", true, System.Globalization.CultureInfo.InvariantCulture) == 0) {
                if (wallStackIndex >= wallStack.Count)
                {
                    // The stack grows to twice the depth needed, for example index 0 gives 2 slots
                    // and index 2 gives 6.
                    int n = (wallStackIndex+1)*2 ;
                    while (wallStack.Count< n)
                        wallStack.Add(null) ;
                }
                wallStack[wallStackIndex++] = activeWall ;
                // An existing subwall is reused, so two blocks with the same name merge, with
                // later lines overriding earlier ones.
                activeWall = activeWall.GetCreateWall(w) ;
            }
            else {
                DoNotUnderstand(line, lineno);
            }
        }

        /// <summary>
        /// Log unknown lines and ignore them</summary>
        private static void DoNotUnderstand(string line, int lineno)
        {
            Log.LogUserRecoverableError( LogEvent.wallLoaderIgnored, "Ignoring line " + lineno + " (did not understand): " + line ) ;
        }
    }
}
