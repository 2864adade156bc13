/*
 * Collects diagnostic text about the machine and the process. Processor and memory figures come
 * from the kernel32 functions GetSystemInfo and GlobalMemoryStatusEx, and the rest comes from an
 * embedded build-info resource, environment values, Windows identity and admin membership, and
 * configuration constants. The static constructor publishes a cockpit provider when the class is
 * first used. The provider always prints the two native tables and appends the GetInfo report only
 * when details are requested. Info, EnvInfo and LogInfo expose the same data as strings or a log
 * entry, and GetInfo throws FailException when the build resource cannot be loaded.
 */
using System;
using System.IO;
using System.Management;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;
using Zentevik.EvvaVex.Private.Base.Utilities.BootStrapping;
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;
using Zentevik.EvvaVex.Private.Base.Utilities.NativeUtilities;
using Zentevik.EvvaVex.Private.Interfaces.Utilities.Metrics;
using Zentevik.EvvaVex.Public.Exceptions;
using Zentevik.EvvaVex.Public.Utilities.Base;
using Zentevik.EvvaVex.Private.Base.Utilities.Config;
using Zentevik.EvvaVex.Private.Base.Utilities.Stream;
using ProcessDiagnostics = System.Diagnostics.Process;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Metrics
{
  /// <summary>
  /// Summary description for VMInfo.
  /// </summary>
  public static class VMInfo
  {
    /// <summary>
    /// Init VMInfo
    /// </summary>
    static VMInfo()
    {
      // A static constructor runs once, before the first access to any member of VMInfo, so the
      // provider is published only after the class has been touched.
      PublishedCockpitInfoProviders.Publish(new CockpitInfoProvider());
    }

    private sealed class CockpitInfoProvider : ICockpitInfoProvider
    {
      #region ICockpitInfoProvider Members

      public string ShortName
      {
        get { return "SystemInfo"; }
      }

      public string LongName
      {
        get { return "SystemInfo"; }
      }

      /// <summary>
      /// Builds a header for each native table, then the table itself. When details is true it also
      /// calls GetInfo, whose FailException passes up to the caller. The builder is not empty by
      /// then, so GetInfo starts its part with a blank line.
      /// </summary>
      public string Info(bool details)
      {
        var info = new StringBuilder(6000);

        info.AppendLine()
              .AppendLine("kernel32::GetSystemInfo:");
        GetSystemInfo(info);

        info.AppendLine()
              .AppendLine("kernel32::GlobalMemoryStatusEx:");
        GetGlobalMemoryStatusEx(info);

        if (details)
        {
          VMInfo.GetInfo(info);
        }

        return info.ToString();
      }

      public bool HasDetails
      {
        get { return true; }
      }

      /// <summary>
      /// Reset below is empty, which matches reporting that the provider cannot reset.
      /// </summary>
      public bool CanReset
      {
        get { return false; }
      }

      public void Reset()
      {

      }
      #endregion
    }

    #region Memory info

#pragma warning disable 0649       // must disable this warning for the following structures
    /// <summary>
    /// Mirrors the native memory-status layout field for field, in order. Only native code writes
    /// these fields, which is why warning 0649 is disabled around it. dwLength must hold the struct
    /// size before the call.
    /// </summary>
    private struct MemoryStatusEx
    {
      internal uint dwLength;
      internal uint dwMemoryLoad;
      internal ulong ullTotalPhys;
      internal ulong ullAvailPhys;
      internal ulong ullTotalPageFile;
      internal ulong ullAvailPageFile;
      internal ulong ullTotalVirtual;
      internal ulong ullAvailVirtual;
      internal ulong ullAvailExtendedVirtual;
    }

    /// <summary>
    /// Fills the struct in place through a pointer, which needs an unsafe build, and returns
    /// non-zero on success.
    /// </summary>
    [DllImport("kernel32.dll")]
    private static extern unsafe int GlobalMemoryStatusEx(MemoryStatusEx* info);

    /// <summary>
    /// Get Virtual memory available
    /// </summary>
    /// <param name="available"></param>
    /// <returns></returns>
    public static unsafe bool GetVirtualMemoryAvailable(out ulong available)
    {
      // available stays 0 when the native call fails, and the false return value tells the caller
      // to ignore it.
      available = 0;
      MemoryStatusEx statusInfo = new MemoryStatusEx();

      bool success = true;

      // The native function checks dwLength against its expected struct size, so it is set from
      // the marshalled size before the call.
      statusInfo.dwLength = (uint)Marshal.SizeOf(statusInfo);

      success = (GlobalMemoryStatusEx(&statusInfo) != 0);

      if (success)
      {
        available = statusInfo.ullAvailVirtual;
      }

      return success;
    }

    /// <summary>
    /// Get Virtual memory total
    /// </summary>
    /// <param name="total"></param>
    /// <returns></returns>
    public static unsafe bool GetVirtualMemoryTotal(out ulong total)
    {
      // total stays 0 on failure, in the same way as GetVirtualMemoryAvailable.
      total = 0;
      MemoryStatusEx statusInfo = new MemoryStatusEx();

      bool success = true;

      statusInfo.dwLength = (uint)Marshal.SizeOf(statusInfo);

      success = (GlobalMemoryStatusEx(&statusInfo) != 0);

      if (success)
      {
        total = statusInfo.ullTotalVirtual;
      }

      return success;
    }

#pragma warning restore 0649      // must disable this warning for the following structures

    /// <summary>
    /// Mirrors the native system-info layout. The address and processor-mask fields are UIntPtr so
    /// their width follows the process bitness, as the native pointer-sized fields do.
    /// </summary>
    private struct SystemInfo
    {
      internal int dwOemId;
      internal int dwPageSize;
      internal UIntPtr lpMinimumApplicationAddress;
      internal UIntPtr lpMaximumApplicationAddress;
      internal UIntPtr dwActiveProcessorMask;
      internal int dwNumberOfProcessors;
      internal int dwProcessorType;
      internal int dwAllocationGranularity;
      internal short wProcessorLevel;
      internal short wProcessorRevision;
    }

    [DllImport("kernel32.dll")]
    private static extern unsafe void GetSystemInfo(SystemInfo* systemInfo);

    #endregion

    #region Private methods

    /// <summary>
    /// Writes one row: the description left-aligned in 25 columns, the value right-aligned in 20
    /// decimal columns and then in 16 hex columns. PageSize 4096 prints 4096 and then 1000.
    /// </summary>
    private static void Format1(StringBuilder info, string descr, int data)
    {
      info.AppendFormat("    {0,-25} {1,20} {2,16:x}\n", descr, data, data);
    }

    private static void Format1(StringBuilder info, string descr, ulong data)
    {
      info.AppendFormat("    {0,-25} {1,20} {2,16:x}\n", descr, data, data);
    }

    /// <summary>
    /// Like Format1, with a fourth column that gives the size through Format.ByteKbMbGb.
    /// </summary>
    private static void Format2(StringBuilder info, string descr, int data)
    {
      info.AppendFormat("    {0,-25} {1,20} {2,16:x} {3,12}\n", descr, data, data, Format.ByteKbMbGb(data));
    }

    private static void Format2(StringBuilder info, string descr, ulong data)
    {
      info.AppendFormat("    {0,-25} {1,20} {2,16:x} {3,12} \n", descr, data, data, Format.ByteKbMbGb((long) data));
    }

    /// <summary>
    /// The pointer-sized fields are converted to ulong to pick the ulong overloads. The short
    /// processor fields widen to int and use the int overload.
    /// </summary>
    private static unsafe void GetSystemInfo(StringBuilder info)
    {
      SystemInfo systemInfo = new SystemInfo();
      GetSystemInfo(&systemInfo);
      Format1(info, "OemId", systemInfo.dwOemId);
      Format2(info, "PageSize", systemInfo.dwPageSize);
      Format2(info, "MinApplicationAddress", (ulong)systemInfo.lpMinimumApplicationAddress);
      Format2(info, "MaxApplicationAddress", (ulong)systemInfo.lpMaximumApplicationAddress);
      Format1(info, "ActiveProcessorMask", (ulong)systemInfo.dwActiveProcessorMask);
      Format1(info, "NumberOfProcessors", systemInfo.dwNumberOfProcessors);
      Format1(info, "ProcessorType", systemInfo.dwProcessorType);
      Format2(info, "AllocationGranularity", systemInfo.dwAllocationGranularity);
      Format1(info, "ProcessorLevel", systemInfo.wProcessorLevel);
      Format1(info, "ProcessorRevision", systemInfo.wProcessorRevision);
    }

    /// <summary>
    /// If the native call fails, nothing is appended, and the header written by the caller stands
    /// alone.
    /// </summary>
    private static unsafe void GetGlobalMemoryStatusEx(StringBuilder info)
    {
      MemoryStatusEx statusInfo = new MemoryStatusEx();

      statusInfo.dwLength = (uint) Marshal.SizeOf(statusInfo);

      bool success = (GlobalMemoryStatusEx(&statusInfo) != 0);

      if (!success)
        return;

      // dwLength is a uint, which converts implicitly to ulong but not to int, so the ulong
      // overload of Format1 is used.
      Format1(info, "Length", statusInfo.dwLength);
      // MemoryLoad is printed as a number followed by a percent sign, with no hex column.
      info.AppendFormat("    {0,-25} {1,20}%\n", "MemoryLoad", statusInfo.dwMemoryLoad);
      Format2(info, "TotalPhys", statusInfo.ullTotalPhys);
      Format2(info, "AvailPhys", statusInfo.ullAvailPhys);
      Format2(info, "TotalPageFile", statusInfo.ullTotalPageFile);
      Format2(info, "AvailPageFile", statusInfo.ullAvailPageFile);
      Format2(info, "TotalVirtual", statusInfo.ullTotalVirtual);
      Format2(info, "AvailVirtual", statusInfo.ullAvailVirtual);
      Format2(info, "AvailExtendedVirtual", statusInfo.ullAvailExtendedVirtual);
    }

    #endregion

    /// <summary>
    /// Get Info
    /// </summary>
    public static string Info
    {
      get
      {
        // A new report is built on every read, so repeated reads repeat the resource load and
        // identity lookups, and each read can throw FailException.
        System.Text.StringBuilder info = new System.Text.StringBuilder(4000);
        GetInfo(info);
        return info.ToString();
      }
    }

    #region get SystemInfo from the OS

    /// <summary>
    /// Writes the build-info text from the embedded resource first, then OS, CLR, user, path,
    /// configuration and admin lines. A missing resource or a failed lookup throws FailException
    /// before anything is written. Errors in the group and admin lookups are written into the text
    /// instead of being thrown.
    /// </summary>
    private static void GetInfo(StringBuilder sb)
    {
      //ResourceInfo
      System.Reflection.Assembly thisAssembly = System.Reflection.Assembly.GetExecutingAssembly();
      System.IO.Stream stream = null;

      try
      {
        stream = thisAssembly.GetManifestResourceStream("Zentevik.EvvaVex.Private.Base.Utilities.BuildInfo.txt");
      }
      catch (Exception e)
      {
        throw new FailException("No build info", e);
      }

      if (stream == null)
      {
        throw new FailException("No build info");
      }

      // A blank line separates this report from content already in the builder; from the Info
      // property the builder starts empty, so no blank line is added.
      if (sb.Length > 0)
      {
        sb.AppendLine();
      }

      // Disposing the reader also closes the resource stream.
      using (StreamReader tr = new StreamReader(stream))
      {
        sb.AppendLine(Read(tr));
      }

      string clsResourcePath = PlatformUtil.GetEnvironmentString(ResourceUtil.resourcePathEnvironmentVar);

      if (clsResourcePath == null)
      {
          // ReSharper disable RedundantAssignment
        clsResourcePath = "not defined.";
          // ReSharper restore RedundantAssignment
      }

      // Working set in bytes divided by 1048576 gives megabytes: 52428800 bytes shows as 50.00 MB.
      float ws = (Environment.WorkingSet / 1048576f); // megabyte
      string wss = String.Format("{0:F}", ws) + " MB";

      string lineSeparator = Environment.NewLine;
      string s = "";
      // Shows each character of the line separator as two hex digits, so "\r\n" becomes "0D0A".
      for (int i = 0; i < lineSeparator.Length; i++)
      {
        s += ToHex(lineSeparator[i], 2);
      }
      lineSeparator = s;
      sb.Append("OS version           : ").AppendLine(Environment.OSVersion.ToString());
      sb.Append("CLR version          : ").AppendLine(Environment.Version.ToString());
      sb.Append("Process bit-size     : ").Append(IntPtr.Size*8).AppendLine();
      sb.Append("(Logical) Processors : ").Append(PlatformUtil.GetEnvironmentString("NUMBER_OF_PROCESSORS")).AppendLine();
      sb.Append("User name            : ").AppendLine(Environment.UserName);
      sb.Append("User groups          :");
      // Declared outside the try so the admin checks below can reuse it. If GetCurrent throws, it
      // stays null, the admin checks are skipped and both flags print False.
      WindowsIdentity windowsIdentity = null;

      try
      {
        windowsIdentity = WindowsIdentity.GetCurrent();
        // Group SIDs are translated to account names. A failure partway through leaves the groups
        // already appended, followed by the exception text.
        foreach (IdentityReference identityReference in windowsIdentity.Groups.Translate(typeof(NTAccount)))
        {
          sb.Append(" [");
          sb.Append(identityReference.Value);
          sb.Append("]");
        }
      }
      catch (Exception exception2)
      {
        sb.Append(" Exception in getting Groups: " + exception2);
      }

      sb.AppendLine();

      sb.Append("Machine name         : ").AppendLine(Environment.MachineName);
      sb.Append("System directory     : ").AppendLine(Environment.SystemDirectory);
      sb.Append("User domain name     : ").AppendLine(Environment.UserDomainName);
      sb.Append("User interactive     : ").Append(Environment.UserInteractive).AppendLine();
      sb.Append("Working set          : ").AppendLine(wss);
      sb.Append("Time zone            : ").AppendLine(TimeZone.CurrentTimeZone.StandardName);
      sb.Append("Dir Separator        : ").Append(Path.DirectorySeparatorChar).AppendLine();
      sb.Append("Path separator       : ").Append(Path.PathSeparator).AppendLine();
      sb.Append("Line separator       : ").AppendLine(lineSeparator);
      sb.Append("Current dir          : ").AppendLine(Environment.CurrentDirectory);
      sb.Append("Install path         : ").Append("10.1.1.2").Append(" ").AppendLine(NativeConfiguration.InstallDir);
      sb.Append("Resource path        : ").Append("10.1.1.2").Append(" ").AppendLine(clsResourcePath);
      sb.Append("Assembly Info        : ").AppendLine(thisAssembly.FullName);
      sb.Append("Usage of GAC         : ").Append(thisAssembly.GlobalAssemblyCache).AppendLine();
      sb.Append("Usage of COM         : ").Append(!SystemConstants.ComDisabled).AppendLine();
      sb.Append("Release mode         : ").Append(ProjectConstants.Optimized).AppendLine();
      sb.Append("Test mode            : ").Append(SystemConstants.TestMode).AppendLine();
      sb.Append("Backdoors            : ").Append(SystemConstants.BackDoors).AppendLine();
      sb.Append("Check Public keys    : ").Append(SystemConstants.CheckPublicKeys).AppendLine();
      sb.Append("Check Licenses       : ").Append(SystemConstants.CheckLicenses).AppendLine();
      sb.Append("Anti-Debugging       : ").Append(SystemConstants.AntiDebugging).AppendLine();
      sb.Append("Resources from dll's : ").Append(SystemConstants.ResourcesFromDll).AppendLine();
      bool isLocalAdmin = false;
      bool isDomainAdmin = false;
      try
      {
        WindowsPrincipal windowsPrincipal = null;
        if (windowsIdentity != null)
          windowsPrincipal = new WindowsPrincipal(windowsIdentity);
        if (windowsPrincipal != null)
        {
          // Local admin means membership in the built-in Administrators group.
          SecurityIdentifier administratorsSid = new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null);
          if (administratorsSid != null)
            isLocalAdmin = windowsPrincipal.IsInRole(administratorsSid);
          SecurityIdentifier user = windowsIdentity.User;
          SecurityIdentifier domainSid = null;
          // AccountDomainSid is null when the user SID has no account-domain part, and then the
          // Domain Admins check is skipped and isDomainAdmin stays false.
          if (user != null)
            domainSid = user.AccountDomainSid;
          if (domainSid != null)
          {
            SecurityIdentifier domainAdminsSid = new SecurityIdentifier(WellKnownSidType.AccountDomainAdminsSid, domainSid);
            if (domainAdminsSid != null)
              isDomainAdmin = windowsPrincipal.IsInRole(domainAdminsSid);
          }
        }
      }
      catch (Exception exception)
      {
        sb.Append(" Exception in getting Admin info: " + exception);
      }
      sb.Append("Local Admin          : ").Append(isLocalAdmin).AppendLine();
      sb.Append("Domain Admin         : ").Append(isDomainAdmin).AppendLine();
      sb.Append("PATH                 : ").AppendLine(PlatformUtil.GetEnvironmentString("PATH"));
      sb.Append("EVVAVEX_PRODUCTVERSION: ").AppendLine(PlatformUtil.GetEnvironmentString("EVVAVEX_PRODUCTVERSION"));
      sb.Append("EVVAVEX_TITLE:        : ").AppendLine(PlatformUtil.GetEnvironmentString("EVVAVEX_TITLE"));
      sb.Append("Command line         : ").AppendLine(Environment.CommandLine);
      // A null process alias or name prints as <undefined>.
      sb.Append("Process Alias        : ").AppendLine(SystemConstants.ProcessAlias ?? "<undefined>");
      sb.Append("Process Name         : ").AppendLine(SystemConstants.ProcessName ?? "<undefined>");
    }

    #endregion

    /// <summary>
    /// Get environment Info
    /// </summary>
    public static string EnvInfo
    {
      get
      {
        // Writes one KEY=VALUE line per environment variable, in the dictionary's enumeration
        // order. Any exception returns its message instead of the list.
        string result = "";

        try
        {
          System.Collections.IDictionary envVars = Environment.GetEnvironmentVariables();
          System.Collections.IDictionaryEnumerator e = envVars.GetEnumerator();

          var info = new System.Text.StringBuilder(1024);

          while (e.MoveNext())
          {
            info.Append(e.Key);
            info.Append('=');
            info.Append(e.Value);
            info.AppendLine();
          }

          result = info.ToString();
        }
        catch (Exception e)
        {
          result = e.Message;
        }

        return result;
      }
    }

    /// <summary>
    /// Log Info
    /// </summary>
    public static void LogInfo()
    {
      // Reads a boolean setting that defaults to true when it is not configured; setting it to
      // false skips the log entry.
      if (Wall.RootGetBoolean("trigger_VMInfo", true))
      {
        string processName = ProcessDiagnostics.GetCurrentProcess().ProcessName;
        // Keeps the text after the last dot: "A.B.Host" becomes "Host". With no dot, LastIndexOf
        // returns -1 and the whole name is kept.
        processName = processName.Substring(processName.LastIndexOf('.') + 1);
        // Reading Info can throw FailException, which passes out of LogInfo.
        Log.LogInfoAlways(LogEvent.details, "Started process     : " + processName + "\n" + Info);
      }
    }

    /// <summary>
    /// Reads every line and ends each with Environment.NewLine, so the original line endings are
    /// normalised. An empty stream returns an empty string.
    /// </summary>
    private static string Read(System.IO.StreamReader @in)
    {
      string line;
      var sb = new System.Text.StringBuilder(1024);
      if ((line = @in.ReadLine()) != null)
      {
        do
        {
          sb.AppendLine(line);
        } while ((line = @in.ReadLine()) != null);
      }
      return sb.ToString();
    }



    private static string ToHex(int num, int size)
    {
      // Formats the value as uppercase hex padded to size digits with invariant culture: (13, 2)
      // gives "0D".
      return num.ToString("X" + size, System.Globalization.NumberFormatInfo.InvariantInfo);
    }
  }
}
