using System.Drawing;

namespace PositionInfo
{
    /// <summary>
    /// The area the position info draws in, as its host (the footer panel) sets it on resize; the items are
    /// laid out in it on the next paint.
    /// </summary>
    public partial class PositionInfoPanel
    {

        // The scalper's name of the same area (it lays the strip out as a 30-pixel bar under its columns).
        public Rectangle RenderArea
        {
            get { return bounds; }
            set { bounds = value; }
        }

        /// <summary>The account whose positions the strip shows (the host sets it with the instrument; RefreshSettings
        /// passes it to the calculator).</summary>
        public com.TalnoNor.Trading.cache.Account Account
        {
            get { return extraSettings as com.TalnoNor.Trading.cache.Account; }
            set { extraSettings = value; }
        }
    }
}
