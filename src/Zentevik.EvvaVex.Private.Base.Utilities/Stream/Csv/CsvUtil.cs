using System.IO;

using Zentevik.EvvaVex.Public.Exceptions.Miscellaneous;
using Zentevik.EvvaVex.Public.Types.Extension.PrivateBase.Utilities;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Stream.Csv
{
	/// <summary>
	/// Csv utility class
	/// </summary>
	internal static class CsvUtil
  {
    /// <summary>
    /// Csv file's record field is separated by ','
    /// </summary>
    internal const char FieldSeperator = ',';

    /// <summary>
    /// Csv file's fields are quoted using '"'
    /// </summary>
    internal const char QuoteCharacter = '"';

    /// <summary>
    /// Csv file's records are separated by '\n'
    /// </summary>
    internal const char RecordSeperator = '\n';

    /// <summary>
    /// Csv file's records also contains '\r'
    /// </summary>
    internal const char CarriageReturn = '\r';

    /// <summary>
    /// Csv file's Eof is represented by -1
    /// </summary>
    internal const int Eof = -1;

  }
}
