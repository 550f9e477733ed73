using System.Windows;
using System.Windows.Controls;

namespace OrderEntry2
{
    // The layout grid; the bare name is also the namespace Grid.
    using Grid = System.Windows.Controls.Grid;

    /// <summary>
    /// The parts AccountDetailsWidgetDragWindow.xaml declares, built in code as that file lays
    /// them out (the markup is not compiled here): a grid of two columns, the icon in the first,
    /// the description label in the second, and a one-pixel frame over both.
    /// </summary>
    public partial class AccountDetailsDragWindow
    {
        private Label descriptionLabel;
        private Image iconImage;
        private Border frameBorder;

        private void InitializeComponent()
        {
            Grid grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            descriptionLabel = new Label { VerticalContentAlignment = VerticalAlignment.Center };
            Grid.SetColumn(descriptionLabel, 1);
            grid.Children.Add(descriptionLabel);

            iconImage = new Image { Stretch = System.Windows.Media.Stretch.None };
            Grid.SetColumn(iconImage, 0);
            grid.Children.Add(iconImage);

            frameBorder = new Border { BorderThickness = new Thickness(1) };
            Grid.SetColumnSpan(frameBorder, 2);
            grid.Children.Add(frameBorder);

            Content = grid;
        }
    }
}
