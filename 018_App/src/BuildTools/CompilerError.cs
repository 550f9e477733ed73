namespace BuildTools
{
    public class CompilerError
    {

        string fileName;
        /// <summary>
        /// Line and column stay -1 when an error carries no position, such as directory or launch
        /// failures.
        /// </summary>
        int line = -1;
        int column = -1;
        string code = "";
        string message = "";

        /// <summary>
        /// Gets the name of the file where the error occurred.
        /// </summary>
        public string FileName
        {
            get { return fileName; }
        }

        /// <summary>
        /// Gets the column in the file that caused the compilation error.
        /// </summary>
        public int Column
        {
            get { return column; }
        }

        /// <summary>
        /// Gets the line in the file that caused the compilation error.
        /// </summary>
        public int Line
        {
            get { return line; }
        }

        /// <summary>
        /// Gets the code of the compilation error.
        /// </summary>
        public string Code
        {
            get { return code; }
        }

        /// <summary>
        /// Gets the text of the error message for the compilation error.
        /// </summary>
        public string Message
        {
            get { return message; }
        }
        public string DisplayText
        {
            get
            {
                // Without a code only the message is shown, so position-free errors display plain
                // text.
                if (!string.IsNullOrEmpty(code))
                    return code + ":" + message;
                return message;
            }
        }

        public bool IsWarning
        {
            get
            {
                // Relies on the parser storing the severity word at the start of the code; errors
                // created without a code are never warnings.
                return code.StartsWith("warning");
            }
        }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref='CompilerError' />
        /// class.
        /// </summary>
        internal CompilerError()
        {
            // File name starts empty rather than null so the parameterless form always has a
            // value.
            fileName = "";
        }

        internal CompilerError(string fileName, string message) : this()
        {
            this.fileName = fileName;
            this.message = message;
        }
        internal CompilerError(string fileName, string message, int line, int column) : this(fileName, message)
        {
            this.line = line;
            this.column = column;
        }
        internal CompilerError(string fileName, string message, int line, int column, string code) : this(fileName, message, line, column)
        {
            this.code = code;
        }
    }
}
