/*
 * Holds a chart's account, font, placement, scroll offsets, view range, indicator list and option
 * values. Clone gives the copy its own indicator list and option dictionary, but the objects
 * inside them are shared with the original.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Design;
using com.TalnoNor.Trading.cache;

namespace Charting
{
    /// <summary>
    /// structure holding indicator settings
    /// </summary>
    public class ChartState : ICloneable
    {
        public Account Account;

        public Font Font;
        public Point Location;
        public double OffsetX;
        public double OffsetY;
        public ViewState View;
        public List<PricePointer> Indicators;

        public Dictionary<SingleOption, object> Properties = new Dictionary<SingleOption, object>();

        public object Clone()
        {
            ChartState settings = new ChartState();
            settings.Account = Account;
            settings.Font = Font;
            settings.Location = Location;
            settings.OffsetX = OffsetX;
            settings.OffsetY = OffsetY;
            // View is a class instance, so the copy and the original share it, and a change to its
            // range or flags shows in both.
            settings.View = View;

            // A null indicator list stays null in the copy; otherwise the copy gets a new list
            // holding the same PricePointer items.
            if (Indicators != null)
                settings.Indicators = new List<PricePointer>(Indicators);

            // A fresh dictionary keeps option changes on the copy from reaching the original; the
            // option values themselves are not cloned.
            settings.Properties = new Dictionary<SingleOption, object>();
            foreach (KeyValuePair<SingleOption, object> keyValue in Properties)
                settings.Properties[keyValue.Key] = keyValue.Value;

            return settings;
        }

        #region Fields

        /// <summary>The state in which a trading line offers its buttons: hovered (Selected).</summary>
        public static ChartMode Editable => ChartMode.Selected;

        #endregion
    }

    /// <summary>
    /// structure holding indicator panels settings
    /// </summary>
    public class ViewState
    {
        public int StartIndex;
        public int EndIndex;
        public bool IsLocked;
        public bool IsVisible;
    }
}
