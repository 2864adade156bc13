/*
 * Copies a file in fixed-size chunks through three stages built from this one class, picked by job
 * number: a reader, a stage that only spins, and a writer. Each chunk has its own
 * FileCopyTaskData, which carries the buffer and byte count from the read stage to the write
 * stage. Main counts the chunks and makes one data object per chunk. It then runs the stages one
 * chunk at a time, or chains them through task scheduler nodes when the second argument is "p",
 * and prints the elapsed time.
 */
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;
using Zentevik.EvvaVex.Private.Interfaces.Utilities.Threading;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Threading.Test
{
	using System;
	using System.IO;
	using System.Collections;
	using System.Globalization;

	public class FileCopyTaskTester : ITask
	{
		/// <summary>
		/// Per-chunk state shared by the three stages: the read stage fills buffer and bytesRead,
		/// and the write stage consumes them. The ident argument is not stored.
		/// </summary>
		public class FileCopyTaskData : ITaskData
		{

			public virtual bool Cancelled
			{
				get
				{
					return cancelled;
				}

				set
				{
					cancelled = value;
				}
			}
			public FileCopyTaskTester EnclosingInstance
			{
				get
				{
					return enclosingInstance;
				}

			}
			private FileCopyTaskTester enclosingInstance;
			internal byte[] buffer;
			internal int bytesRead;
			internal bool cancelled;
			internal bool completed;

			public FileCopyTaskData(FileCopyTaskTester enclosingInstance, int ident)
			{
				this.enclosingInstance = enclosingInstance;
				buffer = null;
				bytesRead = 0;
				cancelled = false;
			}

			public virtual void SetCompleted()
			{
				completed = true;
			}

			public virtual bool IsCompleted()
			{
				return completed;
			}
		}
		
		/// <summary>
		/// 1 reads, 2 only spins, and any other value writes.
		/// </summary>
		private int jobNr;
		private Stream fI;
		private Stream fO;
		/// <summary>
		/// Chunk size in bytes, used both for reads and for counting chunks in Main.
		/// </summary>
		internal static int bufLength = 64000;

		internal FileCopyTaskTester(int theJobNr, Stream fIn, Stream fOut)
		{
			jobNr = theJobNr;
			fI = fIn;
			fO = fOut;
		}
		
		/// <summary>
		/// Returns false only when an IOException is caught and logged; data must be a
		/// FileCopyTaskData, otherwise the cast throws InvalidCastException.
		/// </summary>
		public virtual bool Perform(ITaskData data)
		{
			FileCopyTaskData theData =  (FileCopyTaskData) data;
			bool res = true;

			try
			{
				if (jobNr == 1)
				{
					theData.buffer = new byte[bufLength];
					theData.bytesRead = ReadInput(fI, ref theData.buffer, 0, theData.buffer.Length);
				}
				else if (jobNr == 2)
				{
					for (int i = 0; i < 20000000; i++)
					{
					}
				}
				else
				{
					// Skips both the -1 end-of-stream marker from ReadInput and an empty read.
					if (theData.bytesRead > 0)
						fO.Write(theData.buffer, 0, theData.bytesRead);
				}
			}
			catch (IOException e)
			{
				Zentevik.EvvaVex.Private.Base.Utilities.Logging.Log.LogStackTrace(LogEvent.unknown, e);
				res = false;
			}

			return res;
		}
		
		public virtual FileCopyTaskData GetFileCopyTaskData(int i)
		{
			return new FileCopyTaskData(this, i);
		}
		
		/// <summary>
		/// Reads at most count bytes into a new array, then copies the range it read into target at
		/// the same offsets. Returns 0 for an empty target and -1 when Read returns 0.
		/// </summary>
		private static int ReadInput(Stream sourceStream, ref byte[] target, int start, int count)
		{
			// Returns -1 to indicate that the end of the stream has been reached.
			if (target.Length == 0)
				return 0;

			byte[] receiver = new byte[target.Length];
			int bytesRead = sourceStream.Read(receiver, start, count);

			if (bytesRead == 0)
				return -1;

			for (int i = start; i < start + bytesRead; i++)
				target[i] = receiver[i];
			
			return bytesRead;
		}
		
		[STAThread]
		public static void Main(System.String[] args)
		{
			DateTime date = DateTime.Now;
			// Ticks are 100 ns units; the difference is printed at the end.
			long start = date.Ticks;

			FileInfo infile = new System.IO.FileInfo("c:/test.txt");
			Stream fis = new FileStream(infile.FullName, FileMode.Open, FileAccess.Read);
			Stream fos = new FileStream("c:/test.copy", FileMode.Create);

			FileCopyTaskTester readJob = new FileCopyTaskTester(1, fis, fos);
			FileCopyTaskTester busyJob = new FileCopyTaskTester(2, fis, fos);
			FileCopyTaskTester writeJob = new FileCopyTaskTester(3, fis, fos);

			long indexIn = fis.Length - fis.Position;
			// This is a ceiling division: a 150000-byte file gives 150000/64000 = 2, and since
			// 2*64000 = 128000 < 150000 the count rises to 3.
			int nrParts = (int) indexIn / bufLength;
			long rem = fis.Length - fis.Position;
			if ((nrParts * bufLength) < (int) rem)
				nrParts = nrParts + 1;
			
			int i;
			ArrayList taskData = new ArrayList(10);
			for (i = 0; i < nrParts; i++)
			{
				taskData.Add(readJob.GetFileCopyTaskData(i));
			}

			bool pipeLine;
			try
			{
				// The mode comes from the second argument, compared without regard to case; with
				// fewer than two arguments the IndexOutOfRangeException is logged and the
				// sequential mode runs.
				pipeLine = String.Compare(args[1], "p", true, CultureInfo.InvariantCulture) == 0;
			}
			catch (System.IndexOutOfRangeException e)
			{
				Zentevik.EvvaVex.Private.Base.Utilities.Logging.Log.LogStackTrace(LogEvent.unknown, e);
				pipeLine = false;
			}

			if (pipeLine)
			{
				ArrayList readJobs = new ArrayList(10);
				readJobs.Add(readJob);

				// Each node is initialised with the previous node as its first argument, chaining
				// read, busy and write.
				TaskSchedulerNode readNode = new TaskSchedulerNode();
				readNode.Init(null, readJobs, true, false);

				ArrayList busyJobs = new ArrayList(10);
				busyJobs.Add(busyJob);

				TaskSchedulerNode busyNode = new TaskSchedulerNode();
				busyNode.Init(readNode, busyJobs, true, false);

				ArrayList writeJobs = new ArrayList(10);
				writeJobs.Add(writeJob);
				TaskSchedulerNode writeNode = new TaskSchedulerNode();
				writeNode.Init(busyNode, writeJobs, true, false);

				for (i = 0; i < nrParts; i++)
				{
					readNode.ScheduleTaskData((ITaskData) taskData[i]);
				}
				
				// i equals nrParts here, so completed data is taken from the write node once per
				// chunk before scheduling stops.
				for (; i > 0; i--)
				{
					try
					{
						_ = writeNode.CompletedTaskData;
					}
					catch (System.Threading.ThreadInterruptedException e)
					{
						Zentevik.EvvaVex.Private.Base.Utilities.Logging.Log.LogStackTrace(LogEvent.unknown, e);
					}
				}

				// doesn't matter, all done
				readNode.StopScheduling();
				busyNode.StopScheduling();
				writeNode.StopScheduling();
			}

			else
			{
				// In the sequential mode, each chunk passes through all three stages in order on
				// this thread.
				for (i = 0; i < nrParts; i++)
				{
					ITaskData data = (ITaskData) taskData[i];
					readJob.Perform(data);
					busyJob.Perform(data);
					writeJob.Perform(data);
				}
			}

			date = DateTime.Now;
			long end = date.Ticks;

			fis.Close();
			fos.Close();
			// Multiplying ticks by 100 gives nanoseconds.
			Console.Out.WriteLine("Interval: " + (end - start) * 100 + " ns.");
		}
	}
}
