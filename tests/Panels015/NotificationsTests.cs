using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using App.Runtime;
using Charting;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using ExchangeControls;
using Xunit;

namespace Tests.Panels015
{
    public class NotificationsTests
    {
        public NotificationsTests()
        {
            ThemeManager.Colors = new BitmapLoader(Localization2.GetBitmap);
            ThemeManager.CursorSource = new CursorLoader(App.Rendering.CursorResources.LoadCursorResource);
            ThemeManager.Buttons = new IconLoader(Localization2.GetIcon);
            ThemeManager.Lookup = new StringLoader(Localization2.Translate);
            ThemeManager.Grids = new CultureProvider(Localization2.GetCulture);
            AdvancedForm.myDesignMode = false;
        }

        /// <summary>
        /// The notifications list files each message under its product's button (general messages under their own),
        /// the button's badge counts the product's unread messages, the selected product's messages are its cards
        /// (newest on top); opening an unread card reports it selected and read and the badge goes down, and a message
        /// the server reports read leaves the count too.
        /// </summary>
        [Fact]
        public void MessagesAreCardsUnderTheirProductsAndOpeningOneReadsIt()
        {
            var product = new EntitlementSubscriptions.ProductEntitlement(new App.Alerts.InstrumentDetailsMessage { Number = 7, Symbol = "Futures" });
            using (var control = new NotificationsControl { Size = new System.Drawing.Size(850, 600) })
            {
                var selected = new List<string>();
                var read = new List<string>();
                control.NotificationSelected += selected.Add;
                control.NotificationRead += read.Add;
                Assert.True(control.HasNoProducts);

                control.UpdateNotification(Info("1", "Margin", new DateTime(2026, 12, 1, 9, 0, 0), product), false);
                control.UpdateNotification(Info("2", "Expiry", new DateTime(2026, 12, 2, 9, 0, 0), product), false);
                control.UpdateNotification(Info("3", "Welcome", new DateTime(2026, 12, 1, 8, 0, 0), null), false);
                control.EnsureProductSelected();
                control.PerformLayout();

                CountedButton[] buttons = Find<CountedButton>(control).ToArray();
                Assert.Equal(2, buttons.Length);
                Assert.Equal(2, buttons[0].BadgeCount);
                Assert.True(buttons[0].IsSelected);
                NotificationCard[] cards = Find<NotificationCard>(control).ToArray();
                Assert.Equal(new[] { "Expiry", "Margin" }, cards.OrderBy(c => c.Top).Select(c => c.Caption));

                cards.Single(c => c.Caption == "Margin").SimulateClick();
                Assert.Equal(new[] { "1" }, selected);
                Assert.Equal(new[] { "1" }, read);
                Assert.Equal(1, buttons[0].BadgeCount);
                Assert.False(cards.Single(c => c.Caption == "Margin").IsUnread);

                control.MarkAsRead("2");
                Assert.Equal(0, buttons[0].BadgeCount);
                Assert.Equal(1, buttons[1].BadgeCount);
            }
        }

        private static NotificationInfo Info(string id, string title, DateTime time, EntitlementSubscriptions.ProductEntitlement product)
        {
            return new NotificationInfo(new OrderTypes.IpoEntry { MessageId = id, IsUnread = true, Title = title, Body = title + " text", Time = time, ProductId = product?.ProductId }, product);
        }

        private static IEnumerable<T> Find<T>(Control parent) where T : Control
        {
            foreach (Control child in parent.Controls)
            {
                if (child is T found)
                    yield return found;
                foreach (T inner in Find<T>(child))
                    yield return inner;
            }
        }
    }
}
