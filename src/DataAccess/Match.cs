using System;

using Zentevik.EvvaVex.Private.Base.Utilities.Collections;

namespace Zentevik.EvvaVex.Private.Base.Utilities.DataAccess
{
	/// <summary>
	/// Matches strings against a wildcard pattern in which '*' stands for any
	/// number of characters and '?' for exactly one character.
	/// </summary>
	public sealed class Match
	{
		#region Constructor(s)
		/// <summary>
		/// Prepares the matcher for the given wildcard pattern
		/// </summary>
		/// <param name="theWildCardString">the wildcard pattern, may be null</param>
		public Match(string theWildCardString)
		{
			wildCardString = theWildCardString;
			if (wildCardString != null)
			{
				// A pattern of exactly "*" matches everything, including null text, because
				// Matches tests this first.
				matchAsterix = wildCardString.Equals("*");
				matchStrings = new OrderedCollection();
				matchCharacters = new OrderedCollection();
				lock (matchStrings)
				{
					// matchStart means the first part must sit at the start of the text. matchEnd
					// means the last part must sit at its end.
					matchStart = !wildCardString.StartsWith("*");
					matchEnd = !wildCardString.EndsWith("*");

					int partStart = 0;
					int asterixIndex = wildCardString.IndexOf("*", partStart);
					// Splits the pattern at every '*' and skips the empty pieces between adjacent
					// asterisks. Example: "ab*?c*" gives parts "ab" and "?c", with matchStart true
					// and matchEnd false.
					while (asterixIndex >= 0)
					{
						if (partStart < asterixIndex)
						{
							AddMatchPart(wildCardString.Substring(partStart, asterixIndex - partStart));
						}
						partStart = asterixIndex + 1;
						asterixIndex = wildCardString.IndexOf("*", partStart);
					}
					// The text after the last '*' is empty when the pattern ends with '*', so it
					// is stored only otherwise. Without any '*', the whole pattern becomes the
					// single part.
					if (matchEnd)
					{
						AddMatchPart(wildCardString.Substring(partStart));
					}
					// Without any '*', the pattern must equal the whole text rather than match a
					// prefix or suffix.
					if (matchStart && matchEnd && wildCardString.IndexOf("*") < 0)
					{
						multipleCharWildCard = false;
					}
				}
			}
			else
			{
				// With a null pattern the collections stay null. Matches returns before it reads
				// them.
				matchStrings = null;
			}
		}
		#endregion

		/// <summary>
		/// The wildcard pattern this matcher was created with
		/// </summary>
		public string WildCardString
		{
			get
			{
				return wildCardString;
			}
		}

		/// <summary>
		/// Tests if the passed string matches the wildcard pattern
		/// </summary>
		/// <param name="text">the string to be tested</param>
		/// <returns>true if the string matches the pattern</returns>
		public bool Matches(string text)
		{
			if (matchAsterix)
			{
				return true;
			}
			// Null text matches only a null pattern.
			if (text == null)
			{
				return wildCardString == null;
			}
			if (wildCardString == null)
			{
				return false;
			}
			char[] textCharacters = text.ToCharArray();
			// An empty pattern matches only empty text. It is handled here, before the single-part
			// branch reads matchCharacters.
			if (wildCardString.Length == 0)
			{
				return text.Length == 0;
			}
			if (text.Length == 0)
			{
				return false;
			}
			if (!multipleCharWildCard)
			{
				// An empty character array means the part has no '?', so plain string equality is
				// enough.
				char[] patternCharacters = (char[])matchCharacters[0];
				if (patternCharacters.Length == 0)
				{
					return text.Equals(wildCardString);
				}
				return WildCardedEquals(textCharacters, patternCharacters);
			}

			lock (matchStrings)
			{
				int nrOfParts = matchStrings.Count;
				int position = 0;
				for (int partIndex = 0; partIndex < nrOfParts; partIndex++)
				{
					string part = (string)matchStrings[partIndex];
					char[] partCharacters = (char[])matchCharacters[partIndex];

					// The last part of a pattern that does not end in '*' must end the text. This
					// check runs before the part is searched.
					if (partIndex + 1 == nrOfParts && matchEnd)
					{
						bool endsWithPart = (partCharacters.Length == 0) ? text.EndsWith(part) : WildCardedEndsWith(textCharacters, partCharacters);
						if (!endsWithPart)
						{
							return false;
						}
					}

					if (partIndex == 0 && matchStart)
					{
						bool startsWithPart = (partCharacters.Length == 0) ? text.StartsWith(part) : WildCardedStartsWith(textCharacters, partCharacters);
						if (!startsWithPart)
						{
							return false;
						}
						// Moves past the anchored prefix so that later parts cannot overlap it.
						position += part.Length;
					}
					else
					{
						// Every other part is searched left to right from the end of the previous
						// match. Taking the earliest occurrence leaves the most room for the parts
						// that follow.
						int foundIndex = (partCharacters.Length == 0) ? text.IndexOf(part, position) : WildCardedIndexOf(textCharacters, partCharacters, position);
						if (foundIndex < 0)
						{
							return false;
						}
						position = foundIndex + part.Length;
					}
				}
				return true;
			}
		}

		/// <summary>
		/// Stores a part of the pattern that lies between asterixes. The characters
		/// of the part are only kept when it contains a '?' wildcard.
		/// </summary>
		/// <param name="part">the part of the pattern</param>
		private void AddMatchPart(string part)
		{
			// matchStrings and matchCharacters stay index-aligned. Matches reads both at the same
			// index.
			matchStrings.Add(part);
			if (part.IndexOf('?') < 0)
			{
				matchCharacters.Add(new char[0]);
			}
			else
			{
				matchCharacters.Add(part.ToCharArray());
			}
		}

		/// <summary>
		/// Finds the first occurrence of pattern in source from fromIndex on,
		/// where a '?' in the pattern matches any character
		/// </summary>
		/// <returns>the index of the occurrence or -1 if none</returns>
		private static int WildCardedIndexOf(char[] source, char[] pattern, int fromIndex)
		{
			// lastStart is the last index where the pattern still fits. It is negative when the
			// pattern is longer than the source, so the search returns -1.
			int lastStart = source.Length - pattern.Length;
			if (fromIndex >= source.Length)
			{
				if (source.Length == 0 && fromIndex == 0 && pattern.Length == 0)
				{
					return 0;
				}
				return -1;
			}
			if (fromIndex < 0)
			{
				fromIndex = 0;
			}
			if (pattern.Length == 0)
			{
				return fromIndex;
			}

			char firstCharacter = pattern[0];
			int start = fromIndex;
			while (true)
			{
				// look for the first character
				while (start <= lastStart && source[start] != firstCharacter && firstCharacter != '?')
				{
					start++;
				}
				if (start > lastStart)
				{
					return -1;
				}

				// check the rest of the pattern
				bool found = true;
				// Compares the remaining pattern.Length - 1 characters. A '?' in the pattern
				// accepts any character.
				int sourceIndex = start + 1;
				int sourceEnd = sourceIndex + pattern.Length - 1;
				int patternIndex = 1;
				while (sourceIndex < sourceEnd)
				{
					if (source[sourceIndex] != pattern[patternIndex] && pattern[patternIndex] != '?')
					{
						found = false;
						break;
					}
					sourceIndex++;
					patternIndex++;
				}
				if (found)
				{
					return start;
				}
				start++;
			}
		}

		private static bool WildCardedStartsWith(char[] source, char[] pattern)
		{
			return WildCardedIndexOf(source, pattern, 0) == 0;
		}

		private static bool WildCardedEndsWith(char[] source, char[] pattern)
		{
			// Only a start at source.Length - pattern.Length can touch the end, and it is also
			// lastStart, so the search tests just that one position. Example: with a 5-character
			// source and pattern "?c", only index 3 is tried.
			int start = source.Length - pattern.Length;
			if (start < 0)
			{
				return false;
			}
			return WildCardedIndexOf(source, pattern, start) >= 0;
		}

		private static bool WildCardedEquals(char[] source, char[] pattern)
		{
			// With equal lengths, index 0 is the only place a match can begin.
			if (source.Length != pattern.Length)
			{
				return false;
			}
			return WildCardedIndexOf(source, pattern, 0) == 0;
		}

		#region Variable declarations
		private string wildCardString;
		private OrderedCollection matchStrings;
		private OrderedCollection matchCharacters;
		private bool matchStart;
		private bool matchEnd;
		private bool matchAsterix;
		private bool multipleCharWildCard = true;
		#endregion
	}
}
