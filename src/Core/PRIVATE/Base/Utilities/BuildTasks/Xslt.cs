/*
 * Runs an XSLT stylesheet over a list of XML files as an MSBuild task, writing each Inputs[i] to
 * the path given in Results[i]. Execute compiles the stylesheet once into the shared transform
 * field. Transform then reuses it for every pair, opening a reader on the input and a writer on
 * the output through the two helpers. Each written file becomes an entry of Outputs that carries a
 * copy of its input's metadata. Any exception ends the run, is logged, and makes the task report
 * failure.
 */
using System;
using System.IO;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;
using System.Xml;
using System.Xml.Xsl;


namespace Zentevik.EvvaVex.Private.Base.Utilities.BuildTasks
{
    public class Xslt : Task
    {
        private ITaskItem[] inputs;
        private ITaskItem[] outputs;
        private ITaskItem[] results;
        private string stylesheet;

        private XslCompiledTransform transform;

        [Required]
        public ITaskItem[] Inputs
        {
            get
            {
                return inputs;
            }
            set
            {
                inputs = value;
            }
        }

        [Required]
        public ITaskItem[] Results
        {
            get
            {
                return results;
            }
            set
            {
                results = value;
            }
        }

        //Outputs automatically generated based on results
        [Output]
        public ITaskItem[] Outputs
        {
            get
            {
                return outputs;
            }
            set
            {
                outputs = value;
            }
        }

        [Required]
        public string Stylesheet
        {
            get
            {
                return stylesheet;
            }
            set
            {
                stylesheet = value;
            }
        }

        /// <summary>
        /// Items are paired strictly by index, so Inputs and Results must have the same length;
        /// with 3 inputs and 2 results it logs an error and returns false before touching any file.
        /// </summary>
        public override bool Execute()
        {
            if (inputs.Length != results.Length)
            {
                Log.LogError("Number of Inputs must match number of Results.");
                return false;
            }
            bool ok = true;

            // Allocate space for returned outputs
            outputs = new ITaskItem[inputs.Length];

            // Stylesheet loading and every transform share one handler, so the first failing file
            // stops the loop and the entries of Outputs after it stay null.
            try
            {
                // Load stylesheet
                transform = new XslCompiledTransform();
                using (XmlReader reader = GetXmlReader(stylesheet))
                {
                    transform.Load(reader);
                }

                // Perform transformation iteratively
                for (int i = 0; i < inputs.Length; i++)
                {
                    ITaskItem input = inputs[i];
                    string inputFile = input.ItemSpec;
                    string outputFile = results[i].ItemSpec;

                    // Transform file
                    Transform(inputFile, outputFile);

                    // Set output and copy attributes
                    outputs[i] = new TaskItem(outputFile);
                    // Custom metadata of the input item is copied to the output item, so later
                    // build steps can still read it from Outputs.
                    input.CopyMetadataTo(outputs[i]);
                }
            }
            catch (Exception ex)
            {
                ok = false;
                Log.LogErrorFromException(ex);
            }
            return ok;
        }

        private static XmlReader GetXmlReader(string path)
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            // CloseInput makes disposing the reader also close the FileStream opened here, which
            // the callers' using blocks rely on.
            settings.CloseInput = true;
            return XmlReader.Create(File.OpenRead(path), settings);
        }

        private static XmlWriter GetXmlWriter(string path, XmlWriterSettings xmlWriterSettings)
        {
            // The stylesheet's output settings are cloned before CloseOutput is set, so the
            // transform's own settings object is not modified, and disposing the writer closes the
            // created file.
            XmlWriterSettings writerSettings = (xmlWriterSettings == null ? new XmlWriterSettings() : xmlWriterSettings.Clone());
            writerSettings.CloseOutput = true;
            return XmlWriter.Create(File.Create(path), writerSettings);
        }
        
        private void Transform(string inputFile, string outputFile)
        {
            // Log progress
            Log.LogMessage("Transforming {0} to {1} using {2}",inputFile, outputFile, stylesheet);
       
            using (XmlReader reader = GetXmlReader(inputFile))
            {
                using (XmlWriter writer = GetXmlWriter(outputFile, transform.OutputSettings))
                {
                    // Perform the transform. Parameters can be passed in here too.
                    transform.Transform(reader, writer);
                }
            }
        }
    }
}
