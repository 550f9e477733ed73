/*
 * Shows the selected brokers as a list in a chart info window: a header, a blank spacer row and
 * one bulleted row per broker. Setting SelectedBrokers rebuilds the item dictionary with InitItems
 * and relocalizes it. Draw does nothing unless some broker is selected. The window's vertical
 * offsets allow for the annotations info window when both are docked at the same top corner. Its
 * position is saved and restored through two hidden properties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using com.TalnoNor.Trading.util;

namespace Charting {
    /// <summary>
    /// Information window for showing selected brokers
    /// </summary>
    public class BrokerInfoWindow : InfoWindow {

        public TimeUtils.BrokerList SelectedBrokers {
            get {
                return trokers;
            }
            set {
                trokers = value;
                // The items are rebuilt whenever the broker list is replaced, so changes inside
                // the same list object are not picked up by this setter.
                _lastItems = InitItems();
                Localize();
            }
        }

        public DockState Docking {
            get {
                return docked;
            }
        }

        public BrokerInfoWindow(ChartWindow2 window):base(window) {
            this.docked = DockState.Left;
            // The window starts 1 pixel right of the panel offset and 15 pixels below the panel
            // top plus the top correction.
            _InfoWindow.Location = new Point(window.PanelWindowOffset + 1, window.PanelWindowTop + GetTopCorrection()+15);
            dockedCorner = ItemGroup.NONE;
        }

        protected override List<InfoWindowItem> GetCandidatesToDraw() {
            List<InfoWindowItem> itemDatas = new List<InfoWindowItem>();
            // Items are copied out in the dictionary's enumeration order.
            foreach (KeyValuePair<InfoWindowItemType, InfoWindowItem> kvp in _lastItems) {
                itemDatas.Add(_lastItems[kvp.Key]);
            }
            return itemDatas;
        }

        public override void Draw(Graphics gr, ChartWindow2 window, WindowsContainer windowsContainer, object advParams = null) {
            // Nothing is drawn for a null broker list or one with no broker.
            if (trokers == null || !trokers.IsAnyBroker()) {
                return;
            }
            base.Draw(gr, window, windowsContainer, advParams);
        }

        internal override int GetBottomCorrection() {
            return GetHorizontalScrollBarHeight() + base.GetBottomCorrection();
        }

        internal override int GetTopCorrection() {
            return GetHorizontalScrollBarHeight() + base.GetTopCorrection();
        }

        private int GetHorizontalScrollBarHeight() {
            InfoWindow iw = _Chart.StockChartPanelContext?.PanelWindowsContainer?.AnnotationsInfoWindow;
            // Without an annotations window the correction is 1 pixel.
            if (iw == null) return 1;
            // When both windows are docked at the same top corner, this window is shifted by the
            // annotations window's height plus 1; for example, a 40-pixel annotations window gives
            // 41.
            if (iw.Docked == DockState.RightTop && this.Docking == DockState.RightTop || iw.Docked == DockState.LeftTop && this.Docking == DockState.LeftTop) {
                return iw._InfoWindow.Height + 1;
            }
            return 1;
        }

        protected override void UpdateData(Object obj) {
        }

        protected override void DrawItemValue(Graphics gr, InfoWindowItem item, ref Int32 curX, ref Int32 curY, Int32 xCached, Rectangle rect) {
            // No value text is drawn; only the cursor moves: top-docked layouts keep x and y, and
            // other layouts move down by ItemVSpace and return x to xCached.
            curY += (Docking == DockState.RightTop || Docking == DockState.LeftTop) ? 0 : ItemVSpace;
            curX = (Docking == DockState.RightTop || Docking == DockState.LeftTop) ? curX : xCached;
        }

        protected override Dictionary<InfoWindowItemType, InfoWindowItem> InitItems() {
            Dictionary<InfoWindowItemType, InfoWindowItem> result = new Dictionary<InfoWindowItemType, InfoWindowItem>();

            // A null or empty broker list yields no items at all, not even the header.
            if (trokers == null || trokers.Count() == 0) {
                return result;
            }
            string brokerString = "Selected brokers:";
            Color curBrokerColor = Color.FromArgb(255, 179, 0);

            // Keys are string hash codes cast to the item type, so two strings with the same hash
            // share one entry and the later assignment replaces the earlier item.
            result[(InfoWindowItemType)brokerString.GetHashCode()] = new InfoWindowItem { title = brokerString, LabelColor = curBrokerColor, titleFont = Font, value = "" };

            result[(InfoWindowItemType)"empty".GetHashCode()] = new InfoWindowItem { title = " ", titleFont = Font, value = "" };

            Color curTraderColor = Color.FromArgb(228, 226, 226);
            string dot = "●";

            // Brokers are listed for the current Instrument, each prefixed with a bullet and a
            // space.
            foreach (string broker in trokers.Brokers(Instrument)) {
                string curTrader = dot + " " + broker;
                result[(InfoWindowItemType)broker.GetHashCode()] = new InfoWindowItem { title = curTrader, LabelColor = curTraderColor, titleFont = Font, value = "" };
            }
            return result;
        }

        public override ContextMenuStrip GetContextMenu(MouseEventArgs e, ChartControl chart) {
            return null;
        }

        public override void callBack(ArrayList properties) {
            DynProperty prop = DynProperty.FindProperty(properties, "broker_infowindow_fx");
            // Each coordinate is restored only if its property is present, and the items are
            // cleared afterwards either way.
            if (prop != null) _InfoWindow.X = (Int32)prop.Value;
            prop = DynProperty.FindProperty(properties, "broker_infowindow_fy");
            if (prop != null) _InfoWindow.Y = (Int32)prop.Value;

            ClearItems();
        }

        public override ArrayList Properties {
            get {
                // The current position is saved under the same two hidden keys that callBack
                // reads.
                ArrayList list = new ArrayList {
                    new DynProperty("broker_infowindow_fx", _InfoWindow.X, 0, "property.hidden"),
                    new DynProperty("broker_infowindow_fy", _InfoWindow.Y, 0, "property.hidden")
                };
                return list;
            }
        }

        protected override ArrayList GetFontColorsProperties(string group, string separatorGroup = null) {
            return new ArrayList();
        }

        private TimeUtils.BrokerList trokers;
    }
}
