using System.Collections;
using System.Windows.Forms;
using ChartStyles;

namespace App.Panels
{
    /// <summary>
    /// The panel's two tool bars as its settings save them (Properties / callBack, while the chart shows its tool
    /// bars): the primary one is the bar across the chart's top (the container of the button strip), shown while the
    /// panel's ShowToolBar is set (a panel in a tab behind another reads its controls as hidden), the secondary
    /// one the button strip in it. Each keeps whether it is shown, under a hidden key of its own, and takes it back.
    /// </summary>
    partial class AdvancedChartPanel2
    {
        private ChartToolbarSettings _primaryToolbar => new ChartToolbarSettings("PrimaryToolbar.Visible",
            () => toolBar != null ? ShowToolBar : (bool?)null, v => ShowToolBar = v);

        private ChartToolbarSettings _secondaryToolbar => new ChartToolbarSettings("SecondaryToolbar.Visible",
            () => toolStrip != null ? toolStrip.ButtonsVisible : (bool?)null, v => { if (toolStrip != null) toolStrip.ButtonsVisible = v; });

        private sealed class ChartToolbarSettings
        {
            private readonly string key;
            private readonly System.Func<bool?> read;
            private readonly System.Action<bool> write;

            public ChartToolbarSettings(string key, System.Func<bool?> read, System.Action<bool> write)
            {
                this.key = key;
                this.read = read;
                this.write = write;
            }

            public ArrayList Properties
            {
                get
                {
                    var list = new ArrayList();
                    bool? shown = read();
                    if (shown.HasValue)
                        list.Add(new PropertyItem(key, shown.Value, 4, "property.hidden"));
                    return list;
                }
            }

            public void callBack(ArrayList properties)
            {
                PropertyItem property = PropertyItem.Find(properties, key);
                if (property != null && property.Value is bool shown)
                    write(shown);
            }
        }
    }
}
