using Zentevik.EvvaVex.Private.Base.Utilities.Logging;

namespace Zentevik.EvvaVex.Private.Base.Utilities.BootStrapping
{
	///<summary>
	/// Logging events of the bootstrap: assembly loading, start-up timing and the Wall.
	///</summary>
	sealed public class LogEvent : BaseLogEvent
	{
		/// <summary>
		/// The OID for the logging class.
		/// </summary>
		private const int OID = 70053;

		private LogEvent()
		{
		}

		///<summary>
		/// Every loaded assembly, with the stack that loaded it.
		///</summary>
		internal static readonly BaseLogEvent assemblyLoadTrace = new LogEvent().Init(OID, 1, "assemblyLoadTrace");

		///<summary>
		/// Time stamps of the steps of the bootstrap, and problems while starting up.
		///</summary>
		internal static readonly BaseLogEvent bootstrapTrace = new LogEvent().Init(OID, 2, "bootstrapTrace");

		///<summary>
		/// A value of a property bundle is overridden by the Wall.
		///</summary>
		internal static readonly BaseLogEvent wallOverride = new LogEvent().Init(OID, 3, "wallOverride");

		///<summary>
		/// A value is put into the Wall.
		///</summary>
		internal static readonly BaseLogEvent wallPut = new LogEvent().Init(OID, 4, "wallPut");

		///<summary>
		/// A Wall value could not be used (e.g. it has another type than asked for).
		///</summary>
		internal static readonly BaseLogEvent wallProblem = new LogEvent().Init(OID, 5, "wallProblem");

		///<summary>
		/// The contents of the Wall after the Wall files were loaded.
		///</summary>
		internal static readonly BaseLogEvent wallLoaderResult = new LogEvent().Init(OID, 6, "wallLoaderResult");

		///<summary>
		/// The folders searched and the files loaded by the WallLoader.
		///</summary>
		internal static readonly BaseLogEvent wallLoaderFiles = new LogEvent().Init(OID, 7, "wallLoaderFiles");

		///<summary>
		/// Lines of a Wall file that the WallLoader did not understand.
		///</summary>
		internal static readonly BaseLogEvent wallLoaderIgnored = new LogEvent().Init(OID, 8, "wallLoaderIgnored");
	}
}
