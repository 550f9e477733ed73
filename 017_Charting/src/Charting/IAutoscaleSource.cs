namespace Charting
{
    /// <summary>
    /// A renderer that shows data of the chart's instrument; the chart tells it the instrument.
    /// </summary>
    public interface IAutoscaleSource
    {
        Trading.Orders.IInstrument Instrument { get; set; }
    }
}
