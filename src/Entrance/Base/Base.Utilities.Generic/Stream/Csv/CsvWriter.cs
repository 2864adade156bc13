/*
 * Writes rows of strings as CSV text to a StreamWriter encoded as ASCII. WriteAll calls
 * WriteRecord for each row, and WriteRecord emits the fields joined by the field separator and
 * ends the row with the record separator. WriteField quotes a field when it contains a separator
 * or the quote character. Every write goes through the Write overloads, which fail once Close has
 * set output to null. Errors are rethrown by Fail as a FailException carrying the file name and
 * the current record and field numbers.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

using Zentevik.EvvaVex.Public.Exceptions;
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Stream.Csv
{
	/// <summary>
	/// This class writes export files in Comma Separated Value format.
	/// </summary>
	public sealed class CsvWriter<RowType> : IDisposable 
		where RowType : class, IList<string>
	{
		private char fieldSeperator;
		private char quoteCharacter;
		private char recordSeperator;
		private StreamWriter output;
		private int recordNumber;
		private int fieldNumber;
		
		public CsvWriter(string output) : this(new StreamWriter(output, false, Encoding.ASCII)) {}
		public CsvWriter(System.IO.Stream output) : this(new StreamWriter(output,        Encoding.ASCII)) {}
		public CsvWriter(StreamWriter output)
		{
			fieldSeperator  = ',';
			quoteCharacter  = '"';
			recordSeperator = '\n';
			this.output = output;
			recordNumber = 1;
			fieldNumber = 1;
		}
		
		public char FieldSeperator
		{
			get { return fieldSeperator; }
			set { fieldSeperator = value; }
		}
		public char QuoteCharacter
		{
			get { return quoteCharacter; }
			set { quoteCharacter = value; }
		}
		public char RecordSeperator
		{
			get { return recordSeperator; }
			set { recordSeperator = value; }
		}

		public void Close()
		{
			if (output != null)
			{
				try
				{
					output.Close();
				}
				catch (Exception e)
				{
					Log.LogInfoAlways(LogEvent.Csv, "Exception when closing output StreamWriter", e);
					Fail("Closing output failed", e);
				}
				finally
				{
					// output is cleared in finally, after Fail has built its message, so the
					// message still names the file and later writes report the output as closed.
					output = null;
				}
			}
		}		

		public void WriteRecord(RowType record)
		{
			try
			{
				int recordCount = record.Count;

				recordNumber++;
				// fieldNumber counts from 1 within each record so that Fail can report which field
				// failed.
				fieldNumber = 0;
				// An empty row writes nothing at all, not even a record separator.
				if (recordCount > 0)
				{
					recordCount--;

					// all but last field must have the following format.
					for (int i = 0; i < recordCount; i++)
					{
						fieldNumber++;
						WriteField(record[i]);
						Write(fieldSeperator);
					}

					fieldNumber++;
					// last field is not followed by a separator.
					WriteField(record[recordCount]);
					Write(recordSeperator);
				}
			}
			catch (Exception e)
			{
				// Any exception, including a FailException from Write, is wrapped again with the
				// record and field numbers.
				Fail("Wrting record failed", e);
			}
		}

		public void WriteAll(IList<RowType> records)
		{
			foreach (RowType record in records)
			{
				WriteRecord(record);
			}
		}
		
		private void WriteField(string field)
		{
			// Example with the defaults: a,b is written as "a,b" in quotes, and He said "hi" is
			// written as "He said ""hi""" with each quote doubled.
			bool mustQuote = (field.IndexOf(fieldSeperator) >= 0 ||
							 field.IndexOf(recordSeperator) >= 0 ||
							 field.IndexOf(quoteCharacter) >= 0);
			

			if (mustQuote)
			{
				Write(quoteCharacter);

				for (int i = 0; i < field.Length; i++)
				{
						char ch = field[i];
						if (ch == quoteCharacter)
						{
							// double up on quotes.
							Write(quoteCharacter);
							Write(quoteCharacter);
						}
						else
						{
							Write(ch);
						}
				}
				Write(quoteCharacter);
			}
			else
			{
				Write(field);
			}
		}

		private void Write(string val)
		{
			if (output != null)
			{
				output.Write(val);
			}
			else
			{
				Fail("Output is already closed", null);
			}
		}

		private void Write(char val)
		{
			if (output != null)
			{
				output.Write(val);
			}
			else
			{
				Fail("Output is already closed", null);
			}
		}


		private void Fail(string message, Exception e)
		{
			string filename;
			if (output != null)
			{
				// Only a FileStream exposes a file name. Other streams are described by their
				// ToString text.
				FileStream file = output.BaseStream as FileStream;
				filename = file != null
					? file.Name
					: output.BaseStream != null ? output.BaseStream.ToString() : output.ToString();
			}
			else
			{
				filename = "<<closed>>";
			}

			throw new FailException("Error: " + message + " in file " + filename + ", record: " + recordNumber + ", field: " + fieldNumber, e);
		}

		public void Dispose()
		{
			this.Close();
		}

	}
}
