/*
 * Opens a file for a script from an integer mode code and a delimiter. The low two bits of the
 * mode choose read, create-for-write or open-or-create read-write; bit 4 sets IsAppend, and bit 8
 * does not change the mode chosen. Codes outside 0 to 11 leave Mode and Access at their defaults,
 * which are not valid enum members, so opening fails and Stream stays null. Any open failure
 * leaves Stream null, and callers must check Stream before using CanRead or CanWrite.
 */
using System;
using System.IO;

namespace ScriptEngine
{
    /// <summary>
    /// Script file accessor
    /// </summary>
    internal class ScriptFile
    {
        internal bool IsDirty;
        internal readonly string FileName;
        internal readonly char delimiter;
        internal readonly FileStream Stream;
        internal readonly FileMode Mode;
        internal readonly FileAccess Access;
        internal readonly bool IsAppend;

        /// <summary>
        /// Both checks read Stream directly and throw when the open failed.
        /// </summary>
        internal bool CanWrite
        {
            get
            {
                return Stream.CanWrite && (this.Access == FileAccess.ReadWrite || this.Access == FileAccess.Write);
            }
        }

        internal bool CanRead
        {
            get
            {
                return Stream.CanRead && (this.Access == FileAccess.ReadWrite || this.Access == FileAccess.Read);
            }
        }
        
        internal ScriptFile(string name, int mode, char delimiter)
        {
            this.FileName = name;
            this.delimiter = delimiter;
            switch (mode)
            {
                case 0:
                case 1:
                case 4:
                case 5:
                case 8:
                case 9:
                    this.Mode = FileMode.Open;
                    this.Access = FileAccess.Read;
                    break;
                case 2:
                case 6:
                case 10:
                    this.Mode = FileMode.Create;
                    this.Access = FileAccess.Write;
                    break;
                case 3:
                case 7:
                case 11:
                    this.Mode = FileMode.OpenOrCreate;
                    this.Access = FileAccess.ReadWrite;
                    break;
            }
            this.IsAppend = (mode & 4) > 0;
            // The folder is created before opening, even in read modes; errors here are not
            // caught, unlike errors from the open below.
            string dir = Path.GetDirectoryName(FileName);
            if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            try
            {
                this.Stream = new FileStream(FileName, Mode, Access);
            }
            catch (Exception)
            {
                this.Stream = null;
            }
        }
    }
}
