using System;
using System.Drawing;
using System.Windows.Forms;

namespace App.Alerts
{
    public partial class AlertsManagerScreen
    {
        /// <summary>
        /// Opens the alerts manager docked beside the sidebar, as the sidebar's other sliding panels
        /// open (one instance): at the bounds' top-left, as high as the bounds, owned by the form;
        /// closeCallback runs when it closes (the sidebar unchecks its button). A call while it is
        /// open closes it, as Show does, and so does unchecking the button.
        /// </summary>
        public static void ShowDocked(Action closeCallback, OrderEntry2.StyledButtonBase button, Rectangle bounds, Form owner)
        {
            Show(bounds.Location, owner);
            if (instance == null)
            {
                closeCallback?.Invoke();
                return;
            }
            instance.Height = bounds.Height;
            // The sidebar button is a toggle: unchecked by a second click, it closes the manager. A press on it that
            // closed the manager by taking the focus leaves its click to nothing, as the sliding panels do.
            AlertsManagerScreen shown = instance;
            EventHandler toggled = (sender, e) => { if (!button.Checked) shown.Close(); };
            button.CheckedStateChanged += toggled;
            instance.FormClosed += (sender, e) =>
            {
                button.CheckedStateChanged -= toggled;
                button.SuppressClick = Control.MouseButtons == MouseButtons.Left && button.ClientRectangle.Contains(button.PointToClient(Control.MousePosition));
                closeCallback?.Invoke();
            };
        }
    }
}
