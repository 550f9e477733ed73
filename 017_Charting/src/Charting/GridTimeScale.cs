/*
 * Exposes the time-scale grid and color settings as dynamic properties and writes edited values
 * back. The Properties getter appends a GridTime line-style entry and three color entries to the
 * base list, with the colors stored as ARGB integers. callBack looks up the same key strings in
 * the edited list, so the keys in both members must stay identical for values to round-trip.
 */
using System.Collections;
using System.Drawing;
using cf = com.TalnoNor.Trading.util.DynProperty;

namespace Charting
{
    using com.TalnoNor.Trading.util;

   public class GridTimeScale : ScaleTheme
    {
        public override ArrayList Properties
        {
            get
            {
                ArrayList vaList = base.Properties;
                Localization.LineStyle value = new Localization.LineStyle(GridColor, GridPenStyle, GridWidth);
                // The second flag carries gridTimeEnabled, and callBack reads it back from the
                // same field.
                value.__n2e844e593866e63727d44ebd = true;
                value.__nabff1deabb0287554651b49b = gridTimeEnabled;
                cf cfVar = new cf("GridTime", value, 187, "property.appearance");
                cfVar.SeparatorGroup = "#-3#" + Localization.Localizer.__n8d65d341c7c2363f50df522e("property.SeparatorGroup.Grid");
                // SortIndex values 1 to 4 fix the order of the four entries.
                cfVar.SortIndex = 1;
                vaList.Add(cfVar);
                cfVar = new cf("property.TimeScaleTextColor", TextColor.ToArgb(), 2, "property.Time Scale");
                cfVar.SortIndex = 2;
                vaList.Add(cfVar);
                cfVar = new cf("property.TimeScaleAxisColor", AxisColor.ToArgb(), 2, "property.Time Scale");
                cfVar.SortIndex = 3;
                vaList.Add(cfVar);
                cfVar = new cf("property.TimeScaleBackColor", BackgroundColor.ToArgb(), 2, "property.Time Scale");
                cfVar.SortIndex = 4;
                vaList.Add(cfVar);
                return vaList;
            }
        }

       public override void callBack(ArrayList props)
            {
                cf property = com.TalnoNor.Trading.util.DynProperty.FindProperty(props, "GridTime");
                // The grid settings are applied only when the GridTime entry exists and holds a
                // LineStyle. Otherwise the grid color, pen style, width and enabled flag keep
                // their current values.
                if (property != null && property.Value is Localization.LineStyle)
                {
                    Localization.LineStyle value = (Localization.LineStyle)property.Value;
                    GridColor = value.__nd7469847d4a82525fd292092;
                    GridPenStyle = value.__n2324d59275d775ae6f1cb62b;
                    gridTimeEnabled = value.__nabff1deabb0287554651b49b;
                    GridWidth = value.__nc3b8be9ac60668ca119aaeed;
                }
                // Each lookup passes the current ARGB value as the default argument, and
                // Color.FromArgb turns the integer back into a color, alpha included.
                var time = AxisColor.ToArgb();
                AxisColor = System.Drawing.Color.FromArgb((int)DynProperty.GetValue(props, "property.TimeScaleAxisColor", time));
                var time2 = BackgroundColor.ToArgb();
                BackgroundColor = System.Drawing.Color.FromArgb((int)DynProperty.GetValue(props, "property.TimeScaleBackColor", time2));
                var time3 =TextColor.ToArgb();
                TextColor = System.Drawing.Color.FromArgb((int)DynProperty.GetValue(props, "property.TimeScaleTextColor", time3));
            }        
    }
}
