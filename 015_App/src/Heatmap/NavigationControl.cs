/*
 * Renders a breadcrumb trail as left-docked labels. The trail starts with a root label and
 * continues with pairs of a ">" separator and an item label. SetPath starts a new trail, and
 * SetPathItems extends it and selects its last entry. Clicking a label raises ItemSelected with
 * the label's Tag, cuts off everything after that label and marks it as selected. The bar is
 * visible only when the trail has more than the root label.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using AppPaths;
using Forms2;
using __nab77d8ebc33987a95c06b1b8;
using __nace610bb5dc23c8bbc321a66;

using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace HeatMap
{
    [global::Forms2.ControlAlias("NavigationControl")]
    internal class NavigationControl : Control, IComponentIdentity, IAreaSelector
    {
        private readonly string instanceGuid;
        private readonly PanelControl pathPanel;
        private readonly List<AdvancedLabel> pathLabels;
        private NavigationLabel selectedLabel;

        public event Action<object> ItemSelected;

        public string Guid => instanceGuid;

        public NavigationControl()
        {
            instanceGuid = IdFactory.NewId();

            pathLabels = new List<AdvancedLabel>();

            pathPanel = new PanelControl();
            pathPanel.Padding = new Padding(0, 6, 0, 6);
            pathPanel.Dock = DockStyle.Fill;

            Controls.Add(pathPanel);
        }

        public void ThemeChanged()
        {
            BackColor = ThemeManager.GetCurrent().ThemeBrushes.Colors.NavigationControl_BackColor;
        }

        public void SetPath(object data)
        {
            // Discards the whole trail and starts over with a single root label.
            pathLabels.Clear();
            pathLabels.Add(new NavigationLabel(data, navitemClicked)
            {
                Text = data.ToString(),
                AutoSize = true,
                TextAlign = ContentAlignment.MiddleCenter,
                Dock = DockStyle.Left,
            });
            restore();
            // Raised after the rebuild; with only the root label present, the bar is hidden at
            // this point.
            ItemSelected?.Invoke(data);
        }

        public void SetPathItems(List<object> items)
        {
            foreach (var item in items)
            {
                // A separator label is capped at 12 px wide.
                pathLabels.Add(new AdvancedLabel
                {
                    Text = ">",
                    AutoSize = true,
                    MaximumSize = new Size(12, 0),
                    TextAlign = ContentAlignment.MiddleCenter,
                    Dock = DockStyle.Left,
                });
                pathLabels.Add(new NavigationLabel(item, navitemClicked)
                {
                    Text = item.ToString(),
                    AutoSize = true,
                    TextAlign = ContentAlignment.MiddleCenter,
                    Dock = DockStyle.Left,
                });
            }

            // Selects the newest entry, which raises ItemSelected; with an empty list, the current
            // last label is selected again.
            navitemClicked(pathLabels.Last() as NavigationLabel);
            restore();
        }

        private void restore()
        {
            SuspendLayout();
            pathPanel.Controls.Clear();
            // Adds the labels in reverse, so that under left docking the root label ends up
            // leftmost and the newest label rightmost.
            pathPanel.Controls.AddRange(pathLabels.AsEnumerable().Reverse().ToArray());
            Visible = pathLabels.Count > 1;
            ResumeLayout();
        }

        private void navitemClicked(NavigationLabel label)
        {
            ItemSelected?.Invoke(label.Tag);
            selectedLabel = label;

            // With labels [root, >, A, >, B], clicking A (index 2) gives idx 3 and removes two
            // labels, leaving [root, >, A].
            var idx = pathLabels.IndexOf(selectedLabel) + 1;
            pathLabels.RemoveRange(idx, pathLabels.Count - idx);

            foreach (var l in pathLabels.OfType<NavigationLabel>())
            {
                // Every label is first marked unselected, then only the clicked one is marked
                // selected.
                l.SetUnselected(true);
            }

            selectedLabel.SetUnselected(false);

            restore();
        }
    }
}
