namespace QuickTableControls
{
    /// <summary>A table that can be saved as a CSV file (SaveToFile).</summary>
    public interface ICSVFileWriter
    {
    }
}
