using System.Collections.Generic;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Stream.Csv
{
	/// <summary>
	/// A CSV row: the string list that <see cref="CsvReader{RowType}"/> fills and
	/// <see cref="CsvWriter{RowType}"/> writes, whose cells are read and written
	/// as typed values through <see cref="CsvValue"/>.
	/// </summary>
	public class CsvRow : List<string>
	{
		/// <summary>
		/// The typed cell at the given index, sharing this row's strings.
		/// </summary>
		public CsvValue Value(int index)
		{
			return new CsvValue(this, index);
		}
	}
}
