using System;

namespace App.Panels
{
    partial class BacktestContext
    {
        /// <summary>Start of the report window the returns are calculated over (MinValue: no limit).</summary>
        public DateTime StartDate
        {
            get { return wvr; }
            set { wvr = value; }
        }

        /// <summary>End of the report window (MaxValue: no limit).</summary>
        public DateTime EndDate
        {
            get { return wvs; }
            set { wvs = value; }
        }
    }
}
