namespace Scalper
{
    /// <summary>
    /// The base of the scalper's strip painters drawn beside the ladder (the volume bars, the tick
    /// line, the time-and-sales dots). Each strip keeps its own scale, colours and ThemeChanged and is
    /// drawn by the scalper control through its own Draw... method; they share no member here.
    /// </summary>
    public abstract class PainterBase
    {
    }
}
