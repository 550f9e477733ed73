namespace QuickTableControls
{
    /// <summary>A control that is a part of a panel's screen (marks the table control).</summary>
    public interface IScreenElement
    {
    }
}
