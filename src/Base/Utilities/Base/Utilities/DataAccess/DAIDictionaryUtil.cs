using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using Zentevik.EvvaVex.Private.Base.Utilities.BootStrapping;
using Zentevik.EvvaVex.Private.Base.Utilities.Config;
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;
using Zentevik.EvvaVex.Private.Interfaces.DataAccess.InformationModels;
using Zentevik.EvvaVex.Private.Interfaces.Utilities;
using Zentevik.EvvaVex.Private.InformationModels;
using Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.DataAccess;
using Zentevik.EvvaVex.Public.Exceptions;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.InformationModels;
using Zentevik.EvvaVex.Public.Interfaces.Miscellaneous;

namespace Zentevik.EvvaVex.Private.Base.Utilities.DataAccess
{
	/// <summary>
	/// Provide a DAI data dictionary util
	/// </summary>
	/// <remarks>
	/// TesKits.DAI needs this util (as it has no public dictionary definitions any more).
	/// Use rather the util as provided by the .NET version.
	/// </remarks>
	public static class DAIDictionaryUtil
	{
		/// <summary>
		/// Lazily built caches shared by all callers. The three dictionary fields are guarded by
		/// the lock on the type and reset only by OnCleanupCache.
		/// </summary>
		private static IPkgDataDictionaryFactory dataDictionaryFactory = null;
		private static IDataDictionary licenseManagerDictionary = null;
		private static IDataDictionary modalityWorkflowDictionary = null;
		private static IDataDictionary completeMultiDictionary = null;

		/// <summary>
		/// Key tags of the patient level
		/// </summary>
		public static readonly uint[] patientKeyTags = new uint[] {0x00100020, 0x00100010, 0x00100030};
		/// <summary>
		/// Key tags of the study level
		/// </summary>
		public static readonly uint[] studyKeyTags = new uint[] {0x0020000D};
		/// <summary>
		/// Key tags of the examination level
		/// </summary>
		public static readonly uint[] examinationKeyTags = new uint[] {0x2001116C};
		/// <summary>
		/// Key tags of the series level
		/// </summary>
		public static readonly uint[] seriesKeyTags = new uint[] {PIMConstants.SERIES_SeriesInstanceUIDTag};
		/// <summary>
		/// Key tags of the image level
		/// </summary>
		public static readonly uint[] imageKeyTags = new uint[] {0x00080018};

		/// <summary>
		/// The cache reset is wired up only in test mode. Otherwise the lazily built dictionaries
		/// stay for the life of the process once created.
		/// </summary>
		static DAIDictionaryUtil()
		{
			if (SystemConstants.TestMode)
			{
				GarbageCollector.CleanupCache += OnCleanupCache;
			}
		}

		#region Dictionaries

		/// <summary>
		/// Static PIIM dictionary 
		/// </summary>
		public static IDataDictionary PIIMDictionary
		{
			get {return Public.Base.Foundation.ToolKit.Dictionary.Dictionary.PIIMDictionary;}
		}

		/// <summary>
		/// Static DICOM dictionary 
		/// </summary>
		public static IDataDictionary DICOMDictionary
		{
			get {return Public.Base.Foundation.ToolKit.Dictionary.Dictionary.DICOMDictionary;}
		}

		/// <summary>
		/// Static config dictionary 
		/// </summary>
		public static IDataDictionary ConfigDictionary
		{
			get {return Public.Base.Foundation.ToolKit.Dictionary.Dictionary.ConfigDictionary;}
		}

		/// <summary>
		/// Static audit dictionary 
		/// </summary>
		public static IDataDictionary AuditDictionary
		{
			get {return Public.Base.Foundation.ToolKit.Dictionary.Dictionary.AuditDictionary;}
		}

		/// <summary>
		/// Static user dictionary 
		/// </summary>
		public static IDataDictionary UserInformationDictionary
		{
			get {return Public.Base.Foundation.ToolKit.Dictionary.Dictionary.UserInformationDictionary;}
		}

		/// <summary>
		/// Static PIM dictionary 
		/// </summary>
		public static IDataDictionary PIMDictionary
		{
			get {return Public.Base.Foundation.ToolKit.Dictionary.Dictionary.PIMDictionary;}
		}

		/// <summary>
		/// Static FSIM dictionary 
		/// </summary>
		public static IDataDictionary FSIMDictionary
		{
			get {return Public.Base.Foundation.ToolKit.Dictionary.Dictionary.FSIMDictionary;}
		}

		/// <summary>
		/// Static APIM dictionary 
		/// </summary>
		public static IDataDictionary ApimDictionary
		{
			get {return Public.Base.Foundation.ToolKit.Dictionary.Dictionary.ApimDictionary;}
		}

		/// <summary>
		/// Static AFIM dictionary 
		/// </summary>
		public static IDataDictionary AfimDictionary
		{
			get {return Public.Base.Foundation.ToolKit.Dictionary.Dictionary.AfimDictionary;}
		}

		/// <summary>
		/// Static License Manager Dictionary (DataSourceDescription)
		/// </summary>
		public static IDataDictionary LicenseManagerDictionary
		{
			get
			{
				// The outer check skips the lock once the dictionary exists. OnCleanupCache takes
				// the same lock, so a reset cannot interleave with the build. If
				// CreateDataDictionary throws, the field stays null and the next access tries
				// again.
				if (licenseManagerDictionary == null)
				{
					lock (typeof(DAIDictionaryUtil))
					{
						//double locking here because the inner null == is not an atomic operation
						if (licenseManagerDictionary == null)
						{
							licenseManagerDictionary = DataDictionaryFactory.CreateDataDictionary(null,
																								  @"InformationModels\LicenseManager\LMDataDictionaryIndex.apf",
																								  InfoModelResourceLocator.assembly);
						}
					}
				}

				return licenseManagerDictionary;
			}
		}

		/// <summary>
		/// Static DataHandling Dictionary (DataSourceDescription)
		/// </summary>
		public static IDataDictionary DataHandlingDictionary
		{
			get
			{
				return Public.Base.Foundation.ToolKit.Dictionary.Dictionary.DataHandlingDictionary;
			}
		}

		/// <summary>
		/// Static Modality Workflow dictionary 
		/// </summary>
		public static IDataDictionary ModalityWorkflowDictionary
		{
			get
			{
				// Same double-checked pattern and lock as LicenseManagerDictionary; a failed build
				// leaves the field null so the next access retries.
				if (modalityWorkflowDictionary == null)
				{
					lock (typeof(DAIDictionaryUtil))
					{
						//double locking here because the inner null == is not an atomic operation
						if (modalityWorkflowDictionary == null)
						{
							modalityWorkflowDictionary = DataDictionaryFactory.CreateDataDictionary(null,
																									@"InformationModels\ModalityWorkflow\MWProtocolDictionaryIndex.apf",
																									InfoModelResourceLocator.assembly);
						}
					}
				}

				return modalityWorkflowDictionary;
			}
		}

		/// <summary>
		/// Static export dictionary 
		/// </summary>
		public static IDataDictionary ExportDictionary
		{
			get { return Public.Base.Foundation.ToolKit.Dictionary.Dictionary.ExportDictionary; }
		}

		/// <summary>
		/// Static PIIM DICOM dictionary 
		/// </summary>
		public static IDataDictionary PIIMDICOMDictionary
		{
			get { return Public.Base.Foundation.ToolKit.Dictionary.Dictionary.PIIMDICOMDictionary; }
		}

		/// <summary>
		/// Static Complete Multi dictionary
		/// </summary>
		public static IDataDictionary PIMMultiDictionary
		{
			get { return Public.Base.Foundation.ToolKit.Dictionary.Dictionary.PIMMultiDictionary; }
		}

		/// <summary>
		/// Static Complete dictionary
		/// </summary>
		public static IDataDictionary CompleteMultiDictionary
		{
			get { return Public.Base.Foundation.ToolKit.Dictionary.Dictionary.CompleteMultiDictionary; }
		}

		/// <summary>
		/// Static CompleteMultiDictionary dictionary which comes from cache
		/// </summary>
		public static IDataDictionary CompleteMultiDictionaryFromCache
		{
			get
			{
				// Snapshots whatever CompleteMultiDictionary returns on first access. Later calls
				// keep returning that same instance until OnCleanupCache clears it, and that
				// cleanup is wired up only in test mode.
				if (completeMultiDictionary == null)
				{
					lock (typeof(DAIDictionaryUtil))
					{
						//double locking here because the inner null == is not an atomic operation
						if (completeMultiDictionary == null)
						{
							completeMultiDictionary = CompleteMultiDictionary;
						}
					}
				}

				return completeMultiDictionary;
			}
		}

		/// <summary>
		/// Clears the lazily built dictionaries under the same type lock the getters use, so the
		/// next access rebuilds them. Instances already handed out stay with their holders.
		/// </summary>
		private static void OnCleanupCache(object sender, EventArgs args)
		{
			lock (typeof(DAIDictionaryUtil))
			{
				licenseManagerDictionary = null;
				completeMultiDictionary = null;
				modalityWorkflowDictionary = null;
			}
		}
		/// <summary>
		/// Combines two dictionaries to generate a multi dataset dictionary.
		/// </summary>
		/// <param name="primaryDictionary">This dictionary is the prior dictionary to search</param>
		/// <param name="secondaryDictionary">This dictionary is the dictionary that is searched after the primary dictionary</param>
		/// <returns></returns>
		public static IDataDictionary CombineDictionaries(IDataDictionary primaryDictionary, IDataDictionary secondaryDictionary)
		{
			// A null on either side returns the other unchanged. Two nulls give null, and no multi
			// dictionary is built when only one is present.
			if (primaryDictionary == null)
			{
				return secondaryDictionary;
			}
			else if (secondaryDictionary == null)
			{
				return primaryDictionary;
			}

			IBroker broker = Zentevik.EvvaVex.Private.Base.Utilities.Brokering.Broker.GetBroker("DEFAULT");
			IMultiDataDictionary result = (IMultiDataDictionary) broker.CreateInstance("IMultiDataDictionary");
			// primaryDictionary goes in through Init and secondaryDictionary through
			// AddSecondaryDataDictionary. Swapping the arguments changes which one is searched
			// first. A new instance comes from the DEFAULT broker on every call.
			result.Init(primaryDictionary);
			result.AddSecondaryDataDictionary(secondaryDictionary);
			return result;
		}

		/// <summary>
		/// Checks the given object for the IGetDataDictionary interface and
		/// returns the DataDictionary if available. Null if no Dictionary is available.
		/// </summary>
		/// <param name="object_Renamed"></param>
		/// <returns></returns>
		public static IDataDictionary GetDictionary(object object_Renamed)
		{
			// A null argument fails the type test and yields null, as does any object not
			// implementing IGetDataDictionary.
			if (object_Renamed is IGetDataDictionary)
			{
				return (object_Renamed as IGetDataDictionary).Dictionary;
			}

			return null;
		}

		/// <summary>
		/// Reads a dictionary from  the search directories.
		/// If the filename is not of type .apf the .apf extension will be added to the file name.
		/// In case the file is not found in the search dirs the fallback assembly is checked.
		/// </summary>
		/// <param name="searchDir"></param>
		/// <param name="indexFileName"></param>
		/// <param name="fallback"></param>
		public static IDataDictionary ReadDataDictionary(string searchDir, string indexFileName,
														 Assembly fallback)
		{
			// A fresh factory is created on each call rather than reusing the cached
			// DataDictionaryFactory.
			IPkgDataDictionaryFactory factory = (IPkgDataDictionaryFactory) Zentevik.EvvaVex.Private.Base.Utilities.Brokering.Broker.CreateInstance("IDataDictionaryFactory",
																																					  "DEFAULT");

			// Case-insensitive suffix test: "Index.APF" is kept, "Index" becomes "Index.apf", and
			// "Index.apf.bak" becomes "Index.apf.bak.apf". A null file name throws
			// NullReferenceException here, after the factory has been created.
			if (!(indexFileName.EndsWith(".apf", StringComparison.InvariantCultureIgnoreCase)))
				{
					indexFileName += ".apf";
				}

			return factory.CreateDataDictionary(searchDir, indexFileName, fallback);
		}

		#endregion

		#region Object Type Definitions

		/// <summary>
		/// Get the dictionary object type definition for the given object type and dictionary.
		/// </summary>
		/// <param name="objectType">Name of the searched object type definition.</param>
		/// <param name="dictionary">Dictionary.</param>
		/// <returns>Returns the object type definition for the given name.
		/// Null in case that there is no entry in the dictionary.</returns>
		public static IDataObjectTypeDefinition GetObjectTypeDefinition(string objectType,
																		IDataDictionary dictionary)
		{
			// Either argument null gives null without touching the dictionary.
			if (objectType != null && dictionary != null)
			{
				return dictionary.GetObjectTypeDefinition(objectType);
			}
			return null;
		}

		/// <summary>
		/// Check if the object type is found in the dictionary. If the object type is not found a
		/// check for NestedObjectTypeDefinition is done. If a nested object type definition is found
		/// true is returned.
		/// In the case that neither an object type definition nor a nested object type definition
		/// is found the action performed can be parameterized.
		/// </summary>
		/// <param name="objectType">The object type to search for</param>
		/// <param name="dataDictionary">The dictionary to search the object type</param>
		/// <returns></returns>
		public static bool IsNestedObjectType(string objectType, IDataDictionary dataDictionary)
		{
			// An empty type name is treated like null, so both return false without a lookup.
			if  (objectType != null && objectType.Length == 0)
			{
				objectType = null;
			}
			bool isNestedObjectType = false;
			// FOREIGN in any casing, and types defined directly in the dictionary, are not nested
			// and return false. A dictionary that does not implement
			// IGetNestedObjectTypeDefinition also yields false with no error.
			if (dataDictionary != null
					&&  objectType != "FOREIGN"
					&& objectType != null
					&& (String.Compare(objectType, "FOREIGN",
										   true, CultureInfo.InvariantCulture) != 0)
					&& (!dataDictionary.HasObjectTypeDefinition(objectType)))
			{
				if (dataDictionary is IGetNestedObjectTypeDefinition)
				{
					if (!((IGetNestedObjectTypeDefinition) dataDictionary).HasNestedObjectTypeDefinition(objectType))
					{
						// A type unknown both as a definition and as a nested definition returns
						// false when supportForeignObjects is set. Otherwise it throws
						// FailException; the setting defaults to false.
						if (Wall.RootGetBoolean("supportForeignObjects", false))
						{
							objectType = null;
						}
						else
						{
							throw new FailException("The object type: " + objectType + " is unknown in dictionary: " +
													dataDictionary + ".");
						}
					}
					else
					{
						isNestedObjectType = true;
					}
				}
			}
			return isNestedObjectType;
		}

		/// <summary>
		/// Get topmost super type name
		/// </summary>
		/// <param name="objectType">objectType name</param>
		/// <param name="dictionary">dictionary contain objectType</param>
		/// <returns>the name of topmost super type</returns>
		public static string GetTopSuperObjectType(string objectType, IDataDictionary dictionary)
		{
			return Public.Base.Foundation.ToolKit.Dictionary.Dictionary.GetTopSuperObjectType(objectType, dictionary);
		}

		/// <summary>
		/// Get topmost super type name
		/// </summary>
		/// <param name="def">object type definition</param>
		/// <returns>the name of topmost super type</returns>
		public static IDataObjectTypeDefinition GetTopSuperObjectTypeDef(IDataObjectTypeDefinition def)
		{
			return Public.Base.Foundation.ToolKit.Dictionary.Dictionary.GetTopSuperObjectTypeDef(def);
		}

		/// <summary>
		/// is objectType1 "IsKindOf()" objectType2
		/// </summary>
		/// <param name="objectType1">a child objecttype</param>
		/// <param name="objectType2">a parent objecttype</param>
		/// <param name="dictionary">dictionary contain the two objecttypeDefinitions</param>
		/// <returns>true if objectType1 is child of objectType2</returns>
		public static bool ObjectTypeIsKindOf(string objectType1,string objectType2,IDataDictionary dictionary)
		{
			bool isKindOf = false;

			if(objectType1 != null && objectType2 != null && dictionary != null)
			{
				IDataObjectTypeDefinition oTypeDef = dictionary.GetObjectTypeDefinition(objectType1);
				// Walks the Super chain upward from objectType1, so a type is a kind of itself.
				// Names are compared with Equals, which is case-sensitive, unlike the
				// case-insensitive checks elsewhere in this class. An unknown objectType1 gives
				// false.
				while(oTypeDef != null && !isKindOf)
				{
					if(oTypeDef.Name.Equals(objectType2))
					{
						isKindOf = true;
					}else
					{
						oTypeDef = oTypeDef.Super;
					}
				}
			}

			return isKindOf;
		}

		#endregion 

		#region Attribute Definitions

		/// <summary>
		/// Get the dictionary attribute definition for the given tag and dictionary.
		/// </summary>
		/// <param name="tag">The searched tag.</param>
		/// <param name="dictionary">Dictionary.</param>
		/// <returns>Returns the attribute definition for the given tag.
		/// Null in case that there is no entry in the dictionary.</returns>
		public static IDataAttributeDefinition GetAttributeDefinition(uint tag,
																	  IDataDictionary dictionary)
		{
			if (dictionary != null)
			{
				return dictionary.get_AttributeDefinition(tag);
			}
			return null;
		}

		/// <summary>
		/// Get the dictionary attribute definition for the given tag and dictionary.
		/// </summary>
		/// <param name="columnName">The searched column name.</param>
		/// <param name="dictionary">Dictionary.</param>
		/// <param name="expensiveFallback">Do an expensive lookup if a dictionary entry
		/// could not be found.</param>
		/// <returns>Returns the attribute definition for the given tag.
		/// Null in case that there is no entry in the dictionary.</returns>
		public static IDataAttributeDefinition GetAttributeDefinition(string columnName, IDataDictionary dictionary,
																	  bool expensiveFallback)
		{
			return Public.Base.Foundation.ToolKit.Dictionary.Dictionary.GetAttributeDefinition(columnName, dictionary, expensiveFallback);
		}

		/// <summary>
		/// Search the attribute accroding to a the tag in the dictionary.
		/// This search includes the whole super hierarchy. The fist includig
		/// object type definition is returned.
		/// </summary>
		/// <param name="tag">Tag of the searched attribute.</param>
		/// <param name="dictionary">Dictionary.</param>
		/// <param name="startObjectType">Object Type where the search should begin.</param>
		/// <returns>Returns null if the search is not successuful.</returns>
		public static IDataObjectTypeDefinition SearchAttributeInHierarchy(uint tag, IDataDictionary dictionary,
																		   string startObjectType)
		{
			if (startObjectType == null || dictionary == null)
			{
				return null;
			}
			// Follows Parent links, not Super, starting at startObjectType. The first definition
			// carrying the tag is returned, so the closest level wins. An unknown start type
			// yields null.
			for (IDataObjectTypeDefinition objectTypeDefinition = dictionary.GetObjectTypeDefinition(startObjectType);
				 objectTypeDefinition != null;
				 objectTypeDefinition = objectTypeDefinition.Parent)
				{
					if (objectTypeDefinition.HasAttributeDefinition(tag))
						{
							return objectTypeDefinition;
						}
				}
			return null;
		}

		/// <summary>
		/// Search the attribute in a specified object type only (not in the whole
		/// hierarchy).
		/// </summary>
		/// <param name="tag">Tag of the searched attribute definition.</param>
		/// <param name="dictionary">Dictionary.</param>
		/// <param name="searchObjectType">ObjectTypeno where the search has to be performed.</param>
		/// <returns>Returns the first attribute definition.</returns>
		public static IDataObjectTypeDefinition SearchAttributeAtLevel(uint tag, IDataDictionary dictionary,
																	   string searchObjectType)
		{
			if (searchObjectType == null || dictionary == null)
			{
				return null;
			}
			IDataObjectTypeDefinition objectTypeDefinition = dictionary.GetObjectTypeDefinition(searchObjectType);
			if (objectTypeDefinition != null && objectTypeDefinition.HasAttributeDefinition(tag))
				{
					return objectTypeDefinition;
				}
			return null;
		}

		/// <summary>
		/// The AttributeDefinition for the given tag :=
		/// </summary>
		/// <param name="tag"></param>
		/// <param name="dataDictionary"></param>
		/// <returns></returns>
		public static IDataAttributeDefinition SearchAttributeDefinition(uint tag, IDataDictionary dataDictionary)
		{
			return Public.Base.Foundation.ToolKit.Dictionary.Dictionary.SearchAttributeDefinition(tag, dataDictionary);
		}

		/// <summary>
		/// Get a list of attributes from the dictionary. The attribute tags of the
		/// passed data object are used to lookup the dictionary.
		/// </summary>
		/// <param name="dataObject"></param>
		/// <param name="dictionary"></param>
		/// <returns></returns>
		public static IList SearchAttributeDefinitions(IDataObject dataObject, IDataDictionary dictionary)
		{
			IOrderedCollection attributes = Zentevik.EvvaVex.Private.Base.Utilities.Brokering.Factory.CreateIOrderedCollection();
			if (dataObject != null)
			{
				int numberOfAttributes = dataObject.NumberOfAttributes;
				// The allocated array is replaced by AttributeTags straight away. The loop still
				// runs to NumberOfAttributes, so AttributeTags must hold at least that many
				// entries.
				uint[] tags = new uint[numberOfAttributes];
				tags = dataObject.AttributeTags;
				for (int i = 0; i < numberOfAttributes; i++)
				{
					uint tag = tags[i];
					IDataAttributeDefinition attDef = SearchAttributeDefinition(tag, dictionary);
					// The first unknown tag aborts the whole call with NotPresentException, and no
					// partial list is returned. A null dataObject gives an empty collection.
					// Results follow the order of AttributeTags.
					if (attDef == null)
					{
						throw new NotPresentException("AttributeDefinition not found for " +
													  Tag.ToString(tag));
					}
					((IList) attributes).Add(attDef);
				}
			}
			return attributes;
		}

		/// <summary>
		/// Creates an instance of the ordered collection class
		/// containing all DataAttributeDefinitions that are assigned
		/// to the given DataObject including the parent data objects.
		/// 
		/// If a DataAttributeDefinition with the same tag is defined by
		/// a child or parent, the DataAttributeDefinition of the child
		/// will be returned.
		/// </summary>
		/// <param name="dataObject">DataObject object.</param>
		/// <param name="dictionary">Dictionary to look for the attribute definitions.</param>
		/// <returns>Ordered Collection of DataAttributeDefinition (IDataAttributeDefinition)
		/// containing all attributes of the given data object inclusive
		/// all attribute defintions of the parents.</returns>
		public static IList SearchAttributeDefinitionsInHierarchy(IDataObject dataObject, IDataDictionary dictionary)
		{
			IOrderedCollection attributes = Zentevik.EvvaVex.Private.Base.Utilities.Brokering.Factory.CreateIOrderedCollection();
			if (dataObject != null)
			{
				// Child definitions are resolved before the parent is visited, so an unknown tag
				// in the child throws before any ancestor is read.
				IList childAttributes = SearchAttributeDefinitions(dataObject, dictionary);
				try
				{
					// Only NotPresentException counts as having no parent. An object that is not
					// an IHierarchicalDataObject raises InvalidCastException out of this method.
					dataObject = ((IHierarchicalDataObject) dataObject).Parent;
				}
				catch (NotPresentException ex)
				{
					if (LogEvent.daiutil.IsOn)
					{
						Log.LogInfo(LogEvent.daiutil, "Parent DataObject is not present", ex);
					}
					dataObject = null;
				}
				if (dataObject != null)
				{
					IList parentAttributes = SearchAttributeDefinitionsInHierarchy(dataObject, dictionary);
					// The recursion puts the topmost ancestor's definitions first and this
					// object's last. Recursion depth equals the length of the parent chain.
					attributes.AddAll(parentAttributes);
				}
				attributes.AddAll(childAttributes);
			}
			return attributes;
		}

		/// <summary>
		/// Get the tag name form the dictionary. If the tag is not found, we do
		/// an expensive search for TDS attributes.
		/// </summary>
		/// <param name="tag">Tag.</param>
		/// <param name="dictionary">Dictionary.</param>
		/// <returns>Tag name or null if the tag is unknown..</returns>
		public static string GetTagName(uint tag, IDataDictionary dictionary)
		{
			// true enables the expensive TDS search when the tag is missing from the dictionary.
			return Public.Base.Foundation.ToolKit.Dictionary.Dictionary.GetTagName(tag, dictionary, true);
		}

		/// <summary>
		/// Get the tag name form the dictionary. If the tag is not found, null is
		/// returned. Use this function if an expensive search for a TDS tag is not
		/// desired.
		/// </summary>
		/// <param name="tag">Tag.</param>
		/// <param name="dictionary">Dictionary.</param>
		/// <returns>Tag name or null if the tag is unknown..</returns>
		public static string GetTagNameFromDictionary(uint tag, IDataDictionary dictionary)
		{
			// false restricts this to a plain dictionary lookup, giving null for an unknown tag.
			return Public.Base.Foundation.ToolKit.Dictionary.Dictionary.GetTagName(tag, dictionary, false);
		}

		#endregion

		/// <summary>
		/// Check if, for the passed objectType, there are still other subclasses
		/// </summary>
		/// <param name="theDictionary">Dictionary to check</param>
		/// <param name="objectType">objectType to search</param>
		/// <returns>true: no subclasses exist (leaf objectTypeDefintion)
		///          false: objectType definition unknown in dictionary or subclasses exist</returns>
		public static bool IsLeafObjectTypeDefinition(IDataDictionary theDictionary, string objectType)
		{
			// Unknown types, including a null name or null dictionary, report false, not true.
			IDataObjectTypeDefinition objectTypeDefinition = GetObjectTypeDefinition(objectType, theDictionary);
			if (objectTypeDefinition == null)
			{
				return false;
			}

			// is there a "manually" defined subclass
			IList children = objectTypeDefinition.Children;
			if ((children != null) && (children.Count > 0))
			{
				return false;
			}

			// maybe there are PIM classes existing but not declared as
			// subclasses (if new image classes are registered, the dictionary is not modified and repackaged)
			IList all = theDictionary.AllObjectTypeDefinitions;
			// Only direct subtypes are detected, with names compared case-insensitively. Every
			// definition is scanned, so cost grows with the dictionary size.
			int count = all.Count;
			for (int loopCount = 0; loopCount < count; loopCount++)
			{
				IDataObjectTypeDefinition aTypeDef = (IDataObjectTypeDefinition) all[loopCount];
				IDataObjectTypeDefinition superTypeDef = aTypeDef.Super;
				if ((superTypeDef != null)
				    && (String.Compare(superTypeDef.Name, objectType, true, CultureInfo.InvariantCulture) == 0))
				{
					// the superType of aTypeDef is objectType -> there are subclasses
					return false;
				}
			}

			// no subclasses detected, so it is a leaf
			return true;
		}

		/// <summary>
		/// Get the key attributes according to the (super)class
		/// </summary>
		/// <param name="dataDictionary">Dictionary to look for key tags.</param>
		/// <param name="baseObjectType">baseObjectType defines the key tags to be returned</param>
		/// <returns>a array of tags which uniquely identifies the object</returns>
		public static uint[] GetKeyTags(IDataDictionary dataDictionary, string baseObjectType)
		{
			/* The mapping of supertype to primary keys is only done by the Image class
			 * but the primary keys are defined for each supertype.
			 */
			uint[] keyTags;
			// Substring tests run from patient down to series and the first match wins, so a name
			// containing both PATIENT and STUDY gets the patient keys. Any name matching none of
			// them, unknown ones included, falls back to the image keys. A null baseObjectType
			// throws NullReferenceException.
			string objectype = baseObjectType.ToUpper(CultureInfo.InvariantCulture);
			if ((objectype).IndexOf("PATIENT") != -1)
			{
				keyTags = patientKeyTags;
			}
			else if ((objectype).IndexOf("STUDY") != -1)
			{
				keyTags = studyKeyTags;
			}
			else if ((objectype).IndexOf("EXAMINATION") != -1)
			{
				keyTags = examinationKeyTags;
			}
			else if ((objectype).IndexOf("SERIES") != -1)
			{
				keyTags = seriesKeyTags;
			}
			else
			{
				keyTags = imageKeyTags;
			}
			// The static arrays are returned without copying. readonly only fixes the field, so
			// writing into the result changes the keys for every caller.
			return keyTags;
		}

		/// <summary>
		/// Get the key attributes according to the (super)class
		/// </summary>
		/// <param name="dataObject">Data object to get the keys from.</param>
		/// <returns>a array of tags which uniquely identifies the data object, or null if the type has no key attributes</returns>
		public static uint[] GetKeyTags(IDataObject dataObject)
		{
			uint[] keyTags;
			// Tests run from the most specific level (Image) up to Patient, the reverse of the
			// string overload. An object that is a kind of several levels therefore gets the
			// lowest level's keys. A null dataObject throws NullReferenceException.
			if (dataObject.IsKindOfType("Image"))
			{
				keyTags = imageKeyTags;
			}
			else
			{
				if (dataObject.IsKindOfType("Series"))
				{
					keyTags = seriesKeyTags;
				}
				else
				{
					if (dataObject.IsKindOfType("Examination"))
					{
						keyTags = examinationKeyTags;
					}
					else
					{
						if (dataObject.IsKindOfType("Study"))
						{
							keyTags = studyKeyTags;
						}
						else
						{
							if (dataObject.IsKindOfType("Patient"))
							{
								keyTags = patientKeyTags;
							}
							else
							{
								// These non-image instance types share the image-level key tags. A
								// type not listed here and not a kind of the five levels gets
								// null, which callers must handle.
								if (dataObject.IsKindOfType("SRDocument")
								    || dataObject.IsKindOfType("PresentationState")
								    || dataObject.IsKindOfType("KOSDocument")
								    || dataObject.IsKindOfType("RawData")
								    || dataObject.IsKindOfType("EncapsulatedPDF")
								    || dataObject.IsKindOfType("EmbeddedDocument")
								    || dataObject.IsKindOfType("VolumeSet")
								    || dataObject.IsKindOfType("ECG")
								    || dataObject.IsKindOfType("RTDose")
								    || dataObject.IsKindOfType("RTPlan")
								    || dataObject.IsKindOfType("RTStructureSet")
								    || dataObject.IsKindOfType("SpatialRegistration")
								    || dataObject.IsKindOfType("EnhancedSpectroscopy")
								    || dataObject.IsKindOfType("MPPS"))
								{
									keyTags = imageKeyTags;
								}
								else
								{
									keyTags = null;
								}
							}
						}
					}
				}
			}
			return keyTags;
		}


		#region DICOM Value Representation table

		/// <summary>
		/// Get PMS value representation of a DICOM tag from the dictionary
		/// </summary>
		/// <param name="tag">tag.</param>
		/// <param name="dictionary">Dictionary.</param>
		/// <returns>The PMS representation or -1 (DV_TAG_IS_UNKNOWN)</returns>
		public static int GetPMSValueRepresentation(uint tag, IDataDictionary dictionary)
		{
			// -1 covers both a null dictionary and a tag absent from it.
			IDataAttributeDefinition attDef = GetAttributeDefinition(tag, dictionary);
			if (attDef != null)
			{
				return attDef.Representation;
			}
			return -1;
		}

		/// <summary>
		/// Get DICOM value representation of a DICOM tag from the dictionary
		/// </summary>
		/// <param name="tag">tag.</param>
		/// <param name="dictionary">Dictionary.</param>
		/// <returns>The DICOM VR as a integer, in case the attribute is not in the
		/// data dictionary -1 is return.</returns>
		public static int GetDICOMValueRepresentation(uint tag, IDataDictionary dictionary)
		{
			// As above, -1 covers a null dictionary and an unknown tag.
			IDataAttributeDefinition attDef = GetAttributeDefinition(tag, dictionary);
			if (attDef != null)
			{
				return attDef.DICOMRepresentation;
			}
			return -1;
		}

		#endregion

		/// <summary>
		/// Read only inside the type lock by the two lazy dictionary getters, so it is created at
		/// most once. OnCleanupCache does not clear it.
		/// </summary>
		private static IPkgDataDictionaryFactory DataDictionaryFactory
		{
			get
			{
				if (dataDictionaryFactory == null)
				{
					dataDictionaryFactory =
						(IPkgDataDictionaryFactory)
						Zentevik.EvvaVex.Private.Base.Utilities.Brokering.Broker.CreateInstance("IDataDictionaryFactory", "DEFAULT");
				}
				return dataDictionaryFactory;
			}
		}

	}
}
