namespace Screens
{
    public partial class MainForm
    {
        private readonly WarningNotices warnings = new WarningNotices();

        /// <summary>The main window's warnings (a headline and its detail lines, as a warning notice).</summary>
        public WarningNotices Warnings
        {
            get { return warnings; }
        }
    }
}
