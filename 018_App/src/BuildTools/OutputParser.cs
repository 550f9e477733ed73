/*
 * Declares a parser that turns a file's build output into compiler errors.
 */
using System.Collections.Generic;

namespace BuildTools
{
    internal interface OutputParser
    {
        bool ParseErrors(string fileName, string[] output, ref List<CompilerError> errorMessages);
    }
}
