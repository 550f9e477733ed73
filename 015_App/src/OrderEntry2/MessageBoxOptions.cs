namespace OrderEntry2
{
    /// <summary>
    /// Which button of an AdvancedMessageBox has the focus when it opens (None: the box's own
    /// default).
    /// </summary>
    public enum MessageBoxOptions
    {
        None,
        OK,
        Cancel,
        ThirdButton,
        Button2 = Cancel,
        Default = None,
        ConfimeationRegularSizeOne = None,
        // A box its caller shows modally (ShowDialog), with no button picked to focus first.
        Modal = None
    }
}
