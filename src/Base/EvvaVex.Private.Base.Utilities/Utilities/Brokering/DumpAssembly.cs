/*
 * Command-line tool that loads a list of assemblies, adds each one to an ItemLocations collection,
 * and writes that collection to the output file named by the last argument. ParseArgs turns the
 * arguments into assembly names, expanding wildcards and reading an optional list file. Main then
 * loads every name, either from a file path or as an assembly display name. With /append the
 * collection starts from the existing output file instead of empty. A failure to load or read one
 * assembly is reported on the console, and the loop moves on to the next.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Brokering
{
    /// <summary>
    /// Utility class that will dump class / interfaces / attributes
    /// (classes that are attributes) to XML.
    /// </summary>
    public class DumpAssembly
    {
        /// <summary>
        /// Print usage of the utility.
        /// </summary>
        private static void PrintUsage()
        {
            Console.WriteLine("Usage: DumpAssembly [/append] [/file <assembly list file>] <assemblies> <out xml file>.");
            Console.WriteLine("Assembly should be assembly name when has to be found in Global Assembly Cache (GAC).");
            Console.WriteLine("Otherwise can also be assembly file name (including file name extension).");
            Console.WriteLine("Wild cards are allowed in the assemblies list.");
        }

        /// <summary>
        /// Parse the command line args.
        /// </summary>
        /// <param name="args">Main arguments.</param>
        /// <param name="assemblyNames">Name of assemblies to dumpt into the xml.</param>
        /// <param name="xmlOutFileName">Out file.</param>
        /// <param name="append">Flag to the xml generator to use append mode.</param>
        private static void ParseArgs(string[] args, out IList assemblyNames, out string xmlOutFileName, out bool append)
        {
            // Fewer than two arguments cannot hold both an assembly and the output file, so usage
            // is printed and the process exits with code 1 before any out parameter is assigned.
            if (args == null || args.Length < 2)
            {
                PrintUsage();
                Environment.Exit(1);
            }

            assemblyNames = new ArrayList();
            append = false;
            bool nextIsAssemblyListFile = false;
            string assemblyListFile = null;
            char[] wildCards = {'*', '?'};

            foreach (string arg in args)
            {
                // The argument after "/file" is taken as the list file path whatever it looks
                // like; a later "/file" replaces an earlier one, so only the last list file is
                // read.
                if (nextIsAssemblyListFile)
                {
                    assemblyListFile = arg;
                    nextIsAssemblyListFile = false;
                }
                else
                {
                    nextIsAssemblyListFile = false;
                    if (arg.ToLower(CultureInfo.InvariantCulture) == "/append")
                    {
                        append = true;
                    }
                    else if (arg.ToLower(CultureInfo.InvariantCulture) == "/file")
                    {
                        nextIsAssemblyListFile = true;
                    }
                    else if (!arg.ToLower(CultureInfo.InvariantCulture).EndsWith(".xml"))
                    {
                        // Any argument ending in .xml, in any letter case, is never taken as an
                        // assembly, because the output path is read separately from the last
                        // argument. Wildcard example: "bin\*.dll" gives directory "bin" and
                        // pattern "*.dll", and every matching file path is added; "*.dll" alone
                        // has no directory, so the current directory is searched.
                        if (arg.LastIndexOfAny(wildCards) >= 0)
                        {
                            string directory = Path.GetDirectoryName(arg);
                            if (string.IsNullOrEmpty(directory))
                            {
                                directory = Directory.GetCurrentDirectory();
                            }
                            string fileName = Path.GetFileName(arg);
                            string[] files = Directory.GetFiles(directory, fileName);
                            foreach (string file in files)
                            {
                                assemblyNames.Add(file);
                            }
                        }
                        else
                        {
                            assemblyNames.Add(arg);
                        }
                    }
                }
            }

            // List-file lines are added after the command-line names, one name per line,
            // unchanged, with no trimming and no wildcard expansion.
            if (assemblyListFile != null)
            {
                using (StreamReader reader = File.OpenText(assemblyListFile))
                {
                    string line = null;
                    do
                    {
                        line = reader.ReadLine();
                        if (line != null)
                        {
                            assemblyNames.Add(line);
                        }
                    } while (line != null);
                }
            }
            // The output path is always the last argument, independent of the flags parsed above.
            xmlOutFileName = args[args.Length - 1];
        }

        /// <summary>
        /// The main entry point for the utility.
        /// </summary>
        /// <param name="args">Main arguments.</param>
        [MTAThread]
        public static void Main(string[] args)
        {
            IList assemblyNames;
            string xmlOutFileName;
            bool append;

            // Parse the args
            ParseArgs(args, out assemblyNames, out xmlOutFileName, out append);

            bool ignoreFailures = false;

            // Setup the item locations
            ItemLocations itemLocations = null;

            // Check if the previous file version should be used to append the new information
            if (append)
            {
                // A missing or unreadable output file in append mode is ignored, so the run falls
                // back to an empty collection below.
                try
                {
                    itemLocations = new ItemLocations(xmlOutFileName);
                }
                catch (Exception )
                {
                }
            }

            if (itemLocations == null)
            {
                // Otherwise start with empty item locations
                itemLocations = new ItemLocations();
            }

            // Go through the assembly names...
            foreach (string assemblyName in assemblyNames)
            {
                Assembly assembly = null;
                try
                {
                    // An existing path is read with GetAssemblyName, so Assembly.Load receives the
                    // identity stored in that file; any other text is parsed as an assembly
                    // display name, such as a name to be found in the Global Assembly Cache, as
                    // the usage text describes.
                    AssemblyName name = File.Exists(assemblyName) ? AssemblyName.GetAssemblyName(assemblyName) : new AssemblyName(assemblyName);
                    assembly = Assembly.Load(name);
                }
                catch (BadImageFormatException)
                {
                    Console.Out.WriteLine("Skipping assembly, " + assemblyName + ", is a native assembly -or-  was compiled with a later version of .NET.");
                    ignoreFailures = true;
                }
                catch (Exception )
                {
                    Console.Error.WriteLine("Error loading assembly: " + assemblyName + ".");
                    ignoreFailures = true;
                }

                // After either catch the assembly stays null, so a failed load skips Add and the
                // loop continues with the next name.
                if (assembly != null)
                {
                    Console.Out.WriteLine("Getting classes for assembly: " + assembly.FullName);
                    try
                    {
                        itemLocations.Add(assembly);
                    }
                    catch (Exception e)
                    {
                        // An exception from Add is caught per assembly, so the remaining
                        // assemblies are still processed and the file is still written.
                        Console.Error.WriteLine("Error getting info from assembly " + assembly.FullName + ". Exception caught: " + e);
                        ignoreFailures = true;
                    }
                }
            }

            // ... and finally write the file
            itemLocations.WriteToFile(xmlOutFileName);

            
            if (ignoreFailures)
            {
                Environment.Exit(0);
                return;
            }
          

            Environment.Exit(0);
        }
    }
}
