/*
 * A console benchmark that times small operations in tight loops and prints the elapsed time and
 * memory usage after each run. It covers three string hash variants, reading Count through a
 * concrete class, a cast, an interface and IList, where a lock is placed, try/catch overhead,
 * allocating an array per iteration versus reusing a locked static one, and creating a TextStream
 * directly versus through the broker. Main initialises the bootstrap and then constructs the
 * class, and the private constructor runs the suites in a fixed order. Every iteration count is a
 * base count divided by the shared static divider.
 */
using System;

using Zentevik.EvvaVex.Private.Base.Utilities.BootStrapping;
using Zentevik.EvvaVex.Private.Base.Utilities.Brokering;
using Zentevik.EvvaVex.Private.Base.Utilities.Collections;
using Zentevik.EvvaVex.Private.Interfaces.Stream;
using Zentevik.EvvaVex.Public.Interfaces.Miscellaneous;

using Zentevik.EvvaVex.Private.Interfaces.Utilities;
using Zentevik.EvvaVex.Private.Base.Utilities.Stream;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Metrics.Test
{
  /// <summary>
  /// Class LowLevelPerformanceTest.
  /// </summary>
  public sealed class LowLevelPerformanceTest
  {
    /// <summary>
    /// One-element array allocated by the static constructor and shared by the second loop of the
    /// parameterless TimeNew, which locks it and writes into it on every iteration instead of
    /// allocating a fresh array.
    /// </summary>
    private static int[] intArray;
    /// <summary>
    /// Iteration counts are divided by this value, so 0.1 multiplies them by ten: TimeCast runs
    /// 100000000 / 0.1 = 1,000,000,000 iterations, which still fits in an int.
    /// </summary>
    private static double divider = 0.1;
    /// <summary>
    /// The tag value that makes TimeNew and TimeNewSynchronized return array[0] instead of size;
    /// every caller here passes it.
    /// </summary>
    private const uint PixelDataTag = 1;

    #region TestStringId

    /// <summary>
    /// Returns array[0] for PixelDataTag and size for any other tag; pmsVR and dicomVR are ignored.
    /// With PixelDataTag, a null or empty array throws on the read.
    /// </summary>
    private static int TimeNew(uint tag, int size, int pmsVR, int dicomVR, int[] array)
    {
      if (tag == PixelDataTag)
      {
        return array[0];
      }
      return size;
    }

    /// <summary>
    /// Same result as TimeNew, but read under a lock on the array. TimeSynchronized already holds
    /// that lock when it calls this, and the nested lock succeeds because Monitor locks are
    /// re-entrant on the same thread.
    /// </summary>
    private static int TimeNewSynchronized(uint tag, int size, int pmsVR, int dicomVR, int[] array)
    {
      lock (array)
      {
        if (tag == PixelDataTag)
        {
            // ReSharper disable ArrangeDeclarationsAsLinesAnalysisHighlighting
          return array[0];
            // ReSharper restore ArrangeDeclarationsAsLinesAnalysisHighlighting
        }
      }
        // ReSharper disable ConditionIsAlwaysConstant
      return size;
        // ReSharper restore ConditionIsAlwaysConstant
    }

    #endregion TestStringId

    #region TestStringCast

    private static void TimeCast()
    {
      int count = (int) (100000000 / divider);
      Timing timing = null;
      // Each reference gets its own collection from the factory, so the four loops read Count
      // through different static types. The cast on the next line throws InvalidCastException if
      // the factory returns another class.
      IOrderedCollection colIC = Factory.CreateIOrderedCollection();
      OrderedCollection colC = (OrderedCollection)Factory.CreateIOrderedCollection();
      System.Collections.IList colI = Factory.CreateIOrderedCollection();
      int tmp = 0;


      // A null timing makes PrintResourceUsage print two blank lines, which marks the start of a
      // section.
      PrintResourceUsage("start timeCast()", null);

      timing = new Timing();
      timing.Start();
      for (int i = 0; i < count; i++)
        tmp = colC.Count;
      timing.Stop();
      PrintResourceUsage("timeCast OrderedCollection.Size ", timing);

      timing = new Timing();
      timing.Start();
      for (int i = 0; i < count; i++)
        tmp = ((OrderedCollection)colIC).Count;
      timing.Stop();
      PrintResourceUsage("timeCast OrderedCollection<-IOrderedCollection.Size ", timing);

      timing = new Timing();
      timing.Start();
      for (int i = 0; i < count; i++)
        tmp = colIC.Count;
      timing.Stop();
      PrintResourceUsage("timeCast IOrderedCollection.Size ", timing);

      timing = new Timing();
      timing.Start();
      for (int i = 0; i < count; i++)
        tmp = colI.Count;
      timing.Stop();
      PrintResourceUsage("timeCast IList.Size ", timing);

      // tmp holds the Count from the last loop only, and the collections are printed only when
      // that value is non-zero.
      if (tmp != 0)
      {
        if (colC != null)
          PrintLn(colC.ToString());
        if (colIC != null)
          PrintLn(colIC.ToString());
        if (colI != null)
          PrintLn(colI.ToString());
      }
    }

    #endregion TestStringCast

    #region TestHashCode

    /// <summary>
    /// Seeds the hash with 1, then for each character multiplies by 37 and adds the char code; int
    /// overflow wraps. "ab" gives 1*37+97=134, then 134*37+98=5056. Strings longer than 25
    /// characters hash only their first ten and last ten characters; null returns 0.
    /// </summary>
    private static int GetStringHash2(string strValue)
    {
      if (strValue == null)
      {
        return 0;
      }
      int myHash = 1;
      int NoOfChar = strValue.Length;
      // This array is replaced by the one ToCharArray returns just below.
      char[] chars = new char[NoOfChar];

        // ReSharper disable RedundantAssignment
      chars = strValue.ToCharArray(0, NoOfChar);
        // ReSharper restore RedundantAssignment

      if (NoOfChar > 25)
      {
        for (int i = 0; i < 10; i++)
        {
          myHash = myHash * 37 + chars[i];
        }
        // Walks from index N-1 down to N-10, so the last ten characters enter the hash in reverse
        // order.
        for (int i = NoOfChar - 1; i > NoOfChar - 11; i--)
        {
          myHash = myHash * 37 + chars[i];
        }
      }
      else
      {
        for (int i = 0; i < NoOfChar; i++)
        {
          myHash = myHash * 37 + chars[i];
        }
      }
      return myHash;
    }

    /// <summary>
    /// Same 37-multiplier hash. Above 30 characters it uses indices 0–14 and length-15 to length-1,
    /// both in forward order; for 31 characters, index 15 is skipped.
    /// </summary>
    private static int GetStringHash1(string strValue)
    {
      if (strValue == null)
      {
        return 0;
      }
      int myHash = 1;
      int length = strValue.Length;
      if (length > 30)
      {
        for (int i = 0; i < 15; i++)
        {
          myHash = myHash * 37 + strValue[i];
        }
        for (int j = length - 15; j < length; j++)
        {
          myHash = myHash * 37 + strValue[j];
        }
      }
      else
      {
        for (int k = 0; k < length; k++)
        {
          myHash = myHash * 37 + strValue[k];
        }
      }
      return myHash;
    }

    /// <summary>
    /// Hashes every character with no length cutoff, so its cost grows linearly with the string
    /// length.
    /// </summary>
    private static int GetStringHash3(string strValue)
    {
      if (strValue == null)
      {
        return 0;
      }
      int myHash = 1;
      int length = strValue.Length;
      for (int i = 0; i < length; i++)
      {
        myHash = myHash * 37 + strValue[i];
      }
      return myHash;
    }

    /// <summary>
    /// Runs each hash 5000000 / 0.1 = 50,000,000 times on the same 60-character string. That string
    /// is past both cutoffs, so hash 1 reads 30 characters, hash 2 reads 20 and hash 3 reads 60.
    /// The last hash value is printed so the results can be compared.
    /// </summary>
    private static void TimeGetStringHash()
    {
      int iNumTrials = (int) (5000000 / divider);
      int hashCode = 0;
      const string testString = "123456789012345678901234567890123456789012345678901234567890";
      Timing timing = null;

      PrintResourceUsage("start timeGetStringHash1()", null);
      hashCode = 0;
      timing = new Timing();
      timing.Start();
      for (int i = 0; i < iNumTrials; i++)
      {
        hashCode = GetStringHash1(testString);
      }
      timing.Stop();
      PrintResourceUsage("end timeGetStringHash1(): " + hashCode, timing);


      PrintResourceUsage("start timeGetStringHash2()", null);
      hashCode = 0;
      timing = new Timing();
      timing.Start();
      for (int i = 0; i < iNumTrials; i++)
      {
        hashCode = GetStringHash2(testString);
      }
      timing.Stop();
      PrintResourceUsage("end timeGetStringHash2(): " + hashCode, timing);

      PrintResourceUsage("start timeGetStringHash3()", null);
      hashCode = 0;
      timing = new Timing();
      timing.Start();
      for (int i = 0; i < iNumTrials; i++)
      {
        hashCode = GetStringHash3(testString);
      }
      timing.Stop();
      PrintResourceUsage("end timeGetStringHash3(): " + hashCode, timing);
    }
    #endregion TestHashCode

    #region TestSynchronized

    /// <summary>
    /// Runs 100,000,000 iterations three ways: taking a lock per iteration, holding one lock around
    /// the whole loop, and taking no lock at all.
    /// </summary>
    private static void TimeSynchronized()
    {
        // ReSharper disable RedundantAssignment
      int ret = 0;
        // ReSharper restore RedundantAssignment
      int count = (int) (10000000/divider);
      int tmp = 0;
      int[] p = {1};
      Timing timing = null;

      PrintResourceUsage("start timeSynchronized()", null);

      timing = new Timing();
      timing.Start();
      {
        for (int i = 0; i < count; i++)
        {
          // Each iteration acquires the monitor on p here and again inside TimeNewSynchronized, so
          // two enter/exit pairs are timed per call.
          lock (p)
          {
            tmp = TimeNewSynchronized(PixelDataTag, 2, 1, 1, p);
          }
        }
        timing.Stop();
        PrintResourceUsage(tmp + ": timeSynchronized inner", timing);
      }

      timing = new Timing();
      timing.Start();
        {
        // The outer lock is taken once, but TimeNewSynchronized still re-enters it on every
        // iteration.
        lock (p)
        {  
          {
            for (int i = 0; i < count; i++)
            {
              tmp = TimeNewSynchronized(PixelDataTag, 2, 1, 1, p);
            }
          }
        }
        timing.Stop();
        PrintResourceUsage(tmp + ": timeSynchronized outer", timing);
      }

      timing = new Timing();
      timing.Start();
      for (int i = 0; i < count; i++)
      {
        ret = TimeNew(PixelDataTag, 2, 1, 1, p);
      }
      timing.Stop();
      PrintResourceUsage(ret + ": timeNoSynchronized", timing);
    }

    #endregion TestSynchronized

    #region TesttryCatch

    /// <summary>
    /// Times 1,000,000,000 calls wrapped in try/catch against the same calls without it. p has one
    /// element, so TimeNew does not throw and the catch branch is not reached.
    /// </summary>
    private static void TimeTryCatch()
    {
        // ReSharper disable RedundantAssignment
      int ret = 0;
        // ReSharper restore RedundantAssignment
      int count = (int) (100000000/divider);
      int[] p = {1};
      Timing timing = null;

      PrintResourceUsage("start timeTryCatch()", null);

      timing = new Timing();
      timing.Start();
      for (int i = 0; i < count; i++)
      {
        try
        {
          ret = TimeNew(PixelDataTag, 2, 1, 1, p);
        }
        catch (Exception)
        {
          ret = -1;
        }
      }
      timing.Stop();
      PrintResourceUsage(ret + ": timeTryCatch ", timing);

      timing = new Timing();
      timing.Start();
      for (int i = 0; i < count; i++)
      {
        ret = TimeNew(PixelDataTag, 2, 1, 1, p);
      }
      timing.Stop();
      PrintResourceUsage(ret + ": timeNoTryCatch ", timing);
    }

    #endregion TestTryCatch

    #region TestNew

    /// <summary>
    /// Times 5,000,000 iterations that allocate a new one-element array each time against writing i
    /// into the shared intArray under a lock.
    /// </summary>
    private static void TimeNew()
    {
        // ReSharper disable RedundantAssignment
      int ret = 0;
        // ReSharper restore RedundantAssignment
      int count = (int) (500000/divider);
      Timing timing = null;

      PrintResourceUsage("start TimeNew()", null);

      timing = new Timing();
      timing.Start();
      for (int i = 0; i < count; i++)
      {
        int[] s = {i};
        ret = TimeNew(PixelDataTag, 2, 1, 1, s);
      }
      timing.Stop();
      PrintResourceUsage(ret + ": TimeNew int[] p = {i}: ", timing);

      timing = new Timing();
      timing.Start();
      for (int i = 0; i < count; i++)
      {
        // The lock keeps the write of i and the read back through TimeNew together on the shared
        // static array.
        lock (intArray)
        {
          intArray[0] = i;
          ret = TimeNew(PixelDataTag, 2, 1, 1, intArray);
        }
      }
      timing.Stop();
      PrintResourceUsage(ret + ": TimeNew synchronized int[] pp: ", timing);
    }

    #endregion TestNew

    #region TestBroker

    /// <summary>
    /// Times 2,500,000 creations each of a TextStream by new, by the broker with a pre-resolved
    /// BrokerKey (which needs the concrete Broker type), and by the broker with a type name. Any
    /// exception ends the remaining measurements without output.
    /// </summary>
    private static void TimeBroker()
    {
      try
      {
        int count = (int) (250000/divider);
        BrokerKey key = BrokerKey.GetBrokerKey("TextStream");
        IBroker broker = Broker.GetBroker("DEFAULT");
        ITextStreamable txSt = null;
        Timing timing = null;

        PrintResourceUsage("start timeBroker()", null);

        timing = new Timing();
        timing.Start();
        for (int i = 0; i < count; i++)
        {
          txSt = new TextStream();
        }
        timing.Stop();
        PrintResourceUsage("new TextStream: ", timing);

        timing = new Timing();
        timing.Start();
        for (int i = 0; i < count; i++)
        {
          txSt = (ITextStreamable) ((Broker) broker).CreateInstance(key);
        }
        timing.Stop();
        PrintResourceUsage("BrokerKey TextStream: ", timing);

        timing.Start();
        for (int i = 0; i < count; i++)
        {
          txSt = (ITextStreamable) broker.CreateInstance("TextStream");
        }
        timing.Stop();
        PrintResourceUsage("Broker TextStream: ", timing);

        if (txSt != null)
          PrintLn(txSt.ToString());
      }
      catch (Exception)
      {
      }
    }

    #endregion TestBroker

    /// <summary>
    /// Prints the label, the timing text when present, and the two ResourceUsage memory figures,
    /// then flushes.
    /// </summary>
    private static void PrintResourceUsage(string str, Timing timing)
    {
      if (timing == null)
      {
        PrintLn("");
        PrintLn("");
      }
      PrintLn(str);
      if (timing != null)
      {
        PrintLn(timing.ToString());
      }
      PrintLn(ResourceUsage.MemoryUsageWithoutGC);
      PrintLn(ResourceUsage.MemoryUsage);

      System.Console.Out.Flush();
    }

    private static void PrintLn(string str)
    {
      // Each line is flushed as it is written, so the output so far stays visible if a long loop
      // is interrupted.
      System.Console.Out.WriteLine(str);
      System.Console.Out.Flush();
    }

    /// <summary>
    /// The first exception from any suite skips the ones after it and is printed. The constructor
    /// then waits for console input, and an IOException from that read is ignored.
    /// </summary>
    private LowLevelPerformanceTest()
    {
      try
      {
        TimeGetStringHash();

        TimeCast();

        TimeSynchronized();

        TimeTryCatch();

        TimeBroker();

        TimeNew();
      }
      catch (Exception e)
      {
        PrintLn("Exception: " + e);
      }
      try
      {
        PrintLn("Press return to exit");
        System.Console.Read();
      }
      catch (System.IO.IOException)
      {
      }
    }

    static LowLevelPerformanceTest()
    {
      // The static constructor runs before the first instance is created, so intArray exists
      // before TimeNew locks it.
      intArray = new int[1];
    }

      [STAThread]
    public static void Main(string[] args)
    {
      // Initialisation runs before the constructor, which starts the suites straight away.
      BootStrap.Init();
      new LowLevelPerformanceTest();
    }
  }
}
