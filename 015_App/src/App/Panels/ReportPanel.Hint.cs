namespace App.Panels
{
    public partial class ReportPanel
    {
        /// <summary>
        /// The panel shows its hint (the report panel's own switch: on once it is built, off once it is
        /// placed by OpenNewReportPanel). It stands for the panel's bool of that name, not the dock's
        /// ShowHint (where a docked panel shows), which keeps its own value.
        /// </summary>
        public new bool ShowHint { get; set; }
    }
}
