namespace AlgorithmSettings
{
    /// <summary>
    /// The gainers / losers list's names for a record, over the fields the decoder fills: the change the rows
    /// sort by and show (Threshold, the record's price), its volume (Depth, the record's quantity; none when
    /// 0), the route the instrument is looked up on (Interval, the record's
    /// level) and whether the data is delayed (IsEnabled, which the decoder sets from the delayed flag).
    /// </summary>
    public partial class GainersLosersParameters
    {

        public double? Volume => Depth == 0 ? null : Depth;
    }
}
