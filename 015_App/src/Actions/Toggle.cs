namespace Actions
{
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;

    /// <summary>
    /// Holds one on/off state; a new instance starts off.
    /// </summary>
    public class Toggle
    {
        /// <summary>
        /// Public field, defaults to false until set.
        /// </summary>
        public bool IsActive;
        public Toggle()
        {
        }
    }
}
