namespace App.MutualClosing
{
    /// <summary>The file format a table is exported to.</summary>
    public enum ExportStructureType
    {
        csv
    }
}
