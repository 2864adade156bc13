namespace Zentevik.EvvaVex.Private.Base.Utilities.Stream
{
	using Zentevik.EvvaVex.Private.Interfaces.Stream;
	using System;
	using System.IO;

	using Zentevik.EvvaVex.Private.Base.Utilities.Logging;

  /// <summary>
  /// This class provides a simple text tokenizer.
  /// Tokens can be accepted, or  number and text values can be extracted from the current token.
  ///  If the requested token is not present, <c>null</c>
  ///  is returned (type accept methods always return a boolean value of false for this case).
  ///  One of the Init methods must be called before beginning to parse.
  ///  The Init(TextReader) method remains available for those who don't
  ///  want to support UTF-8 or other multi-byte character sets.
  ///  
  ///  Parse values must be the same type as the next token of the stream.
  ///  i.e. you must AccepString if the current token is a text sequence (letters)
  ///  and you must AcceptInt if the current token is a number digit sequence (numbers).
  ///  The set methods along the lines of <c>SetWordChars</c> determine what kind of characters
  ///  make up a token calling these methods on your input string, prior to calling
  ///  a parse method, is almost always required since the default parser does not
  ///  discriminate very well on types of Strings.
  ///  
  /// Quoted sections in the input string are taken as legal strings, if a string
  ///  is found, the double and int parse will fail.
  ///  
  /// A set of methods are provided to handle the case where specific tokens
  ///  need to be matched. 
  /// </summary>
	public class TextStream : ITextStreamable
	{
		protected EVTokenizer tokenizer;

    public virtual bool IsEol
    {
			get
			{
				try
				{
					// We are taking care to undo our use of EOLs afterwards to avoid mixes in the Service clients, where the TextStreams are shared, e.g. by  script / editor
					tokenizer.EolIsSignificant(true);
					int type = tokenizer.NextToken();

					if (type == EVTokenizer.EOL)
					{	
						tokenizer.EolIsSignificant(false);
						return true;
					}
					else
					{
						tokenizer.PushBack();
						tokenizer.EolIsSignificant(false);
						return false;						
					}
				}
				catch (IOException e)
				{  			
					LogException(e);
				}
				return false;
			}
    }
    
    
		public virtual string StringValue
		{
			get
			{
				try
				{
					int i = tokenizer.NextToken();
					// -3 == TT_WORD which is necessary since it used to not be stored from StreamTokenizer, and is a kluge
					if (i == EVTokenizer.TT_WORD || i == '\"' || i == '\'')
						return tokenizer.Sval;
					else tokenizer.PushBack();
				}
				catch (IOException e)
				{
					LogException(e);
				}
				return null;
			}
		}

		public virtual long LongValue
		{
			get
			{
				try
				{
					int i = tokenizer.NextToken();
					if (i == EVTokenizer.TT_NUMBER)
					{
						return (long) tokenizer.Nval;
					}

					tokenizer.PushBack();
				}
				catch (System.IO.IOException e)
				{
					LogException(e);
				}
				throw MakeRuntimeException("No Long token");
			}
		}  
        

		public virtual string HexValue
		{
			get
			{
				try
				{
					int i = tokenizer.NextToken();
					// -3 == TT_WORD which is necessary since it used to not be stored from StreamTokenizer, and is a kluge
					if (i == EVTokenizer.TT_WORD)
					{
                        int convertedInt = int.Parse(tokenizer.Sval, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture);
                        string convertedString = System.Convert.ToString(convertedInt, 16);
                        return convertedString;
					}
					if (i == EVTokenizer.TT_NUMBER)
					{
                        return System.Convert.ToString(tokenizer.Nval);
                    }
				}
				catch(IOException e)
				{
					LogException(e);
				}
                catch(FormatException e)
                {
                    LogException(e);
                }
				tokenizer.PushBack();
				return null;
			}
		}


    public virtual bool IsNumber
    {
			get
			{
				try
				{                    
					return tokenizer.PeekToken() == EVTokenizer.TT_NUMBER;
				}
				catch (IOException e)
				{
					LogException(e);
				}
				return false;
			}
    }    
               

		public virtual double DoubleValue
		{
			get
			{
				try
				{
					int i = tokenizer.NextToken();
					if (i == EVTokenizer.TT_NUMBER)
					{
						return tokenizer.Nval;
					}
					else if (i == EVTokenizer.TT_WORD)
					{
						string upperValue = tokenizer.Sval;

						if (string.Compare(upperValue, "NaN", true, System.Globalization.CultureInfo.InvariantCulture) == 0)
						{
							return double.NaN;
						}

						if (string.Compare(upperValue, "-Infinity", true, System.Globalization.CultureInfo.InvariantCulture) == 0)
						{
							return double.NegativeInfinity;
						}

						if (string.Compare(upperValue, "Infinity", true, System.Globalization.CultureInfo.InvariantCulture) == 0)
						{
							return double.PositiveInfinity;
						}
					}

					tokenizer.PushBack();
				}
				catch (System.IO.IOException e)
				{
					LogException(e);
				}
				throw MakeRuntimeException("No Double token");
			}
		}

		public virtual float FloatValue
		{
			get
			{
				try
				{
					int i = tokenizer.NextToken();
					if (i == EVTokenizer.TT_NUMBER)
					{
						return (float) tokenizer.Nval;
					}
					else if (i == EVTokenizer.TT_WORD)
					{
						string upperValue = tokenizer.Sval;

						if (string.Compare(upperValue, "NaN", true, System.Globalization.CultureInfo.InvariantCulture) == 0)
						{
							return float.NaN;
						}

						if (string.Compare(upperValue, "-Infinity", true, System.Globalization.CultureInfo.InvariantCulture) == 0)
						{
							return float.NegativeInfinity;
						}

						if (string.Compare(upperValue, "Infinity", true, System.Globalization.CultureInfo.InvariantCulture) == 0)
						{
							return float.PositiveInfinity;
						}
					}

					tokenizer.PushBack();
				}
				catch (System.IO.IOException e)
				{
					LogException(e);
				}
				throw MakeRuntimeException("No Float token");
			}
		}


		public virtual int Delimiter
		{
			get
			{
				try
				{
					int i = tokenizer.NextToken();
					if (i != EVTokenizer.TT_WORD && i != EVTokenizer.TT_NUMBER)
						return i;

					tokenizer.PushBack();
				}
				catch (System.IO.IOException e)
				{
					LogException(e);
				}
				throw MakeRuntimeException("No delimiter token");
			}
		}

    public virtual int LineNumber
    {
			get
			{
				return tokenizer.Lineno();
			}
    }


		public virtual void  Init(Stream inputStream)
		{
			tokenizer = new EVTokenizer();
			tokenizer.Init(inputStream);
			
			tokenizer.SlashSlashComments(true);
			tokenizer.SlashStarComments(true);
			tokenizer.EolIsSignificant(false);
			
			tokenizer.QuoteChar('\"');
			tokenizer.QuoteChar('\'');
		    tokenizer.WordChars('_', '_');
			tokenizer.WordChars('&', '&');
			tokenizer.WordChars('$', '$');
			tokenizer.WordChars(';', ';');
			tokenizer.WordChars(',', ',');
		}
        
		public virtual void  Init(TextReader inputReader)
		{
			tokenizer = new EVTokenizer();
			tokenizer.Init(inputReader);

			tokenizer.SlashSlashComments(true);
			tokenizer.SlashStarComments(true);
			tokenizer.EolIsSignificant(false);
			
			tokenizer.QuoteChar('\"');
			tokenizer.QuoteChar('\'');
            tokenizer.WordChars('_', '_');
			tokenizer.WordChars('&', '&');
			tokenizer.WordChars('$', '$');
			tokenizer.WordChars(';', ';');
			tokenizer.WordChars(',', ',');            
		}              

        public virtual void  Close()
        {
            if (tokenizer == null)
            {
                return;
            }
            tokenizer.Close();
            tokenizer = null;
            GC.SuppressFinalize(this);
        }

		~TextStream()
		{	
			Close();
		}


    public virtual void SetWordChars(int low, int hi)
    {
			tokenizer.WordChars(low, hi);
    }

    public virtual void SetOrdinaryChars(int low, int hi)
    {
			tokenizer.OrdinaryChars(low, hi);
    }

		public virtual ITextStreamable AllowFloats(bool allowFloats)
		{        
			if (allowFloats)
			{
				tokenizer.ParseNumbers();
			}
			else
			{
				tokenizer.OrdinaryChar('.');
			}
			return this;
		}

    public virtual ITextStreamable ParseNumberAsString(bool parse)
    {
        if (parse)
        {
            //NOTE: more complicated than allowFloats since floats must still be madeup of digits (all the c tokenizers do this)
            tokenizer.WordChars('0', '9');
            tokenizer.WordChars('.', '.');
        }
        else
        {
			tokenizer.OrdinaryChars('.', '.');
			tokenizer.ParseNumbers();
        }
        return this;
    }

    public virtual bool MoreTokens()
    {
			try
			{
				return !(tokenizer.PeekToken() == EVTokenizer.TT_EOF);
			}
			catch (System.IO.IOException e)
			{
				LogException(e);
			}
			return false;
    }

    public virtual void  SkipLine()
    {
			try
			{
				// We are taking care to undo our use of EOLs afterwards to avoid mixes in the Service clients, where the TextStreams are shared, e.g. by  script / editor
				tokenizer.EolIsSignificant(true);
				int type = tokenizer.NextToken();
				
				while (type != EVTokenizer.EOL && type != EVTokenizer.TT_EOF)
				{
					type = tokenizer.NextToken();
				}
			}
			catch (System.IO.IOException e)
			{
				LogException(e);
			}
			tokenizer.EolIsSignificant(false);
    }

    public virtual bool AcceptString(string accept)
    {
			try
			{
				return tokenizer.AcceptNextTokenString(accept);
			}
			catch (System.IO.IOException e)
			{
				LogException(e);
			}
			return false;
    }

    public virtual bool FindString(System.String find)
    {
			try
			{
				int type = tokenizer.NextToken();
				while (type != EVTokenizer.TT_EOF)
				{
					System.String val = tokenizer.Sval;
					if (val != null && val.Equals(find))
					{
						return true;
					}
					type = tokenizer.NextToken();
				}
			}
			catch (System.IO.IOException e)
			{
				LogException(e);
			}
			return false;
    }

    public virtual bool IsInt
    {
			get
			{
				try
				{
					int i = tokenizer.NextToken();
					if (i == EVTokenizer.TT_NUMBER)
					{
						double nval = tokenizer.Nval;
						tokenizer.PushBack();
						if (nval == (int) nval)
						{
							return true;
						}
						return false;
					}
				}
				catch (System.IO.IOException e)
				{
					LogException(e);
				}
				tokenizer.PushBack();
				return false;
			}
    }      

    public virtual bool IsUInt
    {
			get
			{
				try
				{
					int i = tokenizer.NextToken();
					if (i == EVTokenizer.TT_NUMBER)
					{
						double nval = tokenizer.Nval;
						tokenizer.PushBack();
						if (nval == (uint) nval)
						{
							return true;
						}
						return false;
					}
				}
				catch (System.IO.IOException e)
				{
					LogException(e);
				}
				tokenizer.PushBack();
				return false;
			}
    }     
           

    public virtual int IntValue
    {
			get
			{
				try
				{
					int i = tokenizer.NextToken();
					if (i == EVTokenizer.TT_NUMBER)
					{					
						return (int) tokenizer.Nval;
					}

					tokenizer.PushBack();
				}
				catch (System.IO.IOException e)
				{
					LogException(e);
				}
				throw MakeRuntimeException("No Int token");
			}
    }


    public virtual uint UIntValue
    {
			get
			{
				try
				{
					int i = tokenizer.NextToken();
					if (i == EVTokenizer.TT_NUMBER)
					{					
						return (uint) tokenizer.Nval;
					}

					tokenizer.PushBack();
				}
				catch (System.IO.IOException e)
				{
					LogException(e);
				}
				throw MakeRuntimeException("No UInt token");
			}
    }			    

    public virtual bool AcceptInt(int anInt)
    {
			try
			{
				int i = tokenizer.NextToken();
				if (i == EVTokenizer.TT_NUMBER && tokenizer.Nval == anInt)
				{
					return true;
				}
				tokenizer.PushBack();
			}
			catch (System.IO.IOException e)
			{
				LogException(e);
			}
			return false;
    }
    

    public virtual bool AcceptLong(long aLong)
    {
			try
			{
				int i = tokenizer.NextToken();
				if (i == EVTokenizer.TT_NUMBER && tokenizer.Nval == aLong)
				{
					return true;
				}
				tokenizer.PushBack();
			}
			catch (System.IO.IOException e)
			{
				LogException(e);
			}
			return false;
    }


    public virtual bool AcceptDouble(double aDouble)
    {
			try
			{
				int i = tokenizer.NextToken();
				if (i == EVTokenizer.TT_NUMBER && tokenizer.Nval == aDouble)
				{
					return true;
				}
				else if (i == EVTokenizer.TT_WORD)
				{
					string upperValue = tokenizer.Sval;

					if (double.IsNaN(aDouble) && (string.Compare(upperValue, "NaN", true, System.Globalization.CultureInfo.InvariantCulture) == 0))
					{
						return true;
					}

					if ((double.NegativeInfinity == aDouble) && (string.Compare(upperValue, "-Infinity", true, System.Globalization.CultureInfo.InvariantCulture) == 0))
					{
						return true;
					}

					if ((double.PositiveInfinity == aDouble) && (string.Compare(upperValue, "Infinity", true, System.Globalization.CultureInfo.InvariantCulture) == 0))
					{
						return true;
					}
				}
				tokenizer.PushBack();
			}
			catch (System.IO.IOException e)
			{
				LogException(e);
			}
			return false;
    }

    public virtual bool AcceptFloat(float aFloat)
    {
			try
			{
				int i = tokenizer.NextToken();
				if (i == EVTokenizer.TT_NUMBER && tokenizer.Nval == aFloat)
				{
					return true;
				}
				else if (i == EVTokenizer.TT_WORD)
				{
					string upperValue = tokenizer.Sval;

					if (float.IsNaN(aFloat) && (string.Compare(upperValue, "NaN", true, System.Globalization.CultureInfo.InvariantCulture) == 0))
					{
						return true;
					}

					if ((float.NegativeInfinity == aFloat) && (string.Compare(upperValue, "-Infinity", true, System.Globalization.CultureInfo.InvariantCulture) == 0))
					{
						return true;
					}

					if ((float.PositiveInfinity == aFloat) && (string.Compare(upperValue, "Infinity", true, System.Globalization.CultureInfo.InvariantCulture) == 0))
					{
						return true;
					}
				}
				tokenizer.PushBack();
			}
			catch (System.IO.IOException e)
			{
				LogException(e);
			}
			return false;
    }

    public virtual bool AcceptDelimiter(int delimiter)
    {
			try
			{
				return tokenizer.AcceptNextTokenSimple(delimiter);
			}
			catch (System.IO.IOException e)
			{
				LogException(e);
			}
			return false;
    }
    
    public virtual bool FindDelimiter(int delimiter)
    {
			try
			{
				int type = tokenizer.NextToken();
				while (type != EVTokenizer.TT_EOF)
				{
					if ((type == delimiter) && (type != EVTokenizer.TT_WORD) && (type != EVTokenizer.TT_NUMBER))
					{
						return true;
					}
					type = tokenizer.NextToken();
				}
			}
			catch (System.IO.IOException e)
			{
				LogException(e);
			}
			return false;
    }

    public virtual string GetStringEquals(string keyword)
    {
      if (!this.AcceptString(keyword) || !this.AcceptDelimiter('='))
      {
				throw MakeRuntimeException("No StringEquals token");
      }
      
      string s = this.StringValue;
      return s;
    }

    public virtual int GetIntEquals(string keyword)
    {
      if (!this.AcceptString(keyword) || !this.AcceptDelimiter('=') || !this.IsInt)
      {
	    throw MakeRuntimeException("No IntEquals token");
      }

      int n = this.IntValue;
      return n;
    }
    
    
    private static SystemException MakeRuntimeException(System.String msg)
    {
      SystemException e = new SystemException(msg);  
			
			Log.LogInfo(LogEvent.io, msg, e);

      return e;
    }
    
    private static void LogException(System.Exception t)
    {
		Log.LogInfo(LogEvent.io, "Exception occurred", t);
    }
    
    /// <summary>
    /// Write out the tokenizer state, if there is no tokenizer write out <c>base.ToString</c>
    /// </summary>
	public override string ToString()
	{
		if (tokenizer != null)
		{
			return tokenizer.ToString();
		}
		else
		{
			return base.ToString();
		}
	}
	}
}
