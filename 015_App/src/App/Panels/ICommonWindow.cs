namespace App.Panels
{
    /// <summary>A window of the terminal's common kind (the chart panel carries it); a marker, no member is asked of it.</summary>
    internal interface ICommonWindow
    {
    }
}
