namespace App.Panels
{
    partial class FullLogRow
    {
        /// <summary>The log entry the row shows (null: every cell empty).</summary>
        private App.Content2.MessageRecord wut;
    }
}
