namespace Resources
{
    /// <summary>An event of a screen control (a symbol chosen, Enter or Escape pressed ...); sender is the control.</summary>
    public delegate void ScreenEventHandler(object sender);
}
