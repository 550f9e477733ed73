using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using App.Shared;
using ClientApi.Parameters;
using AdvancedComboBox = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox;

namespace Interop
{
    /// <summary>
    /// The user's mouse on the program's controls for the client API. The input goes to the
    /// control itself, through the handlers Windows Forms calls for real mouse input (mouse down,
    /// up, click, double click, wheel), on the thread that owns the control, so it needs neither
    /// the system's input queue nor the window to be in front.
    /// </summary>
    internal static class InputSimulator
    {
        internal enum MouseButton
        {
            Left,
            Right,
            Middle
        }

        private static readonly MethodInfo onMouseDown = Handler("OnMouseDown", typeof(MouseEventArgs));
        private static readonly MethodInfo onMouseUp = Handler("OnMouseUp", typeof(MouseEventArgs));
        private static readonly MethodInfo onMouseClick = Handler("OnMouseClick", typeof(MouseEventArgs));
        private static readonly MethodInfo onMouseDoubleClick = Handler("OnMouseDoubleClick", typeof(MouseEventArgs));
        private static readonly MethodInfo onMouseWheel = Handler("OnMouseWheel", typeof(MouseEventArgs));
        private static readonly MethodInfo onClick = Handler("OnClick", typeof(EventArgs));
        private static readonly MethodInfo onDoubleClick = Handler("OnDoubleClick", typeof(EventArgs));

        private static MethodInfo Handler(string name, Type argument)
        {
            return typeof(Control).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { argument }, null);
        }

        /// <summary>
        /// The controls among these and everything in them that are T; with onlyVisible a hidden
        /// control is left out together with everything in it.
        /// </summary>
        internal static List<IIdentifiedItem> aan<T>(List<Control> controls, bool onlyVisible) where T : IIdentifiedItem
        {
            var result = new List<IIdentifiedItem>();
            foreach (Control control in controls)
            {
                if (onlyVisible && !control.Visible)
                    continue;
                if (control is T)
                    result.Add(control as IIdentifiedItem);
                var children = new List<Control>();
                foreach (Control child in control.Controls)
                    children.Add(child);
                result.AddRange(aan<T>(children, onlyVisible));
            }
            return result;
        }

        /// <summary>
        /// Clicks the control numberOfClick times at the point (its centre when none is given), as
        /// the user's mouse would: the control takes the focus, a right click opens its context
        /// menu.
        /// </summary>
        internal static void aai(Control control, Point? point, MouseButton mouseButton, int numberOfClick)
        {
            JsonHelper.tm(control, delegate
            {
                Point p = point ?? new Point(control.ClientSize.Width / 2, control.ClientSize.Height / 2);
                MouseButtons button = mouseButton == MouseButton.Right ? MouseButtons.Right : mouseButton == MouseButton.Middle ? MouseButtons.Middle : MouseButtons.Left;
                if (control.CanFocus)
                    control.Focus();
                for (int i = 1; i <= Math.Max(1, numberOfClick); i++)
                {
                    var args = new MouseEventArgs(button, i, p.X, p.Y, 0);
                    onMouseDown.Invoke(control, new object[] { args });
                    onMouseUp.Invoke(control, new object[] { args });
                    if (i == 2)
                    {
                        onDoubleClick.Invoke(control, new object[] { EventArgs.Empty });
                        onMouseDoubleClick.Invoke(control, new object[] { args });
                    }
                    else
                    {
                        onClick.Invoke(control, new object[] { EventArgs.Empty });
                        onMouseClick.Invoke(control, new object[] { args });
                    }
                }
                if (button == MouseButtons.Right && control.ContextMenuStrip != null)
                    control.ContextMenuStrip.Show(control, p);
            });
        }

        /// <summary>
        /// Clicks a WPF element: a button is pressed, any other element gets a left button down and
        /// up.
        /// </summary>
        internal static void aaj(System.Windows.FrameworkElement element)
        {
            element.Dispatcher.Invoke(() =>
            {
                if (element is System.Windows.Controls.Primitives.ButtonBase)
                {
                    element.RaiseEvent(new System.Windows.RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent, element));
                    return;
                }
                element.RaiseEvent(new System.Windows.Input.MouseButtonEventArgs(System.Windows.Input.Mouse.PrimaryDevice, Environment.TickCount, System.Windows.Input.MouseButton.Left)
                {
                    RoutedEvent = System.Windows.UIElement.MouseLeftButtonDownEvent,
                    Source = element
                });
                element.RaiseEvent(new System.Windows.Input.MouseButtonEventArgs(System.Windows.Input.Mouse.PrimaryDevice, Environment.TickCount, System.Windows.Input.MouseButton.Left)
                {
                    RoutedEvent = System.Windows.UIElement.MouseLeftButtonUpEvent,
                    Source = element
                });
            });
        }

        /// <summary>
        /// Turns the mouse wheel by delta over the window of the handle (120 a notch, positive
        /// away from the user).
        /// </summary>
        internal static void aal(IntPtr handle, int delta)
        {
            Control control = Control.FromHandle(handle);
            if (control == null)
                return;
            JsonHelper.tm(control, delegate
            {
                var args = new MouseEventArgs(MouseButtons.None, 0, control.ClientSize.Width / 2, control.ClientSize.Height / 2, delta);
                onMouseWheel.Invoke(control, new object[] { args });
            });
        }

        /// <summary>
        /// Chooses a dated item of a time-in-force list (good till date) with the date: the order
        /// entry the list belongs to takes the date as its expiry, as when the user picks it, and
        /// the item is selected.
        /// </summary>
        internal static void aap(AdvancedComboBox combobox, object item, DateTime date)
        {
            JsonHelper.tm(combobox, delegate
            {
                Control parent = combobox.Parent;
                while (parent != null && !(parent is global::OrderEntry.AdvancedOrderEntry))
                    parent = parent.Parent;
                if (parent is global::OrderEntry.AdvancedOrderEntry orderEntry)
                    orderEntry.ExpireTime = date;
                combobox.SelectedItem = item;
            });
        }
    }
}
