namespace App.Panels
{
    partial class FullLogRow
    {
        /// <summary>The log entry the row shows (null: every cell empty).</summary>
        private __n652af8f58c2f05272c488746.__n1c375a3dfe13cb20712a996e wut;
    }
}
