namespace Zentevik.EvvaVex.Private.Base.Utilities.Stream.Csv
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.IO;
    using System.Collections;

    using Zentevik.EvvaVex.Private.Base.Utilities.Logging;
    using Zentevik.EvvaVex.Public.Exceptions;

    /// <summary>
    /// Reader for CSV (Comma seperated values) files.
    /// 
    /// This implementation is based on rfc 1079, and supports:
    /// - Any character can be used as a field seperator
    /// - Any character can be used as a quote character
    /// - Any character can be used as a record seperator (APart from \r during CrLf)
    /// 
    /// Available properties: FieldSeperator, QuoteCharacter and RecordSeperator.
    ///
    /// The defaults are ',', '"' and '\n'.On windows, to allow auto-recognition of \r\n this behaviour
    /// is disabled - that means if you set RecordSeperatyor == \r or QuoteCharacter == \r or FieldSeperator == \r
    /// the behaviour for this character is to be replaced by \n.This mean thatno conversion is done on Macintosh (\r is default)
    /// and conversion happens on windows platform(\r\n is converted to \n) and on Unix platform there is no difference.
    /// 
    /// The implementation is somewhat generic.It operates as a stream on a given file or stream and can be accessed randomly.
    /// It does not check if you go beyond the end of a file.                 
    /// 
    /// </summary>
    /// <example> 
    /// To access a file, use code like this:
    /// <code source="Examples.txt" lang="C#"/>
    /// </example>
    public sealed class CsvReader<RowType> : IEnumerable<RowType>, IDisposable where RowType: class, IList<string>, new()
    {
        /// <summary>
        /// When false, Peek and Consume drop every '\r' from the input, so "\r\n" reads as "\n" and
        /// a lone '\r' disappears. It becomes true only while one of the three special characters
        /// is '\r'.
        /// </summary>
        private bool crHasSemantics;
        private char fieldSeperator;
        private char quoteCharacter;
        private char recordSeperator;

        private StreamReader input;
        /// <summary>
        /// Both counters start at 1 and are used only in Fail messages. Consume bumps lineNumber on
        /// every record separator, including one inside a quoted field.
        /// </summary>
        private int lineNumber;
        private int linePos;

        /// <summary>
        /// If the file does not exist, input stays null. Peek then returns -1, so ReadRecord
        /// returns null at once and ReadAll gives an empty list instead of throwing.
        /// </summary>
        public CsvReader(string input) 
        {
            if (File.Exists(input))
            {
                Init(new StreamReader(input, Encoding.UTF8));
            }
            else
            {
                Init(null);
            }
        }

        /// <summary>
        /// The stream is read as UTF-8. Close closes this StreamReader, which also closes the
        /// stream passed in.
        /// </summary>
        public CsvReader(Stream input)
        {
            Init(new StreamReader(input, Encoding.UTF8));
        }

        public CsvReader(StreamReader input)
        {
            Init(input);
        }

        private void Init(StreamReader input)
        {
            this.fieldSeperator = ',';
            this.quoteCharacter = '\"';
            this.recordSeperator = '\n';
            this.crHasSemantics = false;
            this.input = input;
            this.lineNumber = 1;
            this.linePos = 1;
        }

        /// <remarks>
        /// Set the Field Seperator. 
        /// </remarks>
        public char FieldSeperator
        {
            get 
            {
                return fieldSeperator;
            }
            set
            {
                this.fieldSeperator = value;
                // The flag is recomputed from all three characters, so moving one of them off '\r'
                // clears it only if no other is still '\r'.
                this.crHasSemantics = this.recordSeperator == '\r' || this.quoteCharacter == '\r' || this.fieldSeperator == '\r';
            }
        }

        /// <remarks>
        /// Set the Quote Character. 
        /// </remarks>
        public char QuoteCharacter
        {
            get 
            {
                return quoteCharacter;
            }
            set
            {
                this.quoteCharacter = value;
                this.crHasSemantics = this.recordSeperator == '\r' || this.quoteCharacter == '\r' || this.fieldSeperator == '\r';
            }
        }

        /// <remarks>
        /// Set the Record Seperator
        /// </remarks>
        public char RecordSeperator
        {
            get
            {
                return this.recordSeperator;
            }

            set
            {
                this.recordSeperator = value;
                this.crHasSemantics = this.recordSeperator == '\r' || this.quoteCharacter == '\r' || this.fieldSeperator == '\r';
            }
        }

        /// <summary>
        /// Close the data stream.
        /// </summary>
        public void Close()
        {
            // Close can be called more than once. A close error is logged, not thrown, and input
            // is set to null so later Peek and Consume calls return -1.
            if (input != null)
            {
                try
                {
                    input.Close();
                }
                catch (Exception e)
                {
                    Log.LogInfoAlways(Utilities.Stream.LogEvent.io, "Exception when closing input StreamReader", e);
                }
                input = null;
            }
        }

        /// <summary>
        /// Retrieves the next row from the file.
        /// </summary>
        /// <returns>Retrieved row, or null when no (more) record can be found.</returns>
        public RowType ReadRecord()
        {
            // Example: "a,b\n" gives "a" (comma, not end) then "b" (newline, end), so the row is
            // [a,b]. An empty line gives [""] and is still returned. "a," at end of input gives
            // [a], because the empty field after the comma reads as null at EOF and is dropped.
            RowType row = new RowType();
            bool end;
            do
            {
                string field = ReadField(out end);

                if (field != null)
                {
                    row.Add(field);    
                }
            }
            // While the last record is empty (which is the only one which a reader will return as such) skip it.
            while(end != true);

            // An empty row means end of input was reached before any field, which is how callers
            // detect the end.
            if (row.Count != 0 )
            {
                return row;
            }

            return null;
        }

        private string ReadField(out bool endOfRecord)
        {
            // Peek does not consume, so the sub-readers still see the first character; a quoted
            // field consumes its own opening quote.
            int currentChar = Peek();

            string value;
            
            if (currentChar == -1)
            {
                value = null;
            }
            // If we're in the middle of an empty line, return an empty string; allow the caller to skip empty strings in empty lines.
            else if (currentChar == this.recordSeperator)
            {
                value = String.Empty;
            }
            else if (currentChar == this.fieldSeperator)
            {
                value = String.Empty;
            }
            else if (currentChar == this.quoteCharacter)
            {
                value = this.ReadQuotedField();
            }
            else
            {
                value = this.ReadNonQuotedField();
            }

            // Every field must be followed by a field separator, a record separator or EOF. For
            // example, "\"ab\"x" ends the quoted field and then fails on 'x'.
            if (value != null)
            {
                // When (attempting to) read a field we expect that the field ends with either EOF, the field-seperator or record-seperator.
                // As all protected Read-methods do not consume the EOF we consume that character here.
                currentChar = this.Consume();
                if (currentChar == -1)
                {
                    endOfRecord = true;
                }
                else if (currentChar == this.fieldSeperator)
                {
                    endOfRecord = false;
                }
                else if (currentChar == this.recordSeperator)
                {
                    endOfRecord = true;
                }
                else
                {
                    // Fail always throws. This assignment only satisfies definite assignment of
                    // the out parameter.
                    this.Fail(@"Unexpected Character: '" + (char)currentChar + "' - 0x" + ((uint)currentChar).ToString("X"));
                    endOfRecord = true;
                }
            }
            else
            {
                endOfRecord = true;
            }

            return value;
        }

        /// <summary>
        /// Separators inside quotes are kept as they are, and a doubled quote becomes one quote:
        /// "a""b" reads as a"b. The closing quote is consumed, but the separator after it is not.
        /// </summary>
        private string ReadQuotedField()
        {
            StringBuilder builder = new StringBuilder(260);

            int currentChar = this.Consume();

            if (currentChar != this.quoteCharacter)
            {
                Fail(@"Quote Character expected");
            }

            bool endOfField = false;

            while (!endOfField)
            {
                currentChar = this.Consume();
                if (currentChar == -1)
                {
                    // Fail throws here, so -1 is never appended as a character.
                    Fail("Unexpected end of file");
                }

                if (currentChar == this.quoteCharacter)
                {
                    // read escaped quote
                    if (this.Peek() == this.quoteCharacter)
                    {
                        this.Consume();
                        builder.Append((char)currentChar);
                    }
                    else
                    {
                        endOfField = true;
                    }
                }
                else
                {
                    builder.Append((char)currentChar);
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// Stops before the terminator without consuming it. A quote character after the first
        /// position is kept literally: ab"c reads as ab"c.
        /// </summary>
        private string ReadNonQuotedField()
        {
            StringBuilder builder = new StringBuilder(260);

            int currentChar = this.Peek();
            while (!(currentChar == this.fieldSeperator
                  || currentChar == this.recordSeperator
                  || currentChar == -1))
            {
                this.Consume();
                builder.Append((char)currentChar);
                currentChar = this.Peek();
            }

            return builder.ToString();
        }

        /// <summary>
        /// With no '\r' semantics, the '\r' is read past and the next character is peeked
        /// recursively, so a run of '\r' characters is skipped. Reaching EOF closes the reader, so
        /// a later Fail reports &lt;&lt;closed&gt;&gt; as the source.
        /// </summary>
        private int Peek()
        {
            if (this.input == null)
            {
                return -1;
            }
            else
            {
                int currentChar = this.input.Peek();

                if (currentChar == '\r' && this.crHasSemantics == false)
                {
                    // Eat the \r character is this cype does not assign it semantics, so we always do \r\n == \n
                    this.input.Read();
                    // Get the next char as semantic
                    currentChar = this.Peek();
                }

                if (currentChar == -1)
                {
                    Close();
                }

                return currentChar;
            }
        }

        private int Consume()
        {
            if (this.input == null)
            {
                return -1;
            }

            // A '\r' without semantics is neither returned nor counted in linePos.
            int currentChar = this.input.Read();
            if (currentChar == '\r' && this.crHasSemantics == false)
            {
                // Eat the \r character is this cype does not assign it semantics, so we always do \r\n == \n
                currentChar = Consume();
            }

            if (currentChar == -1)
            {
                Close();
            }
            else if (currentChar == recordSeperator)
            {
                this.lineNumber++;
                this.linePos = 1;
            }
            else
            {
                this.linePos++;
            }

            return currentChar;
        }

        // Always throw an exception
        private void Fail(string message)
        {
            // Builds a source name for the message: the file name for file streams, otherwise the
            // stream's or reader's ToString.
            string source;
            if (this.input != null)
            {
                FileStream fileStream = input.BaseStream as FileStream;
                if (fileStream != null)
                {
                    source = fileStream.Name;
                }
                else if (this.input.BaseStream != null)
                {
                    source = this.input.BaseStream.ToString();
                }
                else
                {
                    source = this.input.ToString();
                }
            }
            else
            {
                source = @"<<closed>>";
            }


            throw new FailException("Error: " + message + " in file " + source + ", line: " + this.lineNumber + ", position: " + this.linePos);
        }

        /// <summary>
        /// Reads only the records left from the current position. 260 is just the initial capacity.
        /// </summary>
        public IList<RowType> ReadAll()
        {
            List<RowType> result = new List<RowType>(260);

            RowType currentRow = null;
            while((currentRow = ReadRecord()) != null)
            {
                result.Add(currentRow);
            }

            return result;
        }

        public void Dispose()
        {
            Close();
        }

        /// <summary>
        /// The enumerator reads from the shared stream and never rewinds. A second enumeration
        /// continues where the first stopped, and after the end it yields nothing.
        /// </summary>
        private IEnumerator<RowType> GetEnum()
        {
            RowType row = ReadRecord();
            while(row != null)
            {
                yield return row;
                row = ReadRecord();
            }
        }

        public IEnumerator<RowType> GetEnumerator()
        {
            return this.GetEnum();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnum();
        }
    }
}
