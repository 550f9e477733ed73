namespace DataFeeds
{
    /// <summary>A consumer of data of kind T from a feed (the chart panel takes the chart's bars); a marker, no member is asked of it.</summary>
    public interface IDataConsumer<T>
    {
    }
}
