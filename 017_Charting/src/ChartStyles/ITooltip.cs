namespace ChartStyles
{
    public interface ITooltip
    {
    }
}
