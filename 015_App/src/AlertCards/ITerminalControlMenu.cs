namespace AlertCards
{
    /// <summary>A terminal control that carries a menu of its own (the alert card); a marker, no member is asked of it.</summary>
    internal interface ITerminalControlMenu
    {
    }
}
