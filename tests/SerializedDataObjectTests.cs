/*
 * Checks that a data object wrapped in SerializedDataObject survives a BinaryFormatter round trip
 * as a separate object with the same content, nested children included.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.DataAccess;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using static Zentevik.EvvaVex.Private.Base.Utilities.Tests.DataObjectSteps;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class SerializedDataObjectTests
    {
        [Fact]
        public void SerializedDataObject_TravelsThroughABinaryFormatterAsAnEqualObject()
        {
            // The series mixes string, number and nested-object attributes, so each kind of value
            // has to survive the trip.
            IDataObject series = New("Series", (0x0020000Eu, "1.2.840.5"), (0x00080060u, "MR"), (0x00200011u, 4),
                (0x1001100Fu, new[] { New("MFImageObject", (0x00080018u, "1.2.840.5.1")) }));
            var stream = new MemoryStream();
            new BinaryFormatter().Serialize(stream, new SerializedDataObject(series));
            stream.Position = 0;

            var back = (SerializedDataObject)new BinaryFormatter().Deserialize(stream);

            // NotSame shows the object was rebuilt from the bytes, and Same must still accept it
            // as matching the original.
            Assert.NotSame(series, back.IDataObject);
            Assert.True(Same(series, back.IDataObject));
        }
    }
}
