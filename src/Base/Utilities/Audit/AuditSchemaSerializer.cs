#region
using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
#endregion

namespace Zentevik.EvvaVex.Private.Base.Utilities.Audit
{
    /// <summary>
    /// Class which creates the xml serializer, following usage.
    /// SchemaSerializer.exe [/asssembly:]Assembly
    /// [[/compiler:]options] [[/type:]type...]...
    /// Assembly must be a valid path to a managed assembly, options are passed to the C# compiler, and each type is is the name of a concrete type in the assembly.
    /// </summary>
    public class AuditSchemaSerializer
    {
        /// <summary>
        /// This method creates the XML serializer for the given dll.
        /// </summary>
        /// <param name="args">Takes assembly path as an input along with other options.</param>
        public static void Main(string[] args)
        {
            string assemblyPath;
            IList<string> typeNames;
            string compilerOptions;

            ParseArgs(args, out assemblyPath, out typeNames, out compilerOptions);

            if ( string.IsNullOrEmpty(assemblyPath) == false )
            {
                Assembly assemblyObject = null;
                // Assembly.Load expects an assembly name, so a file path usually fails here and
                // LoadFrom is tried next. If both fail, the errors are swallowed and nothing is
                // generated.
                try
                {
                    // Try to load the assembly even if its CodeBase does not point to the location of its manifest.
                    assemblyObject = Assembly.Load(assemblyPath);
                }
                catch
                {
                }

                // Try to load the assembly the standard way if the target framework is not one of the unified ones.
                if ( null == assemblyObject )
                {
                    try
                    {
                        assemblyObject = Assembly.LoadFrom(assemblyPath);
                    }
                    catch
                    {
                    }
                }

                if ( null != assemblyObject )
                {
                    List<Type> types = new List<Type>();
                    List<XmlTypeMapping> typeMappings = new List<XmlTypeMapping>();
                    XmlReflectionImporter reflectionImporter = new XmlReflectionImporter();

                    // Without any /type option, every type in the assembly is tried, and types the
                    // importer rejects are skipped.
                    if (null == typeNames || typeNames.Count == 0)
                    {
                        // Add all defined types.
                        foreach (Type type in assemblyObject.GetTypes())
                        {
                            try
                            {
                                typeMappings.Add(reflectionImporter.ImportTypeMapping(type));
                                // The type is added only after its mapping succeeds. This keeps
                                // types and typeMappings the same length and in step, as
                                // GenerateSerializer pairs them by position.
                                types.Add(type);
                            }
                            catch (InvalidOperationException)
                            {
                                // The assembly contains a type that cannot be serialized.
                            }
                            catch (NotImplementedException)
                            {
                                // A consequence of using the unified target framework.
                            }
                        }
                    }
                    else
                    {
                        // Find the defined types.
                        foreach (string typeName in typeNames)
                        {
                            try
                            {
                                // Type names are resolved only within the loaded assembly.
                                Type type = assemblyObject.GetType(typeName);
                                typeMappings.Add(reflectionImporter.ImportTypeMapping(type));
                                types.Add(type);
                            }
                            catch (InvalidOperationException)
                            {
                                // The assembly contains a type that cannot be serialized.
                            }
                            catch (NotImplementedException)
                            {
                                // A consequence of using the unified target framework.
                            }
                        }
                    }

                    CompilerParameters compilerParameters = new CompilerParameters();
                    compilerParameters.GenerateInMemory = false;
                    compilerParameters.IncludeDebugInformation = false;
                    // Temporary compiler files go in the current working directory and are not
                    // kept.
                    compilerParameters.TempFiles = new TempFileCollection(Environment.CurrentDirectory, false);
                    compilerParameters.CompilerOptions = compilerOptions;

                    // The output is written beside the loaded assembly. C:\bin\Foo.dll gives
                    // C:\bin\Foo.AuditSerializers.dll.
                    string assemblyName = Path.GetFileNameWithoutExtension(assemblyObject.Location) + ".AuditSerializers.dll";
                    string path = Path.GetDirectoryName(assemblyObject.Location);
                    compilerParameters.OutputAssembly = Path.Combine(path, assemblyName);

                    XmlSerializer.GenerateSerializer(types.ToArray(), typeMappings.ToArray(), compilerParameters);
                }
            }
        }

        private static void ParseArgs(string[] args, out string assembly, out IList<string> types, out string compilerOptions)
        {
            assembly = string.Empty;
            compilerOptions = string.Empty;
            types = new List<string>();

            const char delimeter = '/';

            foreach (string token in args)
            {
                // index 1 skips the leading '/'. -1 marks a bare token, which is taken as the
                // assembly path. The last bare token wins.
                int index = token.Length > 0 && token[0] == delimeter ? 1 : -1;
                if (index < 0)
                {
                    assembly = token;
                    continue;
                }

                int delimeterIndex = token.IndexOf(':', index);
                if (delimeterIndex == -1)
                    delimeterIndex = token.Length;

                // Only the key is lowercased, so /TYPE: and /t: match while the value keeps its
                // case.
                string key = token.Substring(index, delimeterIndex - index).ToLowerInvariant();
                // For "/t:My.Type", delimeterIndex is 2 and the length is 10, so 2 < 9 and the
                // value is "My.Type". For "/t:" or "/t", the value is "".
                string value = delimeterIndex < token.Length - index ? token.Substring(delimeterIndex + 1) : "";

                switch (key)
                {
                    case "assembly":
                    case "a":
                        assembly = value;
                        break;
                    case "type":
                    case "t":
                        // Repeatable: each /type adds one name.
                        types.Add(value);
                        break;
                    case "compiler":
                    case "c":
                        compilerOptions = value;
                        break;
                    default:
                        // An unknown slash token ending in .dll or .exe counts as the assembly
                        // path, so "/opt/lib/Foo.dll" is accepted when it holds no invalid path
                        // characters.
                        if (token.StartsWith("/"))
                        {
                            if (token.EndsWith(".dll") || token.EndsWith(".exe"))
                            {
                                if (token.IndexOfAny(Path.GetInvalidPathChars()) == -1)
                                    assembly = token;
                            }
                        }
                        break;
                }
            }
        }
    }
}
