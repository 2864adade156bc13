/*
 * Console entry point that runs SystemConstants and WallLoader setup, gets the "DICOM" broker and
 * asks it to create "IString" and "Nonexisting" from its cache, printing any exception's message
 * and stack trace.
 */
using System;
using Zentevik.EvvaVex.Private.Base.Utilities.BootStrapping;
using Zentevik.EvvaVex.Private.Base.Utilities.Config;
using Zentevik.EvvaVex.Public.Interfaces.Miscellaneous;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Brokering.Test
{
	///<summary>
	/// A class to test the Broker class.
	///</summary>
	public class BrokerTest
	{
		///<summary>
		/// Main method.
		///</summary>
		[STAThread]
		public static void Main()
		{
			try
			{
				SystemConstants.ForceStaticClassInit();

				WallLoader.Init();

				IBroker broker = Broker.GetBroker("DICOM");

				broker.CreateInstanceFromCache("IString");

                broker.CreateInstanceFromCache("Nonexisting");
				
			}
			catch (Exception e)
			{
                Console.WriteLine(e.Message);
                Console.WriteLine(e.StackTrace);
			}

            // This runs whether or not an exception was caught, and ReadLine keeps the console
            // open until Enter is pressed.
            Console.WriteLine("Instance created. Press any key to continue.");
            Console.ReadLine();
		}
	}
}
