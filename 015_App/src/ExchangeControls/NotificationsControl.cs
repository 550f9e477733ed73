using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Core2;
using Resources;

namespace ExchangeControls
{
    /// <summary>
    /// The notifications side panel's content: at the left the user's messages grouped by the product
    /// they are about (a group per product, general messages in their own group; newest first, unread
    /// ones in bold), at the right the selected message's title, time and text. Selecting a message
    /// reports it (NotificationSelected, its id; null when the selection is cleared) and, if it was
    /// unread, marks it read and reports that (NotificationRead) so the panel can tell the server.
    /// </summary>
    public class NotificationsControl : UserControl
    {
        private const int ListWidth = 335;

        private readonly TreeView list;

        private readonly TextBox messageView;

        private readonly Dictionary<string, NotificationInfo> notifications = new Dictionary<string, NotificationInfo>();

        private string generalGroupText = string.Empty;

        private Font unreadFont;

        private bool updatingSelection;

        public NotificationsControl()
        {
            list = new TreeView
            {
                Dock = DockStyle.Left,
                Width = ListWidth,
                HideSelection = false,
                FullRowSelect = true,
                ShowLines = false,
                BorderStyle = BorderStyle.None
            };
            list.AfterSelect += OnAfterSelect;
            messageView = new TextBox
            {
                Dock = DockStyle.Fill,
                Multiline = true,
                ReadOnly = true,
                ScrollBars = ScrollBars.Vertical,
                BorderStyle = BorderStyle.None
            };
            Controls.Add(messageView);
            Controls.Add(list);
            ThemeChanged();
            Localize();
        }

        /// <summary>A message was selected (its id) or the selection cleared (null).</summary>
        public event Action<string> NotificationSelected;

        /// <summary>An unread message was opened here (its id): it is to be marked read on the server.</summary>
        public event Action<string> NotificationRead;

        /// <summary>The list holds no message.</summary>
        public bool HasNoProducts => list.Nodes.Count == 0;

        /// <summary>Drops every message.</summary>
        public void Clear2()
        {
            notifications.Clear();
            list.Nodes.Clear();
            messageView.Text = string.Empty;
        }

        /// <summary>
        /// Adds the message, or updates it when the list has it already (same id). A new arrival
        /// (isNew) is selected when nothing is.
        /// </summary>
        public void UpdateNotification(NotificationInfo info, bool isNew)
        {
            if (info == null || string.IsNullOrEmpty(info.MessageId))
            {
                return;
            }
            if (notifications.TryGetValue(info.MessageId, out NotificationInfo old) && old.IsRead)
            {
                info.IsRead = true;
            }
            notifications[info.MessageId] = info;
            TreeNode group = list.Nodes.Cast<TreeNode>().FirstOrDefault(n => (string)n.Tag == info.GroupKey);
            if (group == null)
            {
                group = new TreeNode(GroupText(info)) { Tag = info.GroupKey };
                list.Nodes.Add(group);
            }
            TreeNode node = FindMessageNode(info.MessageId);
            if (node != null && node.Parent != group)
            {
                node.Remove();
                node = null;
            }
            if (node == null)
            {
                node = new TreeNode { Name = info.MessageId };
                int index = 0;
                while (index < group.Nodes.Count && notifications.TryGetValue(group.Nodes[index].Name, out NotificationInfo other) && other.Time >= info.Time)
                {
                    index++;
                }
                group.Nodes.Insert(index, node);
                group.Expand();
            }
            ApplyNode(node, info);
            if (isNew && list.SelectedNode == null)
            {
                list.SelectedNode = node;
            }
        }

        /// <summary>When nothing is selected, the first group's newest message is.</summary>
        public void EnsureProductSelected()
        {
            if (list.SelectedNode != null || list.Nodes.Count == 0)
            {
                return;
            }
            TreeNode group = list.Nodes[0];
            group.Expand();
            list.SelectedNode = group.Nodes.Count > 0 ? group.Nodes[0] : group;
        }

        /// <summary>The server reports the message read: shown as read.</summary>
        public void MarkAsRead(string messageId)
        {
            if (messageId == null || !notifications.TryGetValue(messageId, out NotificationInfo info))
            {
                return;
            }
            info.IsRead = true;
            TreeNode node = FindMessageNode(messageId);
            if (node != null)
            {
                ApplyNode(node, info);
            }
        }

        public void ThemeChanged()
        {
            var colors = AppContext2.Current2().ThemeColors.Colors;
            BackColor = list.BackColor = messageView.BackColor = colors.AlertsManagerPanel_BackColor;
            ForeColor = list.ForeColor = messageView.ForeColor = colors.AdvancedTabStrip_ForeColor;
            Font = list.Font = messageView.Font = App.Runtime.ThemeManager.Instance.ThemeState.DefaultFont;
            unreadFont?.Dispose();
            unreadFont = new Font(list.Font, FontStyle.Bold);
            foreach (TreeNode group in list.Nodes)
            {
                foreach (TreeNode node in group.Nodes)
                {
                    if (notifications.TryGetValue(node.Name, out NotificationInfo info))
                    {
                        ApplyNode(node, info);
                    }
                }
            }
        }

        public void Localize()
        {
            generalGroupText = Localizer.GetString("panel.Notifications");
            foreach (TreeNode group in list.Nodes)
            {
                if ((string)group.Tag == string.Empty)
                {
                    group.Text = generalGroupText;
                }
            }
        }

        private string GroupText(NotificationInfo info)
        {
            return string.IsNullOrEmpty(info.GroupTitle) ? generalGroupText : info.GroupTitle;
        }

        private TreeNode FindMessageNode(string messageId)
        {
            TreeNode[] found = list.Nodes.Find(messageId, true);
            return found.Length > 0 ? found[0] : null;
        }

        private void ApplyNode(TreeNode node, NotificationInfo info)
        {
            node.Text = (info.Title ?? info.MessageId) + (info.Time == DateTime.MinValue ? string.Empty : "  " + info.Time.ToString("g"));
            node.NodeFont = info.IsRead ? null : unreadFont;
            if (list.SelectedNode == node)
            {
                ShowMessage(info);
            }
        }

        private void ShowMessage(NotificationInfo info)
        {
            messageView.Text = info == null
                ? string.Empty
                : (info.Title ?? string.Empty) + Environment.NewLine + (info.Time == DateTime.MinValue ? string.Empty : info.Time.ToString("g")) + Environment.NewLine + Environment.NewLine + (info.Body ?? string.Empty);
        }

        private void OnAfterSelect(object sender, TreeViewEventArgs e)
        {
            if (updatingSelection)
            {
                return;
            }
            updatingSelection = true;
            try
            {
                NotificationInfo info = null;
                if (e.Node != null)
                {
                    notifications.TryGetValue(e.Node.Name ?? string.Empty, out info);
                }
                ShowMessage(info);
                NotificationSelected?.Invoke(info?.MessageId);
                if (info != null && !info.IsRead)
                {
                    info.IsRead = true;
                    ApplyNode(e.Node, info);
                    NotificationRead?.Invoke(info.MessageId);
                }
            }
            finally
            {
                updatingSelection = false;
            }
        }
    }
}
