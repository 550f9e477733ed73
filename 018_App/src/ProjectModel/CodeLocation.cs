/*
 * Holds a source position (line, lexeme index, function name), built directly, parsed from a
 * "$"-separated string, or written into one shared static instance for short-lived use.
 */
using System;
using System.Reflection.Emit;

namespace ProjectModel
{
    #region Debug

    public class CodeLocation
    {
        public int Line;
        public int Lexeme;
        public string FunctionName;

        public CodeLocation(int line, int lexem, string funcName)
        {
            this.Line = line;
            this.Lexeme = lexem;
            this.FunctionName = funcName;
        }

        public static CodeLocation Parse(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return null;
            }
            string[] arr = s.Split('$');
            if (arr.Length != 3)
            {
                return null;
            }
            return new CodeLocation(int.Parse(arr[0]), int.Parse(arr[1]), arr[2]);
        }

        private static CodeLocation tempLocation = new CodeLocation(-1, -1, "");
        /// <summary>
        /// Every call overwrites and returns the same static object, so a reference kept from an
        /// earlier call changes with the next one.
        /// </summary>
        public static CodeLocation Reuse(int line, int lexem, string funcName)
        {
            tempLocation.Line = line;
            tempLocation.Lexeme = lexem;
            tempLocation.FunctionName = funcName;
            return tempLocation;
        }
    }
    #endregion
}
