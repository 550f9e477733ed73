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
        /// open closes it, as Show does.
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
            instance.FormClosed += (sender, e) => closeCallback?.Invoke();
        }
    }
}
