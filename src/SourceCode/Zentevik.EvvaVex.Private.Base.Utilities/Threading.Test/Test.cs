/*
 * Starts two threads through ThreadUtil, where the first blocks joining the second, showing one
 * thread waiting for another to end. Main joins both threads and then sleeps five seconds before
 * returning.
 */
using System.Threading;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Threading.Test
{
	public class Test
	{
		private System.Threading.Thread firstThread, secondThread;

		[System.STAThread]
		public static void  Main(string[] argv)
		{
			Test runner = new Test();

			runner.firstThread = ThreadUtil.CreateThread(new System.Threading.ThreadStart(runner.FirstRun));
			runner.firstThread.Name = "TestFirstThread";

			runner.secondThread = ThreadUtil.CreateThread(new System.Threading.ThreadStart(runner.SecondRun));
			runner.secondThread.Name = "TestSecondThread";

			// Both threads exist before either starts, because FirstRun reads secondThread and
			// joins it.
			ThreadUtil.StartThread(runner.firstThread);
			ThreadUtil.StartThread(runner.secondThread);
			
			// wait for the end of the threads, otherwise this thread will end to early.
			runner.secondThread.Join();
			runner.firstThread.Join();
			System.Console.Out.WriteLine("Sleeping 5 seconds to show output.\n");
			Thread.Sleep(5000);
		}

		private void  FirstRun()
		{
			System.Console.Out.WriteLine("First Run started.\n");
			System.Console.Out.WriteLine("Waiting for Second Run to finish.\n");
			// Blocks until SecondRun's ten-second sleep and final message are done.
			secondThread.Join();
			System.Console.Out.WriteLine("Second Run finished. First run ready now.\n");
		}

		private void  SecondRun()
		{
			System.Console.Out.WriteLine("Second Run started.\n");
			System.Console.Out.WriteLine("Sleep 10 seconds.\n");
			Thread.Sleep(10000);
			System.Console.Out.WriteLine("Ready sleeping, end of Second Run.\n");
		}
	}
}
