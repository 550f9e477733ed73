namespace TooltipTypes
{
    /// <summary>
    /// Where a chart tooltip is placed relative to the area it describes.
    /// </summary>
    public enum TooltipAlignment
    {
        Default = 0,
        Auto = 1,
        Best = 2,
        Top = 3,
        Bottom = 4,
        Right = 5,
        TopCenter = 6,
        BottomCenter = 7,
        TL = 8,
        LeftTopAlign = 9,
        FollowCursor = 10,
        DateRange = 11,
        Sign = 12,
        /// <summary>Centred over the anchor.</summary>
        Center = 13,
        /// <summary>At the mouse (the data source panel's name of FollowCursor).</summary>
        Mouse = FollowCursor,
    }
}
