/*
 * Maps numeric log originator ids to namespaces. The ids come either from XML files under the
 * install directory, which can also register each listed event, or from an embedded resource,
 * whose namespaces' LogEvent types are then created by reflection. A reverse namespace-to-id table
 * is built lazily on first use and kept current by StoreOID afterwards. Loading and the lazy build
 * both lock on the type.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Reflection;


using Zentevik.EvvaVex.Private.Base.Utilities.Brokering;
using Zentevik.EvvaVex.Private.Base.Utilities.NativeUtilities;
using Zentevik.EvvaVex.Private.Base.Utilities.BootStrapping;
using Zentevik.EvvaVex.Private.Base.Utilities.Stream;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Logging
{
	public static class LogOriginatorIds
	{
        /// <summary>
        /// Id to namespace. It is cleared before each reload, and StoreOID refuses to overwrite an
        /// entry.
        /// </summary>
        private static readonly Hashtable oidTable = new Hashtable();
        /// <summary>
        /// Reverse of oidTable; stays null until NamespaceTable first builds it.
        /// </summary>
        private static Hashtable namespaceTable = null;
        /// <summary>
        /// Set only after the originators directory was found and read; if the directory is
        /// missing, later calls try again.
        /// </summary>
        private static bool initialised = false;
	    private static ArrayList exceptionStrings = null;
        /// <summary>
        /// Constructing one registers the event with BaseLogEvent through Register; LoadEvents
        /// relies on this and discards the instance.
        /// </summary>
        private class EventID : BaseLogEvent
        {
            public EventID(int originator, int eventID, string name)
            {
                Register(originator, eventID, name);
            }
        }

	    public static ArrayList ExceptionStrings
	    {
            get
            {
                return exceptionStrings;
            }
            set
            {
                exceptionStrings = value;
            }
	    }
		
		public static string LogOriginatorIdsNames
		{
			get
			{
				return Path.Combine(LoggingOidsFilesDir, "*.xml");
			}
		}

        private static string LoggingOidsFilesDir
        {
            get
            {
                return Path.Combine(NativeConfiguration.InstallDir, "Logging", "Resolver", "Originators");
            }

        }

        public static string GetNameSpace(int originatorId)
        {
            // Gives null for an id that was never stored.
            return (string) oidTable[originatorId];
        }

        public static int GetOriginatorId(string nameSpace)
        {
            // Reading NamespaceTable may load the originator files first; an unknown namespace
            // gives -1.
            object id = NamespaceTable[nameSpace];
            if (id == null)
            {
                return -1;
            }
            return (int) id;
        }

        /// <summary>
        /// Storing under an id that is already present throws, even for the same namespace. Two ids
        /// sharing one namespace are accepted, and the reverse table keeps the later one.
        /// </summary>
        public static void StoreOID(int oid, string nameSpace)
        {
            if (oidTable[oid] == null)
            {
                oidTable[oid] = nameSpace;
                if (namespaceTable != null)
                {
                    namespaceTable[nameSpace] = oid;
                }
            }
            else
            {
                throw new SystemException("LogOriginatorIds: Redefining Originator ID " + oid);
            }
        }

        public static Hashtable OIDTable
        {
            get
            {
                return oidTable;
            }
        }

        public static Hashtable NamespaceTable
        {
            get
            {
                // Checked twice, the second time under the type lock, so the table is built once;
                // the unlocked first check keeps later reads cheap.
                if (namespaceTable == null)
                {
                    lock (typeof(LogOriginatorIds))
                    {
                        if (namespaceTable == null)
                        {
                            // Loads ids without events. Once this sets initialised, a later Init
                            // no longer loads events, so Init has to run first.
                            Initialize(false);
                            namespaceTable = new Hashtable(oidTable.Count);
                            foreach (DictionaryEntry de in oidTable)
                            {
                                namespaceTable[de.Value] = de.Key;
                            }
                        }
                    }
                }
                return namespaceTable;
            }
        }

		/// <summary>
        /// This method initializes the id logging, it will automaticly do a setlogEvents
        /// </summary>
        public static void Init()
        {
            // Loads originators and their events, unless an earlier Initialize already succeeded.
            Initialize(true);
        }

		/// <summary>
		/// This methods is used by the BaseLogEvent to load the originator files tha are stored in the package.
		/// At that time the resolver must be empty.
		/// </summary>
		public static void LoadOriginatorsFromResource()
		{
			lock (typeof(LogOriginatorIds))
			{
				// Switched off on this path; Initialize switches it on.
				BaseLogEvent.TouchAllLogEvent = false;
				oidTable.Clear();
				using (System.IO.Stream resStream = ResourceUtil.GetResourceAsStream("EvvaVexLogOriginatorIds.xml", Assembly.GetExecutingAssembly()))
				{
			    if (resStream != null)
			    {
					using(XmlTextReader reader = new XmlTextReader(resStream))
					{
						reader.XmlResolver = null;
						while (reader.Read())
						{
							XmlNodeType nType = reader.NodeType;                            
                            if (nType == XmlNodeType.Element)
							{
								if (reader.Name == "logOriginator")
								{
									string originator = reader.GetAttribute("id");
									// A missing or non-numeric id attribute makes int.Parse throw
									// and aborts the load.
									int intNumber = int.Parse(originator, CultureInfo.InvariantCulture);
									string nameSpace = reader.GetAttribute("nameSpace");
									StoreOID(intNumber, nameSpace);
								}
								else if (!(reader.Name == "logOriginators"))
								{
									// Only the logOriginators wrapper and logOriginator entries
									// are accepted; any other element aborts the load.
									throw new Exception("LogOriginatorIds contains element " + reader.Name 
										+ " while element LogOriginator was expected.");
								}
							}
						}
					}
				}
				}
			}
			
			BootStrap.Init();
			IDictionaryEnumerator iDicEnum = oidTable.GetEnumerator();
			iDicEnum.Reset();
			exceptionStrings = new ArrayList(0);
			while (iDicEnum.MoveNext())
			{
				string nameSpace = (string) iDicEnum.Value;
				try
				{
                    // Each namespace is expected to have a LogEvent type. Constructing it, with
                    // non-public constructors allowed, may set BaseLogEvent.ExceptionString, which
                    // is collected and then reset so the next type starts clean.
                    Type logit = AssemblyUtil.GetType(nameSpace + ".LogEvent"); 
                    if (logit != null)
                    {
						// BaseLogEvent can add itself into the LogEvents hash list.
						Activator.CreateInstance(logit, true);
						if (!string.IsNullOrEmpty(BaseLogEvent.ExceptionString))
						{
							exceptionStrings.Add(BaseLogEvent.ExceptionString);
						}
						BaseLogEvent.ExceptionString = String.Empty;
					}
				}
				catch (ArgumentNullException)
				{
					// Lookup failures are not fatal: this case writes a console warning, and null
					// reference or missing file errors are ignored.
					Console.WriteLine("Warning: Logevent " + iDicEnum.Key +  " is not found  under NameSpace " + nameSpace);
				}
                catch (NullReferenceException)
                {
                }
                catch (FileNotFoundException)
                {
                }
			}
		}
        /// <summary>
        /// Reads every *.xml file in the originators directory; a duplicate id across files throws
        /// from StoreOID and leaves initialised false.
        /// </summary>
        private static void Initialize(bool loadEvents)
        {
            lock (typeof(LogOriginatorIds))
            {
                if (!initialised)
                {
                    BaseLogEvent.TouchAllLogEvent = true;

                    if (Directory.Exists(LoggingOidsFilesDir))
                    {
                        oidTable.Clear();
                        DirectoryInfo dInfo = new DirectoryInfo(LoggingOidsFilesDir);
                        FileInfo[] fInfos = dInfo.GetFiles("*.xml");
                        foreach (FileInfo fInfo in fInfos)
                        {
                            AddOriginators(fInfo.OpenRead(), loadEvents);
                        }
                        initialised = true;
                    }
                }


            }
        }


		/// <summary>
		/// This method adds some originators to the system.
		/// </summary>
		/// <param name="file">Originator file</param>
		/// <param name="loadEvents">Load events from the file.</param>
		public static void AddOriginators(FileInfo file, bool loadEvents)
		{
			System.IO.Stream stream;
			stream = file.OpenRead();
			if (stream != null)
			{
				AddOriginators(stream, loadEvents);
				return;
			}
			throw new Exception("Unknown file: " + file.Name);
		}
		
		public static void AddOriginators(System.IO.Stream stream, bool loadEvents)
		{
			if (stream != null)
			{
				XmlDocument originators = new XmlDocument();
				originators.XmlResolver = null;
				originators.Load(stream);
				if (originators.ChildNodes != null && originators.ChildNodes.Count > 0)
				{
					foreach (XmlNode xmlnode in originators.ChildNodes)
					{
						// Top-level nodes are scanned, and only one named Originators, in any
						// letter case, is read; others, such as the declaration, are skipped.
						if (string.Compare (xmlnode.Name, "Originators", true, CultureInfo.InvariantCulture) == 0)
						{
							LoadOriginators(xmlnode, loadEvents);
						}
					}
				}
				return;
			}
			throw new Exception("Unknown file");
		}

		private static void LoadOriginators(XmlNode xmlnode, bool loadEvents)
		{
			foreach(XmlNode node in xmlnode.ChildNodes)
			{
				if (string.Compare(node.Name, "Originator", true, CultureInfo.InvariantCulture) == 0)
				{
					// Attribute names ID and Namespace must match exactly and a missing one
					// throws, while element names are matched ignoring case.
					int oid = int.Parse(node.Attributes["ID"].Value, CultureInfo.InvariantCulture);
					string nameSpace = node.Attributes["Namespace"].Value;
					StoreOID(oid, nameSpace);
					if (loadEvents)
					{
						LoadEvents(oid, nameSpace, node);
					}
				}
			}
		}

		private static void LoadEvents(int originator, string nameSpace, XmlNode xmlnode)
		{
			foreach(XmlNode node in xmlnode.ChildNodes)
			{
				if (string.Compare(node.Name, "Event", true, CultureInfo.InvariantCulture) == 0)
				{
					// Example: an Event with ID 12 and EventName Opened under originator 5 creates
					// EventID(5, 12, Opened).
					int id = int.Parse(node.Attributes["ID"].Value, CultureInfo.InvariantCulture);
					//Just create it - the base class constructor will add it to the dictionary.
					new EventID(originator, id, node.Attributes["EventName"].Value);
				}
			}
		}
	}
}
