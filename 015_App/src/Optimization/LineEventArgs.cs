using System;

namespace Optimization
{
    /// <summary>
    /// A line a running script reports: the file (source or compiled), the zero-based line and the
    /// message shown at it. A report without a file or with a negative line is not valid.
    /// </summary>
    internal class LineEventArgs : EventArgs
    {
        private readonly string fileName;
        private readonly int line;
        private readonly string message;

        internal LineEventArgs(string fileName, int line, string message)
        {
            this.fileName = fileName;
            this.line = line;
            this.message = message;
        }

        internal string FileName
        {
            get { return fileName; }
        }

        internal int Line
        {
            get { return line; }
        }

        internal string Message
        {
            get { return message; }
        }

        internal bool IsValid
        {
            get { return !string.IsNullOrEmpty(fileName) && line >= 0; }
        }
    }
}
