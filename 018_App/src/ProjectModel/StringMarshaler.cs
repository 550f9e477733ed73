/*
 * Converts strings to and from zero-terminated single-byte buffers in unmanaged memory allocated
 * with AllocHGlobal. The static methods do the work, and an instance only keeps the last string it
 * converted. Memory returned by ToNativePtr belongs to the caller, who frees it directly or by
 * passing disposePtr to ReadNativeString.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace ProjectModel
{
    #region Pointer

    internal class StringMarshaler
    {
        private string strVal;

        internal StringMarshaler(string s)
        {
            strVal = s;
        }

        internal IntPtr ToNativePtr()
        {
            return StringMarshaler.ToNativePtr(strVal);
        }

        internal string FromPointer(IntPtr ptr, bool disposePtr)
        {
            strVal = StringMarshaler.ReadNativeString(ptr, strVal.Length, disposePtr);
            return strVal;
        }

        internal static IntPtr ToNativePtr(string str)
        {
            int length = str.Length;
            byte[] data = new byte[length + 1]; // disable UTF-16 unicode support
            for(int i = 0; i < length; i++)
            {
                // Each char keeps only its low byte, so characters above 255 lose their high bits.
                data[i] = (byte)str[i];
            }
            IntPtr ptr = IntPtr.Zero;
            ++length; // add \0 symbol

            // The allocation is 2 * length + 2 bytes, where length already counts the terminator,
            // but only length bytes are copied; "ab" allocates 8 bytes and fills 3 of them with a,
            // b and zero.
            ptr = Marshal.AllocHGlobal(2 * length + 2);
            Marshal.Copy(data, 0, ptr, length);
            return ptr;
        }

        internal static string ReadNativeString(IntPtr ptr, int length, bool disposePtr)
        {
            StringBuilder tempStr = new StringBuilder();
            byte[] data = new byte[1];
            IntPtr start = ptr;
            // Reads one byte at a time until a zero byte and widens each byte directly to a char;
            // the terminator is not added to the result.
            while (true)
            {
                Marshal.Copy(ptr, data, 0, 1);
                char sym = (char)data[0];
                if (sym == '\0')
                {
                    break;
                }
                tempStr.Append(sym);
                ptr = new IntPtr(ptr.ToInt64() + 1);
            }
            if (disposePtr)
            {
                // Frees from start, the original address, because ptr has moved past the text.
                Marshal.FreeHGlobal(start);
                ptr = IntPtr.Zero;
            }

            return tempStr.ToString();
        }
    }
    #endregion
}
