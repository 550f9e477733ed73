/*
 * Shows a web page in one modal WPF window that hosts a WebView2 browser and has a caption.
 * ShowBrowserAsync creates the window, keeps it in a static field and awaits a completion source.
 * The window's Closed handler clears that field and then completes the source. The Loaded handler
 * starts the browser core and navigates only if the window is still the current instance. The
 * left-button press, move and release handlers share drag state and move the window by the
 * pointer's screen-space delta.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.screen;
using Browsing;
using Core2;
using Dispatching;
using Resources;
using WPFControls;
using WpfThemes;
// The window is told of theme changes through ThemeChanged, as every theme listener.
using ITerminalThemeAware = Drawing.IThemeListener;

namespace Screens
{
    /// <summary>
    /// Interaction logic for BrowserScreenWPF.xaml
    /// </summary>
    public partial class BrowserScreenWPF : Window, ITerminalThemeAware, IDisposable
    {
        /// <summary>
        /// The one open browser window, or null when none; set by ShowBrowserAsync and cleared by
        /// the Closed handler.
        /// </summary>
        private static BrowserScreenWPF instance;
        /// <summary>
        /// Completed with true when the current window closes; a new one is created for each new
        /// window.
        /// </summary>
        private static TaskCompletionSource<bool> closeCompletion;
        private bool isDragging;
        /// <summary>
        /// Last pointer position in screen coordinates; client coordinates would shift as the
        /// window itself moves.
        /// </summary>
        private Point dragAnchorPoint;
        private bool disposed;

        public BrowserScreenWPF()
        {
            this.InitializeComponent();
            ThemeChanged();

            // Attached here and detached again in OnClosed.
            this.browser.CoreWebView2InitializationCompleted += BrowserEvents.WebView_CoreWebView2InitializationCompleted;
        }

        /// <summary>
        /// Show web page as pop up window.
        /// </summary>
        /// <param name="url"></param>
        /// <param name="caption"></param>
        /// <returns></returns>
        public async static Task ShowBrowserAsync(string url, string caption)
        {
            // In multi-monitor mode the same call with the same arguments goes to
            // InvokeInMainThread, and this call returns without waiting for any window to close.
            if (UiDispatch.CurrentContextProvider() != null && UiDispatch.CurrentContextProvider().IsInMultiMonitorMode())
            {
                UiDispatch.CurrentContextProvider().InvokeInMainThread(new Func<string, string, Task>(ShowBrowserAsync), url, caption);
                return;
            }

            // A request while a window is open only focuses it; the new url and caption are
            // ignored.
            if (instance != null)
            {
                instance.Focus();
                return;
            }

            instance = new BrowserScreenWPF();
            closeCompletion = new TaskCompletionSource<bool>();
            instance.captionLabel.Text = caption;
            // instance is cleared first, so a later call creates a fresh window instead of
            // focusing the closed one.
            instance.Closed += new EventHandler((sender, e) => { instance = null; closeCompletion.SetResult(true); });
            instance.Loaded += async (sender, e) =>
            {
                var window = (BrowserScreenWPF)sender;
                if (window.browser.CoreWebView2 == null)
                {
                    // Passing null starts the control with the default WebView2 environment; the
                    // window can be closed while this await is pending.
                    await window.browser.EnsureCoreWebView2Async(null);
                }

                // If the window closed during initialization, instance is null or another window,
                // so navigation is skipped.
                if (instance != window)
                {
                    return;
                }

                window.browser.CoreWebView2.Navigate(url);
            };
            // ShowDialog blocks until the window closes, so the completion task has normally
            // finished by the time it is awaited.
            instance.ShowDialog();
            await closeCompletion.Task;
        }

        public void ThemeChanged()
        {
            Theme themeManager = AppContext2.Instance.ThemeColors;
            // Each call adds another dictionary and keeps the earlier ones; WPF searches merged
            // dictionaries from the last one added, so the newest theme's colors win.
            this.Resources.MergedDictionaries.Add(ThemeResources.GetCollectionColorFromTheme(themeManager));
        }

        private void btCloseClicked(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // A drag starts wherever a left press reaches the window, and capturing the mouse
            // keeps move and release events arriving when the pointer leaves the window.
            dragAnchorPoint = this.PointToScreen(e.GetPosition(this));
            isDragging = true;
            this.CaptureMouse();
            e.Handled = true;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (isDragging == true)
            {
                var nextDragPoint = this.PointToScreen(e.GetPosition(this));
                // Example: with the anchor at (500, 300) and the pointer now at (510, 295), the
                // window moves 10 right and 5 up, and (510, 295) becomes the anchor for the next
                // move.
                this.Left = this.Left + nextDragPoint.X - dragAnchorPoint.X;
                this.Top = this.Top + nextDragPoint.Y - dragAnchorPoint.Y;
                dragAnchorPoint = nextDragPoint;
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (isDragging == true)
            {
                this.ReleaseMouseCapture();
                isDragging = false;
                e.Handled = true;
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            if(this.browser != null)
            {
                this.browser.CoreWebView2InitializationCompleted -= BrowserEvents.WebView_CoreWebView2InitializationCompleted;
            }
            base.OnClosed(e);           
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                disposed = true;
            }
        }        
        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
    }
}
