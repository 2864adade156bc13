using System;
using Zentevik.EvvaVex.Private.Base.Utilities.DataAccess;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.InformationModels;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    /// <summary>Test steps: data objects made through the library (DataItemsFactoryUtil) and filled through their interfaces.</summary>
    internal static class DataObjectSteps
    {
        public static IDataDictionary Dictionary => DAIDictionaryUtil.CompleteMultiDictionary;

        /// <summary>
        /// A new object of the type (persistent or, for a nested type, plain) with the attributes; a value's
        /// C# type gives its PMS VR (string, string[], ushort, int, double, double[], byte[], IDataObject[];
        /// null: present without value).
        /// </summary>
        public static IDataObject New(string type, params (uint Tag, object Value)[] attributes)
        {
            // Nested types such as MFImageObject come back as plain objects and the others as
            // persistent ones, as the callers' casts rely on.
            IDataObject obj = DataItemsFactoryUtil.CreateDataObject(type);
            var write = (IDataObjectWriteAccess)obj;
            foreach (var (tag, value) in attributes)
            {
                // The C# type of the value picks the setter. An int literal goes to SetInt32, so a
                // UInt16 value needs a cast: (ushort)512, not 512. Any other type, such as
                // ushort[] or float, throws rather than being dropped.
                switch (value)
                {
                    case null: obj.SetAttributeNoValue(tag, 15, -1); break;
                    case string s: write.SetString(tag, 15, -1, new[] { s }); break;
                    case string[] s: write.SetString(tag, 16, -1, s); break;
                    case ushort u: write.SetUInt16(tag, 3, -1, new[] { u }); break;
                    case int i: write.SetInt32(tag, 5, -1, new[] { i }); break;
                    case double d: write.SetDouble(tag, 13, -1, new[] { d }); break;
                    case double[] d: write.SetDouble(tag, 14, -1, d); break;
                    case byte[] b: write.SetByte(tag, 0, -1, b); break;
                    case IDataObject[] o: write.SetDataObject(tag, 20, -1, o); break;
                    default: throw new ArgumentException("no PMS VR for " + value.GetType());
                }
            }
            return obj;
        }

        /// <summary>Makes <paramref name="child"/> a child of <paramref name="parent"/>; returns the parent.</summary>
        public static IDataObject Adopt(IDataObject parent, params IDataObject[] children)
        {
            // Both the parent's child list and the child's Parent are set, so the hierarchy can be
            // walked either way.
            foreach (IDataObject child in children)
            {
                ((IHierarchicalDataObjectModify)parent).AddChild((IHierarchicalDataObject)child);
                ((IHierarchicalDataObjectModify)child).Parent = (IHierarchicalDataObject)parent;
            }
            return parent;
        }

        /// <summary>Patient "Müller" with a study holding a two-item MR multi-frame sequence.</summary>
        public static IPersistentDataObject PatientWithStudy()
        {
            IDataObject study = New("Study", (0x0020000Du, "1.2.3"), (0x00280030u, new[] { 0.5, 0.25 }),
                (0x1001100Fu, new[] { New("MFImageObject", (0x00080018u, "1.2.3.4")), New("MFImageObject", (0x00280010u, (ushort)512)) }));
            // The name holds a non-ASCII letter and double quotes, and 00100030 is present without
            // a value.
            IDataObject patient = New("Patient", (0x00100010u, "Müller^\"Jo\""), (0x00100020u, "ID 7"), (0x00101030u, 71.25), (0x00100030u, null));
            return (IPersistentDataObject)Adopt(patient, study);
        }

        /// <summary>Whether both objects hold the same attributes and values (CompareUtil).</summary>
        public static bool Same(IDataObject expected, IDataObject actual)
        {
            // True only for an Equal result; any other comparison outcome counts as different.
            return CompareResult.Equal == CompareUtil.Compare(expected, actual);
        }
    }
}
