using System.Text;
using System;
using System.Globalization;

using Zentevik.EvvaVex.Private.Interfaces.Utilities;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.InformationModels;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.Query;

using Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.DataAccess;
using Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.Dictionary;
using Zentevik.EvvaVex.Private.Interfaces.DataAccess.DataObject;

namespace Zentevik.EvvaVex.Private.Base.Utilities.DataAccess
{
	/// <summary>
	/// Returns a formatted string.
	/// </summary>
	public static class DAIToString
	{
		/// <summary>
		/// Platform line separator, used between every clause of the composed query text.
		/// </summary>
		private static readonly string EOL = Config.SystemConstants.eol;

		/// <summary>
		/// Only this sort order value prints " DESC". Any other value prints as ascending with no
		/// suffix.
		/// </summary>
		private const int SortOrderDescending = 1;

		#region General helpers

		// ------------------------------------------------------------------------
		// Helpers
		// ------------------------------------------------------------------------
		/// <summary>
		/// Composes the string representation of the data query.
		/// </summary>
		/// <param name="dataQuery">The IDataQuery to use.</param>
		/// <param name="dictionary">The <see cref="IDataDictionary">data dictionary</see> to use when composing the <see cref="string"/>.</param>
		/// <returns>The String representation of this IDataQuery</returns>
		public static string ComposeDataQueryToString(IDataQuery dataQuery, IDataDictionary dictionary)
		{
			// Example output with two sort keys: EOL, "SELECT * FROM Type", EOL, "WHERE expr",
			// EOL, "ORDER BY A, B DESC;", EOL.
			StringBuilder sb = new StringBuilder();
			sb.Append(EOL);
			sb.Append("SELECT * FROM ");
			sb.Append(dataQuery.ObjectType);

			IDataQueryExpression expression = dataQuery.Expression;
			if (expression != null)
			{
				sb.Append(EOL);
				// The expression text may contain patient data, so it is passed through
				// anonymization before being shown.
				sb.Append("WHERE " + PatientAnonymization.AnonymizePatientInfoForDeployment(expression.ToString()));
			}

			System.Collections.IList attrs = dataQuery.SortAttributes;
			// A null or empty sort list leaves out the ORDER BY clause.
			if (attrs != null && attrs.Count > 0)
			{
				sb.Append(EOL);
				sb.Append("ORDER BY ");
				int len = attrs.Count;
				for (int i = 0; i < len; i++)
				{
					IDataSortAttribute sortAttr = (IDataSortAttribute)attrs[i];
					// The comma separates keys, so none comes before the first key.
					if (i > 0)
						sb.Append(", ");
					uint tag = sortAttr.Tag;
					// Names are resolved with the given dictionary.
					// ComposeDataSortAttributeToString uses the overload without one.
					sb.Append(Dictionary.GetTagName(tag, dictionary));
					int sortOrder = sortAttr.SortOrder;
					if (sortOrder == SortOrderDescending)
					{
						sb.Append(" DESC");
					}
				}
			}
			sb.Append(";");
			sb.Append(EOL);
			return sb.ToString();
		}

		/// <summary>
		/// Composes the string representation of the data sort attribute.
		/// </summary>
		/// <param name="dataSortAttribute">The IDataSortAttribute to use.</param>
		/// <returns>The String representation of this IDataSortAttribute</returns>
		public static string ComposeDataSortAttributeToString(IDataSortAttribute dataSortAttribute)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(Dictionary.GetTagName(dataSortAttribute.Tag));
			int sortOrder = dataSortAttribute.SortOrder;
			if (sortOrder == SortOrderDescending)
			{
				sb.Append(" DESC");
			}
			return sb.ToString();
		}
		/// <summary>
		/// Composes the String representation of the data attribute value.
		/// </summary>
		/// <param name="dataAttribute">The IDataAttribute to use.</param>
		/// <returns>The String representation of this IDataAttribute</returns>
		public static string ComposeDataAttributeToString(IDataAttribute dataAttribute)
		{
			StringBuilder sb = new StringBuilder();
			IDataAttributeDefinition attrDef = null;
			// The name comes from the package attribute definition when there is one; otherwise it
			// is looked up from the tag.
			if (dataAttribute is IPkgDataAttribute)
			{
				attrDef = ((IPkgDataAttribute)dataAttribute).AttributeDefinition;
			}
			if (attrDef != null)
			{
				sb.Append(attrDef.Name);
			}
			else
			{
				sb.Append(Dictionary.GetTagName(dataAttribute.Tag));
			}

			int nrElements = dataAttribute.NrOfElements;
			// The element count is shown only for more than one element.
			if (nrElements > 1)
			{
				sb.Append(", nrOfElements " + nrElements);
			}

			// The value is anonymized before it is added to the text.
			sb.Append(" == " + PatientAnonymization.AnonymizePatientInfoForDeployment(dataAttribute.Value));

			return sb.ToString();
		}

		#endregion

		#region DataAttributeValue helpers

		/// <summary>
		/// Composes the String expression for this IInt16.
		/// </summary>
		/// <param name="int16">The IInt16 to use.</param>
		/// <returns>The String expression of this IInt16</returns>
		public static string ComposeInt16AttributeValueToString(IInt16 int16)
		{
			// The interface name prefix keeps values of different types apart, e.g. "(IInt16)5"
			// and "(IInt32)5".
			return "(IInt16)" + int16.Value;
		}

		/// <summary>
		/// Composes the String expression for this IUInt16.
		/// </summary>
		/// <param name="uint16">The IUInt16 to use.</param>
		/// <returns>The String expression of this IUInt16</returns>
		public static string ComposeUInt16AttributeValueToString(IUInt16 uint16)
		{
			return "(IUInt16)" + uint16.Value;
		}

		/// <summary>
		/// Composes the String expression for this IInt32.
		/// </summary>
		/// <param name="int32">The IInt32 to use.</param>
		/// <returns>The String expression of this IInt32</returns>
		public static string ComposeInt32AttributeValueToString(IInt32 int32)
		{
			return "(IInt32)" + int32.Value;
		}

		/// <summary>
		/// Composes the String expression for this IUInt32.
		/// </summary>
		/// <param name="uint32">The IUInt32 to use.</param>
		/// <returns>The String expression of this IUInt32</returns>
		public static string ComposeUInt32AttributeValueToString(IUInt32 uint32)
		{
			return "(IUInt32)" + uint32.Value;
		}

		/// <summary>
		/// Composes the String expression for this IInt64.
		/// </summary>
		/// <param name="int64">The IInt64 to use.</param>
		/// <returns>The String expression of this IInt64</returns>
		public static string ComposeInt64AttributeValueToString(IInt64 int64)
		{
			return "(IInt64)" + int64.Value;
		}

		/// <summary>
		/// Composes the String expression for this ISingle.
		/// </summary>
		/// <param name="theSingle">The ISingle to use.</param>
		/// <returns>The String expression of this ISingle</returns>
		public static string ComposeSingleAttributeValueToString(ISingle theSingle)
		{
			return "(ISingle)" + ComposeSingleToString(theSingle.Value);
		}

		/// <summary>
		/// Compose a String for a Double using the inverse roundtrip specifier.
		/// </summary>
		/// <param name="d">The Double value</param>
		/// <returns>The String representation</returns>
		public static string ComposeDoubleToString(double d)
		{
			// "R" gives a string that parses back to the same value. The invariant culture keeps
			// '.' as the decimal separator whatever the locale.
			string toReturn = d.ToString("R", CultureInfo.InvariantCulture);

			// Checked for length before reading the first character.
			if (toReturn.Length > 0)
			{
				// Any leading '+' is dropped, so positive values print without a sign.
				if (toReturn[0] == '+')
				{
					toReturn = toReturn.Substring(1, toReturn.Length - 1);
				}
			}
			return toReturn;
		}

		/// <summary>
		/// Compose a String for a Single using the inverse roundtrip specifier.
		/// </summary>
		/// <param name="f">The Single value</param>
		/// <returns>The String representation</returns>
		public static string ComposeSingleToString(float f)
		{
			// Same rules as ComposeDoubleToString, applied to float.
			string toReturn = f.ToString("R", CultureInfo.InvariantCulture);

			if (toReturn.Length > 0)
			{
				if (toReturn[0] == '+')
				{
					toReturn = toReturn.Substring(1, toReturn.Length - 1);
				}
			}
			return toReturn;
		}

		/// <summary>
		/// Composes the String expression for this IDouble.
		/// </summary>
		/// <param name="theDouble">The IDouble to use.</param>
		/// <returns>The String expression of this IDouble</returns>
		public static string ComposeDoubleAttributeValueToString(IDouble theDouble)
		{
			return "(IDouble)" + ComposeDoubleToString(theDouble.Value);
		}

		/// <summary>
		/// Composes the String expression for this IString.
		/// </summary>
		/// <param name="theString">The IString to use.</param>
		/// <returns>The String expression of this IString</returns>
		public static string ComposeStringAttributeValueToString(IString theString)
		{
			return "(IString)" + theString.Value;
		}

		/// <summary>
		/// Composes the String expression for this IDataROID.
		/// </summary>
		/// <param name="theDataROID">The IDataROID to use.</param>
		/// <returns>The String expression of this IDataROID</returns>
		public static string ComposeDataROIDAttributeValueToString(IDataROID theDataROID)
		{
			// The ROID value is anonymized, like other values that may identify a patient.
			return "(IDataROID)" + PatientAnonymization.AnonymizePatientInfoForDeployment(theDataROID.Value);
		}

		/// <summary>
		/// Composes the String expression for this IByteArray.
		/// </summary>
		/// <param name="byteArray">The IByteArray to use.</param>
		/// <returns>The String expression of this IByteArray</returns>
		public static string ComposeByteArrayAttributeValueToString(IByteArray byteArray)
		{
			StringBuilder sb = new StringBuilder("(IByteArray)[");
			// An empty array gives last = -1, so the loop is skipped and the output is
			// "(IByteArray)[]". [1, 2, 3] gives "(IByteArray)[1, 2, 3]".
			int last = byteArray.NrOfElements - 1;
			for (int i = 0; i <= last; i++)
			{
				sb.Append(byteArray[i]);
				// The separator goes only between elements, never after the last one.
				if (i < last)
					sb.Append(", ");
			}
			sb.Append("]");
			return sb.ToString();
		}
		/// <summary>
		/// Composes the String expression for this IInt16Array.
		/// </summary>
		/// <param name="int16Array">The IInt16Array to use.</param>
		/// <returns>The String expression of this IInt16Array</returns>
		public static string ComposeInt16ArrayAttributeValueToString(IInt16Array int16Array)
		{
			StringBuilder sb = new StringBuilder("(IInt16Array)[");
			int last = int16Array.NrOfElements - 1;
			for (int i = 0; i <= last; i++)
			{
				sb.Append(int16Array[i]);
				if (i < last)
					sb.Append(", ");
			}
			sb.Append("]");
			return sb.ToString();
		}

		/// <summary>
		/// Composes the String expression for this IUInt16Array.
		/// </summary>
		/// <param name="uint16Array">The IUInt16Array to use.</param>
		/// <returns>The String expression of this IUInt16Array</returns>
		public static string ComposeUInt16ArrayAttributeValueToString(IUInt16Array uint16Array)
		{
			StringBuilder sb = new StringBuilder("(IUInt16Array)[");
			int last = uint16Array.NrOfElements - 1;
			for (int i = 0; i <= last; i++)
			{
				sb.Append(uint16Array[i]);
				if (i < last)
					sb.Append(", ");
			}
			sb.Append("]");
			return sb.ToString();
		}

		/// <summary>
		/// Composes the String expression for this IInt32Array.
		/// </summary>
		/// <param name="int32Array">The IInt32Array to use.</param>
		/// <returns>The String expression of this IInt32Array</returns>
		public static string ComposeInt32ArrayAttributeValueToString(IInt32Array int32Array)
		{
			StringBuilder sb = new StringBuilder("(IInt32Array)[");
			int last = int32Array.NrOfElements - 1;
			for (int i = 0; i <= last; i++)
			{
				sb.Append(int32Array[i]);
				if (i < last)
					sb.Append(", ");
			}
			sb.Append("]");
			return sb.ToString();
		}

		/// <summary>
		/// Composes the String expression for this IUInt32Array.
		/// </summary>
		/// <param name="uint32Array">The IUInt32Array to use.</param>
		/// <returns>The String expression of this IUInt32Array</returns>
		public static string ComposeUInt32ArrayAttributeValueToString(IUInt32Array uint32Array)
		{
			StringBuilder sb = new StringBuilder("(IUInt32Array)[");
			int last = uint32Array.NrOfElements - 1;
			for (int i = 0; i <= last; i++)
			{
				sb.Append(uint32Array[i]);
				if (i < last)
					sb.Append(", ");
			}
			sb.Append("]");
			return sb.ToString();
		}

		/// <summary>
		/// Composes the String expression for this IInt64Array.
		/// </summary>
		/// <param name="int64Array">The IInt64Array to use.</param>
		/// <returns>The String expression of this IInt64Array</returns>
		public static string ComposeInt64ArrayAttributeValueToString(IInt64Array int64Array)
		{
			StringBuilder sb = new StringBuilder("(IInt64Array)[");
			int last = int64Array.NrOfElements - 1;
			for (int i = 0; i <= last; i++)
			{
				sb.Append(int64Array[i]);
				if (i < last)
					sb.Append(", ");
			}
			sb.Append("]");
			return sb.ToString();
		}

		/// <summary>
		/// Composes the String expression for this ISingleArray.
		/// </summary>
		/// <param name="singleArray">The ISingleArray to use.</param>
		/// <returns>The String expression of this ISingleArray</returns>
		public static string ComposeSingleArrayAttributeValueToString(ISingleArray singleArray)
		{
			StringBuilder sb = new StringBuilder("(ISingleArray)[");
			int last = singleArray.NrOfElements - 1;
			for (int i = 0; i <= last; i++)
			{
				// Elements use the same round-trip, invariant-culture format as single values.
				sb.Append(ComposeSingleToString(singleArray[i]));
				if (i < last)
					sb.Append(", ");
			}
			sb.Append("]");
			return sb.ToString();
		}

		/// <summary>
		/// Composes the String expression for this IDoubleArray.
		/// </summary>
		/// <param name="doubleArray">The IDoubleArray to use.</param>
		/// <returns>The String expression of this IDoubleArray</returns>
		public static string ComposeDoubleArrayAttributeValueToString(IDoubleArray doubleArray)
		{
			StringBuilder sb = new StringBuilder("(IDoubleArray)[");
			int last = doubleArray.NrOfElements - 1;
			for (int i = 0; i <= last; i++)
			{
				// Elements use the same round-trip, invariant-culture format as single values.
				sb.Append(ComposeDoubleToString(doubleArray[i]));
				if (i < last)
					sb.Append(", ");
			}
			sb.Append("]");
			return sb.ToString();
		}

		/// <summary>
		/// Composes the String expression for this IStringArray.
		/// </summary>
		/// <param name="stringArray">The IStringArray to use.</param>
		/// <returns>The String expression of this IStringArray</returns>
		public static string ComposeStringArrayAttributeValueToString(IStringArray stringArray)
		{
			StringBuilder sb = new StringBuilder("(IStringArray)[");
			int last = stringArray.NrOfElements - 1;
			for (int i = 0; i <= last; i++)
			{
				sb.Append(stringArray[i]);
				if (i < last)
					sb.Append(", ");
			}
			sb.Append("]");
			return sb.ToString();
		}

		/// <summary>
		/// Composes the String expression for this IDataROIDArray.
		/// </summary>
		/// <param name="dataROIDArray">The IDataROIDArray to use.</param>
		/// <returns>The String expression of this IDataROIDArray</returns>
		public static string ComposeDataROIDArrayAttributeValueToString(IDataROIDArray dataROIDArray)
		{
			StringBuilder sb = new StringBuilder("(IDataROIDArray)[");
			// The whole array goes through anonymization in one call instead of element by
			// element.
			sb.Append(PatientAnonymization.AnonymizePatientInfoForDeployment(dataROIDArray));
			sb.Append("]");
			return sb.ToString();
		}

		/// <summary>
		/// Composes the String expression for this IDataObjectArray.
		/// </summary>
		/// <param name="dataObjectArray">The IDataObjectArray to use.</param>
		/// <returns>The String expression of this IDataObjectArray</returns>
		public static string ComposeDataObjectArrayAttributeValueToString(IDataObjectArray dataObjectArray)
		{
			StringBuilder sb = new StringBuilder("(IDataObjectArray)[");
			int last = dataObjectArray.NrOfElements - 1;
			for (int i = 0; i <= last; i++)
			{
				// Each nested object is written out in full, so output grows with the depth of
				// nesting.
				sb.Append(DAIStreamUtil.StreamDataObject(dataObjectArray[i]));
				if (i < last)
					sb.Append(", ");
			}
			sb.Append("]");
			return sb.ToString();
		}

		#endregion
	}
}
