/*
 * Parses output lines that start with the given source path into CompilerError entries and reads
 * the source file to correct columns for tabs. Errors are placed before warnings in the caller's
 * list, and the result is true only when an error was found.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace BuildTools
{
	public class SourceErrorParser : OutputParser
	{
		public bool ParseErrors(string fileName, string[] output, ref List<CompilerError> errorMessages)
		{
			var lines = new string[0];
			try
			{
				// If the source can't be read, lines stays empty and no positive line number gets
				// a tab adjustment.
				lines = System.IO.File.ReadAllLines(fileName);
			}
			catch { }
			var errorCount = 0;
			List<CompilerError> nextErrors = new List<CompilerError>();
			for (int i = 0; i < output.Length; i++)
			{
				var line = output[i];
				if (line.StartsWith(fileName))
				{
					line = line.Remove(0, fileName.Length);
					// What follows the path splits on colons into at most three parts: the line
					// number in parentheses, the error code, and the message, which may itself
					// contain colons.
					var sourceParts = line.Split(new char[] { ':' }, 3, StringSplitOptions.RemoveEmptyEntries);
					var message = sourceParts[2];
					for (; message.StartsWith(" "); message = message.Remove(0, 1))
					{ }
					var pathOfErrois = sourceParts[1];
					for (; pathOfErrois.StartsWith(" "); pathOfErrois = pathOfErrois.Remove(0, 1))
					{ }

					int lineNum = -1;
					if (int.TryParse(sourceParts[0].Replace("(", "").Replace(")", "").Replace(" ", ""), out lineNum))
					{
						// The column is the count of leading spaces on the line three further
						// down, and the loop index skips past it.
						i += 3;
						if (i < output.Length)
						{
							int blankCount = 0;
							var posLine = output[i];
							for (; blankCount < posLine.Length && posLine[blankCount] == ' '; blankCount++)
							{ }

							if (lineNum <= lines.Length)
							{
								var strLine = lines[lineNum - 1];
								// Each tab among the first blankCount characters of the source
								// line subtracts 3. With two leading tabs before "foo" and 9
								// spaces, the count drops to 6, then to 3, and the column becomes
								// 4.
								for (int j = 0; j < blankCount; j++)
								{
									if (strLine[j] == '\t')
									{
										blankCount -= 3;
									}
								}
							}
							var error = new CompilerError(fileName, message, lineNum, blankCount + 1, pathOfErrois);
							if (error.IsWarning)
								nextErrors.Add(error);
							else
							{
								errorMessages.Add(error);
								errorCount++;
							}
						}
					}
				}
			}
			errorMessages.AddRange(nextErrors);
			return errorCount > 0;
		}
	}
}
