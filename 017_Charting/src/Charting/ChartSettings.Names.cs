namespace Charting
{
    /// <summary>
    /// The chart reads its model's instrument under another name.
    /// </summary>
    public partial class ChartSettings
    {
        /// <summary>The chart's instrument.</summary>
        public Trading.Orders.IInstrument SymbolItem => this.Instrument;
    }
}
