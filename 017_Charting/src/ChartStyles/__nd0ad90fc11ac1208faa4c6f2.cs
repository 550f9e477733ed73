namespace ChartStyles
{
    /// <summary>
    /// The indicator plate's last interface (a study whose settings the chart keeps); no code
    /// calls a member through it.
    /// </summary>
    public interface __nd0ad90fc11ac1208faa4c6f2
    {
    }
}
