using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace com.TalnoNor.Trading.controls.screen
{
    // The layout grid; the bare name is also the namespace Grid.
    using Grid = System.Windows.Controls.Grid;

    /// <summary>
    /// The parts BrokerInfoScreenWPF.xaml declares, built in code as that file lays them out (the markup is not
    /// compiled here): a borderless window sized to its content and centred on the screen, a border round the
    /// caption row (its text, a close button at the right), the logo and the column of the broker's lines. The
    /// markup's WPFControls.AdvancedButton is not in the build: a plain WPF button stands in its place with the
    /// same handler.
    /// </summary>
    public partial class BrokerInfoScreenWPF
    {
        private TextBlock Caption;
        private Image LogoImage;
        private StackPanel LabelsPanel;

        private void InitializeComponent()
        {
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            DockPanel dock = new DockPanel();
            Grid captionRow = new Grid();
            Caption = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(8, 0, 0, 0) };
            captionRow.Children.Add(Caption);
            Button closeButton = new Button { Content = "X", HorizontalAlignment = HorizontalAlignment.Right };
            closeButton.Click += AdvancedButton_Click;
            captionRow.Children.Add(closeButton);
            DockPanel.SetDock(captionRow, Dock.Top);
            dock.Children.Add(captionRow);
            LogoImage = new Image { Stretch = Stretch.None };
            DockPanel.SetDock(LogoImage, Dock.Top);
            dock.Children.Add(LogoImage);
            LabelsPanel = new StackPanel { Orientation = Orientation.Vertical };
            dock.Children.Add(LabelsPanel);

            Content = new Border { BorderThickness = new Thickness(1), Child = dock };
        }
    }
}
