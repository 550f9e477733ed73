namespace App.Panels
{
    /// <summary>The report panel's current run: its state and the text shown for it.</summary>
    public class ReportStatus
    {
        public StatusType StatusType { get; set; }

        public string Description { get; set; }
    }
}
