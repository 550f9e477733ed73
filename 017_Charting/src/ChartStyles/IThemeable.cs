namespace ChartStyles
{
    public interface IThemeable
    {
    }
}
