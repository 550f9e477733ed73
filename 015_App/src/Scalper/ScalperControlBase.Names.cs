namespace Scalper
{
    /// <summary>
    /// The ladder's two switches under the hashed names the scalper panel's toolbar buttons read and set them by (its
    /// left-out rendering, Panels/ScalperPanelBase.cs, calls them AutoCenter and MouseTrading): axxd = IsActive (the
    /// ladder centres itself on the price), axxb = HoverEnabled (mouse trading on the ladder).
    /// </summary>
    internal abstract partial class ScalperControlBase
    {
        internal bool axxd
        {
            get { return IsActive; }
            set { IsActive = value; }
        }

        internal bool axxb
        {
            get { return HoverEnabled; }
            set { HoverEnabled = value; }
        }

        /// <summary>
        /// The scalper panel calls this once its toolbar buttons show the ladder's switches again (the left-out
        /// rendering calls it RefreshState there): the ladder is drawn anew with them (MarkDirty).
        /// </summary>
        internal void alad()
        {
            MarkDirty();
        }
    }
}
