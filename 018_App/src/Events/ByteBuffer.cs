/*
 * A growable byte array that keeps its valid bytes at the front of data, with length marking how
 * many are in use. Append copies bytes in and reallocates when they would not fit, Remove shifts
 * later bytes left, and Reset zeroes length without clearing storage. The instance IndexOf
 * overloads search only the used part, while the static ones search a whole array. The Slice
 * methods copy ranges out into new arrays, and the indexer rejects positions at or past length
 * even though data may still hold older bytes there.
 */
using System;
using System.Linq;

namespace Events
{
    public class ByteBuffer
    {
        /// <summary>
        /// The parameterless constructor and Append's growth use the literal 4096 rather than this
        /// constant, so changing the constant alone changes neither of them.
        /// </summary>
        public const int DefaultGrowth = 4096;
        /// <summary>
        /// Backing storage; its Length is the capacity, which can be larger than length.
        /// </summary>
        private byte[] data;
        // Arraydeki ilk boş elemanin index'ini tutuyor
        private int length;

        public static int IndexOf(byte[] data, byte[] what)
        {
            return IndexOf(0, data, what);
        }

        public static int IndexOf(int from, byte[] data, byte[] what)
        {
            return IndexOf(from, data, data.Length, what);
        }

        /// <summary>
        /// Naive search with backtracking: after k matched bytes a mismatch moves i back by k, and
        /// the loop's i++ restarts one past the previous start. Example: data {1,1,2}, what {1,2},
        /// end 3: i=0 matches, i=1 mismatches so i becomes 0, then i=1 and i=2 match, the loop
        /// exits with i=3, and it returns 3-2=1. An empty pattern or an end of 0 gives -1.
        /// </summary>
        private static int IndexOf(int from, byte[] data, int end, byte[] what)
        {
            if (what.Length != 0 && end != 0)
            {
                int matched = 0;
                int i;
                for (i = from; i < end; i++)
                {
                    if (i >= end || matched >= what.Length)
                    {
                        break;
                    }
                    if (data[i] != what[matched])
                    {
                        i -= matched;
                        matched = 0;
                    }
                    else
                    {
                        matched++;
                    }
                }
                if (matched == what.Length)
                {
                    return i - what.Length;
                }
            }
            return -1;
        }

        /// <summary>
        /// Passing length as end keeps stale bytes beyond Count out of the search.
        /// </summary>
        public int IndexOf(byte[] what)
        {
            return IndexOf(0, data, length, what);
        }

        public int IndexOf(int from, byte[] what)
        {
            return IndexOf(from, data, length, what);
        }

        public void Append(byte[] buffer)
        {
            Append(buffer, buffer.Length);
        }

        /// <summary>
        /// Keeps the allocated array and its old contents, so later Appends simply overwrite from
        /// index 0.
        /// </summary>
        public void Reset()
        {
            length = 0;
        }

        /// <summary>
        /// When length+count exceeds capacity, the new array gets length+count+4096 bytes. Example:
        /// capacity 4096, length 4000, count 200 gives an 8296-byte array. Exceptions are caught
        /// and ignored, so the caller gets no signal, and bytes already copied before a failure
        /// stay appended.
        /// </summary>
        public void Append(byte[] buffer, int count)
        {
            try
            {
                int i = length + count;
                if (i > data.Length)
                {
                    byte[] grown = new byte[i + 4096];
                    for (int j = 0; j < length; j++)
                    {
                        grown[j] = data[j];
                    }
                    for (int j = 0; j < count; j++)
                    {
                        grown[length++] = buffer[j];
                    }
                    data = grown;
                }
                else
                {
                    for (int j = 0; j < count; j++)
                    {
                        data[length++] = buffer[j];
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Copies the bytes after the removed range down onto startIndex and sets length to where
        /// copying stopped. Example: length 10, Remove(2,3) moves 5..9 to 2..6 and leaves length 7.
        /// If startIndex+count reaches length, the whole tail from startIndex is dropped, and a
        /// startIndex outside 0..length-1 changes nothing.
        /// </summary>
        public void Remove(int startIndex, int count)
        {
            try
            {
                if (startIndex >= 0 && startIndex < length)
                {
                    for (int i = startIndex + count; i < length; i++)
                    {
                        data[startIndex++] = data[i];
                    }
                    length = startIndex;
                }
            }
            catch (Exception) { }
        }

        public int Count
        {
            get {
                return this.length;
            }
        }

        public byte this[int index]
        {
            get {
                if (index >= 0 && index < this.length)
                {
                    return this.data[index];
                }
                throw new IndexOutOfRangeException();
            }
            set
            {
                if (index >= 0 && index < this.length)
                {
                    this.data[index] = value;
                    return;
                }
                throw new IndexOutOfRangeException();
            }
        }
        public byte[] Slice()
        {
            return Slice(length);
        }
        public byte[] Slice(int count)
        {
            return Slice(0, count);
        }

        /// <summary>
        /// count is clipped to length-from, so with length 10, Slice(8,5) returns 2 bytes. A result
        /// of zero or fewer bytes returns null rather than an empty array.
        /// </summary>
        public byte[] Slice(int from, int count)
        {
            count = ((from + count > length) ? (length - from) : count);
            if (count > 0)
            {
                byte[] array = new byte[count];
                for (int i = 0; i < count; i++)
                {
                    array[i] = data[from + i];
                }
                return array;
            }
            return null;
        }

        /// <summary>
        /// Copies from 'from' to the end; returns null when from is at or past length.
        /// </summary>
        public byte[] SliceFrom(int from)
        {
            if (from < length)
            {
                int num = length - from;
                byte[] array = new byte[num];
                for (int i = 0; i < num; i++)
                {
                    array[i] = data[from + i];
                }
                return array;
            }
            return null;
        }

        public ByteBuffer() : this(4096)
        {
        }

        public ByteBuffer(int initialSize)
        {
            data = new byte[initialSize];
        }
    }
}
