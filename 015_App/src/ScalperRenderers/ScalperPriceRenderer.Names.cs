namespace ScalperRenderers
{
    /// <summary>
    /// Which marked prices the price column shows, under the names the control sets them by (the ladder panel's
    /// menu items say which is which): IsHeaderVisible the day high/low ("day high/low", set with the high-low row),
    /// IsVolumeLabelVisible the settlement price, IsLabelVisible the previous settlement price, and IsVolumeVisible
    /// the one switch left, the best bid and ask.
    /// </summary>
    internal partial class ScalperPriceRenderer
    {
        public bool IsHeaderVisible
        {
            get { return showHighLow; }
            set { showHighLow = value; }
        }

        public bool IsVolumeLabelVisible
        {
            get { return showSettlement; }
            set { showSettlement = value; }
        }

        public bool IsLabelVisible
        {
            get { return showPrevSettlement; }
            set { showPrevSettlement = value; }
        }

        public bool IsVolumeVisible
        {
            get { return showBestPrices; }
            set { showBestPrices = value; }
        }
    }
}
