using System.Windows;
using System.Windows.Controls;

namespace Screens
{
    // The layout grid; the bare name is also the namespace Grid.
    using Grid = System.Windows.Controls.Grid;

    /// <summary>
    /// The parts BrowserScreenWPF.xaml declares, built in code as that file lays them out (the markup is not
    /// compiled here): a borderless 800 x 600 window centred on the screen, a one-pixel border round a dock panel
    /// with the caption row on top (the caption text at the left, the close button at the right) and the browser
    /// filling the rest. The markup's close button is a WPFControls.AdvancedButton, which is not in the build: a
    /// plain WPF button stands in its place with the same click handler.
    /// </summary>
    public partial class BrowserScreenWPF
    {
        private TextBlock captionLabel;
        private Microsoft.Web.WebView2.Wpf.WebView2 browser;

        private void InitializeComponent()
        {
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Width = 800;
            Height = 600;

            Border border = new Border { BorderThickness = new Thickness(1) };
            DockPanel dockPanel = new DockPanel();

            Grid captionRow = new Grid();
            DockPanel.SetDock(captionRow, Dock.Top);
            captionLabel = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(8, 0, 0, 0) };
            captionRow.Children.Add(captionLabel);
            Button closeButton = new Button { HorizontalAlignment = HorizontalAlignment.Right };
            closeButton.Click += btCloseClicked;
            captionRow.Children.Add(closeButton);
            dockPanel.Children.Add(captionRow);

            browser = new Microsoft.Web.WebView2.Wpf.WebView2();
            dockPanel.Children.Add(browser);

            border.Child = dockPanel;
            Content = border;
        }
    }
}
