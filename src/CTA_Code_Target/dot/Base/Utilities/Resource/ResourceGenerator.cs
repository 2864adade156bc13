/*
 * Builds or updates a .resx file from a list of file paths and wildcard patterns. Main checks the
 * arguments, loads any entries already in the .resx into a sorted dictionary, expands each list
 * line into matching files, turns each file into an entry keyed by its name without extension, and
 * then rewrites the whole .resx. A new file therefore replaces an existing entry of the same name.
 * Main returns 0 once the file is written, and 1 on bad arguments or a missing list file.
 */
using System.IO;
using System.Collections.Generic;
using System;
using System.Drawing;
using System.Resources;
using System.Collections;

namespace Zentevik.EvvaVex.Private.Base.Utilities.ResourceGenerator {
	public class ResourceGenerator {
		public static string Usage {
			get {
				return "Usage: ResourceGenerator.exe filelist resourcefile";
			}
		}

		static public int Main(string[] args) {
			int ret = 1;
			// Exactly two non-empty arguments are required, and the second must end in ".resx"
			// with that exact casing.
			if(args != null && args.Length == 2 && string.IsNullOrEmpty(args[0]) == false && string.IsNullOrEmpty(args[1]) == false && args[1].EndsWith(".resx") == true) {
				ResxFile resxFile = new ResxFile(args[1]);
				// Existing entries are read before any new items are added, so they survive unless
				// a listed file has the same name.
				resxFile.Read();
				FileList fileList = new FileList(args[0]);
				if(fileList.Read() == true) {
					for(int i=0; i<fileList.List.Count; i++) {
						ResourceItem item = new ResourceItem(fileList.List[i]);
						resxFile.Add(item);
					}
					resxFile.Write();
					ret = 0;
				} else {
					Console.WriteLine("File list file not found: {0}",args[0]);
				}
				// Disposing releases the icons and images only after Write has serialized them; an
				// exception before this point skips it.
				resxFile.Dispose();
			} else {
				Console.WriteLine(Usage);
				Console.WriteLine("Invalid number of arguments");
			}
			return ret;
		}
	}

	public class FileList {
		string fileName;
		List<string> list;
		public FileList(string filename) {
			this.fileName = filename;
		}

		/// <summary>
		/// Empty lines and lines starting with "#" or "//" are skipped. Every other line is
		/// resolved against the current directory, and its file part may be a pattern: "img\*.png"
		/// adds every .png file in img. Any exception makes the method return false, but the list
		/// keeps the entries gathered before it.
		/// </summary>
		public bool Read() {
			this.list = new List<string>();
			try {
				if(File.Exists(this.fileName) == true) {
					using(StreamReader reader = new StreamReader(this.fileName)) {
						string line;
						 while((line = reader.ReadLine()) != null) {
							if(string.IsNullOrEmpty(line) == false && line.StartsWith("#") == false && line.StartsWith("//") == false) {
								DirectoryInfo dir = new DirectoryInfo(Path.GetDirectoryName(Path.GetFullPath(line)));
								FileInfo [] files = dir.GetFiles(Path.GetFileName(line));
								for(int i=0; i<files.Length; i++) {
									this.list.Add(files[i].FullName);
								}
							}
						}
					}
					return true;
				}
			}
			catch {
			}
			return false;
		}

		/// <summary>
		/// Reads lazily only when Read has never run; Main has already called Read, so this returns
		/// that list.
		/// </summary>
		public List<string> List { 
			get {
				if(this.list == null) {
					this.Read();
				}
				return list;
			}
		}
	}

	public class ResxFile:IDisposable {
		string fileName;
		public ResxFile(string filename) {
			this.fileName = filename;
			this.resources = new SortedList<string,object>();
		}

		public void Read() {
			if(File.Exists(this.fileName)==false) { // create the file if not already exists
				using(ResXResourceWriter writer = new ResXResourceWriter(this.fileName)) {
					writer.Generate();
				}
			}
			// Later duplicate keys overwrite earlier ones, because entries are stored through the
			// indexer.
			using(ResXResourceReader reader = new ResXResourceReader(this.fileName)) {
				IDictionaryEnumerator en = reader.GetEnumerator();
				while(en.MoveNext()) {
					this.resources[(string)en.Key] = en.Value;
				}
			}
		}

		public void Add(ResourceItem item) {
			this.resources[item.Name] = item.Data;
		}

		public object this[string key] {
			get {
				return this.resources[key];
			}
		}

		/// <summary>
		/// The file is rewritten in full, with entries ordered by key.
		/// </summary>
		public void Write() {
			using(ResXResourceWriter writer = new ResXResourceWriter(this.fileName)) {
				foreach(KeyValuePair<string, object> kvp in this.resources) {
					writer.AddResource(kvp.Key, kvp.Value);
				}
				writer.Generate();
			}
		}

		IDictionary<string,object> resources;

		public void Dispose() {
			if(this.resources != null) {
				foreach(KeyValuePair<string, object> kvp in this.resources) {
					if(kvp.Value is IDisposable) {
						((IDisposable)kvp.Value).Dispose();
					}
				}
				this.resources = null;
			}
		}
	}

	public class ResourceItem:IDisposable {
		string fileName;
		public ResourceItem(string filename) {
			if(filename != null) {
				this.fileName = filename;
			}
			else {
				throw new ArgumentNullException("filename");
			}
			this.Read();
		}

		void Read() {
			// The type is chosen by a case-sensitive extension check: "logo.png" becomes an Image
			// named "logo", while "logo.PNG" or a .txt file leaves Data null.
			if(this.fileName.EndsWith(".ico")) {
				this.ReadIcon();
			}
			if(this.fileName.EndsWith(".bmp") || this.fileName.EndsWith(".png")) {
				this.ReadImage();
			}
		}

		public string Name { 
			get {
				return Path.GetFileNameWithoutExtension(this.fileName);
			}
		}

		object data;
		public object Data { 
			get {
				return this.data;
			}
		}

		public void Dispose() {
			IDisposable d = this.data as IDisposable;
			if(d != null) {
				d.Dispose();
			}
		}

		void ReadIcon() {
			this.data = new Icon(this.fileName);
		}

		void ReadImage() {
			this.data = Image.FromFile(this.fileName);
		}
	}
}
