namespace TabOrdering
{
    /// <summary>The way a Tab key press moves the focus.</summary>
    public enum TabDirection
    {
        FORWARD,
        BACKWARD
    }
}
