/*
 * Shows a breadcrumb of groups as a row of labels: a root label, then a ">" separator and a
 * clickable label for each deeper level. SetRootItem starts a new trail, SetPath appends levels
 * and selects the last one, and clicking a label selects it. Selecting raises NodeSelected and
 * removes every label after the selected one. The labels list holds the whole trail, and
 * RebuildLabels redraws the container from it after each change.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Common;
using Controls2;
using Core2;
using Resources;
using com.TalnoNor.Trading.controls.AdvancedStyle;
// The labels' container: a plain panel (only its padding, docking and child controls are used).
using ContainerPanel = System.Windows.Forms.Panel;

namespace GradationScale
{
    [ScreenName("NavigationControl")]
    internal class NavigationControl : Control, CellBase, IThemeable
    {
        private readonly string guid;

        /// <summary>
        /// Labels in trail order: the root first, then separator and navigation labels in turns.
        /// </summary>
        private readonly List<AdvancedLabel> labels = new List<AdvancedLabel>();

        private readonly ContainerPanel container;

        private AccountLookup.NavigationLabel selectedLabel;
        
        public event Action<object> NodeSelected;
        
        public string Guid => this.guid;

        public NavigationControl()
        {
            this.guid = GuidFactory.NewGuid();
            this.container = new ContainerPanel();
            this.container.Padding = new Padding(0, 6, 0, 6);
            this.container.Dock = DockStyle.Fill;
            this.Controls.Add(this.container);
        }
        
        public void ThemeChanged()
        {
            this.BackColor = AppContext2.Instance.ThemeColors.Colors.NavigationControl_BackColor;
        }
        
        public void SetRootItem(object data)
        {
            // The old labels are disposed as they are replaced, since they are not reused.
            foreach (AdvancedLabel oldLabel in this.labels)
                oldLabel.Dispose();
            this.labels.Clear();
            this.labels.Add(new AccountLookup.NavigationLabel(data, new Action<AccountLookup.NavigationLabel>(this.SelectLabel))
            {
                Text = data.ToString(),
                AutoSize = true,
                TextAlign = ContentAlignment.MiddleCenter,
                Dock = DockStyle.Left
            });
            this.RebuildLabels();
            // Nothing is raised if no handler has subscribed to NodeSelected.
            this.NodeSelected?.Invoke(data);
        }
        
        public void SetPath(List<object> items)
        {
            // Levels are appended after the labels already present; the trail is not cleared
            // first.
            foreach (object obj in items)
            {
                this.labels.Add(new AdvancedLabel()
                {
                    Text = ">",
                    AutoSize = true,
                    MaximumSize = new Size(12, 0),
                    TextAlign = ContentAlignment.MiddleCenter,
                    Dock = DockStyle.Left
                });
                var navigationLabel = new AccountLookup.NavigationLabel(obj, new Action<AccountLookup.NavigationLabel>(this.SelectLabel))
                {
                    Text = obj.ToString(),
                    AutoSize = true,
                    MaximumSize = new Size(0, 18),
                    TextAlign = ContentAlignment.MiddleCenter,
                    Dock = DockStyle.Left
                };
                navigationLabel.CorrectAutoSizeInfo.CorrectWidth = true;
                navigationLabel.CorrectAutoSizeInfo.CorrectHeight = true;
                this.labels.Add(navigationLabel);
            }
            // The last label is the deepest new level, or the current last label when items is
            // empty. Selecting it raises NodeSelected and makes it the one label shown as
            // non-link.
            this.SelectLabel(this.labels.Last() as AccountLookup.NavigationLabel);
            this.RebuildLabels();
        }
        
        private void RebuildLabels()
        {
            this.SuspendLayout();
            this.container.Controls.Clear();
            // Left-docked controls are laid out starting from the end of the collection. Adding
            // the list reversed therefore puts the root at the far left, so the trail reads left
            // to right.
            this.container.Controls.AddRange(this.labels.Reverse<AdvancedLabel>().ToArray<AdvancedLabel>());
            // A root on its own is not shown; the bar appears once there is at least one level
            // below it.
            this.Visible = this.labels.Count > 1;
            this.ResumeLayout();
        }

        private void SelectLabel(AccountLookup.NavigationLabel label)
        {
            // NodeSelected is raised with the label's Tag before the labels after it are trimmed.
            this.NodeSelected?.Invoke(label.Tag);
            this.selectedLabel = label;
            // Example: with All, >, Energy, >, Oil and Energy clicked, num is 3, so the two labels
            // ">" and "Oil" are removed and disposed.
            var num = this.labels.IndexOf(this.selectedLabel) + 1;
            List<AdvancedLabel> removedLabels = this.labels.GetRange(num, this.labels.Count - num);
            this.labels.RemoveRange(num, this.labels.Count - num);
            foreach (AdvancedLabel removedLabel in removedLabels)
                removedLabel.Dispose();
            // Every remaining level becomes a link except the selected one, which is now the last
            // label.
            foreach (AccountLookup.NavigationLabel item in this.labels.OfType<AccountLookup.NavigationLabel>())
                item.IsLink = true;
            this.selectedLabel.IsLink = false;
            this.RebuildLabels();
        }
    }
}
