/*
 * Keeps a table of open script files keyed by integer handle, each a ScriptFile holding a
 * FileStream, a delimiter and mode flags, and reports failures by setting an error code on the
 * ErrorReporter and returning -1, "", false, 0 or null rather than throwing. Files whose IsAppend
 * is false are handled as text: writes are delimiter-joined lines ending in CR LF, and reads
 * return one field up to the delimiter or a CR. Files whose IsAppend is true are handled as
 * binary: values of a fixed size are converted by ToBytes and FromBytes. IsDirty is set by Seek
 * and by failed reads, and IsAtEnd and AtLineBreak consult it. Dispose closes every stream and
 * empties the table.
 */
using Runtime.Script;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using ProjectModel;
using Bytecode;

namespace ScriptEngine
{
    /// <summary>
    /// 文件IO操作
    /// 一个Files类对象对应一个程序对象
    /// 注：文件操作氛围文本格式、二进制格式
    /// </summary>
    internal class FileHandleTable : IDisposable
    {
        
        /// <summary>
        /// 查找文件是否存在
        /// </summary>
        /// <param name="dir">搜索目录</param>
        /// <param name="fileName">文件名</param>
        /// <param name="fullName">文件全路径名</param>
        /// <returns>true存在；否则不存在</returns>
        internal static bool TryFindFile(string dir, string fileName, out string fullName)
        {
            // fullName starts as the bare file name, so on a false result the caller gets its
            // input back unchanged.
            fullName = fileName;
            if (!Directory.Exists(dir))
            {
                // A missing search directory ends the search at once, with fullName still equal to
                // fileName.
                return false;
            }

            // dir is joined to fileName without a separator, so dir must end with one; for example
            // "files\\" and "a.txt" give "files\\a.txt".
            if (File.Exists(dir + fileName))
            {   // 当前搜索路径下有
                fullName = dir + fileName;
                return true;
            }

            try
            {   // 当前搜索路径的子路径下搜索
                // The recursive search matches only the name part of fileName and takes the first
                // hit in the order Directory.GetFiles returns them. Any exception, such as a
                // subfolder that cannot be listed, is swallowed and the method returns false.
                string[] subFiles = Directory.GetFiles(dir, Path.GetFileName(fileName), SearchOption.AllDirectories);
                if (subFiles.Length != 0)
                {
                    fullName = subFiles[0];
                    return true;
                }
            }
            catch
            {   // no catch
            }
            return false;
        }

        /// <summary>
        /// 获取全路径文件名称
        /// </summary>
        /// <param name="fileName">文件名称包括后缀名</param>
        /// <returns>全路径文件名称</returns>
        private static string GetFullFileName(string fileName)
        {
            // 不是绝对路径
            if (!Path.IsPathRooted(fileName))
            {
                // Relative names are looked up in two "files" folders in turn: first under the
                // base path, then under the current directory.
                string fullName;
                // 基础路径下有files路径，且该路径下存在文件，返回，否则拼接上路径
                string path = ScriptUtilities.DefaultPassword;
                // The separator is added only to a non-empty base path, so an empty base leaves
                // every later candidate relative to the current directory.
                if (!String.IsNullOrEmpty(path))
                    path += Path.DirectorySeparatorChar;
                // A file found under the base path's "files" folder or any of its subfolders wins
                // over every other candidate.
                if (!String.IsNullOrEmpty(path) && TryFindFile(path + "files\\", fileName, out fullName))
                {
                    return fullName;
                }
                // 如果当前编译命令下的路径下有files其子路径存在指定文件，则使用之
                if (TryFindFile("files\\", fileName, out fullName))
                {
                    // Second choice is a match under the "files" folder of the current directory,
                    // searched recursively.
                    return fullName;
                }
                // No existing file was found, so a path is built without checking it. This lets a
                // file that is about to be created land in the base "files" folder when that
                // folder exists; base "root" and "a.txt" give "root\files\a.txt".
                if (Directory.Exists(path + "files\\"))
                {   // 如果基础路径下的files路径存在，则返回拼接的路径
                    return path + "files\\" + fileName;
                }
                // The last fallback is relative, so it resolves against the process's current
                // directory.
                return "files\\" + fileName;
            }
            // Rooted names are returned exactly as given, with no search.
            return fileName;
        }

        /// <summary>
        /// Receives every error code this table reports; Dispose sets it to null.
        /// </summary>
        private ErrorReporter owner;

        /// <summary>
        /// Maps a script handle to its open file; Dispose empties it.
        /// </summary>
        private Dictionary<int, ScriptFile> files;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="topOwner">程序程序对象</param>
        internal FileHandleTable(ErrorReporter topOwner)
        {
            files = new Dictionary<int, ScriptFile>();
            owner = topOwner;
        }

        /// <summary>
        /// 写入数据
        /// </summary>
        /// <param name="handle">句柄</param>
        /// <param name="datas">数据</param>
        /// <param name="startIndex">数据索引</param>
        /// <returns>写入位数</returns>
        internal int WriteValues(int handle, object[] datas, int startIndex)
        {
            // An unknown handle is reported as an invalid parameter, not as an IO error.
            if (!files.ContainsKey(handle))
            {
                owner.SetError(ErrorCodes.COMMON_ERROR_INVALID_PARAMETER);
                return -1;
            }
            ScriptFile holder = files[handle];
            // A null entry in the table falls through to the general IO error below.
            if (holder != null)
            {
                try
                {
                    // Only text-mode files opened for writing are written here; binary or
                    // read-only files get IO_ERROR_GENERAL.
                    if (!holder.IsAppend && holder.CanWrite)
                    {   // 文件打开模式
                        string str = "";
                        // Items from startIndex onward are joined by the file's delimiter. For {1,
                        // "a", 2.5} with delimiter ',' the line is "1,a,2.5\r\n". A null item
                        // throws, and the catch turns that into the general IO error.
                        for (int i = startIndex; i < datas.Length; i++)
                        {
                            str += datas[i].ToString();
                            if (i < datas.Length - 1)
                            {
                                str += holder.delimiter.ToString();      // 写入清空分隔符
                            }
                        }
                        str += "\r\n";     // 回车符
                        // The one-argument ToBytes uses size -1, which encodes with
                        // Encoding.Default.
                        byte[] tempbytes = ToBytes(str);
                        holder.Stream.Write(tempbytes, 0, tempbytes.Length);
                        // The count returned is in characters, including the CR LF, so
                        // "1,a,2.5\r\n" returns 9. For non-ASCII text this can differ from the
                        // number of bytes written.
                        return str.Length;
                    }
                }
                catch (Exception)
                {   // no catch
                }
            }
            owner.SetError(ErrorCodes.IO_ERROR_GENERAL);
            return -1;
        }

        /// <summary>
        /// 写入字符串
        /// </summary>
        internal int WriteString(int handle, string value, int size)
        {
            if (files.ContainsKey(handle))
            {
                try
                {
                    ScriptFile file = files[handle];
                    // Fixed-length strings go only to binary-mode files opened for writing.
                    if (file.IsAppend && file.CanWrite)
                    {   // 二进制
                        // The string is forced to exactly size characters: "ab" with size 4
                        // becomes "ab" plus two NUL characters, and "abcdef" with size 4 becomes
                        // "abcd".
                        if (value.Length < size)
                        {   // 指定长度，没有则补充字节值为0
                            value += new string(Convert.ToChar((byte)0), size - value.Length);
                        }
                        else if (value.Length > size)
                        {   // 指定长度，多余则截取
                            value = value.Remove(size);
                        }
                        byte[] tempbytes = ToBytes(value);
                         
                        file.Stream.Write(tempbytes, 0, tempbytes.Length);

                        // Returns the encoded byte count, which can exceed size when a character
                        // takes more than one byte in Encoding.Default.
                        return tempbytes.Length;
                    }
                    // Text-mode or non-writable files are reported as a failure to open.
                    // Exceptions, such as a null value, reach the general error below.
                    owner.SetError(ErrorCodes.IO_ERROR_FAIL_TO_OPEN);
                    return -1;
                }
                catch
                {   // no catch
                }
            }
            owner.SetError(ErrorCodes.IO_ERROR_GENERAL);
            return -1;
        }

        /// <summary>
        /// 写入数据
        /// </summary>
        /// <param name="handle">文件句柄</param>
        /// <param name="what">数据</param>
        /// <param name="size">数据大小</param>
        /// <param name="isNumber">是否为数字(4字节,默认单精度浮点数)</param>
        internal int WriteBinary(int handle, object what, int size, bool isNumber)
        {
            if (!files.ContainsKey(handle))
            {
                owner.SetError(ErrorCodes.COMMON_ERROR_INVALID_PARAMETER);
                return -1;
            }
            try
            {
                ScriptFile holder = files[handle];
                if (holder.CanWrite && holder.IsAppend)
                {   // 二进制
                    // The size selects the encoding. An unsupported size sets an invalid-parameter
                    // error and yields an empty array, so nothing is written and 0 is returned
                    // with that error set.
                    byte[] tempbytes = ToBytes(what, size, isNumber);
                    holder.Stream.Write(tempbytes, 0, tempbytes.Length);
                    return tempbytes.Length;
                }
                owner.SetError(ErrorCodes.IO_ERROR_FAIL_TO_OPEN);
                return -1;
            }
            catch
            {   // no catch
            }
            owner.SetError(ErrorCodes.IO_ERROR_GENERAL);
            return -1;
        }

        /// <summary>
        /// 读取数据(文本行)
        /// </summary>
        /// <param name="handle">文件句柄</param>
        /// <param name="size">大小(-1为换行符分割)</param>
        internal string ReadString(int handle, int size)
        {
            string ret = "";
            if (files.ContainsKey(handle))
            {
                ScriptFile holder = files[handle];
                if (holder.CanRead)
                {
                    // In binary mode exactly size bytes are requested. If Read returns fewer
                    // bytes, the remainder of the buffer stays zero and shows up as trailing NUL
                    // characters.
                    if (holder.IsAppend)
                    {
                        try
                        {
                            byte[] temp = new byte[size];
                            holder.Stream.Read(temp, 0, size);
                            ret = (string)FromBytes(temp);
                        }
                        catch
                        {
                            // After a failed read, IsDirty is set only when the position is within
                            // the last two bytes, so IsAtEnd can then report the end of the file.
                            holder.IsDirty = holder.Stream.Length - 2 <= holder.Stream.Position;
                            owner.SetError(ErrorCodes.IO_ERROR_OF_FILE);
                            return "";
                        }
                    }
                    else
                    {
                        try
                        {
                            // At end of stream ReadByte returns -1, and Convert.ToChar(-1) throws.
                            // The catch then turns this into an end-of-file error.
                            char ch = Convert.ToChar(holder.Stream.ReadByte());
                            // A read that starts on a CR skips it and the byte after it (taken as
                            // LF), so a new line begins the next field.
                            if (ch == Convert.ToChar(13))
                            {
                                holder.Stream.Position++;
                                ch = Convert.ToChar(holder.Stream.ReadByte());
                            }
                            // Characters are collected up to the delimiter, which is consumed but
                            // not returned. For "12,34\r\n" with ',' the first call returns "12"
                            // and the second returns "34".
                            while (ch != holder.delimiter)
                            {   // 终止符号
                                if (ch == Convert.ToChar(13))
                                {
                                    // A CR ends the field and is stepped back over, so the CR LF
                                    // stays in the stream for AtLineBreak and for the skip at the
                                    // start of the next call.
                                    holder.Stream.Position--;
                                    break;
                                }
                                ret += ch;      // 数据
                                if (holder.Stream.Position < holder.Stream.Length)
                                {
                                    ch = Convert.ToChar(holder.Stream.ReadByte());
                                }
                                else
                                {
                                    // Reaching the end of the stream returns what was collected,
                                    // without needing a delimiter.
                                    return ret;
                                }
                            }
                        }
                        catch
                        {
                            holder.IsDirty = holder.Stream.Length - 2 <= holder.Stream.Position;
                            owner.SetError(ErrorCodes.IO_ERROR_OF_FILE);
                            return "";
                        }
                    }
                }
                else
                {
                    // A file not opened for reading returns "" and reports a failure to open.
                    owner.SetError(ErrorCodes.IO_ERROR_FAIL_TO_OPEN);
                    return "";
                }
            }
            else
            {
                // An unknown handle sets the general error and returns the empty ret.
                owner.SetError(ErrorCodes.IO_ERROR_GENERAL);
            }
            return ret;
        }

        /// <summary>
        /// 读取数据(数字)
        /// </summary>
        /// <param name="handle">文件句柄</param>
        internal double ReadNumber(int handle)
        {
            try
            {
                // Size 0 is ignored in text mode. In binary mode it reads no bytes and gives "".
                string ret = ReadString(handle, 0);
                if (String.IsNullOrEmpty(ret))
                {
                    // An empty field reads as 0, so an empty field and a real zero cannot be told
                    // apart.
                    return 0;
                }
                return ScriptUtilities.ParseDouble(ret);
            }
            catch (FormatException)
            {   // Bad data causes double was not in a correct format.
                owner.SetError(ErrorCodes.IO_ERROR_GENERAL);
                // Text that will not parse returns -1 and sets the general error.
                return -1;
            }
        }

        /// <summary>
        /// 字符串转换
        /// </summary>
        /// <param name="what">转换的字节数组</param>
        /// <param name="size">每一项数值大小</param>
        /// <param name="isNumber">是否为数值（指定了size是4字节的时候）</param>
        /// <returns>转换后的字符串/数字</returns>
        private byte[] ToBytes(object what, int size, bool isNumber)
        {
            // Sizes 1, 2 and 8 give byte, Int16 and double. Size 4 gives Int32 when isNumber is
            // true and float otherwise. Multi-byte values use BitConverter's machine byte order,
            // and a value out of range, such as 300 with size 1, throws in Convert.
            if (size == 1)
            {
                return new byte[] { Convert.ToByte(what) };
            }
            else if (size == 2)
            {
                return BitConverter.GetBytes(Convert.ToInt16(what));
            }
            else if (size == 4 && isNumber)
            {
                return BitConverter.GetBytes(Convert.ToInt32(what));
            }
            else if (size == 4)
            {
                return BitConverter.GetBytes(Convert.ToSingle(what));
            }
            else if (size == 8)
            {
                return BitConverter.GetBytes(Convert.ToDouble(what));
            }
            else if (size == -1)
            {
                String str = what.ToString();
                // Size -1 encodes the value's ToString text with the system default encoding.
                return Encoding.Default.GetBytes(str);
            }
            // Any other size reports an invalid parameter and returns an empty array, which
            // callers then write as zero bytes.
            owner.SetError(ErrorCodes.COMMON_ERROR_INVALID_PARAMETER);
            return new byte[] { };
        }

        private byte[] ToBytes(object what, int size)
        {
            return ToBytes(what, size, false);
        }

        private byte[] ToBytes(object what)
        {
            return ToBytes(what, -1);
        }

        /// <summary>
        /// 字符串转换
        /// </summary>
        /// <param name="what">被转换的字符数组</param>
        /// <param name="size">一项数据大小</param>
        /// <param name="isNumber">size为4且该项为true则为int类型，否则为float类型</param>
        /// <returns>返回转换完字符数组对象</returns>
        private object FromBytes(byte[] what, int size, bool isNumber)
        {
            // Each size decodes the layout ToBytes writes for it, and what must hold at least size
            // bytes.
            if (size == 1)
            {
                return what[0];
            }
            else if (size == 2)
            {
                return BitConverter.ToInt16(what, 0);
            }
            else if (size == 4 && isNumber)
            {
                return BitConverter.ToInt32(what, 0);
            }
            else if (size == 4)
            {
                return BitConverter.ToSingle(what, 0);
            }
            else if (size == 8)
            {
                return BitConverter.ToDouble(what, 0);
            }
            else if (size == -1)
            {
                // Size -1 maps each byte to the character with the same code, one byte per
                // character, without using Encoding.Default.
                StringBuilder str = new StringBuilder(what.Length);
                for (int i = 0; i < what.Length; i++)
                {
                    str.Append((char)what[i]);
                }
                return str.ToString();
            }
            owner.SetError(ErrorCodes.COMMON_ERROR_INVALID_PARAMETER);
            return 0;
        }

        private object FromBytes(byte[] what, int size)
        {
            return FromBytes(what, size, false);
        }


        private object FromBytes(byte[] what)
        {
            return FromBytes(what, -1);
        }

        /// <summary>
        /// 获取二进制文件读取的数据(数字)
        /// </summary>
        /// <param name="handle">文件句柄</param>
        /// <param name="size">读取的数字字节大小</param>
        /// <param name="isNumber">true返回int，false返回float</param>
        internal object ReadBinary(int handle, int size, bool isNumber)
        {
            if (files.ContainsKey(handle))
            {
                ScriptFile file = files[handle];
                // ToBytes is used here only to get a zero-filled buffer of the right length; size
                // 8 gives 8 bytes.
                byte[] who = ToBytes(0, size, isNumber);   // 获取size大小的byte数据
                // When the file is not readable or is in text mode, nothing is read and no error
                // is set, so the zero buffer decodes to a zero value.
                if (file.CanRead && file.IsAppend)
                {
                    file.Stream.Read(who, 0, who.Length);
                }
                return FromBytes(who, size, isNumber);       // 获取转换后的数据
            }
            else
            {
                owner.SetError(ErrorCodes.IO_ERROR_GENERAL);
                // An unknown handle returns null rather than a number.
                return null;
            }
        }

        /// <summary>
        /// 移动文件读取位置索引
        /// </summary>
        /// <param name="handle">文件句柄</param>
        /// <param name="offset">偏移量</param>
        /// <param name="origin">原点位置(0:start,1:current,2:end)</param>
        internal bool Seek(int handle, int offset, int origin)
        {
            // Origins 0, 1 and 2 map to SeekOrigin Begin, Current and End; any other origin is
            // rejected before the handle is looked up.
            if (origin < 0 || origin > 2)
            {
                owner.SetError(ErrorCodes.COMMON_ERROR_INVALID_PARAMETER);
                return false;
            }
            if (!files.ContainsKey(handle))
            {
                owner.SetError(ErrorCodes.COMMON_ERROR_INVALID_PARAMETER);
                return false;
            }
            FileStream stream = files[handle].Stream;
            try
            {
                if (origin == 0)
                {
                    stream.Seek(offset, SeekOrigin.Begin);
                }
                else if (origin == 1)
                {
                    stream.Seek(offset, SeekOrigin.Current);
                }
                else
                {
                    stream.Seek(offset, SeekOrigin.End);
                }
                // IsDirty becomes true for any non-zero offset and false for a zero one. So
                // Seek(h, 0, 0) clears the end flag, and Seek(h, 0, 2) also leaves IsAtEnd false.
                files[handle].IsDirty = offset != 0;
                return true;
            }
            catch (Exception)
            {
                owner.SetError(ErrorCodes.IO_ERROR_GENERAL);
                return false;
            }
        }

        /// <summary>
        /// 返回文件读取位置索引
        /// </summary>
        /// <param name="handle">文件句柄</param>
        internal double GetPosition(int handle)
        {
            if (files.ContainsKey(handle))
            {
                // The stream's long position is returned as a double.
                return files[handle].Stream.Position;
            }
            owner.SetError(ErrorCodes.COMMON_ERROR_INVALID_PARAMETER);
            return -1;
        }

        /// <summary>
        /// 判断是否到文件尾
        /// </summary>
        /// <param name="handle">文件句柄</param>
        /// <returns>true为是，false为否</returns>
        internal bool IsAtEnd(int handle)
        {
            if (files.ContainsKey(handle))
            {
                ScriptFile holder = files[handle];
                // End means the position is within the last two bytes and IsDirty is set. With
                // length 10, positions 8 and above qualify; the two-byte margin leaves room for a
                // trailing CR LF.
                return !(holder.Stream.Length - 2 > holder.Stream.Position) && holder.IsDirty;
            }
            owner.SetError(ErrorCodes.COMMON_ERROR_INVALID_PARAMETER);
            return false;
        }

        /// <summary>
        /// 判断位置索引是否在行尾
        /// </summary>
        /// <param name="handle">文件句柄</param>
        /// <returns>true为是，false为否</returns>
        internal bool AtLineBreak(int handle)
        {
            if (files.ContainsKey(handle))
            {
                ScriptFile holder = files[handle];

                // Inside the same last-two-byte window, the answer is IsDirty rather than a check
                // of the bytes.
                if (holder.Stream.Length - 2 <= holder.Stream.Position)
                {   // 文件尾就为行尾
                    return holder.IsDirty;
                }

                // A file that cannot be read always counts as being at a line end.
                if (!holder.CanRead)
                {   // 不可读
                    return true;
                }
                // 检查回车换行
                int ch1 = holder.Stream.ReadByte();
                int ch2 = holder.Stream.ReadByte();
                // Only CR followed by LF counts as a line break; a lone LF does not.
                bool bRet = (ch1 == 13 && ch2 == 10);
                // When both bytes were read, the position is moved back by two, so the check
                // consumes nothing.
                if (ch1 != -1 && ch2 != -1)
                {   // 都不是文件尾，则退回位置
                    holder.Stream.Position -= 2;
                    return bRet;
                }
                if (((ch1 != -1) && (ch2 == -1)) || ((ch1 == -1) && (ch2 != -1)))
                {   // 中间位置
                    // When only one of the two reads returned a byte, the position is moved back
                    // by one.
                    holder.Stream.Position -= 1;
                }
                return bRet;
            }
            owner.SetError(ErrorCodes.COMMON_ERROR_INVALID_PARAMETER);
            return false;
        }

        /// <summary>
        /// 返回文件大小
        /// </summary>
        /// <param name="handle">文件句柄</param>
        /// <returns>文件长度-1代表有错误</returns>
        internal int GetLength(int handle)
        {
            if (files.ContainsKey(handle))
            {
                // The stream's long length is cast to int.
                return (int)files[handle].Stream.Length;
            }
            owner.SetError(ErrorCodes.COMMON_ERROR_INVALID_PARAMETER);
            return -1;
        }

        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="fileName">文件名</param>
        internal void DeleteFile(string fileName)
        {
            // Relative names are resolved through the same search as other file lookups. A file
            // that does not exist is skipped silently, with no error set.
            string fullName = GetFullFileName(fileName);
            if (File.Exists(fullName))
            {
                try
                {
                    // Each failure type from File.Delete maps to its own error code, with anything
                    // else reported as a general IO error.
                    File.Delete(fullName);
                }
                catch (ArgumentException)
                {   // 文件为空
                    owner.SetError(ErrorCodes.IO_ERROR_WRONG_ARGUMENT);
                }
                catch (IOException)
                {   // 文件不在文件属性中
                    owner.SetError(ErrorCodes.IO_ERROR_FAIL_TO_OPEN);
                }
                catch (UnauthorizedAccessException)
                {   // 权限不足或者是只读文件
                    owner.SetError(ErrorCodes.IO_ERROR_ACCESS);
                }
                catch
                {
                    owner.SetError(ErrorCodes.IO_ERROR_GENERAL);
                }
            }
        }

        /// <summary>
        /// 立刻写入文件
        /// </summary>
        /// <param name="handle">文件句柄</param>
        internal void FlushHandle(int handle)
        {
            // An unknown handle is ignored silently, with no error set.
            if (files.ContainsKey(handle))
            {
                try
                {
                    files[handle].Stream.Flush();
                }
                catch (IOException)
                {   // file is not in writable
                    owner.SetError(ErrorCodes.IO_ERROR_FAIL_TO_OPEN);
                }
            }
        }

        /// <summary>
        /// 关闭所有打开的文件IO流
        /// </summary>
        public void Dispose()
        {
            try
            {
                // The values are copied to an array first, so the loop closes streams without
                // enumerating the dictionary.
                ScriptFile[] fileOpened = new ScriptFile[files.Count];
                files.Values.CopyTo(fileOpened, 0);
                for (int i = 0; i < fileOpened.Length; i++)
                {
                    ScriptFile f = fileOpened[i];
                    if (f.Stream != null)
                    {
                        try
                        {
                            // A failure closing one stream is ignored so that the remaining
                            // streams still get closed.
                            f.Stream.Close();
                        }
                        catch (Exception)
                        {
                            // No Catch
                        }
                    }
                }
                files.Clear();
                if (owner != null)
                {
                    owner = null;
                }
            }
            catch (Exception)
            {
                // No Catch
            }
        }
    }
}
