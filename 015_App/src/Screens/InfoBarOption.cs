namespace Screens
{
    /// <summary>
    /// An entry of the info bar's instrument-features group: one feature, shown on the bar while it is checked.
    /// </summary>
    public class InfoBarOption : global::Trading.Orders.InfoBarItem
    {
        private readonly InstrumentFeature feature;
        private bool isChecked;

        public InfoBarOption(int sortIndex, InstrumentFeature feature, bool isChecked)
            : base(sortIndex)
        {
            this.feature = feature;
            this.isChecked = isChecked;
            DisplayText = feature != null ? feature.Name : string.Empty;
        }

        public InstrumentFeature GetFeature()
        {
            return feature;
        }

        public bool IsChecked()
        {
            return isChecked;
        }

        public void SetChecked(bool value)
        {
            isChecked = value;
        }

        public override global::Trading.Orders.InfoBarItem GetCopy()
        {
            return new InfoBarOption(SortIndex, feature, isChecked);
        }

        public override void Update()
        {
            DisplayText = feature != null ? feature.Name : string.Empty;
        }
    }
}
