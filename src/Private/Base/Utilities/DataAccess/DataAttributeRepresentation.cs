namespace Zentevik.EvvaVex.Private.Base.Utilities.DataAccess
{
	/// <summary>
	/// The representations an attribute definition reports in
	/// <c>IDataAttributeDefinition.Representation</c>, named after the kind of value they hold.
	/// </summary>
	/// <remarks>
	/// The sortable ones are the PMS value representation codes of the single values
	/// (<see cref="PMSValueRep"/>: Int16, UInt16, Int32, UInt32, Single, Double, String), so that a
	/// definition's representation can be compared with them directly
	/// (see <see cref="DAISortUtil"/>). The kinds that are not sorted on have codes of
	/// their own outside that range.
	/// </remarks>
	public static class DataAttributeRepresentation
	{
		#region Sortable representations
		/// <summary>Signed 16 bit integer.</summary>
		public const int DA_SSHORT = PMSValueRep.Int16;
		/// <summary>Unsigned 16 bit integer.</summary>
		public const int DA_USHORT = PMSValueRep.UInt16;
		/// <summary>Signed 32 bit binary integer.</summary>
		public const int DA_SBIN = PMSValueRep.Int32;
		/// <summary>Unsigned 32 bit binary integer.</summary>
		public const int DA_UBIN = PMSValueRep.UInt32;
		/// <summary>Single precision floating point.</summary>
		public const int DA_FLOAT = PMSValueRep.Single;
		/// <summary>Double precision floating point.</summary>
		public const int DA_DOUBLE = PMSValueRep.Double;
		/// <summary>Character string.</summary>
		public const int DA_STR = PMSValueRep.String;
		#endregion

		#region Other representations
		/// <summary>Signed character.</summary>
		public const int DA_SCHAR = 101;
		/// <summary>Unsigned character.</summary>
		public const int DA_UCHAR = 102;
		/// <summary>Complex number.</summary>
		public const int DA_COMPLEX = 103;
		/// <summary>Binary object (bulk data).</summary>
		public const int DA_BINARY_OBJECT = 104;
		/// <summary>Defined term (enumerated string).</summary>
		public const int DA_DEFINED_TERM = 105;
		#endregion
	}
}
