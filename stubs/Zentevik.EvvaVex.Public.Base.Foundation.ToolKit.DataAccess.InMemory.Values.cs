// Stand-in for the platform's in-memory attribute values (IString ... IDataObjectArray, IBulkData):
// only the members this library calls. Each value keeps its elements in a plain array; scalars
// have one element, or none while empty (InitFrom(null)).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Zentevik.EvvaVex.Private.Interfaces.DataAccess.Bulk;
using Zentevik.EvvaVex.Public.Exceptions;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.Bulk;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;

namespace Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.DataAccess.InMemory
{
    #region Base classes

    /// <summary>An attribute value held in memory.</summary>
    public abstract class InMemoryValue : IDataAttributeValue
    {
        /// <summary>The PMS value representation of this kind of value.</summary>
        public abstract PmsRepresentation Representation { get; }

        /// <summary>Number of elements (a scalar has 1, or 0 while empty).</summary>
        public abstract int NrOfElements { get; }

        /// <summary>The elements as a typed array (a new array).</summary>
        public abstract Array Elements { get; }

        /// <summary>Takes the elements of another value of the same element type; null empties the value.</summary>
        public abstract void InitFrom(IDataAttributeValue source);

        /// <summary>A new value of the same class holding the same elements.</summary>
        public abstract InMemoryValue Copy();

        /// <summary>
        /// Compares with a value of the same class, element by element, then by length:
        /// Error for another kind of value, NotAvailable when either is empty.
        /// </summary>
        public CompareResult Compare(IDataAttributeValue other)
        {
            InMemoryValue that = other as InMemoryValue;
            if (that == null || that.GetType() != GetType())
            {
                return CompareResult.Error;
            }
            Array mine = Elements;
            Array theirs = that.Elements;
            if (mine.Length == 0 || theirs.Length == 0)
            {
                return CompareResult.NotAvailable;
            }
            int common = Math.Min(mine.Length, theirs.Length);
            for (int i = 0; i < common; i++)
            {
                int result = CompareElements(mine.GetValue(i), theirs.GetValue(i));
                if (result != 0)
                {
                    return result < 0 ? CompareResult.Less : CompareResult.Greater;
                }
            }
            if (mine.Length == theirs.Length)
            {
                return CompareResult.Equal;
            }
            return mine.Length < theirs.Length ? CompareResult.Less : CompareResult.Greater;
        }

        /// <summary>Compares two elements (ordinal for strings).</summary>
        protected virtual int CompareElements(object a, object b)
        {
            string sa = a as string;
            if (sa != null || b is string)
            {
                return string.CompareOrdinal(sa, b as string);
            }
            return Comparer<object>.Default.Compare(a, b);
        }

        /// <summary>The elements as text, separated by "\" (invariant culture).</summary>
        public override string ToString()
        {
            Array elements = Elements;
            StringBuilder text = new StringBuilder();
            for (int i = 0; i < elements.Length; i++)
            {
                if (i > 0)
                {
                    text.Append('\\');
                }
                text.Append(Convert.ToString(elements.GetValue(i), CultureInfo.InvariantCulture));
            }
            return text.ToString();
        }
    }

    /// <summary>A single value of type T.</summary>
    public abstract class InMemoryScalar<T> : InMemoryValue
    {
        private T value;
        private bool hasValue;

        /// <summary>The value (setting it makes the value non-empty).</summary>
        public T Value
        {
            get { return value; }
            set
            {
                this.value = value;
                hasValue = true;
            }
        }

        public override int NrOfElements
        {
            get { return hasValue ? 1 : 0; }
        }

        public override Array Elements
        {
            get { return hasValue ? new T[] { value } : new T[0]; }
        }

        public override void InitFrom(IDataAttributeValue source)
        {
            if (source == null)
            {
                value = default(T);
                hasValue = false;
                return;
            }
            InMemoryValue other = source as InMemoryValue;
            T[] elements = other != null ? other.Elements as T[] : null;
            if (elements == null || elements.Length > 1)
            {
                throw new FailException("A " + GetType().Name + " cannot take the value of a " + source.GetType().Name);
            }
            hasValue = elements.Length == 1;
            value = hasValue ? elements[0] : default(T);
        }

        public override InMemoryValue Copy()
        {
            return (InMemoryValue)MemberwiseClone();
        }
    }

    /// <summary>An array of values of type T.</summary>
    public abstract class InMemoryArray<T> : InMemoryValue
    {
        private T[] elements = new T[0];

        public override int NrOfElements
        {
            get { return elements.Length; }
        }

        public override Array Elements
        {
            get { return (T[])elements.Clone(); }
        }

        /// <summary>The element at the index.</summary>
        public T this[int index]
        {
            get { return elements[index]; }
        }

        /// <summary>The element at the index.</summary>
        public T get_Element(int index)
        {
            return elements[index];
        }

        /// <summary>The elements first to last (both included).</summary>
        public T[] GetElementsRange(int first, int last)
        {
            int count = last - first + 1;
            if (count <= 0)
            {
                return new T[0];
            }
            T[] range = new T[count];
            Array.Copy(elements, first, range, 0, count);
            return range;
        }

        /// <summary>Takes a copy of the elements (null: none).</summary>
        public void SetElements(T[] values)
        {
            elements = values == null ? new T[0] : (T[])values.Clone();
        }

        /// <summary>Makes the array hold that many (default) elements.</summary>
        public void Init(int nrOfElements)
        {
            elements = new T[nrOfElements];
        }

        /// <summary>Replaces the elements first to last (both included), growing the array if needed.</summary>
        public void SetElementsRange(int first, int last, T[] values)
        {
            if (last >= elements.Length)
            {
                Array.Resize(ref elements, last + 1);
            }
            Array.Copy(values, 0, elements, first, last - first + 1);
        }

        public override void InitFrom(IDataAttributeValue source)
        {
            if (source == null)
            {
                elements = new T[0];
                return;
            }
            InMemoryValue other = source as InMemoryValue;
            T[] values = other != null ? other.Elements as T[] : null;
            if (values == null)
            {
                throw new FailException("A " + GetType().Name + " cannot take the value of a " + source.GetType().Name);
            }
            elements = values;
        }

        public override InMemoryValue Copy()
        {
            InMemoryArray<T> copy = (InMemoryArray<T>)MemberwiseClone();
            copy.elements = (T[])elements.Clone();
            return copy;
        }
    }

    #endregion

    #region Scalars

    public class InMemoryString : InMemoryScalar<string>, IString
    {
        public override PmsRepresentation Representation { get { return PmsRepresentation.STRING; } }
    }

    public class InMemoryInt16 : InMemoryScalar<short>, IInt16
    {
        public override PmsRepresentation Representation { get { return PmsRepresentation.INT16; } }
    }

    public class InMemoryUInt16 : InMemoryScalar<ushort>, IUInt16
    {
        public override PmsRepresentation Representation { get { return PmsRepresentation.UINT16; } }
    }

    public class InMemoryInt32 : InMemoryScalar<int>, IInt32
    {
        public override PmsRepresentation Representation { get { return PmsRepresentation.INT32; } }
    }

    public class InMemoryUInt32 : InMemoryScalar<uint>, IUInt32
    {
        public override PmsRepresentation Representation { get { return PmsRepresentation.UINT32; } }
    }

    public class InMemoryInt64 : InMemoryScalar<long>, IInt64
    {
        public override PmsRepresentation Representation { get { return PmsRepresentation.INT64; } }
    }

    public class InMemorySingle : InMemoryScalar<float>, ISingle
    {
        public override PmsRepresentation Representation { get { return PmsRepresentation.SINGLE; } }
    }

    public class InMemoryDouble : InMemoryScalar<double>, IDouble
    {
        public override PmsRepresentation Representation { get { return PmsRepresentation.DOUBLE; } }
    }

    public class InMemoryDataROID : InMemoryScalar<string>, IDataROID
    {
        public override PmsRepresentation Representation { get { return PmsRepresentation.DATA_ROID; } }
    }

    #endregion

    #region Arrays

    public class InMemoryByteArray : InMemoryArray<byte>, IByteArray
    {
        public override PmsRepresentation Representation { get { return PmsRepresentation.BYTE_ARRAY; } }
    }

    public class InMemoryInt16Array : InMemoryArray<short>, IInt16Array
    {
        public override PmsRepresentation Representation { get { return PmsRepresentation.INT16_ARRAY; } }
    }

    public class InMemoryUInt16Array : InMemoryArray<ushort>, IUInt16Array
    {
        public override PmsRepresentation Representation { get { return PmsRepresentation.UINT16_ARRAY; } }
    }

    public class InMemoryInt32Array : InMemoryArray<int>, IInt32Array
    {
        public override PmsRepresentation Representation { get { return PmsRepresentation.INT32_ARRAY; } }
    }

    public class InMemoryUInt32Array : InMemoryArray<uint>, IUInt32Array
    {
        public override PmsRepresentation Representation { get { return PmsRepresentation.UINT32_ARRAY; } }
    }

    public class InMemoryInt64Array : InMemoryArray<long>, IInt64Array
    {
        public override PmsRepresentation Representation { get { return PmsRepresentation.INT64_ARRAY; } }
    }

    public class InMemorySingleArray : InMemoryArray<float>, ISingleArray
    {
        public override PmsRepresentation Representation { get { return PmsRepresentation.SINGLE_ARRAY; } }
    }

    public class InMemoryDoubleArray : InMemoryArray<double>, IDoubleArray
    {
        public override PmsRepresentation Representation { get { return PmsRepresentation.DOUBLE_ARRAY; } }
    }

    public class InMemoryStringArray : InMemoryArray<string>, IStringArray
    {
        public override PmsRepresentation Representation { get { return PmsRepresentation.STRING_ARRAY; } }
    }

    public class InMemoryDataROIDArray : InMemoryArray<string>, IDataROIDArray
    {
        public override PmsRepresentation Representation { get { return PmsRepresentation.DATA_ROID_ARRAY; } }
    }

    /// <summary>An array of nested data objects (a sequence); the objects are held, not copied.</summary>
    public class InMemoryDataObjectArray : InMemoryArray<IDataObject>, IDataObjectArray
    {
        public override PmsRepresentation Representation { get { return PmsRepresentation.DATA_OBJECT_ARRAY; } }

        /// <summary>Nested objects compare by their contents.</summary>
        protected override int CompareElements(object a, object b)
        {
            IDataAttributeValue value = a as IDataAttributeValue;
            if (value == null || !(b is IDataAttributeValue))
            {
                return a == b ? 0 : (a == null ? -1 : 1);
            }
            CompareResult result = value.Compare((IDataAttributeValue)b);
            return result == CompareResult.Less ? -1 : (result == CompareResult.Greater ? 1 : (result == CompareResult.Equal ? 0 : 1));
        }

        /// <summary>The types of the nested objects, separated by "\".</summary>
        public override string ToString()
        {
            Array elements = Elements;
            StringBuilder text = new StringBuilder();
            for (int i = 0; i < elements.Length; i++)
            {
                if (i > 0)
                {
                    text.Append('\\');
                }
                IDataObject nested = (IDataObject)elements.GetValue(i);
                text.Append(nested == null ? null : nested.Type);
            }
            return text.ToString();
        }
    }

    #endregion

    #region Bulk data

    /// <summary>Bulk data held in memory as one byte array.</summary>
    public class InMemoryBulkData : InMemoryValue, IBulkData, IBulkDataMemory, IBulkDataAccess, IBulkDataRandomAccess
    {
        private byte[] bytes = new byte[0];

        public override PmsRepresentation Representation { get { return PmsRepresentation.BULK_DATA; } }

        /// <summary>Bulk data is one element.</summary>
        public override int NrOfElements { get { return 1; } }

        /// <summary>The bytes.</summary>
        public override Array Elements { get { return (byte[])bytes.Clone(); } }

        /// <summary>Size in bytes.</summary>
        public long Size { get { return bytes.Length; } }

        /// <summary>Takes a copy of the bytes (null: none).</summary>
        public void Init(byte[] bytes)
        {
            this.bytes = bytes == null ? new byte[0] : (byte[])bytes.Clone();
        }

        public void GetBulk(long size, ref byte[] buffer)
        {
            GetBulkSegment(0, size, ref buffer, 0);
        }

        public void GetBulkSegment(long offset, long size, ref byte[] buffer, long bufferOffset)
        {
            if (buffer == null)
            {
                buffer = new byte[bufferOffset + size];
            }
            Array.Copy(bytes, offset, buffer, bufferOffset, size);
        }

        public override void InitFrom(IDataAttributeValue source)
        {
            InMemoryBulkData other = source as InMemoryBulkData;
            if (source != null && other == null)
            {
                throw new FailException("An InMemoryBulkData cannot take the value of a " + source.GetType().Name);
            }
            bytes = other == null ? new byte[0] : (byte[])other.bytes.Clone();
        }

        public override InMemoryValue Copy()
        {
            InMemoryBulkData copy = new InMemoryBulkData();
            copy.bytes = (byte[])bytes.Clone();
            return copy;
        }

        public override string ToString()
        {
            return "BulkData[" + bytes.Length + "]";
        }
    }

    #endregion
}
