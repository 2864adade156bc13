namespace Zentevik.EvvaVex.Private.Base.Utilities.DataAccess
{
	/// <summary>
	/// Display names of the mandatoriness codes an object type definition reports for
	/// its attributes (<c>IDataObjectTypeDefinition.GetMandatoriness</c>).
	/// </summary>
	/// <remarks>
	/// Indexed by the code: 0 mandatory (type 1), 1 conditional (type 1C), 2 required but
	/// may be empty (type 2), 3 optional (type 3), 4 not allowed
	/// (see the mandatoriness constants of <see cref="DataObjectUtil"/>).
	/// </remarks>
	public static class MandatorinessStrings
	{
		/// <summary>The DICOM attribute type name of each mandatoriness code.</summary>
		public static readonly string[] dataTypeStrings = new string[]
		{
			"1",            // 0: mandatory
			"1C",           // 1: conditional
			"2",            // 2: required, may be empty
			"3",            // 3: optional
			"not allowed"   // 4: not allowed
		};
	}
}
