namespace ChartControls
{
    /// <summary>
    /// Which editors a line style row shows and where (AdvancedVerticalScrollbar): the style list, the width list and the
    /// colour button, with the row's check box in place of its caption for the Check* layouts.
    /// </summary>
    public enum PenEditorLayout
    {
        StyleWidthColor,
        StyleColor,
        WidthColor,
        StyleWidth,
        CheckStyleWidthColor,
        CheckStyleColor,
        CheckWidthColor,
        CheckStyleWidth,
        StyleOnly
    }
}
