namespace Zentevik.EvvaVex.Private.Base.Utilities.Caching
{
    using System;
    using System.Collections.Generic;
    using Zentevik.EvvaVex.Public.Exceptions;
    using Zentevik.EvvaVex.Private.Base.Utilities.Collections;

    /// <summary>
    /// A pooled window over a byte array: the valid bytes lie in [start, end) and current is a
    /// cursor within it. owner tells whether the array came from arrayCache and must go back there
    /// when the buffer is released.
    /// </summary>
    public sealed class ByteBuffer : IDisposable
    {
        private byte[] buffer;
        private Int32 start;
        private Int32 current;
        private Int32 end;
        private Boolean owner = true;

        private static ObjectCacheInternal<ByteBuffer> cache = ObjectCacheInternal<ByteBuffer>.Cache;
        private static ArrayCacheLargeEnough<byte> arrayCache = ArrayCacheLargeEnough<byte>.Cache;
        private static ArrayCacheExactSize<byte> exactCache = ArrayCacheExactSize<byte>.Cache;

        // For unit testing
        public ByteBuffer()
        {
        }

        // Creates new buffer from an existing byte array
        public static ByteBuffer Alloc(byte[] buffer)
        {
            // The caller's array is used directly, not copied, and is never returned to
            // arrayCache.
            ByteBuffer byteBuffer = cache.Alloc();
            byteBuffer.Wrap(buffer);
            return byteBuffer;
        }

        // Allocs requiredSize byte array
        public static ByteBuffer Alloc(int requiredSize)
        {
            ByteBuffer byteBuffer = cache.Alloc();
            byteBuffer.BufferAlloc(requiredSize);
            return byteBuffer;
        }

        // Checks buffer is big enough for required size
        private void Expand(int requiredSize)
        {
            // Grows to at least requiredSize; a null buffer gets a fresh array, and one already
            // large enough is left alone.
            if (buffer == null)
            {
                buffer = arrayCache.Alloc(requiredSize);
                return;
            }

            if (buffer.Length >= requiredSize)
            {
                return;
            }

            // Only arrays taken from arrayCache may be replaced; a wrapped caller array cannot
            // grow, so the call throws.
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
            // The array is released before the instance goes back to the pool, so a pooled
            // instance holds no array. Do not use this instance after Free or Dispose.
            BufferDispose();
            // Note: This weirdo code is required because of a bug in the C# 1.x warning about passing this
            ByteBuffer byteBuffer = this;
            // this cannot be passed by ref in a class, so the pool receives a local copy of the
            // reference.
            cache.Free(ref byteBuffer);
        }

        // Creates new buffer from an existing byte array
        // Note: this does NOT free the buffer when finished with! 
        public void Wrap(byte[] buffer)
        {
            // Any owned array goes back to arrayCache before the reference is replaced.
            BufferDispose();
            this.buffer = buffer;
            // Marks the array as the caller's, so BufferDispose and Expand will never recycle or
            // reallocate it.
            owner = false;

            start = current = 0;
            end = buffer.Length;
        }

        // Positions current to start
        public void First()
        {
            current = start;
        }

        // Increments start position
        public void RemoveFirst()
        {
            // No bounds check: callers must keep start <= end.
            start++;
        }

        // Positions current to end
        public byte Last()
        {
            // Requires Size() > 0, otherwise end - 1 is not a valid byte of the window.
            current = end - 1;
            return buffer[current];
        }

        // Decrements end position
        public void RemoveLast()
        {
            end--;
        }

        // Returns byte at current position
        public byte Current()
        {
            return buffer[current];
        }

        // Returns byte at current position and advances current position by 1
        public byte Next()
        {
            // No bounds check; test AtEnd or NotAtEnd first.
            byte b = buffer[current];
            current++;
            return b;
        }

        // Decrements current position and returns byte at new current position
        public byte Previous()
        {
            current--;
            return buffer[current];
        }

        // Appends an existing byte to the end of the buffer
        public void Append(byte Byte)
        {
            // Growth is triggered one slot early: with Length 8 and end 7 the array doubles to 16
            // before index 7 is written.
            if (end + 1 >= buffer.Length)
            {
                Expand(buffer.Length * 2);
            }
            buffer[end++] = Byte;
        }

        // Appends existing byte array on to the end of the buffer
        public void Append(byte[] Bytes)
        {
            int size = Bytes.Length;

            // grow buffer if necessary
            if (end + size >= buffer.Length)
            {
                // Example: Length 8, end 6, 4 bytes: 6 + 4 >= 8, so the array grows to 4 + 16 = 20
                // before copying.
                Expand(size + buffer.Length * 2);
            }
            // Bytes are placed from end onward; bytes before start stay in the array but outside
            // the window.
            Bytes.CopyTo(buffer, end);
            end += size;
        }

        // Returns copy of current array between start and end positions.
        // Cache copy, so that do not have to re-alloc
        // We have no control over lifecycle of this returned buffer, and
        // since we do not mind having possibly slightly slightly larger buffers
        // we use the larger array size here.
        // The alternative is to separately maintain buffers of each exact size
        public byte[] GetBytes()
        {
            // The returned array is not tracked by this buffer; freeing the buffer does not
            // release it.
            byte[] buf = exactCache.Alloc(end - start);
            GetBytes(buf);
            return buf;
        }

        // Copies current array between start and end positions to supplied array.
        // Supplied array is assumed to be already correctly initialised
        public void GetBytes(byte[] bytes)
        {
            // bytes must be at least Size() long; Buffer.BlockCopy throws otherwise.
            Buffer.BlockCopy(buffer, start, bytes, 0, end - start);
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
            // Only positions are reset; the array, its contents and ownership are kept.
            start = end = current = 0;
        }

        // Removes specified character from beginning and end of buffer
        public void Trim(byte b)
        {
            TrimStart(b);
            TrimEnd(b);
        }

        // Removes all instances of specified character from beginning of buffer
        public void TrimStart(byte b)
        {
            // Stops at start == end, so a buffer made only of b ends up empty rather than running
            // past end.
            while (start < end && buffer[start] == b)
            {
                start++;
            }
        }

        // Removes all instances of specified character from end of buffer
        public void TrimEnd(byte b)
        {
            while (end > start && buffer[end - 1] == b)
            {
                end--;
            }
        }

        // Removes all instances of specified character from beginning of buffer
        public void TrimLeading(byte b)
        {
            while (start < end && buffer[start] == b)
            {
                start++;
            }
        }

        // Removes all instances of specified character from end of buffer
        public void TrimTrailing(byte b)
        {
            while (end > start && buffer[end - 1] == b)
            {
                end--;
            }
        }

        // *******************************************************
        // Internal buffer management methods start here
        // *******************************************************
        private void BufferDispose()
        {
            // Only owned arrays are returned to arrayCache; the reference is dropped either way,
            // so a second call does nothing.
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
            // Any old owned array is released first; the new one is always owned, with all
            // positions at zero.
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
