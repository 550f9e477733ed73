/*
 * Exposes four row colours, grouped as impact and after-trade increment/decrement pairs, as
 * editable properties and writes edited values back. The Properties getter builds a list with two
 * colour-pair entries filled from the current colours and localized labels. callBack finds those
 * entries by name and copies each pair's two colours back into the matching increment and
 * decrement colours. The constructor starts all four colours at Color.Empty.
 */
using com.TalnoNor.Trading.controls.cache;
using com.TalnoNor.Trading.util;
using Localization;
using System.Collections;
using System.Drawing;

namespace com.TalnoNor.Trading.controls.panels
{
    [System.Serializable]
    public partial class RowWrapperClass : RowPropertyClass
    {
        public override ArrayList Properties
        {
            get
            {
                // A fresh list is built on each read and no base properties are included, so only
                // these two entries are offered.
                ArrayList vector = new ArrayList();

                PairColor pairColorLp = new PairColor(ImpactIncrementColor, ImpactDecrementColor);
                pairColorLp.ColorText1 = Charting.Localization2.Translate("PairColorSelector.Increment");
                pairColorLp.ColorText2 = Charting.Localization2.Translate("PairColorSelector.Decrement");
                // Both entries use the same numeric and group arguments; only the name, the colour
                // pair and the description differ.
                DynProperty dynPropertyLP = new DynProperty("property.ImpactColors", pairColorLp, 183, "property.colors_param");
                dynPropertyLP.Description = Charting.Localization2.Translate("property.ImpactColors");
                vector.Add(dynPropertyLP);

                PairColor pairColorCol = new PairColor(AfterTradeIncrementColor, AfterTradeDecrementColor);
                pairColorCol.ColorText1 = Charting.Localization2.Translate("PairColorSelector.Increment");
                pairColorCol.ColorText2 = Charting.Localization2.Translate("PairColorSelector.Decrement");
                dynPropertyLP = new DynProperty("property.AfterTradeColors", pairColorCol, 183, "property.colors_param");
                dynPropertyLP.Description = Charting.Localization2.Translate("property.AfterTradeColors");
                vector.Add(dynPropertyLP);

                return vector;
            }
        }
        public override void callBack(ArrayList v)
        {
            DynProperty dynPropertyLP = DynProperty.FindProperty(v, "property.ImpactColors");
            // Each pair is applied only if its entry is present and holds a PairColor; otherwise
            // those two colours keep their current values. Color1 goes to the increment colour and
            // Color2 to the decrement colour, the same order used when the pair was built.
            if (dynPropertyLP != null && dynPropertyLP.Value is PairColor)
            {
                PairColor pairColorLp = (PairColor)dynPropertyLP.Value;
                ImpactIncrementColor = pairColorLp.Color1;
                ImpactDecrementColor = pairColorLp.Color2;
            }
            DynProperty dynPropertyCol = DynProperty.FindProperty(v, "property.AfterTradeColors");
            if (dynPropertyCol != null && dynPropertyCol.Value is PairColor)
            {
                PairColor pairColorCol = (PairColor)dynPropertyCol.Value;
                AfterTradeIncrementColor = pairColorCol.Color1;
                AfterTradeDecrementColor = pairColorCol.Color2;
            }
        }

        public RowWrapperClass() : base()
        {
            // All four colours start as Color.Empty after the base constructor has run.
            ImpactIncrementColor = Color.Empty;
            ImpactDecrementColor = Color.Empty;
            AfterTradeIncrementColor = Color.Empty;
            AfterTradeDecrementColor = Color.Empty;
        }
    }
}
