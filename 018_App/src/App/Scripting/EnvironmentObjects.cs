/*
 * Event argument types and the compile result type used by the scripting layer. Each type is an
 * immutable carrier filled in by its constructor, except CompilerResult's message and details.
 * CompilerResult is built from either a single generator code with position data or a list of
 * compiler errors. The list form starts as an internal error and becomes OK when every entry is
 * only a warning.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ScriptCompilerServices.CodeGenerator;
using BuildTools;
using CompilerMessages;

namespace App.Scripting
{
	#region events
	/// <summary>
	/// Carries the solution an event concerns.
	/// </summary>
	public class SolutionEventArgs : System.EventArgs { 
		private Solution solution;
        public Solution Solution { get { return solution; } }
		public SolutionEventArgs(Solution solution) { this.solution = solution; }
	};

	/// <summary>
	/// Adds whether the operation on the solution succeeded.
	/// </summary>
	public class SolutionResultEventArgs : SolutionEventArgs { 
		private bool success;
        public bool Success { get { return success; } }
		public SolutionResultEventArgs(Solution solution, bool success) : base(solution) { this.success = success; }
	};

	/// <summary>
	/// Carries the project module an event concerns.
	/// </summary>
	public class ModuleEventArgs : System.EventArgs { 
		private ProjectModule mod;
        public ProjectModule Module { get { return mod; } }
		public ModuleEventArgs(ProjectModule mod) { this.mod = mod; }
	};

    /// <summary>
    /// Outcome of a compile: a generator code with its position, or a list of compiler errors.
    /// </summary>
    public class CompilerResult : System.EventArgs
    {
        /// <summary>
        /// Not readonly, because the list constructor replaces it after downgrading the code to OK.
        /// </summary>
        public string message;
        public readonly GeneratorReturnCodes errorCode;
        public readonly ArrayList warnings;
        public readonly string[] expected;
        public readonly int lineNumber;
        public readonly int lexNumber;
        public readonly int column;
        public readonly int startChar;
        public readonly int charsCount;
        public string details;
        public readonly List<CompilerError> errors;
        /// <summary>
        /// Counts only entries that are not warnings, and only the list constructor sets it. The
        /// other constructors leave it at 0.
        /// </summary>
        private int ErrorsCount;

        public bool IsAcceptable
        {
            get
            {
                // A warning still counts as an acceptable compile.
                return errorCode == GeneratorReturnCodes.OK || IsWarning;
            }
        }

        public bool IsWarning
        {
            get
            {
                return errorCode == GeneratorReturnCodes.Warning;
            }
        }

        /// <summary>
        /// Whether the compile was stopped before it finished: never, as the program's compile runs to its end.
        /// </summary>
        public bool IsCancelled()
        {
            return false;
        }

        /// <summary>
        /// Lists the expected tokens for a message suffix, for example {"a", "b"} gives ": "a",
        /// "b"". An empty array gives "".
        /// </summary>
        public string FormatExpected()
        {
            string s = "";
            if (expected.Length > 0)
            {
                s += $": ";
                for (int i = 0; i < expected.Length; i++)
                    s += "\"" + expected[i] + "\", ";
                // Cuts the trailing ", " left after the last token.
                s = s.Remove(s.Length - 2);
            }
            return s;
        }

        internal CompilerResult(GeneratorReturnCodes errorCode, int lineNumber, int lexNumber, int column, int startChar,
            int charsCount, ArrayList warnings, string[] expected)
        {
            // The message text is looked up from the error code, so it always matches the initial
            // code.
            this.message = CompilerMessageTable.GetMessage(errorCode);
            this.errorCode = errorCode;
            this.lineNumber = lineNumber;
            this.lexNumber = lexNumber;
            this.column = column;
            this.startChar = startChar;
            this.charsCount = charsCount;
            this.warnings = warnings;
            this.expected = expected;
            errors = new List<CompilerError>();
            details = string.Empty;
        }

        internal CompilerResult(GeneratorReturnCodes errorCode, int lineNumber, int lexNumber,
            int column, int startChar, int charsCount)
            : this(errorCode, lineNumber, lexNumber, column, startChar, charsCount, new ArrayList(), new string[0])
        { }

        internal CompilerResult(GeneratorReturnCodes errorCode)
            : this(errorCode, -1, -1, 0, 0, 0)
        { }

        internal CompilerResult() : this(GeneratorReturnCodes.OK)
        {
            errors = new List<CompilerError>();
        }
        /// <summary>
        /// Warnings are included here, unlike ErrorCount. A list of two warnings gives HasErrors
        /// true, ErrorCount 0 and code OK.
        /// </summary>
        public bool HasErrors { get { return errors.Count > 0; } }

        public int ErrorCount { get { return ErrorsCount; } }

        internal CompilerResult(List<CompilerError> errors) : this(GeneratorReturnCodes.InternalError)
        {
            this.errors = errors;
            ErrorsCount = 0;
            for (int i = 0; i < errors.Count; ++i)
            {
                if (!errors[i].IsWarning)
                    ErrorsCount++;
            }
            // With no real errors the result is downgraded from InternalError to OK, and the
            // message is looked up again to match.
            if (ErrorsCount == 0)
            {
                errorCode = GeneratorReturnCodes.OK;
                message = CompilerMessageTable.GetMessage(errorCode);
            }
        }
    };

	public class NameEventArgs : System.EventArgs { 
		private string name;
        public string Name { get { return name; } }
		public NameEventArgs(string name) { this.name = name; }
	};
	#endregion

	#region time counter
	/// <summary>
	/// Класс, предназначенный для правильного расчета времени
	/// вычислений. 
	/// </summary>
	public class ProgressEventArgs : System.EventArgs
	{
		/// <summary>
		/// The upper bound of Percent.
		/// </summary>
		public const int MaxPercent = 100;
			// Максимально возможное значение
		public readonly string Comment; // Текущий комментарий
		public readonly int Percent;		// Текущая позиция
			
		/// <summary>
		/// When only a percent is given, Comment stays null.
		/// </summary>
		internal ProgressEventArgs(int percent)
		{
			Percent = percent;
		}

		internal ProgressEventArgs(string comment, int percent)
			: this(percent)
		{
			this.Comment = comment;
		}
	}
	#endregion

	#region misc classes
	/// <summary>
	/// Carries one text message for an event.
	/// </summary>
	public class MessageEventArgs : System.EventArgs
	{
		public readonly string Message;
		internal MessageEventArgs(string message)
		{
			this.Message = message;
		}
	}
	#endregion
} // namespace App.Scripting
