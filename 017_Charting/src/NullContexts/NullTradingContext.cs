/*
 * Chart settings for a chart with no trading context: built with a null argument, no account, not
 * a special chart, and never asks for recalculation.
 */
using com.TalnoNor.Trading.cache;
using Charting;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;

namespace NullContexts
{
    public class NullTradingContext : ChartSettings
    {
        public NullTradingContext() : base(null){}

        public override bool IsSpecialChart => false;

        public override Account Account => null;

        public override bool ShouldRecalc => false;
    }
}
