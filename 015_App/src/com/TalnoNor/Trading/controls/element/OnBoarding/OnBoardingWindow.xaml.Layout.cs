using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace com.TalnoNor.Trading.controls.element.OnBoarding
{
    using Grid = System.Windows.Controls.Grid;

    /// <summary>
    /// The tour window's layout as OnBoardingWindow.xaml gives it (the XAML is not compiled here): the title row
    /// with the page navigation and a close button, and the picture canvas with the page's close and start
    /// buttons; and the sizes the window lays the pages out by.
    /// </summary>
    partial class OnBoardingWindow
    {
        // The design size of the tour's pictures: the texts' coordinates are given in it (its ratio,
        // 1429 / 864 = 1.65393518..., is the one UpdatePictureCanvas compares the canvas with).
        private const double MAXWIDTH = 1429;
        private const double MAXHEIGHT = 864;

        // The text weight (OpenType: 400 = regular), the navigation's text size and the start button's size
        // and text size at scale 1 (the XAML bounds the button to 90..150 px wide); plain values, the XAML does
        // not give them.
        private const int FONT_WEIGHT = 400;
        private const double BUTTONS_FONT_SIZE = 12;
        private const double START_BUTTON_WIDTH = 120;
        private const double START_BUTTON_HEIGHT = 32;
        private const double START_BUTTON_FONT_SIZE = 14;

        // The element OnBoardingWindow.xaml names PagingControl.
        private PageNavigationControl PagingControl;

        private void InitializeComponent()
        {
            Title = "Onboarding Window";
            MinHeight = 1200;
            MinWidth = 676;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            WindowStyle = WindowStyle.None;

            Grid rows = new Grid();
            rows.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            rows.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            Grid titleRow = new Grid();
            Grid.SetRow(titleRow, 0);
            titleRow.Children.Add(new Border { BorderThickness = new Thickness(0, 0, 0, 1) });
            PagingControl = new PageNavigationControl
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Left,
                Margin = new Thickness(5, 0, 0, 0)
            };
            titleRow.Children.Add(PagingControl);
            Button titleCloseButton = new Button { Content = "\u2715", VerticalAlignment = VerticalAlignment.Top, HorizontalAlignment = HorizontalAlignment.Right, BorderThickness = new Thickness(0) };
            titleCloseButton.SetBinding(BackgroundProperty, new Binding("OnBoardingBackDefaultBrush") { Mode = BindingMode.OneWay });
            titleCloseButton.Click += CloseButton_Click;
            titleRow.Children.Add(titleCloseButton);
            rows.Children.Add(titleRow);

            PictureCanvas = new Canvas();
            Grid.SetRow(PictureCanvas, 1);
            CloseButton = new Button
            {
                Width = 25,
                Height = 25,
                BorderThickness = new Thickness(1),
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Top,
                Margin = new Thickness(0, 51, 0, 0),
                Content = "\u2715"
            };
            CloseButton.SetBinding(BorderBrushProperty, new Binding("OnBoardingCloseButtonBackHoverBrush") { Mode = BindingMode.OneWay });
            CloseButton.SetBinding(ForegroundProperty, new Binding("OnBoardingButtonTextDefaultBrush") { Mode = BindingMode.OneWay });
            CloseButton.SetBinding(BackgroundProperty, new Binding("OnBoardingCloseButtonBackHoverBrush") { Mode = BindingMode.OneWay });
            CloseButton.Click += CloseButton_Click;
            PictureCanvas.Children.Add(CloseButton);

            StartButton = new Button
            {
                Visibility = Visibility.Hidden,
                Margin = new Thickness(0, 0, 0, 5),
                BorderThickness = new Thickness(0),
                MinWidth = 90,
                MaxWidth = 150
            };
            StartButton.SetBinding(ContentProperty, new Binding("StartButtonText") { Mode = BindingMode.OneWay });
            StartButton.SetBinding(BackgroundProperty, new Binding("OnBoardingStartButtonHovertBrush") { Mode = BindingMode.OneWay });
            StartButton.SetBinding(BorderBrushProperty, new Binding("OnBoardingStartButtonHovertBrush") { Mode = BindingMode.OneWay });
            StartButton.SetBinding(FontSizeProperty, new Binding("StartButtonfontSize") { Mode = BindingMode.OneWay });
            Canvas.SetLeft(StartButton, 22);
            Canvas.SetTop(StartButton, 588);
            StartButton.Click += StartButton_Click;
            PictureCanvas.Children.Add(StartButton);
            rows.Children.Add(PictureCanvas);

            Content = rows;
        }
    }
}
