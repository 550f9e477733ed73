using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Screens
{
    // The layout grid; the bare name is also the namespace Grid.
    using Grid = System.Windows.Controls.Grid;

    /// <summary>
    /// The parts AdvancedMessageBoxWPF.xaml declares, built in code as that file lays them out (the markup is not
    /// compiled here): a borderless window sized to its content, centred on the screen and out of the task bar, a
    /// one-pixel border round three rows - the caption (its text, a close button "X" at the right), the message
    /// (the 32 px icon at its left) and the OK button at the bottom right (the default button). The markup's
    /// WPFControls.AdvancedButton / AdvancedLabel are not in the build: plain WPF buttons and a text block stand in
    /// their place with the same handlers.
    /// </summary>
    public partial class AdvancedMessageBoxWpf
    {
        private TextBlock captionBlock;
        private Image iconImage;
        private TextBlock messageLabel;
        private Button okButton;

        private void InitializeComponent()
        {
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            ShowInTaskbar = false;
            Loaded += MessageLoaded;

            Border border = new Border { BorderThickness = new Thickness(1) };
            Grid grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            DockPanel captionRow = new DockPanel { Margin = new Thickness(8, 4, 4, 4) };
            Button closeButton = new Button { Content = "X" };
            closeButton.Click += OkButtonClicked;
            DockPanel.SetDock(closeButton, Dock.Right);
            captionRow.Children.Add(closeButton);
            captionBlock = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
            captionRow.Children.Add(captionBlock);
            Grid.SetRow(captionRow, 0);
            grid.Children.Add(captionRow);

            DockPanel messageRow = new DockPanel { Margin = new Thickness(8) };
            iconImage = new Image { Width = 32, Height = 32, VerticalAlignment = VerticalAlignment.Top, Margin = new Thickness(0, 0, 8, 0) };
            DockPanel.SetDock(iconImage, Dock.Left);
            messageRow.Children.Add(iconImage);
            messageLabel = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
            messageRow.Children.Add(messageLabel);
            Grid.SetRow(messageRow, 1);
            grid.Children.Add(messageRow);

            okButton = new Button { HorizontalAlignment = HorizontalAlignment.Right, MinWidth = 75, Margin = new Thickness(8), IsDefault = true };
            okButton.Click += OkButtonClicked;
            Grid.SetRow(okButton, 2);
            grid.Children.Add(okButton);

            border.Child = grid;
            Content = border;
        }
    }
}
