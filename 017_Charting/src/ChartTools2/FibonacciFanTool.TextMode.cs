namespace ChartTools2
{
    public partial class FibonacciFanTool
    {
    }
}
