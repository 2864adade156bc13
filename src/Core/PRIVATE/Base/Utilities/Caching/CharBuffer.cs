namespace Zentevik.EvvaVex.Private.Base.Utilities.Caching
{
    using System;
    using System.Collections.Generic;
    using Zentevik.EvvaVex.Public.Exceptions;
    using Zentevik.EvvaVex.Private.Base.Utilities.Collections;

    /// <summary>
    /// Char counterpart of ByteBuffer: the valid chars lie in [start, end), current is a cursor,
    /// and owner tells whether the array returns to arrayCache on release. Strings returned by
    /// String and Split are new and independent of the buffer.
    /// </summary>
    public sealed class CharBuffer : IDisposable
    {
        private char[] buffer;
        private int start;
        private int current;
        private int end;
        private bool owner = true;

        private static ObjectCacheInternal<CharBuffer> cache = ObjectCacheInternal<CharBuffer>.Cache;
        private static ArrayCacheLargeEnough<char> arrayCache = ArrayCacheLargeEnough<char>.Cache;
        private static ArrayCacheExactSize<char> exactCache = ArrayCacheExactSize<char>.Cache;

        // Holds positions used for Split() method
        // Note: we keep these statically for greater performance

        // DO NOT USE THESE VALUES OUTSIDE Split(). The values are all cleared before a call. 
        // Entire purpose is to not have to initialise an array each time we call.
        private static int[] splitterPositions = new int[16];
        /// <summary>
        /// Split and SplitAndTrim lock this shared object because splitterPositions is static;
        /// concurrent calls on any CharBuffer would otherwise overwrite each other's positions.
        /// </summary>
        private static object lockObject = typeof(CharBuffer);

        // For unit testing
        public CharBuffer()
        {
        }

        public String String
        {
            get
            {
                // Covers [start, end) only; current does not affect it.
                return new String(buffer, start, end - start);
            }
        }

        // Creates new buffer from an existing string
        public static CharBuffer Alloc(string str)
        {
            CharBuffer charBuffer = cache.Alloc();
            charBuffer.Wrap(str);
            return charBuffer;
        }

        // Creates new buffer from an existing char array
        public static CharBuffer Alloc(char[] buffer)
        {
            CharBuffer charBuffer = cache.Alloc();
            charBuffer.Wrap(buffer);
            return charBuffer;
        }

        // Allocs requiredSize char array
        public static CharBuffer Alloc(int requiredSize)
        {
            CharBuffer charBuffer = cache.Alloc();
            charBuffer.BufferAlloc(requiredSize);
            return charBuffer;
        }

        // Checks buffer is big enough for required size
        private void Expand(int requiredSize)
        {
            if (buffer == null)
            {
                buffer = arrayCache.Alloc(requiredSize);
                return;
            }

            if (buffer.Length >= requiredSize)
            {
                return;
            }

            if (owner)
            {
                arrayCache.Expand(ref buffer, requiredSize);
                return;
            }

            throw new FailException("Cannot realloc a buffer that is not owned");
        }

        // Frees current buffer contents and deallocates the buffer
        public void Free()
        {
            BufferDispose();
            // Note: This weirdo code is required because of a bug in the C# 1.x warning about passing this
            CharBuffer charBuffer = this;
            cache.Free(ref charBuffer);
        }

        // Creates new buffer from an existing char array
        // Note: this does NOT free the buffer when finished with! 
        public void Wrap(char[] buffer)
        {
            BufferDispose();
            this.buffer = buffer;
            owner = false;

            start = current = 0;
            end = buffer.Length;
        }

        // Wraps supplied string in buffer
        public void Wrap(string str)
        {
            // A wrapped caller array is dropped, not freed, and the buffer becomes owned again; an
            // owned array already large enough is reused.
            if (!owner)
            {
                buffer = null;
                owner = true;
            }
            int newEnd = 0;
            // A null string gives an empty buffer.
            if (str != null)
            {
                newEnd = str.Length;
                Expand(newEnd);
                str.CopyTo(0, buffer, 0, newEnd);
            }

            // Set end to new length of the string
            end = newEnd;
            start = 0;
            current = 0;
        }

        // Positions current to start
        public char First()
        {
            // Requires Size() > 0.
            current = start;
            return buffer[current];
        }

        // Increments start position
        public void RemoveFirst()
        {
            start++;
        }

        // Positions current to end
        public char Last()
        {
            current = end - 1;
            return buffer[current];
        }

        // Decrements end position
        public void RemoveLast()
        {
            end--;
        }

        // Returns char at current position
        public char Current()
        {
            return buffer[current];
        }

        // Returns char at current position and advances current position by 1
        public char Next()
        {
            char c = buffer[current];
            current++;
            return c;
        }

        // Decrements current position and returns char at new current position
        public char Previous()
        {
            current--;
            return buffer[current];
        }

        // Appends an existing char to the end of the buffer
        public void Append(char Char)
        {
            // As in ByteBuffer, a wrapped array that needs to grow makes Expand throw.
            if (end + 1 >= buffer.Length)
            {
                Expand(buffer.Length * 2);
            }
            buffer[end++] = Char;
        }

        // Appends existing char array on to the end of the buffer
        public void Append(char[] Chars)
        {
            int size = Chars.Length;

            // grow buffer if necessary
            if (end + size >= buffer.Length)
            {
                Expand(size + buffer.Length * 2);
            }
            Chars.CopyTo(buffer, end);
            end += size;
        }

        // Returns copy of current array between start and end positions.
        // Cache copy, so that do not have to re-alloc
        // We have no control over lifecycle of this returned buffer, and
        // since we do not mind having possibly slightly slightly larger buffers
        // we use the larger array size here.
        // The alternative is to separately maintain buffers of each exact size
        public char[] GetChars()
        {
            // The returned array is not tracked by this buffer; freeing the buffer does not
            // release it.
            char[] buf = exactCache.Alloc(Size());
            GetChars(buf);
            return buf;
        }

        // Copies current array between start and end positions to supplied array.
        // Supplied array is assumed to be already correctly initialised
        public void GetChars(char[] bytes)
        {
            Array.Copy(buffer, start, bytes, 0, end - start);
        }

        // Returns length of array between start and end positions
        public int Size()
        {
            return end - start;
        }

        // Returns length of array between current and end positions
        public int Remaining()
        {
            return end - current;
        }

        // Returns index of array between current and start positions
        public int Handled()
        {
            return current - start;
        }

        // Compares current to end position and
        // returns true if current position is at or beyond the end position
        public bool AtEnd()
        {
            return current >= end;
        }

        // Returns opposite of AtEnd
        public bool NotAtEnd()
        {
            return current < end;
        }

        // Clears the buffer but doesn't free up the buffer 
        public void Clear()
        {
            start = end = current = 0;
        }

        // Removes specified character from beginning and end of buffer
        public void Trim(char c)
        {
            TrimStart(c);
            TrimEnd(c);
        }

        // Removes all instances of specified character from beginning of buffer
        public void TrimStart(char c)
        {
            while (start < end && buffer[start] == c)
            {
                start++;
            }
        }

        // Removes all instances of specified character from end of buffer
        public void TrimEnd(char c)
        {
            while (end > start && buffer[end - 1] == c)
            {
                end--;
            }
        }

        // Split into a managed array
        public String[] Split(char splitter)
        {
            // Yields one string per field, so n splitters give n + 1 strings, an empty buffer
            // gives one "", and adjacent splitters give "".
            lock (lockObject)
            {
                // Set splitter positions
                int numValues = FindSplitterPositions(splitter);

                String[] returnValue = new String[numValues];

                for (int i = 0; i < numValues; i++)
                {
                    // Fields lie strictly between consecutive positions. Example: "a,,b" with
                    // start 0 gives positions -1, 1, 2, 4 and fields "a", "", "b".
                    int from = splitterPositions[i] + 1;
                    int len = splitterPositions[i + 1] - from;
                    // Create substring out of buffer
                    returnValue[i] = (len > 0 ? new string(buffer, from, len) : "");
                }

                return returnValue;
            }
        }

        /// <summary>
        /// Like Split, but each field is first trimmed of the trim char at the front (leading)
        /// and/or back (trailing). Example: " a , b" with ',' and ' ' on both sides gives "a" and
        /// "b".
        /// </summary>
        public String[] SplitAndTrim(char splitter, char trim, bool leading, bool trailing)
        {
            lock (lockObject)
            {
                // Set splitter positions
                int numValues = FindSplitterPositions(splitter);

                String[] returnValue = new String[numValues];

                for (int i = 0; i < numValues; i++)
                {
                    int from = splitterPositions[i] + 1;
                    int to = splitterPositions[i + 1];
                    if (leading)
                    {
                        // from < to keeps a field made only of trim chars from running into its
                        // neighbour; it becomes "".
                        while (from < to && buffer[from] == trim)
                        {
                            from++;
                        }
                    }

                    if (trailing)
                    {
                        while (from < to && buffer[to - 1] == trim)
                        {
                            to--;
                        }
                    }

                    int siz = to - from;

                    // Create substring out of buffer
                    returnValue[i] = (siz > 0 ? new string(buffer, from, siz) : "");
                }

                return returnValue;
            }
        }

        // *******************************************************
        // Internal buffer management methods start here
        // *******************************************************
        private int FindSplitterPositions(char splitter)
        {
            // Fills splitterPositions with start - 1, the index of each splitter in [start, end),
            // then end, and returns the field count, one more than the splitters found. The array
            // doubles when full and the larger array is kept for later calls.
            int bufCount = start;
            int numPositions = 1;
            int maxPositions = splitterPositions.Length;

            // special case for first instance
            splitterPositions[0] = start - 1;

            // Set positions
            for (; bufCount < end; bufCount++)
            {
                if (buffer[bufCount] == splitter)
                {
                    if (numPositions == maxPositions)
                    {
                        maxPositions *= 2;
                        int[] newSplitterPositions = new int[maxPositions];
                        Array.Copy(splitterPositions, 0, newSplitterPositions, 0, numPositions);
                        splitterPositions = newSplitterPositions;
                    }
                    splitterPositions[numPositions++] = bufCount;
                }
            }

            // Check array extents
            if (numPositions == maxPositions)
            {
                // After the loop numPositions can equal the length, and the end entry needs index
                // numPositions, hence one more doubling. Example: 15 splitters fill 16 slots, so
                // the array grows to 32 before end is stored.
                maxPositions *= 2;
                int[] newSplitterPositions = new int[maxPositions];
                Array.Copy(splitterPositions, 0, newSplitterPositions, 0, numPositions);
                splitterPositions = newSplitterPositions;
            }

            // Special case for end
            splitterPositions[numPositions] = end;
            return numPositions;
        }

        /// <summary>
        /// Only owned arrays return to arrayCache; a wrapped array is dropped and left to its
        /// caller.
        /// </summary>
        private void BufferDispose()
        {
            if (buffer == null)
            {
                return;
            }

            if (owner)
            {
                arrayCache.Free(ref buffer);
            }

            buffer = null;
        }

        // Allocates supplied size array
        // Frees existing array if required
        // Clears current
        private void BufferAlloc(int requiredSize)
        {
            BufferDispose();
            buffer = arrayCache.Alloc(requiredSize);
            Clear();
            owner = true;
        }

        // *******************************************************
        // IDisposable block starts here
        // *******************************************************
        public void Dispose()
        {
            Free();
        }
    }
}
