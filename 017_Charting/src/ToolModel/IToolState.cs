namespace ToolModel
{
    /// <summary>The state of a drawing tool the chart panel sets: a locked tool cannot be moved on the chart.</summary>
    public interface IToolState
    {
        bool IsLocked { get; set; }
    }
}
