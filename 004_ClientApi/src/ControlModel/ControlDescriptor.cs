namespace ControlModel
{
    /// <summary>
    /// What the user interface tells about a control besides the control itself: its tooltip and
    /// the message shown when the action behind it is not allowed.
    /// </summary>
    internal class ControlDescriptor
    {
        public string ToolTip { get; set; }

        public string NotAllowedMessage { get; set; }
    }
}
