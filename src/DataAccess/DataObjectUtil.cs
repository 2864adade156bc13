using System;
using System.Collections;
using Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.DataAccess;
using Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.Dictionary;
using Zentevik.EvvaVex.Public.Exceptions;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.InformationModels;
using Zentevik.EvvaVex.Private.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Private.Interfaces.DataAccess.InformationModels;
using Zentevik.EvvaVex.Private.Base.Utilities.Brokering;
using Zentevik.EvvaVex.Private.Base.Utilities.Config;
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;

namespace Zentevik.EvvaVex.Private.Base.Utilities.DataAccess
{
	/// <summary>
	/// Class for selecting attributes from data objects.
	/// </summary>
	[CLSCompliant(false)]
	public static class DataObjectUtil
	{
		/// <summary>
		/// These are the mandatoriness codes returned by GetMandatoriness. MayBeNull treats every
		/// code other than Mandatory as nullable, including NotAllowed.
		/// </summary>
		private const int Mandatory = 0;
		private const int Type2 = 2;
		private const int NotAllowed = 4;
		/// <summary>
		/// This DICOMRepresentation value marks a sequence attribute. Sequences are always written
		/// with SQTypeId as their representation and this value as their DICOM representation.
		/// </summary>
		private const int SequenceDicomTypeCode = 17;
		/// <summary>
		/// These are compared against Representation, not DICOMRepresentation.
		/// </summary>
		private const int OBTypeId = 19;
		private const int SQTypeId = 20;

		/// <summary>Put input attributes on proper location in output attribute list.</summary>
		/// <param name="destination">
		/// Destination attribute list that will hold input data. Does not need to be an empty list.
		/// </param>
		/// <param name="initTypeTwoAttributes">
		/// Indicates whether or not to initialize missing elements of type 2 of attribute list that are not in the source.
		/// </param>
		/// <param name="initAllDefAttrNull">
		/// Indicates whether or not to initialize all attributes of attribute list for which no value is defined (initTypeTwoElements == true always includes type 2 elements).
		/// </param>
		/// <param name="source">Source attribute list to copy from.</param>
		/// <param name="maxRecursionLevel">maximum number of levels of sub-objects for which objects and sequence items must be added</param>
		/// <param name="broker">broker</param>
		/// <exception cref="FailException">Thrown when an object type definition is unknown.</exception>
		public static void FilterObject(IDataObject destination, IDataObject source, bool initTypeTwoAttributes,
			bool initAllDefAttrNull, int maxRecursionLevel, Broker broker)
		{
			// Defaults removeFromOriginal to false, so the source object is left unchanged.
			FilterObject( destination, source, initTypeTwoAttributes, initAllDefAttrNull, maxRecursionLevel, broker, false);
		}

		/// <summary>Put input attributes on proper location in output attribute list.</summary>
		/// <param name="destination">
		/// Destination attribute list that will hold input data. Does not need to be an empty list.
		/// </param>
		/// <param name="initTypeTwoAttributes">
		/// Indicates whether or not to initialize missing elements of type 2 of attribute list that are not in the source.
		/// </param>
		/// <param name="initAllDefAttrNull">
		/// Indicates whether or not to initialize all attributes of attribute list for which no value is defined (initTypeTwoElements == true always includes type 2 elements).
		/// </param>
		/// <param name="source">Source attribute list to copy from.</param>
		/// <param name="maxRecursionLevel">maximum number of levels of sub-objects for which objects and sequence items must be added</param>
		/// <param name="broker">broker</param>
		/// <param name="removeFromOriginal">remove from original</param>
		/// <exception cref="FailException">Thrown when an object type definition is unknown.</exception>
		public static void FilterObject(IDataObject destination, IDataObject source, bool initTypeTwoAttributes,
			bool initAllDefAttrNull, int maxRecursionLevel, Broker broker, bool removeFromOriginal)
		{
			// object in source may be present in standard and private part of dictionary
			IDataDictionary dictionary = ((IGetDataDictionary)destination).Dictionary;
			// The destination's type, not the source's, selects the definition and therefore which
			// attributes are copied.
			string objectType = destination.Type;
			IDataObjectTypeDefinition objectTypeDef = dictionary.GetObjectTypeDefinition(objectType);
			if (objectTypeDef == null)
			{
				// Only a dictionary that supports nested lookups gets a second try. If the type is
				// unknown there as well, FailException is thrown before anything is copied.
				if (dictionary is IGetNestedObjectTypeDefinition)
				{
					if (((IGetNestedObjectTypeDefinition)dictionary).HasNestedObjectTypeDefinition(objectType))
					{
						objectTypeDef = ((IGetNestedObjectTypeDefinition)dictionary).GetNestedObjectTypeDefinition(objectType);
					}
					else
					{
						throw new FailException("Object type " + objectType + " unknown in dictionary");
					}
				}
			}
			FilterObject(destination, source, objectTypeDef, dictionary,
					initTypeTwoAttributes, initAllDefAttrNull, maxRecursionLevel, broker,removeFromOriginal);
		}

		/// <summary>Put input attributes on proper location in output attribute list.</summary>
		/// <param name="destination">
		/// Destination attribute list that will hold input data. Does not need to be an empty list.
		/// </param>
		/// <param name="initAllDefAttrNull">
		/// Indicates whether or not to initialize all attributes of attribute list for which no value is defined.
		/// </param>
		/// <param name="source">Source attribute list to copy from.</param>
		/// <param name="maxRecursionLevel">maximum number of levels of sub-objects for which objects and sequence items must be added</param>
		/// <param name="broker">broker</param>
		/// <exception cref="FailException">Thrown when an object type definition is unknown.</exception>
		public static void FilterObject(IDataObject destination, IDataObject source, 
										bool initAllDefAttrNull, int maxRecursionLevel, Broker broker)
		{
			// initAllDefAttrNull is passed for both flags, so setting it also initializes missing
			// type 2 attributes.
			FilterObject( destination, source, initAllDefAttrNull, initAllDefAttrNull, maxRecursionLevel, broker,false);
		}

		/// <summary>Put input attributes on proper location in output attribute list.</summary>
		/// <remarks>
		/// IDataObject object needs to be allocated before the FilterObject method is called.
		/// First/root object must be initialized before the method is called.
		/// </remarks>
		/// <param name="destination">
		/// Destination attribute list that will hold input data. Does not need to be an empty list.
		/// </param>
		/// <param name="source">Source attribute list to copy from.</param>
		/// <param name="objectTypeDef">AttributeList type definition as defined in dictionary.</param>
		/// <param name="dictionary">dictionary.</param>
		/// <param name="initTypeTwoAttributes">
		/// Indicates whether or not to initialize missing elements of type 2 of attribute list that are not in the source.
		/// </param>
		/// <param name="initAllDefAttrNull">
		/// Indicates whether or not to initialize all attributes of attribute list for which no value is defined (initTypeTwoElements == true always includes type 2 elements).
		/// </param>
		/// <param name="maxRecursionLevel">maximum number of levels of sub-objects for which objects and sequence items must be added</param>
		/// <param name="broker">broker</param>
		/// <param name="removeFromOriginal">remove from original</param>
		public static void FilterObject(IDataObject destination, IDataObject source, 
			IDataObjectTypeDefinition objectTypeDef, IDataDictionary dictionary, bool initTypeTwoAttributes, bool initAllDefAttrNull, 
			int maxRecursionLevel, Broker broker, bool removeFromOriginal)
		{
			CopyAttributes(source, destination, objectTypeDef, dictionary, initTypeTwoAttributes, initAllDefAttrNull,
					maxRecursionLevel, broker, removeFromOriginal);
		}

		/// <summary>Copies all attributes to destination object.</summary>
		/// <param name="broker">broker</param>
		public static void CopyAttributes(IDataObject source, IDataObject destination,
			IDataObjectTypeDefinition objectTypeDef, IDataDictionary dictionary, bool initTypeTwoAttributes, bool initAllDefAttrNull, 
			int maxRecursionLevel, Broker broker)
		{
			CopyAttributes(source, destination, objectTypeDef, dictionary, initTypeTwoAttributes, initAllDefAttrNull,
					maxRecursionLevel, broker, false);
		}

		/// <summary>Copies all attributes to destination object.</summary>
		/// <param name="broker">broker</param>
		/// <param name="removeFromOriginal">remove from original</param>
		public static void CopyAttributes(IDataObject source, IDataObject destination,
			IDataObjectTypeDefinition objectTypeDef, IDataDictionary dictionary, bool initTypeTwoAttributes, bool initAllDefAttrNull, 
			int maxRecursionLevel, Broker broker, bool removeFromOriginal)
		{
			// ODL supplies all attributes of a specific object type sorted by tag
			IList all = objectTypeDef.AttributeDefinitions;
			// Attributes are visited in the order the definition lists them. A source attribute
			// that the definition does not list is never copied.
			int numberOfTags = all.Count;
			// The log text is built only when the event is on, to avoid string concatenation on
			// every call.
			if (LogEvent.internalEvent.IsOn) {
				LogInfo("Target object " + destination.Type + " (" + objectTypeDef.Name + ") has " + numberOfTags + " tags, Source object " + source.GetType() + " has " + source.NumberOfAttributes + " tags.");
			}
			if (LogEvent.details.IsOn) {
				LogInfo("Source object:" + SystemConstants.eol + source);
			}

			for (int i = 0; i < numberOfTags; i++)
			{
				IDataAttributeDefinition attributeDef = (IDataAttributeDefinition) all[i];
				uint tag = attributeDef.Tag;
				string tagName = null;
				// The dictionary entry is used here only for the name in log lines and may be
				// null.
				IDataAttributeDefinition tagDef = dictionary[tag];
				if (tagDef != null)
				{
					tagName = tagDef.Name;
				}
				bool hasAttribute = source.HasAttribute(tag);
				if (hasAttribute)
				{
					int vrTypeCode;
					int representation;
					// The VR is read before the null check so that a valueless attribute keeps the
					// source's stored VR rather than the definition's.
					AttributeInfoUtil.GetStoredVRInformation(source, tag, out vrTypeCode, out representation);
					if (source.GetAttributeValue(tag) == null)
					{
						if (LogEvent.details.IsOn) {
							LogDetails("No value for attribute " + Tag.ToString(tag) + " " + tagName);
						}
						// A mandatory attribute without a value is left out of the destination. It
						// also stays in the source even when removeFromOriginal is set.
						if (MayBeNull(objectTypeDef, tag))
						{
							((IDataObjectAttributeModify)destination).SetAttributeNoValue(tag, vrTypeCode, representation);
							if (removeFromOriginal)
							{
								((IDataObjectWriteAccess)source).RemoveTag(tag);
							}
						}
					}
					else
					{
						// CopyAttribute throws NotPresentException when the dictionary has no
						// entry for the tag, which aborts the remaining attributes.
						CopyAttribute((source), (destination), attributeDef,
									dictionary, initTypeTwoAttributes, initAllDefAttrNull, maxRecursionLevel, broker,removeFromOriginal);
					}
				}
				else
				{
					if (LogEvent.details.IsOn) {
						LogDetails("Attribute " + Tag.ToString(tag) + " " + tagName + " not found in source object");
					}
					int mandatoriness = objectTypeDef.GetMandatoriness(tag);
					// NotAllowed attributes are not logged as missing, but initAllDefAttrNull
					// below can still add them without a value.
					if ((mandatoriness != NotAllowed) && (LogEvent.internalEvent.IsOn))
					{
						// Mandatoriness is used as an array index, so every code GetMandatoriness
						// returns needs an entry in dataTypeStrings.
						Log.LogInfo(LogEvent.internalEvent, 
								"Type " + MandatorinessStrings.dataTypeStrings[mandatoriness]
								+ " attribute " + Tag.ToString(tag) + " " + tagName
								+ " missing");
					}
					// initTypeTwoAttributes alone adds only type 2 attributes.
					bool makeEmpty = (initTypeTwoAttributes && (mandatoriness == Type2));
					if (initAllDefAttrNull || makeEmpty)
					{
						// Missing sequences get an item only when initAllDefAttrNull is set. With
						// initTypeTwoAttributes alone they are added without a value.
						if (initAllDefAttrNull && (attributeDef.DICOMRepresentation == SequenceDicomTypeCode))
						{
							// A mandatory sequence is expanded even when the level is already 0,
							// so the level passed on can be negative. The nested
							// InitializeDataObject then adds its own sequences without items.
							if ((maxRecursionLevel > 0) || !MayBeNull(objectTypeDef, tag)) 
							{
								if (attributeDef.NestedObjectTypeDefinitions != null)
								{
									InitSequenceAttributeValue(tag, attributeDef, (IDataObjectAttributeModify)destination,
															dictionary, maxRecursionLevel-1, broker, initAllDefAttrNull);
									// Skips the no-value step below, which would otherwise
									// overwrite the sequence just created.
									continue;
								}
							}
						}
						// A mandatory attribute missing from the source is never added, whatever
						// the flags, so the destination can lack it.
						if (MayBeNull(objectTypeDef, tag)) 
						{
							if (LogEvent.details.IsOn) {
								LogDetails("Attribute " + Tag.ToString(tag) + " " + tagName + " added without value");
							}
							((IDataObjectAttributeModify)destination).SetAttributeNoValue(tag, attributeDef.Representation, attributeDef.DICOMRepresentation);
						}
					}
				}
			}
		}

		/// <summary>Filter specific attribute.</summary>
		/// <remarks>
		/// IDataObject object needs to be allocated before the FilterAttribute method is called.
		/// First/root object must be initialized before the method is called.
		/// </remarks>
		/// <param name="source">Source attribute list to copy from.</param>
		/// <param name="destination">
		/// Destination attribute list that will hold input data. Does not need to be an empty list.
		/// </param>
		/// <param name="attributeDef">Attribute definition</param>
		/// <param name="dictionary">dictionary.</param>
		/// <param name="initTypeTwoAttributes">
		/// Indicates whether or not to initialize missing elements of type 2 of attribute list that are not in the source.
		/// </param>
		/// <param name="initAllDefAttrNull">
		/// Indicates whether or not to initialize all attributes of attribute list for which no value is defined (initTypeTwoElements == true always includes type 2 elements).
		/// </param>
		/// <param name="maxRecursionLevel">maximum number of levels of sub-objects for which objects and sequence items must be added</param>
		/// <param name="broker">Broker</param>
		public static void CopyAttribute(IDataObject source, IDataObject destination,
			IDataAttributeDefinition attributeDef, IDataDictionary dictionary, bool initTypeTwoAttributes, bool initAllDefAttrNull, 
			int maxRecursionLevel, Broker broker)
		{
			CopyAttribute( source, destination, attributeDef, dictionary,
					initTypeTwoAttributes, initAllDefAttrNull, maxRecursionLevel, broker, false);
		}

		/// <summary>Filter specific attribute.</summary>
		/// <remarks>
		/// IDataObject object needs to be allocated before the FilterAttribute method is called.
		/// First/root object must be initialized before the method is called.
		/// </remarks>
		/// <param name="source">Source attribute list to copy from.</param>
		/// <param name="destination">
		/// Destination attribute list that will hold input data. Does not need to be an empty list.
		/// </param>
		/// <param name="attributeDef">Attribute definition</param>
		/// <param name="dictionary">dictionary.</param>
		/// <param name="initTypeTwoAttributes">
		/// Indicates whether or not to initialize missing elements of type 2 of attribute list that are not in the source.
		/// </param>
		/// <param name="initAllDefAttrNull">
		/// Indicates whether or not to initialize all attributes of attribute list for which no value is defined (initTypeTwoElements == true always includes type 2 elements).
		/// </param>
		/// <param name="maxRecursionLevel">maximum number of levels of sub-objects for which objects and sequence items must be added</param>
		/// <param name="broker">Broker</param>
		/// <param name="removeFromOriginal">remove from original</param>
		public static void CopyAttribute(IDataObject source, IDataObject destination,
			IDataAttributeDefinition attributeDef, IDataDictionary dictionary, bool initTypeTwoAttributes, bool initAllDefAttrNull, 
			int maxRecursionLevel, Broker broker, bool removeFromOriginal)
		{
			uint tag = attributeDef.Tag;

			IDataAttributeDefinition tagDef = dictionary[tag];
			if (LogEvent.details.IsOn) {
				int vr = -1;
				string tagName = null;
				if (tagDef != null)
				{
					vr = tagDef.DICOMRepresentation;
					tagName = tagDef.Name;
				}
				LogDetails("Copying attribute " + Tag.ToString(tag) 
								+ " " + VRStringUtil.DicomVrDefinitionString(vr) + " " + tagName);
				// Reading the nested definitions may throw FailException. Only this log line is
				// lost; the copy continues.
				try
				{
					int type = attributeDef.Representation;
					if ((type == OBTypeId) || (type == SQTypeId))
					{
						if (attributeDef.NestedObjectTypeDefinitions != null)
						{
							LogDetails("nested type(s): " + attributeDef.NestedObjectTypeDefinitions.Count);
						}
					}
				}
				catch(FailException)
				{
				}
			}
			// The check comes after the logging, so the attempted tag is logged before
			// NotPresentException is thrown.
			if (tagDef == null) 
			{
				throw new NotPresentException("AttributeDefinition not found for " + Tag.ToString(tag));
			}
			// Whether the attribute is a sequence is decided by the dictionary entry for the tag,
			// not by attributeDef.
			if (tagDef.DICOMRepresentation == SequenceDicomTypeCode)
			{
				IList nestedTypes = attributeDef.NestedObjectTypeDefinitions;
				// A sequence without nested types is skipped: nothing is written to the
				// destination, and the source keeps the tag even with removeFromOriginal.
				if ((nestedTypes != null) && (nestedTypes.Count > 0))
				{
					// The value must be an IDataObjectArray; any other value type fails this cast.
					IDataObjectArray attrValue = (IDataObjectArray)source.GetAttributeValue(tag);
					// filterSequence is null when no item matched a nested type, and is passed on
					// to SetDataObject as is.
					IDataObject[] filterSequence = FilterSequence(attrValue, nestedTypes, dictionary, initTypeTwoAttributes, initAllDefAttrNull,
						maxRecursionLevel, broker, removeFromOriginal);
					((IDataObjectWriteAccess)destination).SetDataObject(tag, SQTypeId, SequenceDicomTypeCode, filterSequence);
					// The tag is removed from the source only after the destination holds the
					// result.
					if (removeFromOriginal)
					{
						((IDataObjectWriteAccess)source).RemoveTag(tag);
					}
				}
				else
				{
					Log.LogWarning(LogEvent.internalEvent,
						"Missing  nested type " + nestedTypes + " for tag " + Tag.ToString(tag) + "; ignored");
					return;
				}
			}
			else
			{
				DataItemsFactoryUtil.CopyAttribute(source as IDataObjectReadAccess, destination as IDataObjectWriteAccess, tag);
				if (removeFromOriginal)
				{
					((IDataObjectWriteAccess)source).RemoveTag(tag);
				}
			}
		}

		/// <summary>
		/// FilterSequence - filter the sequence
		/// </summary>
		internal static IDataObject[] FilterSequence(IDataObjectArray attrValue, IList nestedTypes,
											IDataDictionary dictionary, bool initTypeTwoAttributes, bool initAllDefAttrNull, 
											int maxRecursionLevel, Broker broker, bool removeFromOriginal)
		{
			int numberOfElem = attrValue.NrOfElements;
			// The result array is allocated only on the first kept item, so it stays null when
			// none is kept. It is then trimmed to the kept count. For example, 5 items of which 3
			// match give a 3-element array in source order.
			IDataObject[] retvalue = null;
			int kept = 0;
			for (int i = 0; i < numberOfElem; i++)
			{
				IDataObject o = attrValue[ i ];
				IDataObjectTypeDefinition t = null;
				if (o != null)
				{
					// With a single nested type, an item typed "Foreign" is also accepted and
					// filtered as that type. Matching ignores case.
					if (nestedTypes.Count == 1)
					{
						if (o.Type.Equals(((IDataObjectTypeDefinition)nestedTypes[0]).Name, StringComparison.InvariantCultureIgnoreCase)
							|| o.Type.Equals("Foreign", StringComparison.InvariantCultureIgnoreCase))
						{
							t = (IDataObjectTypeDefinition)nestedTypes[0];
						}
					}
					else
					{
						// With several nested types, the first name that matches wins and
						// "Foreign" is not accepted.
						for (int j = 0; j < nestedTypes.Count; j++)
						{
							IDataObjectTypeDefinition odl = (IDataObjectTypeDefinition)nestedTypes[j];;
							if (LogEvent.internalEvent.IsOn) {
								LogInfo("filterSequenceValue " + odl.Name);
							}
							if (o.Type.Equals(odl.Name, StringComparison.InvariantCultureIgnoreCase))
							{
								t = odl;
								break;
							}
						}
					}
					// Null items and items of no listed type are dropped without any log entry.
					if (t == null)
					{
						continue;
					}

					IDataObject seqV = DataItemsFactoryUtil.CreateIDataObject(broker);
					((IPkgDataObject)seqV).Init(t.Name, dictionary);
					// maxRecursionLevel is passed on unchanged, so copying follows the full depth
					// of the source data. The level only limits the creation of missing sequences.
					FilterObject(seqV, o, t, dictionary, initTypeTwoAttributes, initAllDefAttrNull,
							maxRecursionLevel, broker, removeFromOriginal);
					if (retvalue == null)
					{
						retvalue = new IDataObject[numberOfElem];
					}
					retvalue[kept++] = seqV;
				}
			}
			if (retvalue != null)
			{
				Array.Resize(ref retvalue, kept);
			}
			return retvalue;
		}

		/// <summary>
		/// Method to filter sequence given its type.
		/// </summary>
		/// <param name="objectTypeDef">objectTypeDef</param>
		/// <param name="attrValue">attrValue</param>
		/// <param name="dictionary">dictionary</param>
		/// <param name="initTypeTwoAttributes">initTypeTwoAttributes</param>
		/// <param name="initAllDefAttrNull">initAllDefAttrNull</param>
		/// <param name="maxRecursionLevel">maxRecursionLevel</param>
		/// <param name="broker">Broker</param>
		/// <param name="removeFromOriginal">remove from original</param>
		internal static IDataObject[] FilterSequenceValue(IDataObjectTypeDefinition objectTypeDef, IDataObjectArray attrValue, 
													IDataDictionary dictionary, bool initTypeTwoAttributes, bool initAllDefAttrNull, 
													int maxRecursionLevel, Broker broker, bool removeFromOriginal)
		{
			int nrOfElem = attrValue.NrOfElements;
			// Unlike FilterSequence, every item is kept at its own index and is filtered as the
			// one given type, without any type matching.
			IDataObject[] seqV = new IDataObject[ nrOfElem ];
			if (LogEvent.internalEvent.IsOn) {
				LogInfo("filterSequenceValue " + objectTypeDef.Name);
			}
			for (int i = 0; i < seqV.Length; i++)
			{
				IDataObject dob1 = attrValue[ i ];
				IDataObject dob = DataItemsFactoryUtil.CreateIDataObject(broker);
				((IPkgDataObject)dob).Init(objectTypeDef.Name, dictionary);
				FilterObject(dob, dob1, objectTypeDef, dictionary,
					initTypeTwoAttributes, initAllDefAttrNull, maxRecursionLevel, broker, removeFromOriginal);
				seqV[i] = dob;
			}
			return seqV;
		}

		/// <summary>
		/// InitializeDataObject - initialize data object with attributes with defined values or without
		/// </summary>
		public static void InitializeDataObject(IPkgDataObject dataObject, IDataObjectTypeDefinition objectTypeDef,
			IDataDictionary dictionary, int maxRecursionLevel, Broker broker, bool initAllAttributes)
		{
			string objectTypeName = objectTypeDef.Name;
			try
			{
				// Any FailException from Init is taken to mean the object is already initialized,
				// and the existing object is filled in place.
				dataObject.Init(objectTypeName, dictionary);
			}
			catch (FailException e)
			{
				if (LogEvent.details.IsOn)
				{
					Log.LogInfo(LogEvent.details, "DataObject.InitializeDataObject(): " + objectTypeName + " already initialized", e);
				}
			}

			if (LogEvent.details.IsOn) {
				Log.LogInfo(LogEvent.details, "DataObject.InitializeDataObject(" + ((IDataObject)dataObject).Type + ", recursion level = " + maxRecursionLevel + "):" + SystemConstants.eol + dataObject);	
			}
			// Declared outside the try so that the catch can report the tag being processed. It is
			// 0 if the failure happens before the first tag.
			uint tag = 0;
			try
			{
				IList all = objectTypeDef.AttributeDefinitions;
				int numberOfTags = all.Count;
				for (int i = 0; i < numberOfTags; i++)
				{
					IDataAttributeDefinition attributeDef = (IDataAttributeDefinition) all[i];
					tag = attributeDef.Tag;
					IDataAttributeDefinition tagDef = dictionary[tag];
					if (tagDef == null)
					{
						Log.LogWarning(LogEvent.internalEvent, "AttributeDefinition not found: " + Tag.ToString(tag));
						// The first tag missing from the dictionary stops the loop, so later
						// attributes are not initialized.
						break;
					}
					int representation = tagDef.DICOMRepresentation; // [0008,1115] can contain objectType [ Series ] while DICOMRepresentation = SQ
					// if DICOM representation is SQ, attributeDef contains NestedObjectTypeDefinitions
					// SQ element required
					if (representation == SequenceDicomTypeCode &&
						attributeDef.NestedObjectTypeDefinitions != null && maxRecursionLevel > 0) 
					{
						// Each sequence level uses one unit of maxRecursionLevel. At 0 the
						// sequence falls through to the else branch and is added without a value
						// if that is allowed.
						InitSequenceAttributeValue(tag, attributeDef, (IDataObjectAttributeModify)dataObject,
							dictionary, maxRecursionLevel-1, broker, initAllAttributes);
					}
					else
					{
						// A mandatory attribute gets a no-value entry only when initAllAttributes
						// is set.
						bool performInit = initAllAttributes || MayBeNull(objectTypeDef, tag);
						if (performInit)
						{
							((IDataObjectAttributeModify)dataObject).SetAttributeNoValue(tag, attributeDef.Representation, attributeDef.DICOMRepresentation);
						}
					}
				}
			}
			catch (FailException fe)
			{
				// The exception is logged and swallowed, so the caller gets a partly initialized
				// object.
				Log.LogWarning(
					LogEvent.internalEvent,
					SystemConstants.eol + "Object type " + objectTypeName + " " + Tag.ToString(tag) + ": " + fe.Message + " - ignored",
					fe);
			}
			catch (NotPresentException ne)
			{
				Log.LogWarning(
					LogEvent.internalEvent,
					SystemConstants.eol + "Object type " + objectTypeName + " not present in dictionary",
					ne);
			}
		}

		/// <summary>
		/// CreateSequenceValue - create sequence within data object
		/// </summary>
		internal static IDataObject[] CreateSequenceValue(IDataObjectTypeDefinition objectTypeDef,
								IDataObjectArray attrValue, IDataDictionary dictionary, int maxRecursionLevel, Broker broker)
		{
			int nrOfElem = attrValue.NrOfElements;
			IDataObject[] seqV = new IDataObject[ nrOfElem ];
			// Every defined attribute is set on each item, with no value when the source item
			// lacks it, including mandatory ones. Nested sequences are not recursed into.
			for (int i = 0; i < seqV.Length; i++)
			{
				IDataObject dob1 = attrValue[ i ];
				IDataObject dob = DataItemsFactoryUtil.CreateIDataObject(broker);
				((IPkgDataObject)dob).Init(objectTypeDef.Name, dictionary);
				IDataObjectAttributeModify dobm = (IDataObjectAttributeModify)dob;
				
				IList all = objectTypeDef.AttributeDefinitions;
				for (int j = 0; j < all.Count; j++)
				{
					IDataAttributeDefinition attributeDef = (IDataAttributeDefinition) all[j];
					uint tag = attributeDef.Tag;
					IDataAttributeValue val = dob1.GetAttributeValue(tag);
					if (val != null)
					{
						dobm.SetAttributeValue(tag, attributeDef.Representation, attributeDef.DICOMRepresentation, val);
					}
					else
					{
						dobm.SetAttributeNoValue(tag, attributeDef.Representation, attributeDef.DICOMRepresentation);
					}
				}
				seqV[i] = dob;
			}

			return seqV;
		}
		
		/// <summary>
		/// InitSequenceAttributeValue - initialize attribute of the data object with defined values or without (sequences)
		/// </summary>
		public static void InitSequenceAttributeValue(uint tag, IDataAttributeDefinition definition, IDataObjectAttributeModify dataObjectModify, 
								IDataDictionary dictionary, int maxRecursionLevel, Broker broker, bool initAllAttributes)
		{
			IList nestedTypes = definition.NestedObjectTypeDefinitions;
			// An item is created only when there is exactly one nested type. Zero or several types
			// give the attribute without a value.
			if ((nestedTypes != null) && (nestedTypes.Count == 1))
			{
				IDataObjectTypeDefinition nestedType = (IDataObjectTypeDefinition) nestedTypes[0];
				IDataObject[] filterSequence = CreateEmptySequenceValue(nestedType, dictionary, maxRecursionLevel, broker, initAllAttributes);
				((IDataObjectWriteAccess)dataObjectModify).SetDataObject(tag, SQTypeId, SequenceDicomTypeCode, filterSequence);
			}
			else
			{
				dataObjectModify.SetAttributeNoValue(tag, definition.Representation, definition.DICOMRepresentation);
				if (LogEvent.internalEvent.isOn) {
					Log.LogWarning(LogEvent.internalEvent,
						"Unexpected sequence types " + nestedTypes + " for tag " + Tag.ToString(tag) + "; ignored");
				}
			}
		}
		
		/// <summary>
		/// CreateEmptySequenceValue - initialize empty sequence value of the data object (empty, initialized, sequence item)
		/// </summary>
		internal static IDataObject[] CreateEmptySequenceValue(IDataObjectTypeDefinition objectTypeDef,
								IDataDictionary dictionary, int maxRecursionLevel, Broker broker, bool initAllAttributes)
		{
			// An empty sequence always holds exactly one initialized item.
			int nrOfElem = 1;
			IDataObject[] seqV = new IDataObject[ nrOfElem ];
			for (int i = 0; i < seqV.Length; i++)
			{
				IDataObject dob = DataItemsFactoryUtil.CreateIDataObject(broker);
				InitializeDataObject((IPkgDataObject)dob, objectTypeDef, 
								dictionary, maxRecursionLevel, broker, initAllAttributes);
				seqV[i] = dob;
			}

			return seqV;
		}

		private static void LogInfo(string message)
		{
			Log.LogInfo(LogEvent.internalEvent, message);
		}

		private static void LogDetails(string message)
		{
			Log.LogInfo(LogEvent.details, message);
		}

		private static bool MayBeNull(IDataObjectTypeDefinition objectTypeDef, uint tag)
		{
			// Every code except Mandatory counts as nullable, including Type2 and NotAllowed.
			return (objectTypeDef.GetMandatoriness(tag) != Mandatory);
		}

		/// <summary>
		/// This method is used to copy select attributes from a graft data object to a stem data object. The whole process
		/// is based on a condition which depends on the unique information of both objects which is identified by the 
		/// argument identity. This process is executed for each embedded data object of stem and is repeated recursively.
		/// </summary>
		/// <param name="stem">Destination data object which contains embedded data objects to be copied from graft
		/// data object based on the unique information.</param>
		/// <param name="graft">Source data object containing embedded data objects, some of which are to be copied to
		/// the targer data object identified by condition which uses the unique information.</param>
		/// <param name="identity">Condition</param>
		public static bool CompleteDataObject(IDataObject stem, IDataObject graft, uint[] identity)
		{
			return DataObjectAssist.CompleteDataObject(stem, graft, identity);
		}

		/// <summary>
		/// Method to select a single object or null from anywhere in an IDataObject tree 
		/// based on query with tag at each level, with tags separated by a dot [.] character.
		/// Values for a tag are accessed as a semicolon [;] separated list
		/// tag1.VALUE;VALUE;VALUE.tag2.VALUE;VALUE;VALUE
		/// tag1.tag2.tag3
		/// A null query returns the root item itself.
		/// </summary>
		/// <param name="root">object tree to navigate</param>
		/// <param name="query">query of attribute tags and a value for each level</param>
		/// <returns>the first object found or null</returns>
		public static IDataObject SelectSingleObject(IDataObject root, string query)
		{
			return DataObjectAssist.SelectSingleObject(root, query);
		}

		/// <summary>
		/// Method to select objects from anywhere in an IDataObject tree 
		/// based on query with tag at each level, with tags separated by a dot [.] character.
		/// Values for a tag are accessed as a semicolon [;] separated list
		/// tag1.VALUE;VALUE;VALUE.tag2.VALUE;VALUE;VALUE
		/// tag1.tag2.tag3
		/// A null query does not return any item.
		/// </summary>
		/// <param name="root">tree to navigate</param>
		/// <param name="query">query of attribute tags and a value for each level</param>
		/// <returns>objects found or null</returns>
		public static IDataObject[] SelectObjects(IDataObject root, string query)
		{
			return DataObjectAssist.SelectObjects(root, query);
		}

		/// <summary>
		/// Method to select a single object or null from anywhere in an IDataObject tree 
		/// based on query with tag at each level, with tags separated by a dot [.] character.
		/// Values for a tag are accessed as a semicolon [;] separated list
		/// tag1.VALUE;VALUE;VALUE.tag2.VALUE;VALUE;VALUE
		/// tag1.tag2.tag3
		/// A null query returns the root item itself.
		/// </summary>
		/// <param name="root">object tree to navigate</param>
		/// <param name="query">query of attribute tags and a value for each level</param>
		/// <param name="match">function to plug in to match a certain object or value</param>
		/// <returns>the first object found or null</returns>
		public static IDataObject SelectSingleObject(IDataObject root, string query, MatchHandler match)
		{
			return DataObjectAssist.SelectSingleObject(root, query, match);
		}

		/// <summary>
		/// Method to select objects from anywhere in an IDataObject tree 
		/// based on query with tag at each level, with tags separated by a dot [.] character.
		/// Values for a tag are accessed as a semicolon [;] separated list
		/// tag1.VALUE;VALUE;VALUE.tag2.VALUE;VALUE;VALUE
		/// tag1.tag2.tag3
		/// A null query does not return any item.
		/// </summary>
		/// <param name="root">tree to navigate</param>
		/// <param name="query">query of attribute tags and a value for each level</param>
		/// <param name="match">function to plug in to match a certain object or value</param>
		/// <returns>objects found or null</returns>
		public static IDataObject[] SelectObjects(IDataObject root, string query, MatchHandler match)
		{
			return DataObjectAssist.SelectObjects(root, query, match);
		}

		/// <summary>
		/// Get the VR of a given tag in a given IDataObject. 
		/// The method tries accessing the dictionary of the IDataObject instance,
		/// else it tries to access the tag from MultiDictionary and finally from the ConfigDictionary.
		/// </summary>
		/// <param name="source">A non null IDataObject instance.</param>
		/// <param name="tag">A valid tag in UINT form.</param>
		/// <returns>An integer value for valid tag or -1 for invalid tag.</returns>
		internal static int GetVRTypeCode(IDataObject source, uint tag)
		{
			// A null source yields -1, the same value as an unknown tag.
			if (source == null)
			{
				return -1;
			}

			// check if the attribute Value is in the DataObject
			if (source.HasAttribute(tag))
			{
				// if it's an orthanc object, take the VR from the dictionary as DataObjectAttribute contains Type JSON instead of the correct VR type
				if (source is IDataObjectDictionaryAccess) // Attribute itself knows about VR
				{
					return (source as IDataObjectDictionaryAccess).GetPMSRepresentation( tag );
				}

				return source.GetAttribute(tag).PMSRepresentation;
			}

			// fallback: get the VR from the dictionary.
			IDataDictionary dictionary = (source as IGetDataDictionary).Dictionary;
			// The fallback order is the object's own dictionary, then CompleteMultiDictionary,
			// then ConfigDictionary. The first one that knows the tag wins.
			if (dictionary == null || dictionary.HasAttributeDefinition(tag) == false)
			{
				dictionary = Dictionary.CompleteMultiDictionary;
				if (dictionary.HasAttributeDefinition(tag) == false)
				{
					dictionary = Dictionary.ConfigDictionary;
					if (dictionary.HasAttributeDefinition(tag) == false)
					{
						return -1;
					}
				}
			}

			// This returns Representation rather than DICOMRepresentation, to match the value the
			// attribute branches return.
			return dictionary[tag].Representation;
		}
	}
}
