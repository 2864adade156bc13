using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Zentevik.EvvaVex.Private.Base.Utilities.BootStrapping;
using Zentevik.EvvaVex.Private.Base.Utilities.Dicom;
using Zentevik.EvvaVex.Private.Base.Utilities.DataAccess;
using Zentevik.EvvaVex.Private.Interfaces.DataAccess.Repository;
using Zentevik.EvvaVex.Private.Interfaces.Dicom.Piim;
using Zentevik.EvvaVex.Private.Interfaces.Utilities;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Repository
{
  /// <summary>
  /// Helper methods for processing repository configurations.
  /// </summary>
  [Zentevik.EvvaVex.Private.Interfaces.Utilities.ControlledByTqt("This private class/interface will become public. Breaking changes need review by TQT.")]
  
public static class RepositoryUtil
    {


  /// <summary>
  /// DataHandling.treatMediaAsFile indicates whether to treat the media like a file or a CD/DVD. Default is false
  /// to treat the media as a CD/DVD.
  /// </summary>
  private static bool treatMediaAsFile = Wall.RootGetBoolean("DataHandling", "treatMediaAsFile", false);

  /// <summary>
  /// Pmw.treatFileAsNetwork indicates whether to treat a file as a network. Default is false, e.g., to not treat
  /// a file as a network.
  /// </summary>
  private static bool treatFileAsNetwork = Wall.RootGetBoolean("Pmw", "treatFileAsNetwork", false);

  /// <summary>
  /// The type of query supported/allowed
  /// </summary>
  private static readonly string[] supportsQueryTypes = new[]
  {
    "*"
        ,"Patient"
        ,"Study"
        ,"Examination"
        ,"Series"
        ,"Image"
        ,"Frame"
  };

  /// <summary>
  /// Object type comparer
  /// </summary>
  public static StringComparer ObjectTypeComparer => objectTypeComparer;

  /// <summary>
  /// Roid comparer
  /// </summary>
  public static StringComparer RoidComparer => roidComparer;

  /// <summary>
  /// Gets or sets whether a file repository is treated as a network repository.
  /// </summary>
  public static bool TreatFileAsNetwork
  {
    // Both flags are static and read from the wall once. Setting TreatFileAsNetwork changes the
    // speed for every caller in the process.
    get { return treatFileAsNetwork; }
    set { treatFileAsNetwork = value; }
  }

  /// <summary>
  /// Object type names are matched without regard to case or culture.
  /// </summary>
  private static readonly StringComparer objectTypeComparer = StringComparer.InvariantCultureIgnoreCase;

  /// <summary>
  /// ROIDs are matched ordinally and case-sensitively.
  /// </summary>
  private static readonly StringComparer roidComparer = StringComparer.Ordinal;

  /// <summary>
  /// Determines if the underlying data repository will be cheap to read from.
  /// </summary>
  /// <remarks>
  /// When cheap access is true, there is no need to attempt to determine the speed of the underlying repository. The speed of the
  /// underlying repository matters not are there is no access penalty to the underlying repository.
  /// </remarks>
  /// <param name="storableObject">The object.</param>
  /// <returns>True if cheap access, false otherwise.</returns>
  public static bool CheapAccessRepository(IStorableObject storableObject)
    {
      var result = true;
      // A null object, or a client without ICheapAccess, counts as cheap.
      if (storableObject != null)
      {
        var ca = storableObject.RepositoryClient as ICheapAccess;
        if (ca != null)
        {
          result = ca.FullAccessCheap;
        }
      }
      return result;
    }

  /// <summary>
  /// For a client, determines if the client allows deletion of the objects stored within it.
  /// </summary>
  /// <param name="repositoryClient">The repository client to query.</param>
  /// <returns>True if delete is allowed in this repository client, false otherwise.</returns>
  public static bool IsDeleteAllowed(this IRepositoryClient repositoryClient)
    {
      // A null client is not an IRepositoryClientAdministration, so it is reported as allowing
      // delete.
      var result = true;

      // get "RepositoryUsageSettings" from repositoryClient as IRepositoryClientAdministration
      // If it is null, then we can't tell what the setting is, so delete is allowed
      var administration = repositoryClient as IRepositoryClientAdministration;
      string deleteAllowed = null;
      if (administration != null)
      {
        deleteAllowed = administration.GetRepositoryUsageSettings(805377255u) as string;
      }
      else
      {
        return result;
      }

      // Check whether it is true/false.
      if (deleteAllowed != null)
        {
          // Any string other than "TRUE" in any case, e.g. "yes", means not allowed. A missing or
          // non-string setting keeps the default of true. The comparison uses the current culture.
          result = string.Compare(deleteAllowed, "TRUE", true) == 0;
        }
      
      return result;
    }

  /// <summary>
  /// For a client, determines if the client allows reading of the objects stored within it.
  /// </summary>
  /// <param name="repositoryClient">The repository client to query.</param>
  /// <returns>True if read is allowed in this repository client, false otherwise.</returns>
  public static bool IsReadAllowed(this IRepositoryClient repositoryClient)
    {
      bool result = true;

      // get "RepositoryUsageSettings" from repositoryClient as IRepositoryClientAdministration
      // If it is null, then we can't tell what the setting is, so read is allowed
      var administration = repositoryClient as IRepositoryClientAdministration;
      string readAllowed = null;
      if (administration != null)
      {
        readAllowed = administration.GetRepositoryUsageSettings(805376069u) as string;
      }
      else
      {
        return result;
      }
      
      // Check whether it is true/false.
      if (readAllowed != null)
        {
          result = string.Compare(readAllowed, "TRUE", true) == 0;
        }

      return result;
    }

  /// <summary>
  /// For a client, determines if the client is a transfer source (i.e. allows objects to be transferred from).
  /// </summary>
  /// <param name="repositoryClient">The repository client to query.</param>
  /// <returns>True if read is allowed in this repository client by the UI, false otherwise (the context's flag - queryRetrieve - will override).</returns>
  public static bool IsTransferSource(this IRepositoryClient repositoryClient)
    {
      var result = true;

      // get "RepositoryUsageSettings" from repositoryClient as IRepositoryClientAdministration
      // If it is null, then we can't tell what the setting is, so transferSource is allowed
      var administration = repositoryClient as IRepositoryClientAdministration;
      string transferSourceAllowed = null;
      if (administration != null)
      {
        transferSourceAllowed = administration.GetRepositoryUsageSettings(805377224u) as string;
      }
      else
      {
        return result;
      }

      // Check whether it is true/false.
      if (transferSourceAllowed != null)
        {
          result = string.Compare(transferSourceAllowed, "TRUE", true) == 0;
        }

      return result;
    }

  /// <summary>
  /// For a client, determines if the client is a transfer destination (i.e. allows objects to be transferred to it).
  /// </summary>
  /// <param name="repositoryClient">The repository client to query.</param>
  /// <returns>True if read is allowed in this repository client by the UI, false otherwise (the context's flag - store - will override).</returns>
  public static bool IsTransferDestination(this IRepositoryClient repositoryClient)
    {
      var result = true; // a config without access context means: no restrictions

      // DataRepository is preferred; the connection's configuration is used only when
      // DataRepository is not an IConfiguration. The client itself must not be null.
      var ca = repositoryClient.DataRepository as IConfiguration ?? (repositoryClient.RepositoryConnection as IConfiguration);
      if (ca != null)
      {
        var repositoryConfig = ca.ConfigurationData;
        result = IsTransferDestination(repositoryConfig);
      }

      return result;
    }

    /// <summary>
    /// For a repository, determines if the repository may be a transfer destination (i.e. allows objects to be transferred to it).
    /// This method does not require an existing RepositoryClient
    /// </summary>
    /// <param name="repositoryConfig">The repository data object to query.</param>
    /// <returns>True if read is allowed in this repository client by the UI, false otherwise (the context's flag - store - will override).</returns>
    public static bool IsTransferDestination(IDataObject repositoryConfig)
    {
      var result = true; // a config without access context means: no restrictions

      if (repositoryConfig != null)
      {
        var accessContext = repositoryConfig.GetDataObjectValue(805377230u);
        if (accessContext != null)
        {
          var tdValue = accessContext.GetStringValue(805377223u);
          // A missing or empty value keeps the default of true; any other text than "TRUE" (any
          // case) means not a destination.
          if (!string.IsNullOrEmpty(tdValue))
          {
            result = tdValue.Equals("TRUE", StringComparison.InvariantCultureIgnoreCase);
          }
        }

        // Same rule for Store: an access context that forbids transfer skips this check, and
        // otherwise at least one configured association must support Store.
        if (result && repositoryConfig.IsKindOfType("DICOMNetworkRepository"))
        {
          var dicomAssociationProperties = repositoryConfig.GetStringArrayValue(805376034u);
          if (dicomAssociationProperties != null && dicomAssociationProperties.Length > 0)
          {
            var sopConfigured = false;
            for (var i = 0; i < dicomAssociationProperties.Length && !sopConfigured; i++)
            {
              sopConfigured = AssociationContexts.IsSOPConfiguredForContext(dicomAssociationProperties[i], AssociationContextConstants.Store);
            }
            result = sopConfigured;
          }
        }
      }

      return result;
    }


  /// <summary>
    /// For a repository, determines if the repository supports query capability
    /// </summary>
    /// <param name="repositoryConfig">The repository data object to query.</param>
    public static bool SupportsQuery(IDataObject repositoryConfig)
    {
      var result = true; // a config without access context means: no restrictions
      IDataObject accessContext = null;
      IDataObject queryRetrieveContext = null;
      IDataObject queryRetrieveLevelContext = null;
      string queryRetrieveLevel = null;

      if (repositoryConfig != null)
      {
          accessContext = repositoryConfig.GetDataObjectValue(805377230u);
      }

      if (accessContext != null)
      {
        queryRetrieveContext = accessContext.GetDataObjectValue(805377231u);
      }

      if (queryRetrieveContext != null)
      {
        queryRetrieveLevelContext = queryRetrieveContext.GetDataObjectValue(805377232u);
      }

      if (queryRetrieveLevelContext != null)
      {
        // Once a query/retrieve level context exists, query support must be proven by a known
        // level; without that context no restriction applies.
        result = false;
        queryRetrieveLevel = queryRetrieveLevelContext.GetStringValue(805377228u);
      }

      // Only the text before the first comma is checked, e.g. "Study,Series" is accepted because
      // "Study" is in supportsQueryTypes. "*" accepts any level. An empty level string leaves the
      // result false once a level context exists.
      if (!string.IsNullOrEmpty(queryRetrieveLevel))
      {
        var querType = queryRetrieveLevel.Split(new[]
        {
          ','
        }, 2, StringSplitOptions.RemoveEmptyEntries);

        string firstToken = null;
        if (querType.Length > 0)
        {
          firstToken = querType[0];
        }

        if (!string.IsNullOrEmpty(firstToken))
        {
          for (var i = 0; i < supportsQueryTypes.Length && !result; i++)
          {
            result = string.Compare(supportsQueryTypes[i], firstToken, true, CultureInfo.InvariantCulture) == 0;
          }
        }
      }

      // For DICOM network repositories, at least one association property must be configured for
      // QueryRetrieve. This check can turn true into false, never the reverse, and an empty or
      // missing list leaves the result unchanged.
      if (result && repositoryConfig != null && repositoryConfig.IsKindOfType("DICOMNetworkRepository"))
      {
        var dicomAssociationProperties = repositoryConfig.GetStringArrayValue(805376034u);
        if (dicomAssociationProperties != null && dicomAssociationProperties.Length > 0)
        {
          var sopConfigured = false;
          for (var i = 0; i < dicomAssociationProperties.Length && !sopConfigured; i++)
          {
            sopConfigured = AssociationContexts.IsSOPConfiguredForContext(dicomAssociationProperties[i], AssociationContextConstants.QueryRetrieve);
          }
          result = sopConfigured;
        }
      }

      return result;
    }

  /// <summary>
  /// For a repository client, determines if the repository is viewing allowed.
  /// </summary>
  /// <param name="repositoryClient">The repository client to query.</param>
  /// <returns>True if read is allowed in this repository client by the UI, false otherwise (the context's flag will override).</returns>
  public static bool IsViewingAllowed(this IRepositoryClient repositoryClient)
    {
      bool result = true; // a config without access context means: no restrictions

      // get "RepositoryUsageSettings" from repositoryClient as IRepositoryClientAdministration
      // If it is null, then we can't tell what the setting is, so read is allowed
      var administration = repositoryClient as IRepositoryClientAdministration;
      string viewingAllowed = null;
      if (administration != null)
      {
        viewingAllowed = administration.GetRepositoryUsageSettings(805377225u) as string;
      }
      else
      {
        return result;
      }
        
            
      // Check whether it is true/false.
      if (viewingAllowed != null)
        {
        result = string.Compare(viewingAllowed, "TRUE", true) == 0;
        }

    
      return result;
    }


  /// <summary>
  /// For a repository client, determines if the repository supports update/insert/delete capability.
  /// </summary>
  /// <param name="repositoryClient">The repository client to query.</param>
  public static bool SupportsUpdate(this IRepositoryClient repositoryClient)
    {
      // By default, it is an update/insert/delete capable repository
      var result = true;
      // repositoryClient must not be null here, since its members are read before any check.
      var repositoryDef = repositoryClient.RepositoryDefinition;

      // The definition gives the default: only a DBRepository kind can update. A missing
      // definition counts as capable.
      if ((repositoryDef == null) || (repositoryDef.Definition == null))
      {
        // Not enough information on repository given, nothing as yet can be known
        result = true;
      }
      else
      {
        // a database repository is update/delete/insert-capable, all else is Not capable
        result = repositoryDef.Definition.IsKindOfType("DBRepository");
      }

      var administration = repositoryClient as IRepositoryClientAdministration;
      IDataObject accessKind = null;
      IDataObject updateAccessKind = null;
      if (administration != null)
      {
        accessKind = administration.GetRepositoryUsageSettings(805377231u) as IDataObject;
      }
      else
      {
        return result;
      }

      if (accessKind != null)
      {
        updateAccessKind = accessKind.GetDataObjectValue(805377232u);
      }

      // An explicit usage setting overrides the definition-based default in either direction, so a
      // non-database repository can be marked updatable and a database read-only.
      if (updateAccessKind != null)
      {
        var updateEnabled = updateAccessKind.GetStringValue(805377229u);
        if (updateEnabled != null)
        {
          result = string.Compare(updateEnabled, "TRUE", true) == 0;  // Override the possible stuff!!!
        }
      }
      return result;
    }

  /// <summary>
  /// For a repository client, determines if the repository supports notifications.
  /// </summary>
  /// <param name="repositoryClient">The repository client to query.</param>
  public static bool SupportsNotifications(this IRepositoryClient repositoryClient)
    {
      // GetRepositoryType returns Unknown for a null definition, so that case reports no
      // notification support; the client itself must not be null.
      var result = repositoryClient.RepositoryDefinition.GetRepositoryType();
      // a database repository is notification-capable, all else is Not capable
        return result == RepositoryType.Database;
    }

  /// <summary>
  /// Query a repository configuration definition.
  /// </summary>
  /// <param name="configDefinition">The configuration definition.</param>
  /// <returns>The repository type.</returns>
  public static RepositoryType GetRepositoryTypeFromConfig(IDataObject configDefinition)
    {
      var result = RepositoryType.Unknown;
      if (configDefinition != null)
      {
        result = DetermineType(configDefinition.Type, configDefinition);
      }
      return result;
    }

  /// <summary>
  /// Determines the type of the repository from the <paramref name="repositoryDefinition.Definition"/>.
  /// </summary>
  /// <remarks>
  /// Hard coded.
  /// </remarks>
  /// <param name="repositoryDefinition">The repository definition.</param>
  /// <returns>The type of the repository.</returns>
  public static RepositoryType GetRepositoryType(this IRepositoryDefinition repositoryDefinition)
    {
      var result = RepositoryType.Unknown;
      if (repositoryDefinition != null)
      {
        result = DetermineType(repositoryDefinition.RepositoryType, repositoryDefinition.Definition);
      }
      return result;
    }

    private static RepositoryType DetermineType(string repositoryType, IDataObject configDefinition)
    {
      var result = RepositoryType.Unknown;
      if (repositoryType != null)
      {
        // Matching is exact and case-sensitive; any other type name, including different casing,
        // yields Unknown.
        switch (repositoryType)
        {
          case "DBRepository":
          case "RelationalDBRepository":
            result = RepositoryType.Database;
            break;
          case "DICOMUSBRepository":
            result = RepositoryType.DicomFile;
            if (configDefinition != null)
            {
              var subPath = configDefinition.GetStringValue(805376036u);
              if (subPath != null)
              {
                var driveInfo = new DriveInfo(subPath);
                // Only a CD-ROM drive turns a USB repository into Media; every other drive, or a
                // missing sub path, keeps DicomFile.
                if (driveInfo.DriveType == DriveType.CDRom)
                {
                  result = RepositoryType.Media;
                  break;
                }
              }
            }
            break;
          case "DICOMRemovableMediaRepository":
          case "DICOMFileRepository":
            {
              var driveType = DriveType.Unknown;
              if (configDefinition != null)
              {
                var subPath = configDefinition.GetStringValue(805376036u);
                if (!string.IsNullOrEmpty(subPath))
                {

            // Matches a drive letter, optionally followed by a colon and a path, e.g. "D", "D:",
            // "D:\images" or "d:/x". For such paths only the first character is passed to
            // DriveInfo, so "D:\images" is looked up as drive "D".
            var regex = new Regex(@"^\s*[a-zA-Z](:([\\|/].*)?)?$");
                  
                  
                  if (regex.IsMatch(subPath))
                  {
                    try
                    {
                      var driveInfo = new DriveInfo(subPath.Substring(0,1));
                      driveType = driveInfo.DriveType;
                    }
                    catch
                    {
                      driveType = DriveType.Unknown;
                    }
                  }
                  else if (subPath.StartsWith(@"\\"))
                  {
                    driveType = DriveType.Network;
                  }
                }
              }
              // With DataHandling.treatMediaAsFile set, CD-ROM and removable drives are classified
              // as MagneticDisk instead of Media.
              if (!treatMediaAsFile)
              {
                if (driveType == DriveType.CDRom || driveType == DriveType.Removable)
                {
                  result = RepositoryType.Media;
                  break;
                }
              }
              result = RepositoryType.MagneticDisk;
              break;
            }
          case "DICOMMODRepository":
          case "ACRNemaMODRepository":
            result = RepositoryType.DicomMod;
            break;
          case "DICOMNetworkRepository":
          case "ClientWebDBRepository":
            result = RepositoryType.Network;
            break;
          default:
            break;
        }
      }
      return result;
    }

    /// <summary>
    /// Determines the type of the repository from a data object
    /// </summary>
    /// <param name="dataObject">an instance IData Object.</param>
    /// <returns>The type of the repository.</returns>
    public static RepositoryType GetRepositoryTypeFromData(IDataObject dataObject)
    {
      RepositoryType result;
      var storable = dataObject as IStorableObject;
      if ((storable == null) || (storable.RepositoryClient == null))
      {
        // An object without a repository client is treated as coming from a database, not as
        // Unknown. A client without a definition gives Unknown.
        result = RepositoryType.Database;
      }
      else
      {
        var repositoryDef = storable.RepositoryClient.RepositoryDefinition;
        result = repositoryDef != null ? repositoryDef.GetRepositoryType() : RepositoryType.Unknown;
      }

      return result;
    }
  
    /// <summary>
    /// Determines the speed of the repository from a data object.
    /// </summary>
    /// <remarks>
    /// If the object has not access contexts, the type is used instead to determine speed.
    /// </remarks>
    /// <param name="dataObject">The data object.</param>
    /// <returns>The speed of the repository.</returns>
        public static RepositorySpeed GetRepositorySpeedFromData(IDataObject dataObject)
    {
  var result = RepositorySpeed.Unknown;
          var storable = dataObject as IStorableObject;
          if (storable != null && storable.RepositoryClient != null)
          {
            var repositoryDef = storable.RepositoryClient.RepositoryDefinition;
            RepositoryType repositoryType = repositoryDef != null ? repositoryDef.GetRepositoryType() : RepositoryType.Unknown;
            // Order of precedence: the two configuration flags first, then ICheapAccess on the
            // data repository, then the speed from the definition, and finally Fast. For example,
            // MagneticDisk with Pmw.treatFileAsNetwork is Slow whatever the repository reports.
            if (repositoryType == RepositoryType.MagneticDisk && treatFileAsNetwork)
            {
              result = RepositorySpeed.Slow;
            }
            else if (repositoryType == RepositoryType.Media && treatMediaAsFile)
            {
              result = RepositorySpeed.Fast;
            }

            if (result == RepositorySpeed.Unknown)
            {
        // determine if the repository is cheap to access
        var db = storable.RepositoryClient.DataRepository as ICheapAccess;
        // Checks DataRepository here, while CheapAccessRepository checks the RepositoryClient
        // itself. Cheap full access gives Fast, full access allowed gives Medium, anything else
        // gives Slow.
        if (db != null)
        {
            if (db.FullAccessCheap)
              result =  RepositorySpeed.Fast;
            else if (db.FullAccessAllowed)
              result = RepositorySpeed.Medium;
            else
              result = RepositorySpeed.Slow;
        }
            }

        // determine the speed from the repository configuration
        if (result == RepositorySpeed.Unknown && repositoryDef != null)
        {
          var config = repositoryDef.Definition;
          result = GetRepositorySpeedFromConfig(config);
        }
      }

      // Objects that are not storable or have no repository client also end up Fast.
      if (result == RepositorySpeed.Unknown)
      {
        result = RepositorySpeed.Fast; // assume it's cheap
      }

      return result;
    }

    /// <summary>
    /// Determines the speed from a repository config object.
    /// </summary>
    /// <param name="config">The configuration object.</param>
    /// <returns>The speed of the repository.</returns>
    public static RepositorySpeed GetRepositorySpeedFromConfig(IDataObject config)
    {
      var result = RepositorySpeed.Unknown;
      RepositoryType repositoryType = GetRepositoryTypeFromConfig(config);
      if (repositoryType == RepositoryType.MagneticDisk && treatFileAsNetwork)
      {
        result = RepositorySpeed.Slow;
      }
      else if (repositoryType == RepositoryType.Media && treatMediaAsFile)
      {
        result = RepositorySpeed.Fast;
      }

      // An advertised speed in the access context overrides the speed derived from the type. It is
      // compared without regard to case, so "fast" and "FAST" both give Fast; any other text falls
      // through to the type-based speed.
      if (result == RepositorySpeed.Unknown)
      {

                // first determine the advertised speed

        IDataObject AccessContext = config?.GetDataObjectValue(805377230u);
        IDataObject AccessKind = AccessContext?.GetDataObjectValue(805377231u);
        string Speed = AccessKind?.GetStringValue(805377226u);
        if (Speed != null)
        {
          switch (Speed.ToUpperInvariant())
          {
            case "FAST": result = RepositorySpeed.Fast; break;
            case "MEDIUM": result = RepositorySpeed.Medium; break;
            case "SLOW": result = RepositorySpeed.Slow; break;
          }
        }
      }

      if (result == RepositorySpeed.Unknown)
      {
        // get the speed by type
        result = GetRepositorySpeed(repositoryType);
      }

      if (result == RepositorySpeed.Unknown)
      {
        result = RepositorySpeed.Fast; // assume it's cheap
      }
      return result;
    }


    /// <summary>
    /// Determine the expected speed of a RepositoryType.
    /// </summary>
    /// <remarks>
    /// RepositoryType to speed:
    /// <list type="bullet">
    /// <item>Unknown, Fast</item>
    /// <item>Database, Fast</item>
    /// <item>Network, Slow</item>
    /// <item>Media, Medium. If DataHandling.treatMediaAsFile, then Fast</item>
    /// <item>DicomMod, Medium</item>
    /// <item>MagneticDisk, Fast. If Pmw.treatFileAsNetwork, then Slow</item>
    /// <item>DicomFile, Medium</item>
    /// </list>
    /// </remarks>
    /// <param name="type">The type of the object.</param>
    /// <returns>The speed.</returns>
    public static RepositorySpeed GetRepositorySpeed(RepositoryType type)
    {
      var result = RepositorySpeed.Fast;
      switch (type)
      {
        case RepositoryType.Unknown:
          result = RepositorySpeed.Fast; // assume is cheap
          break;
        case RepositoryType.Database:
          result = RepositorySpeed.Fast;
          break;
        case RepositoryType.Media:
          if (treatMediaAsFile)
          {
          result = RepositorySpeed.Fast; // assume is cheap
          }
          else
          {
            result = RepositorySpeed.Medium;
          }
          break;
        case RepositoryType.DicomMod:
          result = RepositorySpeed.Medium;
          break;
        case RepositoryType.Network:
          result = RepositorySpeed.Slow;
          break;
        case RepositoryType.MagneticDisk:
          if (treatFileAsNetwork)
          {
            result = RepositorySpeed.Slow;
          }
          else
          {
            result = RepositorySpeed.Fast; // assume it's cheap
          }
          break;
        case RepositoryType.DicomFile:
          result = RepositorySpeed.Medium;
          break;
        default:
          break;
      }

      return result;
    }

    /// <summary>
    /// Determines if a repository of the given speed allows full access.
    /// </summary>
    /// <remarks>
    /// If modeFullAccessRequested, every speed except <see cref="RepositorySpeed.Slow"/> allows full access;
    /// otherwise only <see cref="RepositorySpeed.Fast"/> does.
    /// </remarks>
    /// <param name="speed">The repository speed.</param>
    /// <param name="modeFullAccessRequested">True if the requested mode is to have full access to the dataobject.</param>
    /// <returns>True if the repository is fully accessible.</returns>
    public static bool FullAccessibleRepository(RepositorySpeed speed, bool modeFullAccessRequested)
    {
      if (modeFullAccessRequested)
      {
        // For example, Medium allows full access only when full access is requested; Slow never
        // does.
        return speed != RepositorySpeed.Slow;
      }
      return speed == RepositorySpeed.Fast;
    }

    /// <summary>
    /// For the speed of a repository, determine the minimum level accessible of a dataobject.
    /// </summary>
    /// <remarks>
    /// <para>
    /// If the repository is fully accessible (see <see cref="FullAccessibleRepository"/>), then the minimum level is below instance.
    /// </para>
    /// <para>
    /// Otherwise the minimum level is <see cref="ObjectTypeLevel.Instances"/>.
    /// </para>
    /// </remarks>
    /// <param name="speed">The repository speed.</param>
    /// <param name="modeFullAccessRequested">True if the requested mode is to have full access to the dataobject.</param>
    /// <returns>The minimum accessible repository.</returns>
    public static ObjectTypeLevel GetLowestAccessiblePIIMLevel(RepositorySpeed speed, bool modeFullAccessRequested)
    {
      if (FullAccessibleRepository(speed, modeFullAccessRequested))
      {
        // Level values grow downward in the hierarchy, so Frame is the deepest level and allows
        // everything; otherwise access stops at Instances.
        return ObjectTypeLevel.Frame;
      }
      return ObjectTypeLevel.Instances;
    }

    /// <summary>
    /// For a speed, and a dataObject, determines if the dataobject is above the minimum level allowed.
    /// </summary>
    /// <param name="dataObject">The data object being queried.</param>
    /// <param name="speed">The speed of the repository.</param>
    /// <param name="modeFullAccessRequested">True if the requested mode is to have full access to the dataobject.</param>
    /// <returns>True if the dataobject is above the minimum level allowed.</returns>
    public static bool AboveLowestAccessiblePIIMLevel(IDataObject dataObject, RepositorySpeed speed, bool modeFullAccessRequested)
    {
      var level = GetLowestAccessiblePIIMLevel(speed, modeFullAccessRequested);
      var dataObjectLevel = GetObjectTypeLevel(dataObject);
      // A smaller level value is higher in the hierarchy, so this means strictly above the lowest
      // accessible level.
      return dataObjectLevel < level;
    }

    /// <summary>
    /// For a given speed, and a dataObject, determines if the dataObject is below the minimum level allowed.
    /// </summary>
    /// <param name="dataObject">The data object being queried.</param>
    /// <param name="speed">The speed of the repository.</param>
    /// <param name="modeFullAccessible"/>
    /// <returns>True if dataobject is below the minimum level.</returns>
    public static bool BelowLowestAccessiblePIIMLevel(IDataObject dataObject, RepositorySpeed speed, bool modeFullAccessible)
    {
      var level = GetLowestAccessiblePIIMLevel(speed, modeFullAccessible);
      var dataObjectLevel = GetObjectTypeLevel(dataObject);
      return dataObjectLevel > level;
    }

    /// <summary>
    /// Gets the object type level from a data object.
    /// </summary>
    /// <param name="dataObject">The data object.</param>
    /// <returns>The level</returns>
    public static ObjectTypeLevel GetObjectTypeLevel(IDataObject dataObject)
    {
      ObjectTypeLevel result;
      if (dataObject == null)
      {
          result = ObjectTypeLevel.None;
      }
      else
      {
        var storableObject = dataObject as IStorableObject;
        if (storableObject != null)
        {
          result = storableObject.ObjectTypeLevel;
        }
        else
        {
          // Non-storable objects get their level from their kind; a null object has level None.
          result = IsKindOfCache.DetermineObjectTypeLevel(dataObject);
        }
      }
      return result;
    }

    /// <summary>
    /// Ensures the access level is appropriate for the given data object.
    /// </summary>
    /// <param name="dataObject">The data object.</param>
    /// <param name="modeFullAccess">True if the requested mode is FullAccess to the dataobject.</param>
    /// <returns></returns>
    public static bool EnsureAccessLevel(ref IDataObject dataObject, bool modeFullAccess)
    {
      if (dataObject != null)
      {
        var speed = GetRepositorySpeedFromData(dataObject);
        var modeFullAccessible = FullAccessibleRepository(speed, modeFullAccess);
        // "below" uses the flag already resolved by FullAccessibleRepository, while "above" uses
        // the caller's requested mode. The walk up the hierarchy only starts when below is true
        // and above is false.
        var below = BelowLowestAccessiblePIIMLevel(dataObject, speed, modeFullAccessible);
        var above = AboveLowestAccessiblePIIMLevel(dataObject, speed, modeFullAccess);
        if (below && !above)
        {
          while (below)
          {
            // This cast throws InvalidCastException if the object is not an
            // IHierarchicalDataObject. The loop climbs one parent at a time until the object is no
            // longer below the lowest accessible level or there is no parent, so the ref argument
            // may end up null.
            dataObject = ((IHierarchicalDataObject)dataObject).Parent;
            if (dataObject == null)
            {
              break;
            }
            below = BelowLowestAccessiblePIIMLevel(dataObject, speed, modeFullAccessible);
          }
        }
      }
      // The result is always true; callers get the outcome through the ref parameter.
      return true;
    }

    /// <summary>
    /// For a speed, determine if the specified object type level is allowed.
    /// </summary>
    /// <param name="requestedLevel">The requested level.</param>
    /// <param name="speed">The repository speed.</param>
    /// <param name="modeFullAccessRequested">True if the requested mode is FullAccess to the dataobject.</param>
    /// <returns>True if access is allowed, false otherwise.</returns>
    public static bool IsAccessAllowed(ObjectTypeLevel requestedLevel, RepositorySpeed speed, bool modeFullAccessRequested)
    {
      var level = GetLowestAccessiblePIIMLevel(speed, modeFullAccessRequested);
      // Every level down to and including the lowest accessible one is allowed, e.g. Frame with
      // Medium speed only when full access is requested.
      var allowed = requestedLevel <= level;
      return allowed;
    }

    /// <summary>
    /// For a given speed of the repository connection, determines if an instance-level fast access is allowed.
    /// </summary>
    /// <param name="requestedLevel">The object type level to check.</param>
    /// <param name="dataObject">The data object being accessed.</param>
    /// <param name="modeFullAccessRequested">True to full access</param>
    /// <returns>True if instance access is allowed, false otherwise.</returns>
    public static bool IsAccessAllowed(ObjectTypeLevel requestedLevel, IDataObject dataObject, bool modeFullAccessRequested)
    {
      var result = false;
      // A null object is never allowed access.
      if (dataObject != null)
      {
        var speed = GetRepositorySpeedFromData(dataObject);
        result = IsAccessAllowed(requestedLevel, speed, modeFullAccessRequested);
      }
      return result;
    }

  /// <summary>
  /// Is copying allowed from a source to a destination.
  /// </summary>
  /// <param name="srcRepositoryType">Type of the source repository.</param>
  /// <param name="dstRepositoryType">Type of the destinatin repository.</param>
  /// <returns></returns>
  public static bool IsCopyAllowed(RepositoryType srcRepositoryType, RepositoryType dstRepositoryType)
    {
      // get the wall to see if it allows copy always
      var rootWall = Wall.RootGetWall("Pmw");
      // Pmw.AllowDataCopyAlways overrides the table below and is read on every call. Database and
      // MagneticDisk sources copy anywhere; Media, DicomMod and DicomFile only to Database or
      // MagneticDisk; Network only to Database; Unknown never.
      var result = Wall.GetBoolean(rootWall, "AllowDataCopyAlways", false);
      if (!result)
      {
        switch (srcRepositoryType)
        {
            case Interfaces.DataAccess.Repository.RepositoryType.Database:
          case Interfaces.DataAccess.Repository.RepositoryType.MagneticDisk:
            result = true;
            break;

          case Interfaces.DataAccess.Repository.RepositoryType.Media:
          case Interfaces.DataAccess.Repository.RepositoryType.DicomMod:
          case Interfaces.DataAccess.Repository.RepositoryType.DicomFile:
            result = dstRepositoryType == Interfaces.DataAccess.Repository.RepositoryType.Database || dstRepositoryType == Interfaces.DataAccess.Repository.RepositoryType.MagneticDisk;
            break;
          case Interfaces.DataAccess.Repository.RepositoryType.Network:
            result = (dstRepositoryType == Interfaces.DataAccess.Repository.RepositoryType.Database);
            break;
          default:
            break;
        }
      }
      return result;
    }
  

    /// <summary>
    /// Forces loading of an instance and below.
    /// </summary>
    /// <remarks>
    /// It is possible that a parent has child relationships loaded from the IOD content, however the child object is incomplete.
    /// This method explicitly causes the child to load below, which will update the child relationship with the proper, fully
    /// populated child object.
    /// </remarks>
    /// <param name="instance">The instance to load.</param>
    public static void ForceLoadBelowInstance(IDataObject instance)
    {
      var storable = instance as IStorableObject;
      if (storable == null)
      {
        return;
      }
      var parent = storable.Parent as IStorableObject;
      // Reloading applies only to an Instance directly under an Instances parent, served by a
      // native non-memory DICOM connection.
      if ((storable.ObjectTypeLevel == ObjectTypeLevel.Instance) && (parent != null) && (parent.ObjectTypeLevel == ObjectTypeLevel.Instances) && DicomBelowInstanceSpecialNeeded(storable))
      {
        var lazyProperty = storable.TryGetChildKeys;
        // A null key collection forces a load, but an empty one does not.
        if ((lazyProperty != null) && (lazyProperty.Count > 0))
        {
          IRepositoryCache cache = null;
          foreach (IStorableObjectKey key in lazyProperty)
          {
            if (cache == null)
            {
              // The cache of the first key's client is used for all keys.
              cache = key.RepositoryClient.RepositoryCache;
            }
            if (cache.GetCachedStorableObject(key.ROID) == null)
            {
              // one or more child was not cached! Load from source
              lazyProperty = null; // will cause a load
              break;
            }
          }
        }
        if (lazyProperty == null)
        {
          // Clearing the child keys before loading, with full access set, lets Load replace
          // incomplete children with fully populated ones. The cast throws if the object is not an
          // IViewMode.
          storable.ChildKeys = null;
          ((IViewMode)storable).ModeFullAccess = true;
          storable.Load();
        }
      }
    }

    /// <summary>
    /// Determines if the instance is served by a native DICOM repository connection that is not a memory repository.
    /// </summary>
    /// <param name="instance">The instance to load.</param>
    /// <returns>True if Dicom SCP.</returns>
    public static bool DicomBelowInstanceSpecialNeeded(IStorableObject instance)
    {
      var result = false;
      if (instance != null)
      {
        var client = instance.RepositoryClient;
        // All conditions must hold: a client, a connection that implements
        // IGetNativeRepositoryConnection, and a definition that is not a memory repository.
        result = client != null && client.RepositoryConnection != null && client.RepositoryConnection is IGetNativeRepositoryConnection && !MemoryRepositoryUtil.IsMemoryRepository(client.RepositoryDefinition);
      }
      return result;
    }
  }
}
