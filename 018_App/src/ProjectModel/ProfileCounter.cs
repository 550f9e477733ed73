/*
 * Accumulates, under one function name, how many calls were started and the total wall-clock ticks
 * between paired StartCall and StopCall, read from DateTime.Now. All calls share a single start
 * stamp, so each StartCall must be followed by its StopCall before the next start. Reset clears
 * the totals but not that stamp.
 */
using System;

namespace ProjectModel
{
    public class ProfileCounter
    {
        private string functionName;

        private int callCount;

        private long elapsedTicks;

        private long startTicks;

        public string FunctionName
        {
            get
            {
                return this.functionName;
            }
        }

        internal ProfileCounter(string funcName)
        {
            this.functionName = funcName;
            this.Reset();
        }

        public int CallCount
        {
            get
            {
                return this.callCount;
            }
        }

        public long ElapsedTicks
        {
            get
            {
                return this.elapsedTicks;
            }
        }

        internal void StartCall()
        {
            this.callCount++;
            this.startTicks = DateTime.Now.Ticks;
        }

        internal void StopCall()
        {
            long num = DateTime.Now.Ticks - this.startTicks;
            this.elapsedTicks += num;
        }

        internal void Reset()
        {
            this.callCount = 0;
            this.elapsedTicks = 0L;
        }
    }
}
