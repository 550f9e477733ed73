namespace ChartStyles
{
    public delegate void UpdateCallback();
}
