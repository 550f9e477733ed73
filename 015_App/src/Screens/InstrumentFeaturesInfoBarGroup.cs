using com.TalnoNor.Trading.cache;

namespace Screens
{
    /// <summary>
    /// The info bar's group of instrument features (InfoBarDataType.InstrumentFeatures): one checkable entry
    /// (InfoBarOption) per feature; the settings screen's Add menu lists them. The bar draws no renderer for it.
    /// </summary>
    public class InstrumentFeaturesInfoBarGroup : global::Trading.Orders.InfoBarGroup
    {
        public InstrumentFeaturesInfoBarGroup(int sortIndex)
            : base(sortIndex)
        {
        }

        public override InfoBarDataType Type
        {
            get { return InfoBarDataType.InstrumentFeatures; }
        }

        public override string Text
        {
            get { return Charting.Localization2.Translate("InfoBar.SettingsScreen.Group.InstrumentFeatures"); }
        }

        protected override global::Trading.Orders.InfoBarGroup Clone
        {
            get { return new InstrumentFeaturesInfoBarGroup(SortIndex) { Visible = Visible }; }
        }
    }
}
