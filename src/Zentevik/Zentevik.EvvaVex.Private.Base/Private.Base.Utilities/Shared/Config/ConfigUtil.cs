/*
 * Reads typed values from configuration data objects and turns them into the strings, flags,
 * arrays and maps that repository, broker, TLS and remoting code needs. Every getter takes a
 * failWhenAbsent or nullIsFatal choice: either a missing value gives null or a default, or the
 * call goes through Failure, which logs and throws. Several lookups walk up the parent chain of
 * hierarchical objects until they find a match. SopTxExtract builds parallel arrays of SOP class
 * and transfer syntax lists in the shape BuildSopToTxsMap takes. Shared static state holds the
 * character set settings, loaded once from the CharacterSets wall on first use, plus cached
 * local-system security settings.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Security.Principal;

using Zentevik.EvvaVex.Public.Interfaces.Miscellaneous;
using Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.Threading;
using Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.ExceptionHandling;
using Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.DataAccess;
using Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.Collections;
using Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.Net;
using Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.Miscellaneous;
using Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.ExceptionHandling.CommonExceptions;
using Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.WasThreading;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Services.ServiceToolkit.Logging;
using Zentevik.EvvaVex.Public.Services.ServiceToolkit.Logging.Logger;
using Zentevik.EvvaVex.Public.Services.ServiceToolkit.Logging.Log4NetLogger;

using Zentevik.EvvaVex.Private.Base.Utilities.Threading;

using Zentevik.EvvaVex.Public.Exceptions;
using Zentevik.EvvaVex.Public.Interfaces.Brokering;

using Zentevik.EvvaVex.Private.Interfaces.Config.Setting;
using Zentevik.EvvaVex.Private.InformationModels;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.InformationModels;

using Zentevik.EvvaVex.Private.Base.Utilities.Caching;

using Zentevik.EvvaVex.Private.Base.Utilities.Brokering;
using Zentevik.EvvaVex.Private.Base.Utilities.DataAccess;
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;
using Zentevik.EvvaVex.Private.Base.Utilities.BootStrapping;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Config
{
    /// <summary>
    /// Holds only static members, so it serves as a holder for configuration helpers. A lookup that
    /// fails with failWhenAbsent true ends in Failure, so such callers get either a non-null
    /// attribute value or a FailException.
    /// </summary>
    public abstract class ConfigUtil
    {
        /// <summary>
        /// When true, GetCharacterSetPreferences returns the override list whatever the repository
        /// hierarchy configures, even when that list is null.
        /// </summary>
        private static bool specificCharacterSetDoOverrideConfig = false;
        /// <summary>
        /// Backslash-separated list from the CharacterSets wall, used when no object in the
        /// repository hierarchy carries the character set attribute. It stays null when the wall
        /// value is absent or empty.
        /// </summary>
        private static string[] wallSpecificCharacterSetConfig = null;
        /// <summary>
        /// Filled like the field above, but from the override key. It is returned only while
        /// specificCharacterSetDoOverrideConfig is true.
        /// </summary>
        private static string[] wallSpecificCharacterSetOverrideConfig = null;
        /// <summary>
        /// Set last in StaticInit. GetCharacterSetPreferences tests it before calling StaticInit,
        /// so the lock is skipped once loading has been done.
        /// </summary>
        private static bool staticInitDone = false;


        //
        // Local helper:
        //
        private static void StaticInit()
        {
            // Locking on the type object and testing the flag again inside means concurrent first
            // callers load the wall settings only once. A caller that was blocked finds the flag
            // set and leaves without reading anything.
            lock (typeof(ConfigUtil))
            {
                if (! staticInitDone)
                {
                    Wall charsetWall = Wall.RootGetWall("CharacterSets");

                    // A missing key defaults to false, so the override list only takes effect when
                    // it is switched on explicitly.
                    specificCharacterSetDoOverrideConfig = Wall.GetBoolean(charsetWall,"specificCharacterSetDoOverrideConfig", false);

                    string charBufferText;
                    CharBuffer charBuffer;

                    charBufferText = Wall.GetString(charsetWall, "specificCharacterSetConfig", null);
                    // Absent or empty text leaves the array null rather than holding a single
                    // empty entry.
                    if (!string.IsNullOrEmpty(charBufferText))
                    {
                        charBuffer = CharBuffer.Alloc(charBufferText);
                        // The setting is one string with backslash separators, split here into one
                        // entry per value. The buffer is freed right away because only the
                        // resulting array is kept.
                        wallSpecificCharacterSetConfig = charBuffer.Split('\\');   
                        charBuffer.Free();
                    }

                    charBufferText = Wall.GetString(charsetWall, "specificCharacterSetOverrideConfig", null);
                    if (!string.IsNullOrEmpty(charBufferText))
                    {
                        charBuffer = CharBuffer.Alloc(charBufferText);
                        wallSpecificCharacterSetOverrideConfig = charBuffer.Split('\\');
                        charBuffer.Free();
                    }

                    staticInitDone = true;
                }
            }
        }

        // Convenience methods for getting config attribute values:
        //
        public static IDataAttributeValue GetConfigAttributeValue(
            IDataObject dataObject, uint tag, bool failWhenAbsent)
        {
            //
            // Extract attribute:
            //
            if (dataObject == null)
            {
                // With a null object the attribute is never looked up. failWhenAbsent true throws
                // through Failure; false gives null.
                if (failWhenAbsent)
                {
                    Failure("Required configuration attribute with tag "
                        + Tag.ToString(tag) + " not found because dataObject equals null.");
                }
                else
                {
                    return null;
                }
            }

            // A present attribute is returned whatever its type. The typed getters below do the
            // type checks.
            IDataAttributeValue attributeValue = DAIUtil.GetAttributeValue(dataObject,tag);
            // An absent attribute with failWhenAbsent false falls through and returns null.
            if (attributeValue == null && failWhenAbsent)
            {
                Failure("Required configuration attribute "
                    + StringForTag(dataObject,tag) + " in "
                    + StringForObject(dataObject) + " has no value.");
            }
            return attributeValue;
        }

        public static string GetConfigStringValue(
            IDataObject dataObject, uint tag, bool failWhenAbsent)
        {
            // Null here can only mean "absent under failWhenAbsent false", because with true the
            // call above would already have thrown.
            IDataAttributeValue attributeValue= GetConfigAttributeValue(dataObject,tag,failWhenAbsent);
            if (attributeValue==null)
            {
                return null;
            }
            // A value of the wrong type always fails, even when failWhenAbsent is false: presence
            // may be optional, but the type is not.
            if (!(attributeValue is IString))
            {
                Failure("Configuration attribute "
                    + StringForTag(dataObject,tag) + " in "
                    + StringForObject(dataObject) + " is not an IString.");
            }
            return ((IString) attributeValue).Value;
        }

        public static bool GetConfigBooleanValue(
            IDataObject dataObject, uint tag, bool failWhenAbsent)
        {
            string stringValue= GetConfigStringValue(dataObject,tag,failWhenAbsent);
            // Case-insensitive invariant compare, so "true" and "True" both give true. An absent
            // attribute gives null, which never compares equal, so the result is false. Any other
            // text, such as "yes", is also false.
            return string.Compare(stringValue, "TRUE", true, System.Globalization.CultureInfo.InvariantCulture) == 0;
        }

        public static IDataAttributeValue GetAttributeValueInParent(
          IDataObject dataObject, string parentType, uint tag, bool failWhenAbsent)
        {
            IDataObject parent = null;
            IDataObject point = dataObject;

            // The walk starts at dataObject itself, so an object that is already of parentType is
            // used directly. Each step moves to Parent until a match, a null parent or a
            // NotPresentException stops it.
            while (point != null && parent == null)
            {
                if (point.IsKindOfType(parentType))
                {
                    parent = point;
                }
                else
                {
                    try
                    {
                        // Assumes every object on the path can be cast to IHierarchicalDataObject.
                        // A NotPresentException from Parent ends the walk like a null parent.
                        point = ((IHierarchicalDataObject) point).Parent;
                    }
                    catch (NotPresentException){
                        point = null;}
                }
            }

            // No object on the path was of parentType.
            if (parent == null)
            {
                if (failWhenAbsent)
                {
                    Failure("Cannot find configuration object '" + parentType
                        + "' as parent of " + StringForObject(dataObject) + ".");
                }
                else
                {
                    return null;
                }
            }
            // The ancestor that was found is read with the same failWhenAbsent rule, so a missing
            // attribute there behaves as in GetConfigAttributeValue.
            return GetConfigAttributeValue(parent,tag,failWhenAbsent);
        }

        public static string GetStringValueInParent(
          IDataObject dataObject, string parentType, uint tag, bool failWhenAbsent)
        {
            IDataAttributeValue attributeValue=
                GetAttributeValueInParent(dataObject,parentType,tag,failWhenAbsent);
            if (attributeValue==null)
            {
                return null;
            }
            // The message resolves the tag name through the starting object's dictionary but names
            // the location by parentType, because the ancestor object is not returned from the
            // call above.
            if (!(attributeValue is IString))
            {
                Failure("Configuration attribute "
                    + StringForTag(dataObject,tag) + " in '"
                    + parentType + "' is not an IString.");
            }
            return ((IString) attributeValue).Value;
        }

        public static IDataAttributeValue GetAttributeValueFromLocalDefinition(
            IDataObject composedObject, uint tag, bool failWhenAbsent)
        {
            // composedObject is dereferenced without a null check, so callers must pass a non-null
            // object. The nested object held under this tag is the section the failure message
            // calls 'Local Definition'; if it is missing, that is handled like a missing
            // attribute.
            IDataObject picsConfig= (IDataObject)
                composedObject.GetAttributeValue(0x30071000u);
            if (picsConfig==null)
            {
                if (failWhenAbsent)
                {
                    Failure("The configuration has no 'Local Definition' section.");
                }
                else
                {
                    return null;
                }
            }
            // Absence of the attribute inside the section follows the same failWhenAbsent rule.
            return GetConfigAttributeValue(picsConfig,tag,failWhenAbsent);
        }

        public static string GetStringValueFromLocalDefinition(
            IDataObject composedObject, uint tag, bool failWhenAbsent)
        {
            IDataAttributeValue attributeValue=
                GetAttributeValueFromLocalDefinition(composedObject,tag,failWhenAbsent);
            if (attributeValue==null)
            {
                return null;
            }
            // A section that is present but holds a non-string value fails regardless of
            // failWhenAbsent.
            if (!(attributeValue is IString))
            {
                Failure("Configuration attribute "
                    + StringForTag(composedObject,tag) + " in "
                    + "'Config Definition' is not an IString.");
            }
            return ((IString) attributeValue).Value;
        }

        public static int[] GetConfigLongArrayValue(
          IDataObject dataObject, uint tag, bool failWhenAbsent)
        {
            IDataAttributeValue attributeValue = 
                GetConfigAttributeValue(dataObject,tag,failWhenAbsent);
            if (attributeValue == null)
            {
                return null;
            }
            if (!(attributeValue is IInt32Array))
            {
                Failure("Configuration attribute "
                    + StringForTag(dataObject,tag) + " in "
                    + StringForObject(dataObject) + " is not an IInt32Array.");
            }
            // Zero elements gives an empty array, not null, so null from this method means only an
            // absent attribute. Otherwise elements 0 through length-1 are requested; for 3
            // elements that is range 0..2.
            int length = attributeValue.NrOfElements;
            int[] value_Int = new int[length];
            if(length > 0)
                value_Int = ((IInt32Array)attributeValue).GetElementsRange(0, length - 1);
            return value_Int;
        }

        public static string GetConfiguredBulkClusterLevel(string repositoryId)
        {
            string value = null;
            // Any exception from the access layer or the lookup, including a FailException for a
            // non-string value, is logged as a warning. The method then returns null, so this
            // overload does not pass those exceptions on.
            try
            {
                IConfigurationAccessLayer configAccess = Factory.ConfigurationAccessLayer;
                IDataObject repositoryConfig = configAccess.GetRepositoryDefinition(repositoryId);
                value = GetConfigStringValue(repositoryConfig, 0x30011012u, false);
            }
            catch (Exception x)
            {
                Log.LogWarning(LogEvent.unknown, "Unable to get bulk cluster level configuration", x);
            }
            return value;
        }

        public static string GetConfiguredBulkClusterLevel(IDataObject configInfo)
        {
            // Unlike the repositoryId overload, nothing is caught here: a non-string value throws
            // FailException. A null configInfo gives null.
            string value = GetConfigStringValue(configInfo, 0x30011012u, false);
            return value;
        }

        public static uint GetConfiguredStorageCommitStatusTag(string repositoryId)
        {
            // This default is returned when the attribute is absent or when any step below throws.
            uint value = 0x1001100Au;
            try
            {
                IConfigurationAccessLayer configAccess = Factory.ConfigurationAccessLayer;
                IDataObject repositoryConfig = configAccess.GetRepositoryDefinition(repositoryId);
                IDataAttributeValue attr = GetConfigAttributeValue(repositoryConfig, 0x3001101Bu, false);
                // The value is assumed to be an IInt32. A failed cast is caught below, and the
                // default stays in place.
                if (attr != null)
                    value = (uint)((IInt32)attr).Value;
            }
            catch (Exception x)
            {
                Log.LogWarning(LogEvent.unknown, "Unable to get storage commit status configuration", x);
            }
            return value;
        }

        public static string RepositoryDescriptiveForLogging(IDataObject repositoryConfigEntry, string fallback)
        {
            string descriptive = null;
            if (repositoryConfigEntry != null)
            {
                string type = repositoryConfigEntry.Type;
                if (type==null) 
                {
                    type = "<no-type>";
                }
                // GetConfigStringValue can still throw here if the id or name attribute holds a
                // non-string value.
                string repositoryId = GetConfigStringValue(repositoryConfigEntry, RepositoryID.Value, false);
                if (repositoryId == null)
                {
                    repositoryId = "<no-id>";
                }
                string name = GetConfigStringValue(repositoryConfigEntry, 0x30011057u, false);
                // A name is shown only when it adds information. Type "T", name "N", id "R1" gives
                // "T N (R1)". A null name, or a name equal to the id, gives "T R1".
                if ( (name != null) && (! name.Equals(repositoryId)) )
                {
                    descriptive = type + " " + name + " (" + repositoryId + ")";
                }
                else
                {
                    descriptive = type + " " + repositoryId;
                }
            }
            if (descriptive == null)
            {
                return fallback;
            }
            return descriptive;
        }

        public static string PerformerDescriptiveForLogging(IDataObject performerConfigEntry, string fallback)
        {
            string descriptive = null;
            if (performerConfigEntry != null)
            {
                // Prefers the performer id, then the object type, then the caller's fallback. A
                // null entry goes straight to the fallback.
                descriptive
                  = GetConfigStringValue(performerConfigEntry,PerformerID.Value,false);
                if (descriptive == null)
                {
                    descriptive = performerConfigEntry.Type;
                }
            }
            if (descriptive == null)
            {
                return fallback;
            }
            return descriptive;
        }


        //
        // Local helpers:
        //
        static void Failure(string message)
        {
            // Logging comes before the throw, so the message is recorded even if a caller swallows
            // the exception. Callers rely on this method never returning normally, which is why
            // code after a Failure branch goes on as if the value were valid.
            Log.LogUserRecoverableError(LogEvent.missingConfig, message);
            throw new FailException(message);
        }

        static string StringForTag(IDataObject dataObject, uint tag)
        {
            // Output has the form "tag 'Name'" when a dictionary entry exists, and the plain
            // Tag.ToString text otherwise. Any error during the lookup falls back to the plain
            // form.
            if(dataObject != null && dataObject is IGetDataDictionary)
            {
                try
                {
                    IDataDictionary dictionary = ((IGetDataDictionary)dataObject).Dictionary;
                    if(dictionary != null)
                    {
                        IDataAttributeDefinition attributeDefinition = dictionary.get_AttributeDefinition(tag);
                        if(attributeDefinition != null)
                        {
                            return Tag.ToString(tag) + " '" + attributeDefinition.Name + "'";
                        }
                    }
                }
                catch(Exception)
                {
                    // Dictionary lookups are relatively expensive.
                    // Do not produce a human readable string if there is no dictionary or no entry.
                }
            }
            
            return Tag.ToString(tag);
        }

        static string StringForObject(IDataObject dataObject)
        {
            try
            {
                // A null object or one that is not an IPersistentDataObject throws inside the try,
                // and the message then says just "configuration".
                return dataObject.Type + " \"" +
                    ((IPersistentDataObject) dataObject).ROID + "\"";
            }
            catch (Exception)
            {
                return "configuration";
            }
        }

        public static bool NeedTargetPushFiltering(
            IDataObject sourceConfigEntry, IDataObject targetConfigEntry)
        {
            // Filtering depends first on the source: it needs a source entry, a source object
            // under its tag, and a modality type of exactly "PMG" (case-sensitive). If any of
            // these is missing, the answer is false.
            if (sourceConfigEntry == null)
            {
                return false;
            }

            // The source and target entries are read under two different tags, each holding a
            // nested object that carries the modality type.
            IDataObject sourcePsc = (IDataObject) GetConfigAttributeValue(sourceConfigEntry,
                0x30011079u, false);
            if (sourcePsc == null)
            {
                return false;
            }
            string modalityType = DAIUtil.GetStringValue(sourcePsc, 0x30011010u);
            if (modalityType == null || ! modalityType.Equals("PMG"))
            {
                return false;
            }

            // With a "PMG" source, a missing target entry or missing target object still means
            // filtering is needed.
            if (targetConfigEntry == null)
            {
                return true;
            }

            IDataObject targetPsc = (IDataObject) GetConfigAttributeValue(targetConfigEntry,
                0x30011078u, false);
            if (targetPsc == null)
            {
                return true;
            }
            modalityType = DAIUtil.GetStringValue(targetPsc, 0x30011010u);
            // A target with no modality type counts as "PMG". Only a target that names some other
            // modality turns filtering off.
            if (modalityType != null && ! modalityType.Equals("PMG"))
            {
                return false;
            }

            return true;
        }

        public static string[] AllSopsInPairs(IDataObject configObject,
            uint pairsTag, uint sopsTag)
        {
            // The cast assumes that the pairs attribute, when present, is an IDataObjectArray.
            IDataObjectArray pairs = (IDataObjectArray)
                GetConfigAttributeValue(
                    configObject,pairsTag, false);
            // Without pairs, the flat list stored directly on configObject is returned, which may
            // be null.
            if(pairs == null)
            {
                return DAIUtil.GetStringArrayValue(configObject, sopsTag);
            }
            
            int length = pairs.NrOfElements;
            string[][] sopsArray = new string[length][];
            int totalSops = 0;
            // The first pass collects each pair's list and the total count, so the merge list
            // below can be sized once.
            for (int currPairNr=0; currPairNr < length; currPairNr++)
            {
                IDataObject pair = pairs[currPairNr];
                sopsArray[currPairNr] = DAIUtil.GetStringArrayValue(
                    pair, sopsTag);
                if (sopsArray[currPairNr] != null)
                {
                    totalSops += sopsArray[currPairNr].Length;
                }
            }
            // No values in any pair gives null, not an empty array.
            if (totalSops == 0)
            {
                return null;
            }
            // Shortcut when the first pair holds every value, for example counts {3,0,0]: its
            // array is returned as is, without the merge pass.
            if (sopsArray[0] != null && sopsArray[0].Length == totalSops)
            {
                return sopsArray[0];
            }

            // The merge keeps first-seen order and drops repeats. Pairs {A,B} and {B,C} give
            // {A,B,C}; the capacity of 4 is only an upper bound.
            List<string> allSops = new List<string>(totalSops);

            for (int currPairNr=0; currPairNr < length; currPairNr++)
            {
                if (sopsArray[currPairNr] != null
                    && sopsArray[currPairNr].Length > 0)
                {
                    for (int currSopNr=0; currSopNr < sopsArray[currPairNr].Length; currSopNr++)
                    {
                        if (! allSops.Contains(sopsArray[currPairNr][currSopNr]))
                        {
                            allSops.Add(sopsArray[currPairNr][currSopNr]);
                        }
                    }
                }
            }
            return allSops.ToArray();
        }

        public static string[] AlltranSynInPairs(IDataObject configObject,
            uint pairsTag, uint tranSynTag)
        {
            // Same steps as AllSopsInPairs, including the null result and the first-pair shortcut,
            // but over transfer syntax lists.
            IDataObjectArray pairs = (IDataObjectArray)
                GetConfigAttributeValue(
                    configObject,pairsTag, false);
            if (pairs == null)
            {
                return DAIUtil.GetStringArrayValue(configObject, tranSynTag);
            }
            
            int length = pairs.NrOfElements;
            string[][] tranSynArray = new string[length][];
            int totalTranSyns = 0;
            for (int currPairNr=0; currPairNr < length; currPairNr++)
            {
                IDataObject pair = pairs[currPairNr];
                tranSynArray[currPairNr] = DAIUtil.GetStringArrayValue(
                    pair, tranSynTag);
                if (tranSynArray[currPairNr] != null)
                {
                    totalTranSyns += tranSynArray[currPairNr].Length;
                }
            }
            if (totalTranSyns == 0)
            {
                return null;
            }
            if (tranSynArray[0] != null && tranSynArray[0].Length == totalTranSyns)
            {
                return tranSynArray[0];
            }

            List<string> allTranSyns = new List<string>(totalTranSyns);

            for (int currPairNr=0; currPairNr < length; currPairNr++)
            {
                if (tranSynArray[currPairNr] != null
                    && tranSynArray[currPairNr].Length > 0)
                {
                    for (int currSopNr=0; currSopNr < tranSynArray[currPairNr].Length; currSopNr++)
                    {
                        if (! allTranSyns.Contains(tranSynArray[currPairNr][currSopNr]))
                        {
                            allTranSyns.Add(tranSynArray[currPairNr][currSopNr]);
                        }
                    }
                }
            }
            return allTranSyns.ToArray();
        }

        public static void SopTxExtract(IDataObject configObject,
            uint pairsTag, uint sopsTag, uint txsTag,
            out string[][] outSopClasses,
            out string[][] outTransferSyntaxes,
            string[] defaultSopClasses,
            string[] defaultTransferSyntaxes,
            bool nullIsFatal)
        {
            // Two layouts are accepted: new-style, where each pair object has its own SOP list and
            // transfer syntax list, and old-style, where both lists sit directly on configObject.
            // Either way the outputs are parallel arrays of equal length, one entry per pair, or a
            // single entry for old-style or defaults.
            string[][] sopClassesArray = null;
            string[][] transferSyntaxesArray = null;

            IDataObjectArray pairs = (IDataObjectArray)
                DAIUtil.GetAttributeValue(configObject, pairsTag);

            int dim1;

            if (pairs == null)
            {
                dim1 = 0;
            }
            else
            {
                dim1 = pairs.NrOfElements;
                // A pairs attribute with zero elements leaves both arrays null, so the fallback
                // further down applies.
                if (dim1 > 0)
                {
                    sopClassesArray = new string[dim1][];
                    transferSyntaxesArray = new string[dim1][];
                }
            }

            for (int i=0; i < dim1; i++)
            {
                IDataObject pair = pairs[i];
                string[] sopClassStrings = DAIUtil.GetStringArrayValue(pair, sopsTag);

                string[] txStrings;
                // For this tag a single string is read and wrapped in a one-element array. Every
                // other tag is read as an array.
                if (txsTag == 0x30011088u) // Has to be single-valued
                {
                    string singleValuedtxString = DAIUtil.GetStringValue(pair, txsTag);
                    if (singleValuedtxString != null)
                    {
                        txStrings = new string[] { singleValuedtxString };
                    }
                    else
                    {
                        txStrings = null;
                    }
                }
                else
                {
                    txStrings = DAIUtil.GetStringArrayValue(pair, txsTag);
                }

                // With nullIsFatal a missing list inside a pair throws. Otherwise the default is
                // used, and the default itself may be null.
                if (sopClassStrings == null)
                {
                    if (nullIsFatal)
                    {
                        Failure("Missing value for Attr " + Tag.ToString(
                            sopsTag) + " inside Attr " + Tag.ToString(pairsTag));
                    }
                    else
                    {
                        sopClassStrings = defaultSopClasses;
                    }
                }

                if (txStrings == null)
                {
                    if (nullIsFatal)
                    {
                        Failure("Missing value for Attr " + Tag.ToString(
                            txsTag) + " inside Attr " + Tag.ToString(pairsTag));
                    }
                    else
                    {
                        txStrings = defaultTransferSyntaxes;
                    }
                }

                sopClassesArray[i] = sopClassStrings;
                transferSyntaxesArray[i] = txStrings;
            }

            // The old-style values are read even when pairs exist, so that a mix of both layouts
            // can be detected.
            string[] oldStyleSopClasses = DAIUtil.GetStringArrayValue(configObject, sopsTag);
            string[] oldStyleTransferSyntaxes;
            if (txsTag == 0x30011088u) // Has to be single-valued
            {
                string singleValuedtxString = DAIUtil.GetStringValue(configObject, txsTag);
                if (singleValuedtxString != null)
                {
                    oldStyleTransferSyntaxes = new string[] { singleValuedtxString };
                }
                else
                {
                    oldStyleTransferSyntaxes = null;
                }
            }
            else
            {
                oldStyleTransferSyntaxes = DAIUtil.GetStringArrayValue(configObject, txsTag);
            }

            // A pairs attribute that is present, even with no elements, together with any
            // old-style value is rejected.
            if (pairs != null
                    && (oldStyleSopClasses != null || oldStyleTransferSyntaxes != null))
            {
                Failure("Illegal mix oldstyle and newstyle sop/transferSyntax config");
            }

            // Reached when pairs are absent or empty. Example: no pairs, old-style SOPs {S1}, no
            // transfer syntaxes gives sops {{S1}} and txs {{defaultTransferSyntaxes}}.
            if (sopClassesArray == null)
            {
                if (oldStyleSopClasses == null)
                {
                    oldStyleSopClasses = defaultSopClasses;
                }
                if (oldStyleTransferSyntaxes == null)
                {
                    oldStyleTransferSyntaxes = defaultTransferSyntaxes;
                }

                sopClassesArray = new string[][] {oldStyleSopClasses};
                transferSyntaxesArray = new string[][] {oldStyleTransferSyntaxes};
            }


            outSopClasses = sopClassesArray;
            outTransferSyntaxes = transferSyntaxesArray;
        }

        public static Dictionary<String, IList<String[]>> BuildSopToTxsMap(
            string[][] sopsArray, string[][] txsArray)
        {
            // In case of a C-STORE write SCP, we see these sopsArray and txsArray:
            //   sopsArray = {
            //       {1.2.4,1.2.5},
            //       {1.2.4,1.2.5},
            //       {1.2.4}
            //   };
            //   txsArray = {
            //       {TXS_1,TXS_2},
            //       {TXS_3},
            //       {TXS_4}
            //   };
            //
            // In that case, this operation will produce a map like:
            //   1.2.4 -> { {TXS_1,TXS_2},{TXS_3},{TXS_4} }
            //   1.2.5 -> { {TXS_1,TXS_2},{TXS_3} }
            //
            // Sops might be null or empty, but not mismatched with the transfer
            // syntaxes arrays

            Dictionary<String, IList<String[]>> sopToTxMap =
                new Dictionary<String, IList<String[]>>(100, StringComparer.Ordinal);

            // The loop length comes from sopsArray, so txsArray needs at least as many entries or
            // indexing throws. A null SOP string inside a non-null list makes ContainsKey throw.
            for (int pairNdx = 0; pairNdx < sopsArray.Length; ++pairNdx)
            {
                string[] mySops = sopsArray[pairNdx];
                string[] myTxs = txsArray[pairNdx];
                if (mySops == null)
                {
                    continue;
                }
                for (int sopNdx = 0; sopNdx < mySops.Length; ++sopNdx)
                {
                    string mySop = mySops[sopNdx];
                    // Keys are compared ordinally, so only exact, case-sensitive matches are
                    // merged. Each list holds the txsArray entries themselves in pair order, not
                    // copies, and a null entry is stored as is.
                    if (! sopToTxMap.ContainsKey(mySop))
                    {
                        IList<String[]> myList = new List<String[]>(2);
                        myList.Add(myTxs);
                        sopToTxMap[mySop] = myList;
                    }
                    else
                    {
                        sopToTxMap[mySop].Add(myTxs);
                    }
                }
            }

            return sopToTxMap;
        }

        //
        // Nasty configuration helpers for differentiating the different flavors
        // of repositories that we have.
        //

        public static string DetermineNativeBrokerContext(IDataObject repositoryDefinition)
        {
            if (repositoryDefinition == null)
            {
                return null;
            }
            // An explicitly configured context always wins over deduction from the object type.
            string configBrokerContext = GetConfigStringValue(
                repositoryDefinition, 0x30071006u, false);
            if (configBrokerContext != null)
            {
                return configBrokerContext;
            }

            // DvdFileRepository became obsolete, use DvdRepository instead
            if (repositoryDefinition.IsKindOfType("DICOMDVDFileRepository") 
                || repositoryDefinition.IsKindOfType("DICOMDVDRepository"))
            {
                return "DICOM_DVD";
            }

            // The checks run in order and the first IsKindOfType match wins, so a type that is a
            // kind of several listed types gets the earlier result.
            if (repositoryDefinition.IsKindOfType("DICOMRemovableMediaRepository"))
            {
                return "DICOM_REMOVABLE_MEDIA";
            }
            if (repositoryDefinition.IsKindOfType("DICOMNetworkRepository"))
            {
                return "DICOM_SCU";
            }
            if (repositoryDefinition.IsKindOfType("DICOMFileRepository"))
            {
                return "DICOM_FILE";
            }
            if (repositoryDefinition.IsKindOfType("DICOMUSBRepository"))
            {
                return "DICOM_USB";
            }
            if (repositoryDefinition.IsKindOfType("ACRNemaMODRepository"))
            {
                return "ACRNEMA_MOD";
            }
            if (repositoryDefinition.IsKindOfType("ImageFileFormatRepository"))
            {
                return "MULTIFORMAT_PNG";
            }
            if (repositoryDefinition.IsKindOfType("DICOMMODRepository"))
            {
                return "DICOM_MOD";
            }
            // This definitely is the most "generic" of all. However, we would
            // have discovered by now if the repositoryDefinition is
            // named so that it uses the wrong Broker context.
            return "DICOM_FILE";
        }

        public static string DeterminePMSBrokerContext(IDataObject repositoryDefinition)
        {
            if (repositoryDefinition == null)
            {
                return null;
            }
            string configBrokerContext = GetConfigStringValue(
                repositoryDefinition, 0x30071006u, false);
            if (configBrokerContext != null)
            {
                return configBrokerContext;
            }
            // Example: a network repository without a configured context gives "PMS_DICOM_SCU". A
            // configured context is returned without the prefix. The inner call reads the same
            // attribute again, finds null again, and so goes to the type checks.
            return "PMS_" +
                DetermineNativeBrokerContext(repositoryDefinition);
        }

        //
        // Helper for accessing character set reconfiguration:
        //
        public static string[] GetCharacterSetPreferences(
            IDataObject repositoryDefinition)
        {
            // Skips the lock once loading is done. Otherwise StaticInit's own lock and flag check
            // keep loading to a single pass.
            if (! staticInitDone)
            {
                StaticInit();
            }

            IDataObject dataObject = repositoryDefinition;
            IDataAttributeValue attributeValue = null;
            // The walk goes up from the repository definition through its parents until one
            // carries the attribute. dataObject is left pointing at the object that had it, which
            // the failure message below names.
            while (attributeValue == null && dataObject != null)
            {
                attributeValue = dataObject.GetAttributeValue(0x00080005u);
                if (attributeValue == null)
                {
                    try
                    {
                        dataObject = ((IHierarchicalDataObject) dataObject).Parent;
                    }
                    catch (NotPresentException) {
                        
                        dataObject = null;}
                }
            }
            // Nothing in the hierarchy configures it, so the wall lists apply, and either may be
            // null.
            if (attributeValue == null)
            {
                if (specificCharacterSetDoOverrideConfig)
                {
                    return wallSpecificCharacterSetOverrideConfig;
                }
                return wallSpecificCharacterSetConfig;
            }

            // The override wins even over a value configured in the hierarchy.
            if (specificCharacterSetDoOverrideConfig)
            {
                return wallSpecificCharacterSetOverrideConfig;
            }

            // A present but empty string array gives null, the same as no preference.
            if (attributeValue is IStringArray)
            {
                int length = attributeValue.NrOfElements;
                if (length > 0)
                {
                    string[] value_str = new string [length];
                    value_str = ((IStringArray) attributeValue).GetElementsRange(0, length - 1);
                    return value_str;
                }
                return null;
            }
            // Any other value type fails. Failure throws, so the return after it is never reached.
            Failure("Configuration attribute " + StringForTag(dataObject,
                0x00080005u) + " in " + StringForObject(dataObject) + " is not an IStringArray.");
            return null;
        }

        //
        // Helper for single SOPClass repositiory clients:
        //
        public static bool IsArchiveNode(string repositoryID)
        {
            bool returnValue = false;

            // Nothing is caught here, so access layer exceptions reach the caller. An unknown
            // repository, with a null definition, gives false.
            ConfigurationAccessLayer configurationAccessLayer
               = Factory.ConfigurationAccessLayer;
            IDataObject repositoryConfig
                = configurationAccessLayer.GetRepositoryDefinition(repositoryID);
            if (repositoryConfig != null)
            {
                string arcFlag
                    = DAIUtil.GetStringValue(repositoryConfig,0x30011032u);
                // Case-insensitive match on "TRUE". An absent flag gives null, which compares
                // unequal, so the result is false.
                returnValue
                    = (string.Compare(arcFlag, "TRUE", true, System.Globalization.CultureInfo.InvariantCulture) == 0);
            }
            return returnValue;
        }

        public static bool GetTLSSecureInfo(
            IDataObject config, out string certificate, out bool encryption, out bool authentication)
        {
            // The out values are set first, so they hold these defaults whenever the method
            // returns false because TLS is not enabled.
            certificate = null;
            encryption = false;
            authentication = true;

            string tlsSecure = DAIUtil.GetStringValue(config, 0x300110A1u);
            // An absent or empty setting means TLS is off. Only "true" or "false", in any case, is
            // accepted; anything else reaches Failure at the end.
            if (tlsSecure == null || tlsSecure.Length == 0)
            {
                return false;
            }
            if (string.Compare(tlsSecure, "false", true, System.Globalization.CultureInfo.InvariantCulture) == 0)
            {
                return false;
            }
            if (string.Compare(tlsSecure, "true", true, System.Globalization.CultureInfo.InvariantCulture) == 0)
            {
                // The certificate setting is read only once TLS is on.
                certificate = DAIUtil.GetStringValue(config, 0x300110A3u, "");
                // default value: empty string

                string tlsEncryption = DAIUtil.GetStringValue(config, 0x300110A2u);
                // Encryption defaults to off when not set. Values other than true or false, in any
                // case, are rejected.
                if (tlsEncryption == null || tlsEncryption.Length == 0)
                {
                    encryption = false;
                }
                else if (string.Compare(tlsEncryption, "true", true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                {
                    encryption = true;
                }
                else if (string.Compare(tlsEncryption, "false", true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                {
                    encryption = false;
                }
                else
                {
                    Failure("Illegal configured value for TLSEncryption: " + tlsEncryption);
                }

                // Authentication defaults to on when not set, with the same rule for illegal
                // values.
                string tlsAuthentication = DAIUtil.GetStringValue(config, 0x30011480u);
                if (tlsAuthentication == null || tlsAuthentication.Length == 0)
                {
                    authentication = true;
                }
                else if (string.Compare(tlsAuthentication, "true", true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                {
                    authentication = true;
                }
                else if (string.Compare(tlsAuthentication, "false", true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                {
                    authentication = false;
                }
                else
                {
                    Failure("Illegal configured value for TLSAuthentication: " + tlsAuthentication);
                }

                // Combination rule: encryption true with authentication false is rejected, while
                // authentication without encryption is allowed.
                if (encryption && ! authentication)
                {
                    Failure("Illegal configured value for TLSAuthentication: " + tlsAuthentication
                        + "; TLSAuthentication cannot be false if TLSEncryption is true");
                }

                return true;
            }
            Failure("Illegal configured value for TLSSecure: " + tlsSecure);
            return false;
        }

        /// <summary>
        /// Unknown (-1) marks "not yet read". Disabled is 0 and Enabled is 1, and Disabled is also
        /// the default passed when the setting is absent.
        /// </summary>
        private enum EnableSecurity: int
        {
            Unknown = -1,
			Disabled,
			Enabled
        }

        private static EnableSecurity secureRemotingChannel = EnableSecurity.Unknown;

        private static object enableSecurityLock = new object();

        public static bool SecureRemotingChannel
        {
            get
            {
                // Checked both outside and inside the lock, so only the first caller reads the
                // configuration. The stored value comes from a ushort, 0 to 65535, so it can never
                // be -1 again. A configured 2 is cached as a value that is neither state and reads
                // as false.
                if (secureRemotingChannel == EnableSecurity.Unknown)
                {
                    lock (enableSecurityLock)
                    {
                        if (secureRemotingChannel == EnableSecurity.Unknown)
                        {
                            ConfigurationAccessLayer configurationAccessLayer
                                = Factory.ConfigurationAccessLayer;
                            IDataObject localSystemConfigurationEntry
                                = configurationAccessLayer.LocalSystem;
                            secureRemotingChannel =
                                (EnableSecurity)DAIUtil.GetUInt16Value(localSystemConfigurationEntry,
                                    0x30011467u,
                                    (ushort) EnableSecurity.Disabled);
                        }
                    }
                }
                return secureRemotingChannel == EnableSecurity.Enabled;
            }
        }

        /// <summary>
        /// Null means not yet read. There is no lock here, so concurrent first calls may each read
        /// and store the value.
        /// </summary>
        private static string authorizedGroupForIpcChannels = null;
        public static string AuthorizedGroupForIpcChannels
        {
            get
            {
                if (authorizedGroupForIpcChannels == null)
                {
                    ConfigurationAccessLayer configurationAccessLayer
                            = Factory.ConfigurationAccessLayer;
                    authorizedGroupForIpcChannels = DAIUtil.GetStringValue(
                        configurationAccessLayer.LocalSystem,
                        0x3001148Cu);
                    // An absent or empty setting, or "Everyone" in any case, is replaced by the
                    // name the local machine gives the world SID.
                    if (string.IsNullOrEmpty(authorizedGroupForIpcChannels)
                            || string.Compare(authorizedGroupForIpcChannels, "Everyone", true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                    {
                        authorizedGroupForIpcChannels = EveryOne;
                    }
                }
                return authorizedGroupForIpcChannels;
            }
        }

        public static string EveryOne
        {
            get
            {
                // Resolved again on every get, not cached. Translate returns the local account
                // name for the world SID, which can differ from the literal "Everyone" on a
                // localized system.
                SecurityIdentifier everyOneSid =
                    new SecurityIdentifier(
                            WellKnownSidType.WorldSid,
                            null );
                NTAccount everyOneName = everyOneSid.Translate(
                    typeof( NTAccount ) ) as NTAccount;
                return everyOneName.Value;
            }
        }

        public static void GetSystemMonitorInfo(out short port, out short type, out string machineName)
        {
            // Sentinel values for callers to test. Any exception below is logged as a warning, and
            // the out values keep whatever was assigned before the failure, for example
            // machineName set while port and type stay -1.
            port = -1;
            type = -1;
            machineName = null;
            try
            {
                ConfigurationAccessLayer configurationAccessLayer = Factory.ConfigurationAccessLayer;
                IDataObject localSystemConfigurationEntry = configurationAccessLayer.LocalSystem;
                machineName = DAIUtil.GetStringValue(
                    localSystemConfigurationEntry,
                    0x3001620Au);

                // Only the first SystemTopology child of the local system entry is consulted.
                IList systemTopologyList = ((IHierarchicalDataObject)localSystemConfigurationEntry).GetChildrenOfType("SystemTopology");
                IDataObject systemTopologyData = systemTopologyList[0] as IDataObject;

                IDataObject systemMonitorData = DAIUtil.GetDataObjectValue(
                    systemTopologyData, 0x30016251u);
                // Both settings are stored as unsigned 16-bit values and cast to short for the out
                // parameters.
                port = (short)DAIUtil.GetUInt16Value(systemMonitorData, 0x30016200u);
                type = (short)(DAIUtil.GetUInt16Value(systemMonitorData, 0x30016201u));
            }
            catch (Exception ex)
            {
                Log.LogWarning(LogEvent.unknown, ex.Message, ex);
            }
        }
    }
}
