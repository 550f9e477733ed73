namespace App.AutoTrading
{
    /// <summary>How a notice's piece is set.</summary>
    public enum MessagePartStyle
    {
        Normal,
        Bold
    }
}
