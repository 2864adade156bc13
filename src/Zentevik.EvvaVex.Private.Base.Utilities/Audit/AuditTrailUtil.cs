#region Log Events
#define LogAuditWarning
#define LogAuditNonRecoverableError
#endregion Log Events

namespace Zentevik.EvvaVex.Private.Base.Utilities.Audit
{
	using System;
	using System.IO;
	using System.Net;
	using System.Xml.Serialization;

	using Zentevik.EvvaVex.Private.Base.Utilities.Brokering;
	using Zentevik.EvvaVex.Private.Base.Utilities.DataAccess;
	using Zentevik.EvvaVex.Private.Base.Utilities.Logging;
	using Zentevik.EvvaVex.Private.Interfaces;
	using Zentevik.EvvaVex.Private.Interfaces.Config.Setting;
	using Zentevik.EvvaVex.Private.Interfaces.Dicom.Access;
	using Zentevik.EvvaVex.Private.Interfaces.Utilities;
	using Zentevik.EvvaVex.Public.Exceptions;
	using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
	using Zentevik.EvvaVex.Public.Interfaces.DataAccess.InformationModels;
	using Zentevik.EvvaVex.Public.Interfaces.DataAccess.Repository;
	using Zentevik.EvvaVex.Public.Interfaces.DeviceAccess;
	using Zentevik.EvvaVex.Public.Interfaces.Log;
	using Zentevik.EvvaVex.Public.Interfaces.Miscellaneous;

	/// <summary>
	/// class AuditTrailUtil
	/// </summary>
	public class AuditTrailUtil
	{
		/// <summary>
		/// Define the object action for Access
		/// </summary>
		public const string objectActionAccess = "Access";

		/// <summary>
		/// Define the object action for create
		/// </summary>
		public const string objectActionCreate = "Create";

		/// <summary>
		/// Define the object action for delete
		/// </summary>
		public const string objectActionDelete = "Delete";

		/// <summary>
		/// Define the object action for modification
		/// </summary>
		public const string objectActionModify = "Modify";

		/// <summary>
		/// The audit trail data dictionary.
		/// </summary>
		private static IDataDictionary auditTrailDictionary;

		/// <summary>
		/// The local host name.
		/// </summary>
		private static string localHostName;

		/// <summary>
		/// The configuration access layer.
		/// </summary>
		private static IConfigurationAccessLayer configAccess = null;

		/// <summary>
		/// The is server.
		/// </summary>
		private static bool isArchive = false;

		/// <summary>
		/// The is server initialized.
		/// </summary>
		private static bool isArchiveInitialised = false;

		/// <summary>
		/// The audit trail config.
		/// </summary>
		private static IDataObject auditTrailConfig = null;

		/// <summary>
		/// The audit trail enabled.
		/// </summary>
		private static bool auditTrailEnabled = false;

		/// <summary>
		/// The audit type BSD.
		/// </summary>
		private static bool auditTypeBSD = true;

		/// <summary>
		/// The array of tags used in Audit Info checks and edits.
		/// </summary>
		private static readonly uint[] auditInfoTags = new uint[] { 
			1048608u, 
			1048592u, 
			2097165u, 
			524368u, 
			4194899u, 
			Zentevik.EvvaVex.Public.InformationModels.Dicom.DICOMTags.SOP_CLASS_UID 
		};

		/// <summary>
		/// Gets LocalNodeHostName.
		/// </summary>
		public static string LocalNodeHostName
		{
			get
			{
				// This is cached only on success. If Dns.GetHostName throws, the warning is
				// logged, null is returned, and the next access tries again.
				if (localHostName == null)
				{
					try
					{
						localHostName = Dns.GetHostName();
					}
					catch (Exception ex)
					{
						Log.LogWarning(LogEvent.auditTrailUtil, "UnknownHostException received while getting the LocalHost from InetAddress " + ex.Message, ex);
					}
				}

				return localHostName;
			}
		}

		/// <summary>
		/// Gets a value indicating whether LocalNodeIsArchive.
		/// </summary>
		public static bool LocalNodeIsArchive
		{
			get
			{
				if (!isArchiveInitialised)
				{
					// The flag is set before the lookup, so the lookup runs at most once. If
					// GetBooleanValue fails, it logs and returns false, and that false stays
					// cached with no retry.
					isArchiveInitialised = true;

					isArchive = GetBooleanValue(805376050u);
				}

				return isArchive;
			}
		}

		/// <summary>
		/// Gets AuditTrailConfig.
		/// </summary>
		public static IDataObject AuditTrailConfig
		{
			get
			{
				if (auditTrailConfig == null)
				{
					// Passing true makes a configuration failure throw FailException to the
					// caller. While auditTrailConfig stays null, every access repeats the lookup.
					InitAuditTrailConfig(true);
				}

				return auditTrailConfig;
			}
		}

		/// <summary>
		/// Create an AuditTrail Component
		/// </summary>
		/// <returns>
		/// The Audit trail component
		/// </returns>
		public static IAuditTrail CreateAuditTrailComponent()
		{
			return (IAuditTrail)Factory.CreateInstance("AuditTrail");
		}

		/// <summary>
		/// Gets a value indicating whether IsAuditEnabled.
		/// </summary>
		public static bool IsAuditEnabled
		{
			get
			{
				if (auditTrailConfig == null)
				{
					// Passing false means a failed lookup is swallowed and the current flag values
					// are returned: enabled false and BSD true unless an earlier call set them.
					// The lookup is retried while auditTrailConfig is null.
					InitAuditTrailConfig(false);
				}

				return auditTrailEnabled;
			}
		}

		/// <summary>
		/// Gets a value indicating whether IsAuditTypeBSD.
		/// </summary>
		public static bool IsAuditTypeBSD
		{
			get
			{
				if (auditTrailConfig == null)
				{
					InitAuditTrailConfig(false);
				}

				return auditTypeBSD;
			}
		}

		/// <summary>
		///  Audits the given audit trail records with the given audit trail component.
		///  This method is to avoid distributed transactions between the database and the audit trail component data stores.
		///  The UE will commit the database transactions first and then call the audit method for audit trail data store. 
		/// </summary>
		/// <param name="auditTrailComponent">
		/// auditTrailComponent
		/// </param>
		/// <param name="auditRecords">
		/// auditRecords
		/// </param>
		public static void Audit(IAuditTrail auditTrailComponent, IDataObject[] auditRecords)
		{
			if (auditRecords != null && auditRecords.Length > 0)
			{
				for (int i = 0; i < auditRecords.Length; ++i)
				{
					// Each element must implement IDataObjectReadAccess or the cast throws. A
					// record that fails with one of the swallowed exceptions does not stop the
					// remaining records.
					Audit(auditTrailComponent, (IDataObjectReadAccess)auditRecords[i]);
				}
			}
		}

		/// <summary>
		///  Audits the given audit trail records with the given audit trail component.
		///  This method is to avoid distributed transactions between the database and the audit trail component data stores.
		///  The UE will commit the database transactions first and then call the audit method for audit trail data store. 
		/// </summary>
		/// <param name="auditTrailComponent">
		/// auditTrailComponent
		/// </param>
		/// <param name="auditRecord">
		/// auditRecord
		/// </param>
		public static void Audit(IAuditTrail auditTrailComponent, IDataObjectReadAccess auditRecord)
		{
			// A null component or record is ignored without logging. Only InConstraintException
			// and NotEnoughResourcesException are logged and swallowed; any other exception
			// reaches the caller.
			if (auditTrailComponent != null && auditRecord != null)
			{
				try
				{
					auditTrailComponent.Audit(auditRecord);
				}
				catch (InConstraintException e)
				{
					Log.LogWarning(LogEvent.auditTrailUtil, "InConstraintException caught while sending the Audit Trail Record: " + e.Message, e);
				}
				catch (NotEnoughResourcesException e)
				{
					Log.LogWarning(LogEvent.auditTrailUtil, "NotEnoughResourcesException caught while sending the Audit Trail Record: " + e.Message, e);
				}
			}
		}

		/// <summary>
		/// Create a data object to save into the audit trail
		/// </summary>
		/// <param name="objectType">
		/// objectType
		/// </param>
		/// <returns>
		/// The data object.
		/// </returns>
		public static IDataObject CreateAuditDataObject(string objectType)
		{
			if (auditTrailDictionary == null)
			{
				// The audit dictionary is fetched on first use and reused for all later data
				// objects.
				auditTrailDictionary = DAIDictionaryUtil.AuditDictionary;
			}

			IDataObject dataObject = DataItemsFactoryUtil.CreateDataObject(objectType, auditTrailDictionary, DataItemsFactoryUtil.DefaultContext);

			return dataObject;
		}

		/// <summary>
		/// Create a remoteNode DataObject. (Auditable)
		/// Auditable element is used to store remote nodes in the audit trail
		/// RemoteNode TYPE: CPD 3.2
		/// UE should not use any auditable types.
		/// <TYPE name="RemoteNodeType">
		/// <COMPOUND>
		///   <ITEM mult="false" name="IP-Address"  />
		///   <ITEM mult="false" name="Host-Name"  />
		///   <ITEM mult="false" name="AE-Title"  />
		/// </COMPOUND>
		/// </TYPE>
		/// </summary>
		/// <param name="configDataObject">
		/// configDataObject
		/// </param>
		/// <returns>
		/// RemoteNode IDataObject
		/// </returns>
		public static IDataObject CreateRemoteNodeObject(IDataObject configDataObject)
		{
			// Only the AE title goes through the tolerant GetStringValue, which yields null on a
			// missing attribute or SystemException. Host name and IP address are read through
			// DAIUtil directly.
			string aeTitle = GetStringValue(configDataObject, Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.DataAccess.AETitle.Value, null);
			string hostName = DAIUtil.GetStringValue(configDataObject, Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.DataAccess.HostName.Value);
			string ipAddress = DAIUtil.GetStringValue(configDataObject, Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.DataAccess.IPAddress.Value);
			return CreateRemoteNodeObject(aeTitle, ipAddress, hostName);
		}

		/// <summary>
		/// Create a remoteNode DataObject. (Auditable)
		/// Auditable element is used to store remote nodes in the audit trail
		/// RemoteNode TYPE: CPD 3.2
		/// UE should not use any auditable types.
		/// <TYPE name="RemoteNodeType">
		/// <COMPOUND>
		///   <ITEM mult="false" name="IP-Address"  />
		///   <ITEM mult="false" name="Host-Name"  />
		///   <ITEM mult="false" name="AE-Title"  />
		/// </COMPOUND>
		/// </TYPE>
		/// </summary>
		/// <param name="associateDescriptor">
		/// associateDescriptor
		/// </param>
		/// <returns>
		/// RemoteNode IDataObject
		/// </returns>
		public static IDataObject CreateRemoteNodeObject(IDICOMAssociateDescriptor associateDescriptor)
		{
			string aeTitle = associateDescriptor.CalledAETitle;
			string ipAddress = associateDescriptor.TCPIPAddressURL;
			string hostName = associateDescriptor.PeerHostName;
			return CreateRemoteNodeObject(aeTitle, ipAddress, hostName);
		}

		/// <summary>
		/// Create a remoteNode DataObject. (Auditable)
		/// Auditable element is used to store remote nodes in the audit trail
		/// RemoteNode TYPE: CPD 3.2
		/// UE should not use any auditable types.
		/// <TYPE name="RemoteNodeType">
		/// <COMPOUND>
		///   <ITEM mult="false" name="IP-Address"  />
		///   <ITEM mult="false" name="Host-Name"  />
		///   <ITEM mult="false" name="AE-Title"  />
		/// </COMPOUND>
		/// </TYPE>
		/// </summary>
		/// <param name="aeTitle">
		/// aeTitle
		/// </param>
		/// <param name="ipAddress">
		/// ipAddress
		/// </param>
		/// <param name="hostName">
		/// hostName
		/// </param>
		/// <returns>
		/// RemoteNode IDataObject
		/// </returns>
		public static IDataObject CreateRemoteNodeObject(string aeTitle, string ipAddress, string hostName)
		{
			IDataObject remoteNode = CreateAuditDataObject("RemoteNodeType");

			IDataObjectWriteAccess writeAccess = (IDataObjectWriteAccess)remoteNode;

			// The IP address is the one required field. Without it the method returns null, so
			// callers of every CreateRemoteNodeObject overload must handle a null result.
			if (ipAddress != null)
			{
				DataItemsFactoryUtil.SetIString(writeAccess, 805396483u, ipAddress);
			}
			else
			{
				Log.LogWarning(LogEvent.auditTrailUtil, "IPAddress of the Remote node is NULL. RemoteNodeObject cannot be created.");
				return null;
			}

			// The AE title and host name are optional, and a null value leaves the attribute
			// unset.
			if (aeTitle != null)
			{
				DataItemsFactoryUtil.SetIString(writeAccess, 805396481u, aeTitle);
			}

			if (hostName != null)
			{
				DataItemsFactoryUtil.SetIString(writeAccess, 805396482u, hostName);
			}

			return remoteNode;
		}

		/// <summary>
		/// Gets the specified attribute from the IDataObject.
		/// </summary>
		/// <param name="dataObject">
		/// dataObject
		/// </param>
		/// <param name="tag">
		/// tag
		/// </param>
		/// <param name="defaultValue">
		/// The default value.
		/// </param>
		/// <returns>
		/// String value from the data object.
		/// </returns>
		public static string GetStringValue(IDataObject dataObject, uint tag, string defaultValue)
		{
			// The default is returned when dataObject is null, the attribute is absent, its value
			// is null, or a SystemException occurs; that last case is logged.
			string attributeValue = defaultValue;
			try
			{
				if (dataObject != null && dataObject.HasAttribute(tag))
				{
					string value = DAIUtil.GetStringValue(dataObject, tag);
					if (value != null)
					{
						attributeValue = value;
					}
				}
			}
			catch (SystemException e)
			{
				string message = "Runtime Exception received while getting the value of the Attribute " + tag
					  + " Using the Default Value " + defaultValue + " " + e.Message;
				Log.LogWarning(LogEvent.auditTrailUtil, message, e);
			}

			return attributeValue;
		}

		/// <summary>
		/// Gets the specified attribute from the IDataObject
		/// using the specified dictionary.
		/// </summary>
		/// <param name="dataObject">
		/// dataObject
		/// </param>
		/// <param name="tag">
		/// tag
		/// </param>
		/// <param name="dictionary">
		/// dictionary
		/// </param>
		/// <param name="defaultValue">
		/// The default value.
		/// </param>
		/// <returns>
		/// Int value from the data object.
		/// </returns>
		public static int GetIntValue(IDataObject dataObject, uint tag, IDataDictionary dictionary, int defaultValue)
		{
			int attributeValue = defaultValue;
			try
			{
				// There is no null check here. A null dataObject raises NullReferenceException,
				// which the broader catch below turns into a logged warning and the default value.
				if (dataObject.HasAttribute(tag))
				{
					attributeValue = DAIUtil.GetIntegerValue(dataObject, dictionary, tag);
				}
			}
			catch (Exception e)
			{
				string message = "Runtime Exception received while getting the value of theAttribute " + tag
				 + " Using the Default Value " + defaultValue + " " + e.Message;
				Log.LogWarning(LogEvent.auditTrailUtil, message, e);
			}

			return attributeValue;
		}

		/// <summary>
		/// This method determines the object type to be used to audit import, export or
		/// storage commit actions
		/// </summary>
		/// <param name="objectType">
		/// objectType
		/// </param>
		/// <returns>
		/// The audit type
		/// </returns>
		public static string GetAuditObjectType(string objectType)
		{
			string retString = null;
			if (objectType != null)
			{
				// The first match wins, so the order of these checks matters. For example,
				// "NetworkExport" yields "BeginStoringInstancesObject". The checks are
				// case-sensitive, and a type matching none of them yields null.
				if (objectType.IndexOf("Network") != -1)
				{
					retString = "BeginStoringInstancesObject";
				}
				else if (objectType.IndexOf("Export") != -1)
				{
					retString = "ExportObject";
				}
				else if (objectType.IndexOf("Import") != -1)
				{
					retString = "ImportObject";
				}
			}

			return retString;
		}

		/// <summary>
		/// This method determines the media ID from the specified repository
		/// </summary>
		/// <param name="rep">
		/// rep
		/// </param>
		/// <returns>
		/// The media ID
		/// </returns>
		public static string GetMediaID(IDataRepository rep)
		{
			string label = null;
			if (rep != null)
			{
				IGetVolumeLabel volumeLabel = rep as IGetVolumeLabel;
				if (volumeLabel != null)
				{
					try
					{
						label = volumeLabel.VolumeLabel;
					}
					catch (IOException e)
					{
						Log.LogWarning(LogEvent.auditTrailUtil, "Unable to get volume label: " + e.Message, e);
						label = null;
					}
				}

				// The repository ID is used when the volume label is unavailable. That covers a
				// repository that is not IGetVolumeLabel, a label that threw IOException, or a
				// label that is null or empty. An empty repository ID is not used, so the result
				// may still be null.
				if (string.IsNullOrEmpty(label))
				{
					IConfiguration configuration = rep as IConfiguration;
					if (configuration != null)
					{
						string configLabel = DAIUtil.GetStringValue(configuration.ConfigurationData, Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.DataAccess.RepositoryID.Value);

						if (!string.IsNullOrEmpty(configLabel))
						{
							label = configLabel;
						}
					}
				}
			}

			return label;
		}

		/// <summary>
		/// This method returns the UE version of the media type based on the config object type
		/// </summary>
		/// <param name="configObject">
		/// configObject
		/// </param>
		/// <returns>
		/// Media type of the repository, or null for an unknown repository type
		/// </returns>
		public static string GetMediaType(IDataObject configObject)
		{
			string mediaType = null;
			// configObject and its Type must be non-null. Matching is exact and case-sensitive,
			// two repository types share "File", and an unrecognised type yields null.
			string type = configObject.Type;

			if (type.Equals("DICOMRemovableMediaRepository") ||
			 type.Equals("DICOMUSBRepository"))
			{
				mediaType = "Media";
			}
			else if (type.Equals("DICOMFileRepository"))
			{
				mediaType = "File";
			}
			else if (type.Equals("DICOMMODRepository"))
			{
				mediaType = "MOD";
			}
			else if (type.Equals("ACRNemaMODRepository"))
			{
				mediaType = "ACRNEMAMOD";
			}
			else if (type.Equals("ImageFileFormatRepository"))
			{
				mediaType = "File";
			}
			else if (type.Equals("DICOMNetworkRepository"))
			{
				mediaType = "Network";
			}

			return mediaType;
		}

		/// <summary>
		/// Local method to initialize the audit trail configuration.
		/// </summary>
		/// <param name="throwException">
		/// throwException
		/// </param>
		public static void InitAuditTrailConfig(bool throwException)
		{
			try
			{
				// This configuration access layer is created lazily and shared with
				// GetBooleanValue.
				if (configAccess == null)
				{
					configAccess = Factory.ConfigurationAccessLayer;
				}

				// This is assigned before the attributes are read, so a later failure can leave
				// auditTrailConfig set while the flags keep their previous values.
				auditTrailConfig = configAccess.LocalSystem;

				// Audit is enabled only when the attribute equals "TRUE" in any letter case. A
				// missing attribute falls back to "FALSE", so "true" enables it while "yes" or "1"
				// leave it off.
				auditTrailEnabled = string.Compare(GetStringValue(auditTrailConfig, 805376168u, "FALSE"), "TRUE", true, System.Globalization.CultureInfo.InvariantCulture) == 0;
				string auditType = GetStringValue(auditTrailConfig, 805377276u, "ATNA");
				// This is reset on every call so a reload cannot keep a stale value. Only an
				// exact, case-sensitive "ATNA" clears it: a missing attribute defaults to "ATNA"
				// and gives false, while "atna" or "BSD" give true.
				auditTypeBSD = true;

				if (string.Compare("ATNA", auditType, false, System.Globalization.CultureInfo.InvariantCulture) == 0)
				{
					auditTypeBSD = false;
				}
			}
			catch (NotPresentException e)
			{
				if (throwException)
				{
					string message = "Unable to get the configuration of System Object. Hence the Audit Trail Component Configuration can not be initialized. " + e.Message;

					Log.LogNonRecoverableError(LogEvent.auditTrailUtil, message, e);
					throw new FailException(message, e);
				}
			}
			catch (Exception e)
			{
				if (throwException)
				{
					string message = "Unable to get the configuration of System Object. Hence the Audit Trail Component Configuration can not be initialized. " + e.Message;

					Log.LogNonRecoverableError(LogEvent.auditTrailUtil, message, e);
					throw new FailException(message, e);
				}
			}
		}

		/// <summary>
		/// This method returns the boolean value of the attribute
		/// represented by the tag from the network respository of the local system
		/// </summary>
		/// <param name="tag">
		/// tag
		/// </param>
		/// <returns>
		/// The boolean value of the attribute
		/// </returns>
		private static bool GetBooleanValue(uint tag)
		{
			bool attributeValue = false;
			try
			{
				if (configAccess == null)
				{
					configAccess = Factory.ConfigurationAccessLayer;
				}

				IDataObject network = configAccess.LocalDICOMNetworkRepository;
				string stringValue = GetStringValue(network, tag, null);
				if (stringValue != null)
				{
					// A missing attribute leaves false. Any other value is true only if it equals
					// "TRUE" ignoring case.
					attributeValue = string.Compare(stringValue, "TRUE", true, System.Globalization.CultureInfo.InvariantCulture) == 0;
				}
			}
			catch (Exception e)
			{
				Log.LogWarning(LogEvent.auditTrailUtil, "Unable to get isArchive attribute " + e.Message, e);
			}

			return attributeValue;
		}

		/// <summary>
		/// Gets the array of tags used in Audit Info checks and edits.
		/// </summary>
		public static uint[] AuditInfoTags
		{
			get
			{
				// This returns the shared array itself, so an element written by a caller changes
				// it for every other caller.
				return auditInfoTags;
			}
		}
	}
}
