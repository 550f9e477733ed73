/*
 * Turns compiler output lines into CompilerError entries for one source file. Lines that carry a
 * line,column pair or start with an error prefix are parsed, and all other lines are skipped.
 * Errors are appended to the caller's list first and warnings after them; the result is true only
 * when at least one non-warning was found.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.IO;

namespace BuildTools
{
	public class CompilerOutputParser : OutputParser
	{
		public bool ParseErrors(string fileName, string[] output, ref List<CompilerError> errorMessages)
		{
			var errorCount = 0;
			var nextErrors = new List<CompilerError>();
			for (var i = 0; i < output.Length; i++)
			{
				// Finds the first digits,digits pair. For "foo.cs(12,5): error CS0103: text" it
				// matches 12,5 at index 7, so the file name is the six characters before the
				// parenthesis, the error number is "error CS0103" taken from between the next two
				// colons, and the message is the text after the second colon.
				var regex = new Regex("((?<line>\\d+),(?<column>\\d+))");
				var m = regex.Match(output[i]);
				var lineNumber = -1;
				var column = -1;
				var message = "";
				var errorNumber = "";
				var clippedFilename = "";
				if (m.Success)
				{
					lineNumber = int.Parse(m.Groups["line"].Value);
					column = int.Parse(m.Groups["column"].Value);
					var tail = output[i].Substring(m.Index);
					clippedFilename = output[i].Substring(0, Math.Max(m.Index - 1, 0));
					var index = tail.IndexOf(":");
					if (index == -1)
					{
						continue;
					}
					var secondColon = tail.IndexOf(":", index + 1);
					if (secondColon == -1)
					{
						continue;
					}
					message = tail.Substring(secondColon + 1);
					while (message.StartsWith(" "))
					{
						message = message.Remove(0, 1);
					}
					errorNumber = tail.Substring(index + 1, secondColon - index - 1);
					while (errorNumber.StartsWith(" "))
					{
						errorNumber = errorNumber.Remove(0, 1);
					}
				}
				else
				{
					var rawMessage = output[i];
					var strErrorStart = "error ";
					// Lines without a position must begin with "error " or "fatal error "; after
					// the prefix is cut, the text up to the first colon becomes the error number.
					if (!rawMessage.StartsWith(strErrorStart) && !rawMessage.StartsWith("fatal " + strErrorStart))
					{
						continue;
					}
					rawMessage = rawMessage.Remove(0, strErrorStart.Length);
					var strEndOfErr = rawMessage.IndexOf(":");
					if (strEndOfErr == -1)
					{
						continue;
					}
					message = rawMessage.Substring(strEndOfErr + 1);
					for (; message.StartsWith(" "); message = message.Remove(0, 1))
					{
					}
					errorNumber = rawMessage.Substring(0, strEndOfErr);
					for (; errorNumber.StartsWith(" "); errorNumber = errorNumber.Remove(0, 1))
					{
					}
				}
				clippedFilename = Path.GetFileName(clippedFilename);
				// For a message about another file, the comparison ignores case; the line and
				// column are cleared and that file's name is put before the message.
				if (clippedFilename.Length > 0 && string.Compare(clippedFilename, Path.GetFileName(fileName), true) != 0)
				{
					lineNumber = -1;
					column = -1;
					message = clippedFilename + ": " + message;
				}
				var error = new CompilerError(fileName, message, lineNumber, column, errorNumber);
				if (error.IsWarning)
					nextErrors.Add(error);
				else
				{
					errorMessages.Add(error);
					errorCount++;
				}
			}
			errorMessages.AddRange(nextErrors);
			return errorCount > 0;
		}
	}
}
