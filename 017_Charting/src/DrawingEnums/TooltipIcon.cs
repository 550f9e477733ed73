namespace DrawingEnums
{
    /// <summary>
    /// The icon of a chart tooltip, and on which side of the text it is drawn.
    /// </summary>
    public enum TooltipIcon
    {
        None = 0,
        Info = 1,
        Question = 2,
        HtmlDescription = 3,
        Left = 4,
        Right = 5,
        Top = 6,
    }
}
