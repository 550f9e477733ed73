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

        /// <summary>
        /// The instruments a symbol lookup found (InstrumentSelector's find and search results); null when the
        /// lookup was cancelled or failed.
        /// </summary>
        public System.Collections.Generic.List<IInstrument> LookupedInstruments;
        public Toggle()
        {
        }
    }
}
