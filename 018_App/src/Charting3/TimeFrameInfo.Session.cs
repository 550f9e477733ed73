namespace Charting3
{
    public partial class TimeFrameInfo
    {
    }
}
