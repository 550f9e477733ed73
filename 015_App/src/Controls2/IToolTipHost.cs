namespace Controls2
{
    /// <summary>A control that shows its own tooltips through the program's tooltip window.</summary>
    public interface IToolTipHost
    {
    }
}
