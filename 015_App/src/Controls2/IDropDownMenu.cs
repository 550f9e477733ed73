namespace Controls2
{
    /// <summary>A menu a toolbar button drops down under itself (the chart panel's analysis tools).</summary>
    public interface IDropDownMenu
    {
        void ShowDropDown(System.Windows.Forms.Control control);
    }
}
