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
    /// The notifications side panel's content. At the left, the user's messages: a product button per
    /// product they are about (CountedButton, general messages under their own button; the badge counts
    /// the unread ones) and the selected product's messages as cards (NotificationCard, newest on top).
    /// At the right, the selected message's title, time and text. Selecting a card reports it
    /// (NotificationSelected, its id; null when the card is unselected) and, if it was unread, marks it
    /// read and reports that (NotificationRead) so the panel can tell the server.
    /// </summary>
    public class NotificationsControl : UserControl
    {
        private const int ListWidth = 335;

        private const int CardHeight = 86;

        private readonly Panel listPanel;

        private readonly FlowLayoutPanel productStrip;

        private readonly Panel cardsPanel;

        private readonly TextBox messageView;

        private readonly Dictionary<string, NotificationInfo> notifications = new Dictionary<string, NotificationInfo>();

        private readonly Dictionary<string, CountedButton> productButtons = new Dictionary<string, CountedButton>();

        private readonly Dictionary<string, NotificationCard> cards = new Dictionary<string, NotificationCard>();

        private string selectedGroup;

        private string generalGroupText = string.Empty;

        private bool rebuilding;

        public NotificationsControl()
        {
            productStrip = new FlowLayoutPanel
            {
                Dock = DockStyle.Top,
                AutoSize = true,
                WrapContents = true,
                Padding = new Padding(6, 6, 6, 2)
            };
            cardsPanel = new Panel { Dock = DockStyle.Fill, AutoScroll = true };
            listPanel = new Panel { Dock = DockStyle.Left, Width = ListWidth };
            listPanel.Controls.Add(cardsPanel);
            listPanel.Controls.Add(productStrip);
            messageView = new TextBox
            {
                Dock = DockStyle.Fill,
                Multiline = true,
                ReadOnly = true,
                ScrollBars = ScrollBars.Vertical,
                BorderStyle = BorderStyle.None
            };
            Controls.Add(messageView);
            Controls.Add(listPanel);
            ThemeChanged();
            Localize();
        }

        /// <summary>A message was selected (its id) or the selection cleared (null).</summary>
        public event Action<string> NotificationSelected;

        /// <summary>An unread message was opened here (its id): it is to be marked read on the server.</summary>
        public event Action<string> NotificationRead;

        /// <summary>The list holds no product, so no message.</summary>
        public bool HasNoProducts => productButtons.Count == 0;

        /// <summary>Drops every message and product.</summary>
        public void Clear2()
        {
            notifications.Clear();
            selectedGroup = null;
            foreach (CountedButton button in productButtons.Values)
            {
                button.Dispose();
            }
            productButtons.Clear();
            ClearCards();
            messageView.Text = string.Empty;
        }

        /// <summary>
        /// Adds the message, or updates it when the list has it already (same id). A new arrival
        /// (isNew) selects its product when none is.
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
            if (!productButtons.ContainsKey(info.GroupKey))
            {
                AddProduct(info);
            }
            UpdateBadge(info.GroupKey);
            if (old != null && old.GroupKey != info.GroupKey)
            {
                UpdateBadge(old.GroupKey);
            }
            if (isNew && selectedGroup == null)
            {
                SelectProduct(info.GroupKey);
            }
            else if (info.GroupKey == selectedGroup || (old != null && old.GroupKey == selectedGroup))
            {
                ShowCards();
            }
        }

        /// <summary>When no product is selected, the first one is.</summary>
        public void EnsureProductSelected()
        {
            if (selectedGroup != null || productStrip.Controls.Count == 0)
            {
                return;
            }
            SelectProduct(productButtons.First(p => p.Value == productStrip.Controls[0]).Key);
        }

        /// <summary>The server reports the message read: shown as read.</summary>
        public void MarkAsRead(string messageId)
        {
            if (messageId == null || !notifications.TryGetValue(messageId, out NotificationInfo info))
            {
                return;
            }
            info.IsRead = true;
            if (cards.TryGetValue(messageId, out NotificationCard card))
            {
                card.IsUnread = false;
            }
            UpdateBadge(info.GroupKey);
        }

        public void ThemeChanged()
        {
            var colors = AppContext2.Instance.ThemeColors.Colors;
            BackColor = listPanel.BackColor = productStrip.BackColor = cardsPanel.BackColor = messageView.BackColor = colors.AlertsManagerPanel_BackColor;
            ForeColor = messageView.ForeColor = colors.AdvancedTabStrip_ForeColor;
            Font = messageView.Font = App.Runtime.ThemeManager.Instance.ThemeState.DefaultFont;
            foreach (CountedButton button in productButtons.Values)
            {
                button.ThemeChanged();
            }
            foreach (NotificationCard card in cards.Values)
            {
                card.ThemeChanged();
                card.BackColor = UnreadColor;
            }
        }

        public void Localize()
        {
            generalGroupText = Charting.Localization2.Translate("panel.Notifications");
            foreach (NotificationCard card in cards.Values)
            {
                card.Localize();
            }
        }

        private static Color UnreadColor => AppContext2.Instance.ThemeColors.Colors.NotificationCard_DateTimeUnreaded_ForegroundColor;

        private void AddProduct(NotificationInfo info)
        {
            string text = string.IsNullOrEmpty(info.GroupTitle) ? generalGroupText : info.GroupTitle;
            CountedButton button = new CountedButton(new ProductInfo(info.Product?.ProductId ?? 0, text, UnreadColor)) { Margin = new Padding(0, 0, 6, 4) };
            string key = info.GroupKey;
            button.Click += (s, e) => SelectProduct(key);
            productButtons[key] = button;
            productStrip.Controls.Add(button);
        }

        private void UpdateBadge(string groupKey)
        {
            if (productButtons.TryGetValue(groupKey, out CountedButton button))
            {
                button.BadgeCount = notifications.Values.Count(n => n.GroupKey == groupKey && !n.IsRead);
            }
        }

        private void SelectProduct(string groupKey)
        {
            if (groupKey == selectedGroup)
            {
                return;
            }
            selectedGroup = groupKey;
            foreach (KeyValuePair<string, CountedButton> product in productButtons)
            {
                product.Value.IsSelected = product.Key == groupKey;
            }
            ShowCards();
        }

        /// <summary>
        /// Lays out the selected product's cards, newest on top (a docked card stacks over the ones
        /// added before it); the selected message stays selected.
        /// </summary>
        private void ShowCards()
        {
            string selectedId = cards.Values.FirstOrDefault(c => c.IsSelected)?.Tag as string;
            rebuilding = true;
            try
            {
                cardsPanel.SuspendLayout();
                ClearCards();
                foreach (NotificationInfo info in notifications.Values.Where(n => n.GroupKey == selectedGroup).OrderBy(n => n.Time))
                {
                    NotificationCard card = new NotificationCard
                    {
                        Dock = DockStyle.Top,
                        Height = CardHeight,
                        Caption = info.Title,
                        Text = info.Body,
                        Timestamp = info.Time,
                        IsUnread = !info.IsRead,
                        Tag = info.MessageId
                    };
                    card.SelectionChanged += OnCardSelectionChanged;
                    cardsPanel.Controls.Add(card);
                    card.BackColor = UnreadColor;
                    cards[info.MessageId] = card;
                    if (info.MessageId == selectedId)
                    {
                        card.IsSelected = true;
                    }
                }
                cardsPanel.ResumeLayout();
            }
            finally
            {
                rebuilding = false;
            }
        }

        private void ClearCards()
        {
            foreach (NotificationCard card in cards.Values)
            {
                card.SelectionChanged -= OnCardSelectionChanged;
                card.Dispose();
            }
            cards.Clear();
            cardsPanel.Controls.Clear();
        }

        private void ShowMessage(NotificationInfo info)
        {
            messageView.Text = info == null
                ? string.Empty
                : (info.Title ?? string.Empty) + Environment.NewLine + (info.Time == DateTime.MinValue ? string.Empty : info.Time.ToString("g")) + Environment.NewLine + Environment.NewLine + (info.Body ?? string.Empty);
        }

        private void OnCardSelectionChanged(object sender, EventArgs e)
        {
            if (rebuilding)
            {
                return;
            }
            NotificationInfo info = null;
            if (sender is NotificationCard card)
            {
                notifications.TryGetValue((string)card.Tag, out info);
            }
            ShowMessage(info);
            NotificationSelected?.Invoke(info?.MessageId);
            if (info != null && !info.IsRead)
            {
                MarkAsRead(info.MessageId);
                NotificationRead?.Invoke(info.MessageId);
            }
        }
    }
}
