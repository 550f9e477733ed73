namespace Events
{
    /// <summary>A listener of events of kind T (the chart panel listens to its chart's events); a marker, no member is asked of it.</summary>
    public interface IEventListener<T>
    {
    }
}
