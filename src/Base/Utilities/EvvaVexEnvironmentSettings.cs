using System;
using System.Diagnostics;
using System.Reflection;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Config
{
	/// <summary>
	/// Settings of the running process that come from its environment: its name and the alias
	/// it was started with ("-alias &lt;name&gt;" on the command line).
	/// </summary>
	public static class EvvaVexEnvironmentSettings
	{
		/// <summary>
		/// The command line option that gives the process its alias.
		/// </summary>
		private const string AliasOption = "-alias";

		private static readonly string processAlias = ReadProcessAlias(Environment.GetCommandLineArgs());
		private static readonly string processName = ReadProcessName();

		/// <summary>
		/// The alias of the process: the argument after "-alias" (or "/alias") on the command line; null when absent.
		/// </summary>
		public static string ProcessAlias
		{
			get
			{
				return processAlias;
			}
		}

		/// <summary>
		/// The name of the process: the name of its entry assembly (the executable), else the name
		/// the operating system gives the process.
		/// </summary>
		public static string ProcessName
		{
			get
			{
				return processName;
			}
		}

		/// <summary>
		/// Finds the value of the alias option in the command line arguments.
		/// </summary>
		private static string ReadProcessAlias(string[] args)
		{
			if (args == null)
			{
				return null;
			}
			// args[0] is the program itself
			for (int i = 1; i < args.Length - 1; i++)
			{
				string option = args[i];
				if (option.Length == AliasOption.Length && (option[0] == '-' || option[0] == '/')
					&& string.Compare(option, 1, AliasOption, 1, AliasOption.Length - 1, StringComparison.OrdinalIgnoreCase) == 0)
				{
					string alias = args[i + 1].Trim();
					return alias.Length > 0 ? alias : null;
				}
			}
			return null;
		}

		/// <summary>
		/// The name of the entry assembly, else of the current process.
		/// </summary>
		private static string ReadProcessName()
		{
			Assembly entryAssembly = Assembly.GetEntryAssembly();
			if (entryAssembly != null)
			{
				return entryAssembly.GetName().Name;
			}
			using (Process current = Process.GetCurrentProcess())
			{
				return current.ProcessName;
			}
		}
	}
}
