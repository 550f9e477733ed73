/*
 * Shows a box on the chart that lists the brokers selected in the cash filter held in biv for the
 * chart's instrument. Assigning Data rebuilds the item dictionary through InitItems, and
 * GetCandidatesToDraw hands those items to the base drawing code. DrawItemValue only advances the
 * line position, because every item carries its text in Label and its Value is empty. The vertical
 * position allows for a data box reached through chartWindow.Host that shares this box's top or
 * bottom dock. The box position is saved and restored through Properties and callBack.
 */
using __n162bae62d219b375fa2ecb22;
using __n3c2acbbd33134d44b42e9fe7;
using __n47aad0e00e4dd8088fc2d12d;
using __n4d7058b255da3cec590db0c7;
using __n63a4027e11aeab4498d90b82;
using __n9c8ab9dd2ef65b60f2d3958e;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Charting
{
    public partial class BrokerInfoWindow : DataBoxWindow
    {
        public Charting3.CashFilter Data
        {
            get
            {
                return biv;
            }
            set
            {
                // The item list depends on biv, so it is rebuilt on every assignment, before
                // Localize runs. A null filter, or one with no brokers, leaves an empty
                // dictionary.
                biv = value;
                drawItems = InitItems();
                Localize();
            }
        }

        public DockMode Dock
        {
            get
            {
                return docked;
            }
        }

        public BrokerInfoWindow(ChartWindow window) : base(window)
        {
            // The box starts docked right; GetDockedCorrection only adds an offset when both
            // boxes share the top or bottom dock.
            docked = DockMode.Right;
            // The box sits one pixel right of window.fhe and 15 pixels below window.fhf plus the
            // top correction. That correction is 1 unless a data box shares this box's dock.
            csb.Location = new Point(window.fhe + 1, window.fhf + GetTopCorrection() + 15);
            lastDataType = (DataBoxWindow.ItemGroup)(-1);
        }

        protected override List<DataBoxWindow.InfoWindowItem> GetCandidatesToDraw()
        {
            // Copies the dictionary values in its enumeration order; the base class draws this
            // list.
            List<DataBoxWindow.InfoWindowItem> list = new List<DataBoxWindow.InfoWindowItem>();
            foreach (KeyValuePair<InfoWindowItemType, DataBoxWindow.InfoWindowItem> item in drawItems)
            {
                list.Add(drawItems[item.Key]);
            }
            return list;
        }

        public override void Draw(Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null)
        {
            // A missing or disabled filter hides the box entirely, and the base drawing code is
            // not called.
            if (biv == null || !biv.IsEnabled)
            {
                return;
            }
            base.Draw(gr, window, windowsContainer, advParams);
        }

        internal override int GetBottomCorrection()
        {
            return GetDockedCorrection() + base.GetBottomCorrection();
        }

        internal override int GetTopCorrection()
        {
            return GetDockedCorrection() + base.GetTopCorrection();
        }

        private int GetDockedCorrection()
        {
            // Example: if ChartSession is docked Top with a csb height of 40 and this box is also
            // docked Top, the correction is 41. With no host session, or with different docks, it
            // is 1.
            DataBoxWindow dataBox = chartWindow.Host?.ChartSession;
            if (dataBox == null)
            {
                return 1;
            }
            if ((dataBox.Docked == DockMode.Top && Dock == DockMode.Top) || (dataBox.Docked == DockMode.Bottom && Dock == DockMode.Bottom))
            {
                return dataBox.csb.Height + 1;
            }
            return 1;
        }

        protected override void UpdateData(object obj)
        {
        }

        protected override void DrawItemValue(Graphics gr, DataBoxWindow.InfoWindowItem item, ref int curX, ref int curY, int xCached, Rectangle rect)
        {
            // Values are never drawn: each item takes csp pixels of height, and the next item
            // starts back at xCached.
            curY += csp;
            curX = xCached;
        }

        protected override Dictionary<InfoWindowItemType, DataBoxWindow.InfoWindowItem> InitItems()
        {
            Dictionary<InfoWindowItemType, DataBoxWindow.InfoWindowItem> items = new Dictionary<InfoWindowItemType, DataBoxWindow.InfoWindowItem>();
            if (biv == null || biv.BrokerCount == 0)
            {
                return items;
            }
            string text = "Selected brokers:";
            Color headerColor = Color.FromArgb(255, 179, 0);
            // Keys are string hash codes cast to the enum, so the header, the blank spacer line
            // and each broker get their own entry. Two brokers with the same name map to one key
            // and appear once.
            items[(InfoWindowItemType)text.GetHashCode()] = new DataBoxWindow.InfoWindowItem
            {
                Label = text,
                KeyBrush = headerColor,
                Font = Font,
                Value = ""
            };
            items[(InfoWindowItemType)"empty".GetHashCode()] = new DataBoxWindow.InfoWindowItem
            {
                Label = " ",
                Font = Font,
                Value = ""
            };
            Color itemColor = Color.FromArgb(228, 226, 226);
            string bullet = "●";
            // Example: brokers A and B give four entries: the amber header, the spacer, "● A" and
            // "● B" in light grey.
            foreach (string item in biv.GetBrokerNames(Instrument))
            {
                string line = bullet + " " + item;
                items[(InfoWindowItemType)item.GetHashCode()] = new DataBoxWindow.InfoWindowItem
                {
                    Label = line,
                    KeyBrush = itemColor,
                    Font = Font,
                    Value = ""
                };
            }
            return items;
        }

        public override ContextMenuStrip GetContextMenu(MouseEventArgs e, AdvancedChartBase chart)
        {
            return null;
        }

        public override void callBack(ArrayList properties)
        {
            // Reads back the position written by Properties. A key absent from the list leaves
            // that coordinate unchanged, and the items are cleared afterwards.
            ChartStyles.PropertyItem property = ChartStyles.PropertyItem.Find(properties, "broker_infowindow_fx");
            if (property != null)
            {
                csb.X = (int)property.Value;
            }
            property = ChartStyles.PropertyItem.Find(properties, "broker_infowindow_fy");
            if (property != null)
            {
                csb.Y = (int)property.Value;
            }
            ClearItems();
        }

        public override ArrayList Properties
        {
            get
            {
                // Both coordinates are marked hidden and use the same keys that callBack looks
                // for, so the box position round-trips through the saved chart properties.
                return new ArrayList
                {
                    new ChartStyles.PropertyItem("broker_infowindow_fx", csb.X, 0, "property.hidden"),
                    new ChartStyles.PropertyItem("broker_infowindow_fy", csb.Y, 0, "property.hidden")
                };
            }
        }

        protected override ArrayList GetFontColorsProperties(string group, string separatorGroup = null)
        {
            // No font or colour settings are offered for this box.
            return new ArrayList();
        }

        #region Fields

        protected internal int csp;

        #endregion
    }
}
