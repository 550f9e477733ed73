namespace QuickTableControls
{
    /// <summary>What a button column does when the button of a row is clicked.</summary>
    public interface IColumnAction
    {
        void Action(ITableItem item);
    }
}
