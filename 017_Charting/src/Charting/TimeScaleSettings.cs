/*
 * Builds the property list for a time scale's settings dialog and writes edited values back.
 * Properties adds a grid line style item and three colour items to the base list, and callBack
 * reads the same keys back into the grid fields and colours. The time-scale colours are stored in
 * the PriceScale colour properties inherited from ChartScaleSettings.
 */
using System.Collections;
using System.Drawing;
using ChartStyles;

namespace Charting
{
    public class TimeScaleSettings : ChartScaleSettings
    {
        public override ArrayList Properties
        {
            get
            {
                // The base returns a fresh empty list, so the items added below make up the whole
                // list.
                ArrayList properties = base.Properties;

                //GridTime
                LineStyle pattern = new LineStyle(GridColor, GridLineStyle, GridWidth);
                pattern.ShowCheckBox = true;
                // The line style carries a checkbox whose state is the grid's visibility.
                pattern.visible = gridTimeVisible;

                PropertyItem gridTime = new PropertyItem("GridTime", pattern, 187, "property.appearance");
                gridTime.Caption = "#-3#" + Localization2.Translate("property.SeparatorGroup.Grid");
                // SortIndex 1 to 4 fixes the dialog order: grid, then text, axis and background
                // colours.
                gridTime.SortIndex = 1;
                properties.Add(gridTime);

                //TimeScaleTextColor
                PropertyItem timeScaleFrontColor = new PropertyItem("property.TimeScaleTextColor",
                                                            PriceScaleTextColor.ToArgb(), 2,
                                                            "property.Time Scale");
                // Colours are stored as ARGB integers; callBack turns them back with
                // Color.FromArgb.
                timeScaleFrontColor.SortIndex = 2;
                properties.Add(timeScaleFrontColor);

                //TimeScaleAxisColor
                PropertyItem timeScaleBrdColor = new PropertyItem("property.TimeScaleAxisColor",
                                                            PriceScaleAxisColor.ToArgb(), 2,
                                                            "property.Time Scale");
                timeScaleBrdColor.SortIndex = 3;
                properties.Add(timeScaleBrdColor);

                //TimeScaleBackColor
                PropertyItem timeScaleBgColor = new PropertyItem("property.TimeScaleBackColor",
                                                            PriceScaleBackColor.ToArgb(), 2,
                                                            "property.Time Scale");
                timeScaleBgColor.SortIndex = 4;
                properties.Add(timeScaleBgColor);

                return properties;
            }
        }

        /// <summary>
        /// Reads edited values by the same keys Properties used.
        /// </summary>
        public override void callBack(ArrayList props)
        {
            //GridTime
            PropertyItem prop = PropertyItem.Find(props, "GridTime");
            // The grid fields change only when the item exists and holds a LineStyle; otherwise
            // they keep their values.
            if (prop != null && prop.Value is LineStyle)
            {
                GridColor = ((LineStyle)prop.Value).lineColor;
                GridLineStyle = ((LineStyle)prop.Value).dashStyle;
                gridTimeVisible = ((LineStyle)prop.Value).visible;
                GridWidth = ((LineStyle)prop.Value).width;
            }

            // The current colour's ARGB is passed as GetValue's fallback for each key.
            PriceScaleAxisColor = Color.FromArgb((int)PropertyItem.GetValue(props, "property.TimeScaleAxisColor", PriceScaleAxisColor.ToArgb()));
            PriceScaleBackColor = Color.FromArgb((int)PropertyItem.GetValue(props, "property.TimeScaleBackColor", PriceScaleBackColor.ToArgb()));
            PriceScaleTextColor = Color.FromArgb((int)PropertyItem.GetValue(props, "property.TimeScaleTextColor", PriceScaleTextColor.ToArgb()));
        }

        #region Fields

        /// <summary>
        /// Grid visibility, edited through the GridTime checkbox.
        /// </summary>
        protected internal bool gridTimeVisible;

        #endregion
    }
}
