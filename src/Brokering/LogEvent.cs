using Zentevik.EvvaVex.Private.Base.Utilities.Logging;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Brokering
{
	///<summary>
	/// Logging events specified for Remoting.
	///</summary>
	sealed public class LogEvent : BaseLogEvent
	{
		/// <summary>
		/// The OID for the logging class.
		/// </summary>
        private const int OID = 70054;

		/// <summary>
		/// The constructor is private, so the static fields below are the only instances. Each one
		/// pairs this class's OID with its own number, 0 to 9 here, and a name. A new event should
		/// take the next unused number so it stays distinct from the others.
		/// </summary>
		private LogEvent()
		{
		}

		///<summary>
		/// A message occurred using the default constructor and default init method.
		///</summary>
		internal static readonly BaseLogEvent unknown = new LogEvent().Init(OID, 0, "unknown");

		///<summary>
		/// Some exception.
		///</summary>
		internal static readonly BaseLogEvent brokerObjectCreationException = new LogEvent().Init(OID, 1, "brokerObjectCreationException");

		///<summary>
		/// Internal method assertion failed, errow with implementation, call returned with an invalid result.
		///</summary>
		internal static readonly BaseLogEvent internally = new LogEvent().Init(OID, 2, "internally");

		/// <summary>
		/// A message about the instantiation of a COM Creator appeared.
		/// </summary>
		internal static BaseLogEvent comCreator = new LogEvent().Init(OID, 3, "ComCreator");

        /// <summary>
        /// A message about the instantiation of a factory.
        /// </summary>
		internal static BaseLogEvent factory = new LogEvent().Init(OID, 4, "Factory");

        /// <summary>
        /// Detailed message about the instantiation of a COM Creator.
        /// </summary>
		internal static BaseLogEvent comCreatorDetails = new LogEvent().Init(OID, 5, "ComCreatorDetails");

        /// <summary>
        /// Detailed message about the instantiation of a factory.
        /// </summary>
		internal static BaseLogEvent factoryDetails = new LogEvent().Init(OID, 6, "FactoryDetails");

        /// <summary>
        /// For performance messages (TimingUtility).
        /// </summary>
        internal static BaseLogEvent performance = new LogEvent().Init(OID, 7, "Performance");

        /// <summary>
        /// For searchin for stack in assembly loading.
        /// </summary>
        internal static BaseLogEvent assemblyLoadStacks = new LogEvent().Init(OID, 8, "AssemblyLoadStacks");

        /// <summary>
        /// assembly resolver messages for the remote context.
        /// </summary>
        internal static BaseLogEvent assemblyResolver = new LogEvent().Init(OID, 9, "assemblyResolver");
	}
}
