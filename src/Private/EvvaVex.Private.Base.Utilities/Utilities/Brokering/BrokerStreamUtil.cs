using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;
using Zentevik.EvvaVex.Private.Base.Utilities.Stream;
using Zentevik.EvvaVex.Public.Exceptions;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Brokering
{
    /// <summary>
    /// Utility class that can be used to read and write broker context instances to XML.
    /// </summary>
    internal static class BrokerStreamUtil
    {
        /// <summary>
        /// Loads broker definitions.
        /// </summary>
        /// <param name="fileName">Can be an index file with and .apf extension or a broker definitions file (.xml).</param>
        /// <param name="contextTable">Table containing the defined contexts.</param>
        /// <param name="fallback">Fallback assembly used to look for the resource.</param>
        public static void LoadBrokerDefinitions(string fileName, Dictionary<string, Broker> contextTable, Assembly fallback)
        {
            // .apf files are index files listing further definition files. Anything else is parsed
            // as XML.
            if (fileName.ToLower().EndsWith(".apf"))
            {
                LoadBrokerDefinitionsFromIndex(fileName, contextTable, fallback);
            }
            else
            {
                LoadBrokerDefinitionsFromXml(fileName, contextTable, fallback);
            }
        }

        /// <summary>
        /// Loads broker definitions from a xml file definitions.
        /// </summary>
        /// <param name="fileName">Broker definitions file (.xml).</param>
        /// <param name="contextTable">Table containing the defined contexts.</param>
        /// <param name="fallback">Fallback assembly used to look for the resource.</param>
        private static void LoadBrokerDefinitionsFromXml(string fileName, Dictionary<string, Broker> contextTable, Assembly fallback)
        {
            using (System.IO.Stream stream = ResourceUtil.GetResourceAsStream(fileName, fallback))
            {
                if (stream == null)
                {
                    throw new InitializationException("File " + fileName + " could not be opened.");
                }
                using (XmlTextReader reader = new XmlTextReader(stream))
                {
                    // A null resolver keeps the reader from fetching external DTDs or entities.
                    reader.XmlResolver = null;
                    reader.WhitespaceHandling = WhitespaceHandling.Significant;
                    while (reader.Read())
                    {
                        // Reads in the start elements. Unknown elements are not considered.
                        string name = reader.Name;
                        // Only Context elements are processed. ReadContext consumes through the
                        // matching end tag, so this loop resumes after it.
                        if (XmlNodeType.Element == reader.NodeType && name.Equals("Context"))
                        {
                            ReadContext(contextTable, reader);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This methods reads a broker definitions index file with the extension .apf.
        /// </summary>
        /// <param name="filename">Index file.</param>
        /// <param name="contextTable">Table containing the defined contexts.</param>
        /// <param name="fallback">Fallback assembly used to look for the resource.</param>
        private static void LoadBrokerDefinitionsFromIndex(string filename, Dictionary<string, Broker> contextTable, Assembly fallback)
        {
            using (System.IO.Stream stream = ResourceUtil.GetResourceAsStream(filename, fallback))
            {
                if (stream == null)
                {
                    throw new InitializationException("File " + filename + " could not be opened.");
                }
                using (TextReader reader = new StreamReader(stream))
                {
                    while (true)
                    {
                        filename = reader.ReadLine();
                        if (filename == null)
                        {
                            break;
                        }
                        // If empty, then start again
                        filename = filename.Trim();
                        if (string.IsNullOrEmpty(filename))
                        {
                            continue;
                        }
                        // Treat as a comment and start again
                        if (filename.StartsWith("//"))
                        {
                            continue;
                        }
                        // Entries go back through LoadBrokerDefinitions, so an index may list XML
                        // files or further .apf indexes, all resolved with the same fallback
                        // assembly.
                        LoadBrokerDefinitions(filename, contextTable, fallback);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the context from the reader.
        /// </summary>
        /// <param name="contextTable">Table containing the defined contexts.</param>
        /// <param name="reader"><seealso cref="XmlReader"/> instance.</param>
        public static void ReadContext(Dictionary<string, Broker> contextTable, XmlTextReader reader)
        {
            // Read the name and the optional parent attribute:
            string name = reader.GetAttribute("Name");
            if (name.Length == 0)
            {
                throw new InitializationException("Broker context may not be empty");
            }
            string parentName = reader.GetAttribute("ParentContext");

            // Get the Broker and overwrite the context:
            Broker broker;
            BrokerContext context;
            // Contexts with the same name from several files merge into one Broker, and their
            // aliases accumulate.
            bool foundBroker = contextTable.TryGetValue(name, out broker);
            if (!foundBroker)
            {
                context = new BrokerContext(name, parentName);
                contextTable[name] = new Broker(context);
            }
            else
            {
                context = broker.Context;
                // A later definition that omits ParentContext keeps the earlier parent; only a
                // different non-null value is an error. Example: first file parent "A", second
                // omits it, parent stays "A"; second says "B", this throws.
                if (parentName != null && parentName != context.ParentContextName)
                {
                    throw new InitializationException("Broker definition file tries to redefine the parent of context " + name + " from " + context.ParentContextName + " to " + parentName);
                }
            }
            // A self-closing Context has no end element, so reading on would consume the following
            // contexts.
            if (reader.IsEmptyElement)
            {
                // No content, do not bother to search for the alias tags
                return;
            }

            // Read the text (no attributes supported) aliases:
            while (reader.Read())
            {
                // Is this an 'Alias' element?
                if (XmlNodeType.Element == reader.NodeType && reader.Name.Equals("Alias"))
                {
                    ReadAlias(context, reader);
                }

                // There should be no end element of Context before the matching Alias end element
                // is reached. Still checking before to be able to tolerate unknown tags in the
                // future.
                if (XmlNodeType.EndElement == reader.NodeType && reader.Name.Equals("Context"))
                {
                    return;
                }
            }

            // Input ended before the Context end tag was found.
            ThrowBrokerStreamingException();
        }

        /// <summary>
        /// Reads the alias from the reader.
        /// </summary>
        /// <param name="context">Broker context.</param>
        /// <param name="reader"><seealso cref="XmlReader"/> instance.</param>
        private static void ReadAlias(BrokerContext context, XmlTextReader reader)
        {
            // This assumes that the XML is formed correctly:

            string aliasName = string.Empty;
            // AliasName and ClassName stay empty when their elements are missing, and are
            // registered that way.
            string className = string.Empty;
            bool overwrite = false;
            string overwriteAttribute = reader.GetAttribute("Override");
            // Override is matched case-insensitively, so "true" and "True" both work. A missing or
            // any other value means false.
            if ((overwriteAttribute != null) && (overwriteAttribute.ToUpper().Equals("TRUE")))
            {
                overwrite = true;
            }
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        string name = reader.Name;
                        if ("AliasName" == name)
                        {
                            aliasName = reader.ReadString();
                        }
                        else if ("ClassName" == name)
                        {
                            className = reader.ReadString();
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (reader.Name.Equals("Alias"))
                        {
                            // Registration waits for the Alias end tag, so both child elements are
                            // read first in either order.
                            context.RegisterAliasToClass(aliasName, className, overwrite);
                            return;
                        }
                        break;
                }
            }

            ThrowBrokerStreamingException();
        }

        /// <summary>
        /// Throws a <see cref="InitializationException"/>.
        /// </summary>
        private static void ThrowBrokerStreamingException()
        {
            throw new InitializationException("Broker context can not be streamed.");
        }

        /// <summary>
        /// Creates the broker definition XML file.
        /// </summary>
        /// <param name="contextTable">Table containing the defined contexts.</param>
        /// <param name="fileName">File name or path of the XML file definitions.</param>
        public static void CreateBrokerDefinitionXMLFile(Dictionary<string, Broker> contextTable, string fileName)
        {
            using (XmlTextWriter writer = new XmlTextWriter(fileName, null))
            {
                writer.Formatting = Formatting.Indented;
                writer.WriteStartElement("Contexts");

                // First sort the contexts to make for nice sorted entries:
                ArrayList names = new ArrayList(contextTable.Keys);
                // Contexts and aliases are sorted so the output order does not depend on
                // dictionary order.
                names.Sort();

                for (int i = 0, n = names.Count; i < n; i++)
                {
                    // Write the contexts in sorted order:
                    string name = (string)names[i];

                    // Write the aliases in sorted order:
                    BrokerContext context = contextTable[name].Context;
                    writer.WriteStartElement("Context");
                    writer.WriteAttributeString("Name", context.Name);
                    writer.WriteAttributeString("ParentContext", context.ParentContextName);

                    Dictionary<string, Broker.BrokerClassTarget> aliasClassPairs = context.AliasesStrings;
                    List<string> aliasNames = new List<string>(aliasClassPairs.Keys);
                    aliasNames.Sort();
                    for (int j = 0, m = aliasNames.Count; j < m; j++)
                    {
                        string aliasName = aliasNames[j];
                        Broker.BrokerClassTarget className = aliasClassPairs[aliasName];
                        writer.WriteStartElement("Alias");
                        writer.WriteElementString("AliasName", aliasName);
                        // Only the class name of each target is written.
                        writer.WriteElementString("ClassName", className.className);
                        writer.WriteEndElement();
                    }

                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
            }        
        }

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {

            if (args == null || args.Length < 2)
            {
                Console.Out.WriteLine("Usage: BrokerStreamUtil <in files> <out xml file>");
                Environment.Exit(1);
                return;
            }

            // Take all filenames captured as args, except last one, and use them to write the
            // XML file given as last arg.
            int numArgs = args.Length - 1;

            // Create dictionary using ordinal comparison of class names:
            Dictionary<string, Broker> contextTable = new Dictionary<string, Broker>(127, StringComparer.Ordinal);

            // The last argument is the output file, so only args before it are read; for example,
            // 3 args read two input files.
            for (int i = 0; i < numArgs; i++)
            {
                string filename = args[i];
                Console.Out.WriteLine("Reading broker definitions from file " + filename + ".");
                try
                {
                    // Resources not found on disk are looked up in this tool's own assembly.
                    LoadBrokerDefinitions(filename, contextTable, Assembly.GetExecutingAssembly());
                }
                catch (InitializationException except)
                {
                    Console.Out.WriteLine("Error reading file " + filename + ". Exception: " + except.Message);
                    // The first input failing with InitializationException ends the run with code
                    // 1 before any output is written. Other exceptions propagate.
                    Environment.Exit(1);
                }
            }

            string outFile = args[args.Length - 1];
            Console.Out.WriteLine("Writing sorted broker definitions to file " + outFile + ".");

            CreateBrokerDefinitionXMLFile(contextTable, outFile);
        }

    }
}
