namespace ChartStyles
{
    public interface IBackgroundDrawer
    {
    }
}
