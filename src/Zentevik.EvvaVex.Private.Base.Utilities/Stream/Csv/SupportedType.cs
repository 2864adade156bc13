using System;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Stream.Csv
{
  /// <summary>
  /// Csv file's fields(on the header/first row) must have
  /// supported type associated with them
  /// </summary>
 	public enum SupportedType
  {
    /// <summary>
    /// None = 0 is the value of a default-initialised SupportedType.
    /// </summary>
    None = 0,
    Int32 = 1,
    UInt32 = 2,
    Int64 = 3,
    UInt64 = 4,
    Double = 5,
    Single = 6,
    Version = 7,
    DateTime = 8,
    String = 9,
    Bool = 10 
  }
}
