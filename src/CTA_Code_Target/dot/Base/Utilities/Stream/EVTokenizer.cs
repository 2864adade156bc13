using System.IO;
using System;
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;
using Zentevik.EvvaVex.Private.Base.Utilities.NativeUtilities;
using System.Resources;
using Zentevik.EvvaVex.Private.Base.Utilities.BootStrapping;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Stream {
	/// Tokenizer that parses a TextReader directly instead of only a Stream.
	/// <D> Used for reading MIP control files, where some file names are back slash separated. </D>
	///
	public class EVTokenizer {

		/// white space character
		const byte CT_WHITESPACE = 1;

		/// numeric character
		const byte CT_DIGIT = 2;

		/// alphabetic character
		const byte CT_ALPHA = 4;

		/// quote character
		const byte CT_QUOTE = 8;

		/// comment character
		const byte CT_COMMENT = 16;

		/// token type: the end of the input has been read
		public const int TT_EOF = -1;

		/// token type: a number has been read, its value is in Nval
		public const int TT_NUMBER = -2;

		/// token type: a word has been read, its contents are in Sval
		public const int TT_WORD = -3;

		/// token type: the end of a line has been read (only if EOLs are significant)
		public const int EOL = 10;

		private System.IO.TextReader input;
		private char[] buf;
		private bool pushedBack;
		private bool forceLower;
		private int peekc = ' ';  // anything but -1, which marks end of file
		private int lineNo = 1;
		private bool eolIsSignificantP;
		private bool slashSlashCommentsP;
		private bool slashStarCommentsP;
		/// <summary>
		/// One class byte per char code 0 to 255. Codes above 255 have no entry and are treated as
		/// alphabetic when read.
		/// </summary>
		private byte[] ctype;

		private string sval;
		private int svalLength;

		/// Get the contents of a word, quoted string, or number.
		///
		/// <value>The contents of a word, quoted string, or number.</value>
		public string Sval
		{
			get
			{
				if ((sval == null) && (svalLength >= 0))
				{
					// Built lazily from buf. Numbers, EOF, EOL and single-char tokens leave
					// svalLength at -1, so Sval is null for them.
					sval = new String(buf, 0, svalLength);
					// Lower-casing affects only this string. The raw chars in buf keep their case.
					if (forceLower)
						sval = sval.ToLower();
				}
				return sval;
			}
		}
		double nval;
		/// If the current token is a number, this field contains the value of that number.
		///
		/// <value>The value of the most recently parsed number.</value>
		public double Nval
		{
			get
			{
				return nval;
			}
		}
		int ttype;
		/// <summary>After calling to the NextToken method,
		/// the ttype field will contain the type of token that was just read. </summary>
		public int Ttype // ttype = token type
		{
			get
			{
				return ttype;
			}
		}

		/// <summary>
		/// Default table: a-z, A-Z and 160-255 are word chars, 0 up to space is whitespace, and
		/// digits, '.' and '-' start numbers. There are no quote or comment chars until set.
		/// </summary>
		public EVTokenizer() {
			ctype = new byte[256];
			buf = new char[200];

			WordChars('a', 'z');
			WordChars('A', 'Z');
			WordChars(160, 255);
			WhitespaceChars(0, ' ');
			ParseNumbers();
		}

		/// <summary>
		/// Read-ahead buffer shared by NextChar and the inline fast paths in AdvanceToken. Both
		/// must advance inBufferIndex the same way.
		/// </summary>
		const int inBufferSize = 16384; // 16K
		int inBufferIndex;
		int inBufferAvailable;
		char [] inBuffer = new char[inBufferSize];

		public void Init(System.IO.Stream inputStream) { // for intercept resources.
			this.input = new StreamReader( inputStream );
		}

		public void Init(System.IO.TextReader textReader) {
			this.input = textReader;
		}

		/// <summary>
		/// Refills up to 16K chars when the buffer is used up. Returns -1 once the reader is
		/// exhausted.
		/// </summary>
		int NextChar() {
			if(inBufferIndex < inBufferAvailable) {
				return inBuffer[inBufferIndex++];
			}
			else {
				inBufferAvailable = input.Read(inBuffer,0,inBufferSize);
				inBufferIndex = 0;
				if(0 < inBufferAvailable) {
					return inBuffer[inBufferIndex++];
				}
			}

			return -1;
		}
		
		/// Closes the input reader. IO errors on closing are ignored.
		public void Close()
		{
			if(input != null) {
				try {
					input.Close();	// will flush and close the given stream
				}
				catch (IOException ) {
					// ignore		// gc will close the stream upon collection ...
				}
			}
		}

		/// Resets the syntax table so that all characters are ordinary.
		public void ResetSyntax()
		{
			int i = ctype.Length;
			while (--i >= 0)
				ctype[i] = 0;
		}
			
		/// Specifies that all characters c in the range low &lt;= c &lt;= hi are word constituents.
		public void WordChars(int low, int hi)
		{
			if (low < 0)
				low = 0;
			if (hi >= ctype.Length)
				hi = ctype.Length - 1;
			while (low <= hi)
				ctype[low++] = CT_ALPHA;
		}
		
		/// Specifies that all characters c in the range low &lt;= c &lt;= hi should be parsed as white space characters.
		public void WhitespaceChars(int low, int hi)
		{
			if (low < 0)
				low = 0;
			if (hi >= ctype.Length)
				hi = ctype.Length - 1;
			while (low <= hi)
				ctype[low++] = CT_WHITESPACE;
		}
		
		/// Specifies that all characters c in the range low &lt;= c &lt;= hi are treated as ordinary characters.
		public void OrdinaryChars(int low, int hi)
		{
			if (low < 0)
				low = 0;
			if (hi >= ctype.Length)
				hi = ctype.Length - 1;
			while (low <= hi) 
				ctype[low++] = 0;
		}

		///! Specifies that the character <paramref name="ch"/> should be parsed as ordinary character in ASCII
		public void OrdinaryChar(int ch)
		{
			// ch must be 0 to 255. The single-char setters below index the table without clamping,
			// unlike the range setters.
			ctype[ch] = 0;
		}
		/// Specifes that the character argument starts a single-line comment. 
		/// <P>Note: all characters through the next carriage return ('\r') or newline ('\n') will be ignored and not parsed.</P>
		public void CommentChar(int ch)
		{
			ctype[ch] = CT_COMMENT;
		}
		
		///Specifies that matching pairs of this character delimit string constants in this tokenizer.
		///
		///
		///	<P>When the NextToken method encounters a string constant, the
		///ttype field is set to this quote character. 
		///</P><P>If a string constant is not closed on the same line, the tokenizer will not
		///complain. It will continue to accept characters to build the string until a
		/// quote character, a carriage return or a newline is found.</P>
		public void QuoteChar(int ch)
		{
			ctype[ch] = CT_QUOTE;
		}
		
		/// Specifies that this tokenizer should recognize numbers. This introduces potential parsing ambiguity.
		///<P>
		///This parser treats the ASCII minus-sign, '-', as a part of
		///a number token, rather than as a token indicating an
		///arithmetic operation.
		///</P>
		public void ParseNumbers()
		{
			for (int i = '0'; i <= '9'; i++)
				ctype[i] = CT_DIGIT;
			ctype['.'] = CT_DIGIT;
			// Because '-' is numeric, a '-' not followed by a digit or '.' becomes a word, e.g.
			// "-abc". A lone '.' parses as the number 0.
			ctype['-'] = CT_DIGIT;
		}
		
		///Determines whether or not ends of line are treated as tokens. 
		///
		///
		///<P>If the flag argument is true, this tokenizer treats end of line as tokens; the NextToken method returns the end of line token type and also sets the ttype field to this value when an end of line is read.
		///</P><P>If the flag argument is false, the parser does not return EOLs.
		///  The end of line is seen as white space, but is
		/// otherwise ignored</P>
		/// <P>A line is a sequence of characters ending with either a carriage-return character ('\r'), a newline character ('\n'), or a carriage-return character followed immediately by a newline character. In addition, an end-of-file that follows the end of a line is not considered a separate line.</P>
		///<P>A byte read from the stream that is not part of any other
		/// token is returned as a token whose value is the byte value.
		///</P>
		///
		/// <param name="flag">if true, return EOLs; otherwise return end of stream</param>  
		public void EolIsSignificant(bool flag)
		{
			this.eolIsSignificantP = flag;
		}

		///Determines whether or not the tokenizer recognizes the C style comments.
		///
		///
		///<P>If the flag argument is true, this tokenizer will recognize comments that begin with the two character clusters "/star" and "star/", where star is the asterisk character '*'. Comments that follow this syntax are ignored.</P>
		/// <P>If the flag argument is false, this tokenizer does not check for comments.</P>
		public void SlashStarComments(bool flag)
		{
			this.slashStarCommentsP = flag;
		}
		
		///Determines whether or not the tokenizer recognizes the C++ style comments.
		///
		///
		/// <P>If the flag argument is true, this tokenizer will recognize comments that begin with the two character cluster "//" and end with either a carriage return ('\r'), a newline ('\n') or an end of file mark. Comments that follow this syntax are ignored.</P>
		/// <P>If the flag argument is false, this tokenizer does not check for comments.</P>
		public void SlashSlashComments(bool flag)
		{
			this.slashSlashCommentsP = flag;
		}
			
		///Converts ordinary characters in the stream to lower case.
		///
		///<P>If the flag argument is true, this tokenizer converts each
		/// word token to lower case when it is read.
		///</P>
		///<P>If the flag argument is false, case is not converted in the buffer. </P>
		///
		/// <param name="fl">true will make this tokenizer lower case all text tokens</param>
		public void LowerCaseMode( bool fl)
		{
			this.forceLower = fl;
		}
		
		/// <summary>
		/// If PeekToken or PushBack ran, the current token is returned again without reading input.
		/// </summary>
		public int NextToken()
		{
		//................................................................
		// Return a pushed back token or read the next token
		//................................................................

			if (pushedBack)
			{
				pushedBack = false;
			}
			else
			{
				AdvanceToken();
			}
			return ttype;
		}

		public int PeekToken()
		{
		//................................................................
		// Check pushback and return if set else get next token and push it back
		//................................................................

			if (!pushedBack)
			{
				// Calling PeekToken again before NextToken returns the same token.
				pushedBack = true;	// all setup to return next AdvanceToken
				AdvanceToken();
			}
			return ttype;
		}
		
		/// <summary>
		/// Consumes the next token only when its type equals delimiter. Otherwise it stays pending
		/// for NextToken.
		/// </summary>
		public bool AcceptNextTokenSimple(int delimiter)
		{
		//................................................................
		// Check pushback and see if the peek token matches the delimiter
		//................................................................

			if(!pushedBack)
			{
				int t = AdvanceToken();
				if(t ==delimiter)	// found the token
				{
					return true;
				}
				pushedBack = true;	// all setup to return next AdvanceToken
				return false;
			}
			if(ttype == delimiter)	// check if token matched already
			{
				pushedBack = false;		// used a value so turn off push back
				return true;
			}
			return false;
			
		}

		public bool AcceptNextTokenString(String accept) 
		{
		//................................................................
		// Get token and see if it matches a given string
		// If there is a match, consume the token
		// else restore pushback to start of token
		//................................................................
			
			if (!pushedBack) {	// get the next token via our side effect
				AdvanceToken();
				pushedBack = true;	// restore pushback
			}
			int len = accept.Length;

			// verify word, quote, letter, number style tokens
			if(ttype == TT_WORD || ttype == '"' || ttype == '\'')
			{
				// Compares against the raw chars in buf, so LowerCaseMode has no effect here and
				// accept must match the input's case. Quoted tokens are compared by their
				// unescaped content.
				if(len == svalLength)
				{
					bool isMatch = true;
					for(int i=0; i<len; i++)
					{
						if(buf[i] != accept[i])
						{
							isMatch = false;
							break;
						}
					}
					if(isMatch)
						pushedBack = false;
					return isMatch;
				}
			}
			return false;
	
		}

		/// <summary>
		/// Only one level: calling this twice still re-delivers a single token, with Sval and Nval
		/// unchanged.
		/// </summary>
		public void PushBack() {
			pushedBack = true;
		}

		public int Lineno() 
		{
		//................................................................
		// Return the current line number.
		//................................................................

				return(lineNo);
		}

		public override String ToString() 
		{
		//................................................................
		// Return a human readable version of the current token.
		//................................................................

			String value;
			switch(ttype)
			{
				case TT_EOF:	// end of file
					value = "EOF";
					break;

				case EOL:	// end of line
					value = "EOL";
					break;

				case TT_WORD:	// word
					value = Sval;
					break;

				case TT_NUMBER:	// number
					value = "n=" + nval;
					break;

				default:
				{
					char[] s = new char[3];
					s[0] = s[2] = '\'';
					// A quoted string shows only its quote char here, not its content.
					s[1] = (char)ttype;
					value = new String(s);
					break;
				}
			}
	
			return("Token[" + value + "], line " + lineNo);
		}

		int AdvanceToken()
		{
			// ................................................................
			// Read the next token from the input and return its type:
			// -1 end of file, 10 end of line, -2 number, -3 word,
			// otherwise the quote or ordinary character.
			// ................................................................
			byte [] ct = this.ctype;

			int c;
			this.sval = null;
			this.svalLength = -1;

			// peekc holds the char read just past the previous token. A space means nothing is
			// pending, since space is whitespace in the default table.
			c = this.peekc;

			if (c < 0)
			{
				this.ttype = TT_EOF;
				return this.ttype;
			}
                
			// Characters above 255 have no entry in the table and are
			// treated as alphabetic.
			int ctype = ((c < 256) ? ct[c] : CT_ALPHA);
			while ((ctype & CT_WHITESPACE) != 0) {
				if (c == '\r') {
					this.lineNo++;
					
					// CR LF counts as one line end, and the LF is consumed with it.
					if ((c = (inBufferIndex < inBufferAvailable)?inBuffer[inBufferIndex++]:NextChar()) == '\n') {
						c = (inBufferIndex < inBufferAvailable)?inBuffer[inBufferIndex++]:NextChar();
					}
					if (this.eolIsSignificantP) {
						this.peekc = c;
						this.ttype = EOL;
						return this.ttype;
					}
				}
				else 
				{
					if (c == '\n') {
						this.lineNo++;
						if (this.eolIsSignificantP) {
							// Nothing has been read past the LF, so space stands in as the pending
							// char.
							this.peekc = ' ';
							this.ttype = EOL;
							return this.ttype;
						}
					}

					c = (inBufferIndex < inBufferAvailable)?inBuffer[inBufferIndex++]:NextChar();
				}
				if (c < 0) 
				{
					this.ttype = TT_EOF;
					return this.ttype;
				}

				ctype = ((c < 256) ? ct[c] : CT_ALPHA);
			}

			if ((ctype & CT_DIGIT) != 0) 
			{
				// A "0x" prefix reads hex digits into an int, e.g. "0x1F" gives 31. There is no
				// sign, fraction or exponent, and "0x" alone gives 0.
				if (c == '0') {
					int c2 = NextChar();
					if (c2 == 'x' || c2 == 'X') {
						int total;
						total = 0;
						while(true) {
							c = NextChar();
							if('0' <= c && c <= '9') {
								total = total*16 + (c - '0');
							}
							else if('a' <= c && c <= 'f') {
								total = total*16 + (c - 'a' + 10);
							}
							else if('A' <= c && c <= 'F') {
								total = total*16 + (c - 'A' + 10);
							}
							else {
								break;
							}
						}
						this.peekc = c;
						this.nval = total;
						this.ttype = TT_NUMBER;
						return this.ttype;
					}
					// The leading zero adds nothing to the value, so parsing resumes at the char
					// after it.
					c = c2;
				}
				bool neg = false;
				if (c == '-') 
				{
					// A '-' not followed by a digit or '.' starts a word instead of a number, and
					// the word also takes any following word or digit chars.
					if((c = NextChar()) != '.' && (c < '0' || c > '9') ) {
						int i = 0;
						buf[i++] = '-';
						// End of input is classed as whitespace so the loop stops.
						if(c < 0)
							ctype = CT_WHITESPACE;
						else if(c < 256)
							ctype = ct[c];
						else
							ctype = CT_ALPHA;
						while((ctype & (CT_ALPHA|CT_DIGIT))!=0) {
							if(i >= buf.Length) {
								char[] nBuf = new char[buf.Length*2];
								System.Array.Copy(buf, 0, nBuf, 0, buf.Length);
								buf = nBuf;
							}
							buf[i++] = (char)c;
							c = NextChar();
							if(c < 0)
								ctype = CT_WHITESPACE;
							else if(c < 256)
								ctype = ct[c];
							else 
								ctype = CT_ALPHA;
						}
						this.peekc = c;
						this.svalLength = i;
						this.ttype = TT_WORD;
						return this.ttype;
					}

					neg = true;
				}
				double v = 0;
				int decexp = 0;
				// decexp counts the digits after the dot. For "12.34", v is 1234 and decexp is 2,
				// so v is divided by 100 to give 12.34. A second '.' ends the number.
				int seendot = 0;
				while (true) 
				{
					if (c == '.' && seendot == 0)
						seendot = 1;
					else if ('0' <= c && c <= '9') 
					{
						v = v * 10 + (c - '0');
						decexp += seendot;
					}
					else
						break;
					c = NextChar();
				}
				
				this.peekc = c;
				if (decexp != 0) 
				{
					double denom = 10;
					decexp--;
					while(decexp > 0) {
						denom *= 10;
						decexp--;
					}
					// Do one div here to try to avoid cumulative errors
					v /= denom;
				}
				// exponent
				if (c == 'E' || c == 'e') 
				{
					int exp = 0;
					int expsign = 1;
					c = NextChar();
					while(true) {
						if (c == '-') {
							expsign = -1;
						} else if (c == '+') {
							expsign = 1;
						} else if ('0' <= c && c <= '9') {
							exp = exp * 10 + c - '0';
						} else {
							break;
						}
						c = NextChar();
					}
					
					v *= System.Math.Pow(10, expsign*exp);
				}
				this.peekc = c;
				this.nval = (neg ? -v : v);

				this.ttype = TT_NUMBER;
				return this.ttype;
			}

			// After the first char, digits also belong to the word, so "abc12" is one token.
			if ((ctype & CT_ALPHA) != 0) 
			{
				int i = 0;
				// buf starts at 200 chars and doubles whenever it is full.
				do {
					if (i >= buf.Length)
					{
						char[] newBuf = new char[buf.Length * 2];
						System.Array.Copy(buf, 0, newBuf, 0, buf.Length);
						buf = newBuf;
					}
					buf[i++] = (char)c;
					c = (inBufferIndex < inBufferAvailable)?inBuffer[inBufferIndex++]:NextChar();
					if(c < 0)
						ctype = CT_WHITESPACE;
					else if(c < 256) 
						ctype = ct[c];
					else 
						ctype = CT_ALPHA;
				} while ((ctype & (CT_ALPHA | CT_DIGIT)) != 0) ;

				this.peekc = c;
				this.svalLength = i;
				this.ttype = TT_WORD;
				return this.ttype;
			}


			// escape sequences
			if (c == '\\') 
			{
				this.peekc = NextChar();
				c = this.peekc;
				if(c < 0)
					ctype = CT_WHITESPACE;
				else if(c < 256)
					ctype = ct[c];
				else
					ctype = CT_ALPHA;
			}


			if ((ctype & CT_COMMENT) != 0) 
			{
				while ((c = NextChar()) != '\n' && c != '\r' && c >= 0);
				this.peekc = c;
				return AdvanceToken();
			}
                

			if ((ctype & CT_QUOTE) != 0) 
			{
				// For a string, the token type is the quote char itself, e.g. '"'.
				this.ttype = c;
			    
				int i = 0;

				this.peekc = NextChar();
				bool readEOL = false; 
				// The string ends at the matching quote, a line end or end of input. A line end is
				// not consumed and stays in peekc.
				while (this.peekc >= 0 && !readEOL &&
					   this.peekc != '\n' && this.peekc != '\r') 
				{
					if (this.peekc == '\\') 
					{
						c = NextChar();
						switch(c)
						{
							// Octal escapes take up to three digits, e.g. "\101" gives 65. The
							// first non-octal char after them becomes the pending char.
							case '0': case '1': case '2': case '3':
							case '4': case '5': case '6': case '7':
								c -= '0';
								int c2 = NextChar();
								if ('0' <= c2 && c2 <= '7') {
									c = (c<<3)+(c2-'0');
									c2 = NextChar();
									if ('0' <= c2 && c2 <= '7') {
										c = (c<<3)+(c2-'0');
										c2 = NextChar();
									}
								}
								this.peekc = c2;
								break;

							case '\\':
								c = '\\';
								this.peekc = NextChar();
								break;
			
							case 'a':
								c = 7;
								this.peekc = NextChar();
								break;

							case 'b':
								c = 8;
								this.peekc = NextChar();
								break;

							case 'f':
								c = 12;
								this.peekc = NextChar();
								break;

							case 'n':
								c = 10;
								this.peekc = NextChar();
								break;

							case 'r':
								c = 13;
								this.peekc = NextChar();
								break;

							case 't':
								c = 9;
								this.peekc = NextChar();
								break;

							case 'v':
								c = 11;
								this.peekc = NextChar();
								break;

							default:	// keep the escaped character as it is
								this.peekc = NextChar();
								break;
						}
					}
					else 
					{
						c = this.peekc;
						this.peekc = NextChar();
						readEOL = c == this.ttype; // only an unescaped quote ends the string
					}
					if (i >= buf.Length)
					{
						char[] newBuf = new char[buf.Length * 2];
						System.Array.Copy(buf, 0, newBuf, 0, buf.Length);
						buf = newBuf;
					}
					if(c < 0)
						ctype = CT_WHITESPACE;
					else if(c < 256)
						ctype = ct[c];
					else
						ctype = CT_ALPHA;
					if (!readEOL)
						buf[i++] = (char)c;
				}
				this.svalLength = i;
				return this.ttype;
			}

			if (c == '/' && (this.slashSlashCommentsP || this.slashStarCommentsP)) 
			{
				c = NextChar();
				if (c == '*' && this.slashStarCommentsP) 
				{
					int star = 0;
					while ((c = NextChar()) != '/' || star != '*') 
					{
						if (c == '\n') 
							this.lineNo++;
						if (c < 0) 
						{
							this.ttype = TT_EOF;
							return this.ttype;
						}
						star = c;
					}
					this.peekc = ' ';
					return AdvanceToken();
				}
				if (c == '/' && this.slashSlashCommentsP) 
				{
					while ((c = NextChar()) != '\n' && c != '\r' 
						&& c >= 0);
					this.peekc = c;
					return AdvanceToken();
				}
				// A lone '/' is returned as its own token, and the char after it is kept for the
				// next call.
				this.peekc = c;
				return this.ttype = '/';
			}
                
			// Any other char is returned as its own code. Nothing has been read past it, so the
			// pending char is reset to space.
			this.peekc = ' ';
			return this.ttype = c;
		}
	}

	/// <summary>
	/// All events here share one oid and are told apart by the second Init argument.
	/// </summary>
	sealed public class LogEvent : BaseLogEvent {
		private const int oid = 70061;
		private LogEvent(): base() {
		}

		internal static readonly BaseLogEvent unknown = new LogEvent().Init(oid, 0x00000, "unknown");
		internal static readonly BaseLogEvent io = new LogEvent().Init(oid, 0x00001, "io");
		internal static readonly BaseLogEvent resource = new LogEvent().Init(oid, 0x00002, "resource");
		internal static readonly BaseLogEvent resourceNotFound = new LogEvent().Init(oid, 0x00003, "resourceNotFound");
		internal static readonly BaseLogEvent Csv = new LogEvent().Init(oid, 0x00004, "Csv");
	}
}
