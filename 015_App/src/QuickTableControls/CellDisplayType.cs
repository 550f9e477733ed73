namespace QuickTableControls
{
    /// <summary>
    /// Names of the cell kinds (CellStyle.Type) the settings tables set on their cells: 4 a check box that takes
    /// clicks, 3 a text box edited in place, 174 an image button whose click reaches AfterButtonItem.
    /// </summary>
    public static class CellDisplayType
    {
        public const int ClickableCheckBox = 4;
        public const int TextBox = 3;
        public const int Image = 174;
    }
}
