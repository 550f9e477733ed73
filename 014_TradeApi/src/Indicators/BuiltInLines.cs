/*
 * Exposes each data line of a script indicator as a BuiltInLine, all built once in the constructor
 * and sharing the same cache and indicator.
 */
using System;
using System.Collections.Generic;
using CachingTool = ScriptEngine.ScriptContext;
using IRuntimeIndicator = global::Indicators.IScriptItem;

namespace TradeApi.Indicators
{
	public sealed class BuiltInLines
	{
        private int linesCount;
        private List<BuiltInLine> lines;

        public int Count { get { return linesCount; } }

        public BuiltInLine this[int lineNumber]
        {
            get
            {
                // Valid indexes are 0 to Count - 1; anything else raises
                // ArgumentOutOfRangeException naming lineNumber instead of the list's own
                // exception.
                if (lineNumber < 0 || lineNumber >= linesCount)
                    throw new ArgumentOutOfRangeException("lineNumber", lineNumber, "is out of the range 0..LinesCount");
                return lines[lineNumber];
            }
        }

        internal BuiltInLines(CachingTool cache, IRuntimeIndicator indicator)
        {
            lines = new List<BuiltInLine>();

            // Count is taken once here from the length of the indicator's data array.
            linesCount = indicator.Data.Length;

            for(int i = 0; i < linesCount; ++i)
            {
                lines.Add(new BuiltInLine(indicator.Data[i], cache, indicator));
            }
        }
    }
}
