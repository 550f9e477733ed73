namespace Commanding
{
    /// <summary>A target of commands of kind T (the chart panel, the chart's commands); a marker, no member is asked of it.</summary>
    public interface ICommandTarget<T>
    {
    }
}
