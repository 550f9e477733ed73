/*
 * Runs a modal, paged onboarding tour over the WinForms main form and keeps the two windows in
 * step for position, size and window state. ShowWindow loads the page list into Items. The back,
 * next and start buttons move the shared _current index and then call UpdatePictureCanvas. That
 * call rebuilds PictureCanvas: it draws a themed bitmap with localized text placed from each
 * item's coordinates, or, for the last page, an animated control with a caption. Canvas size
 * drives every scale factor, so resize and first render trigger a redraw.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.ComponentModel;
using System.Linq;
using System.IO;
using Core2;
using OnBoardingModel;
using Resources;
using Screens;
using TextAlignment = System.Windows.TextAlignment;

namespace com.TalnoNor.Trading.controls.element.OnBoarding
{
    using Grid = System.Windows.Controls.Grid;

    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public partial class OnBoardingWindow : Window, ILocalizable, INotifyPropertyChanged
    {
        /// <summary>
        /// Persisted settings for this window: the getter builds a new list each time, holding one
        /// PropertyItem for IsShown.
        /// </summary>
        public static ArrayList Properties
        {
            get
            {
                return new ArrayList
			    {
				    new PropertyItem(OnBoardingIsShownProperty, IsShown, 4, "property.hidden")
			    };
            }
            set
            {
                // A null or empty list is ignored, and only the first entry is read; a non-bool
                // Value leaves IsShown unchanged.
                if (value == null || value.Count == 0)
                    return;
                bool dummyBool;

                Object prop = ((PropertyItem)value[0]).Value;
                if (prop is bool)
                {
                    dummyBool = (bool)prop;
                    IsShown = dummyBool;
                }
            }
        }

        public string StartButtonText
        {
            get { return _startButtonText; }
            set
            {
                _startButtonText = value;
                OnPropertyChanged(nameof(StartButtonText));
            }
        }

        public double ControlsFontSize
        {
            get { return _controlsFontSize; }
            set
            {
                _controlsFontSize = value;
                OnPropertyChanged(nameof(ControlsFontSize));
            }
        }

        public Brush OnBoardingButtonTextDefaultBrush
        {
            get { return _onBoardingButtonTextDefaultBrush; }
            set
            {
                _onBoardingButtonTextDefaultBrush = value;
                OnPropertyChanged(nameof(OnBoardingButtonTextDefaultBrush));
            }
        }

        public Brush OnBoardingBackDefaultBrush
        {
            get { return _onBoardingBackDefaultBrush; }
            set
            {
                _onBoardingBackDefaultBrush = value;
                OnPropertyChanged(nameof(OnBoardingBackDefaultBrush));
            }
        }
        public Brush OnBoardingButtonBackHoverBrush
        {
            get { return _onBoardingButtonBackHoverBrush; }
            set
            {
                _onBoardingButtonBackHoverBrush = value;
                OnPropertyChanged(nameof(OnBoardingButtonBackHoverBrush));
            }
        }

        public Brush OnBoardingStartButtonHovertBrush
        {
            get { return _onBoardingStartButtonHovertBrush; }
            set
            {
                _onBoardingStartButtonHovertBrush = value;
                OnPropertyChanged(nameof(OnBoardingStartButtonHovertBrush));
            }
        }

        public Brush OnBoardingCloseButtonBackHoverBrush
        {
            get { return _onBoardingCloseButtonBackHoverBrush; }
            set
            {
                _onBoardingCloseButtonBackHoverBrush = value;
                OnPropertyChanged(nameof(OnBoardingCloseButtonBackHoverBrush));
            }
        }

        public List<OnBoardingItem> Items
        {
            get { return _items; }
            // Replacing the list resets the pager to page 0 of the new count, but it does not
            // redraw the canvas or reset _current.
            set
            {
                _items = value;
                PagingControl.SetPageNumber(0, _items.Count);
            }
        }

        public FontFamily TextFontFamily
        {
            get { return _textFontFamily; }
            set
            {
                _textFontFamily = value;
                OnPropertyChanged(nameof(TextFontFamily));
            }
        }

        public double StartButtonfontSize
        {
            get { return _startButtonfontSize; }
            set
            {
                _startButtonfontSize = value;
                OnPropertyChanged(nameof(StartButtonfontSize));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public OnBoardingWindow()
        {
            // DataContext is set before InitializeComponent so the XAML bindings to the brush and
            // font properties below resolve against this instance.
            DataContext = this;
            InitializeComponent();
            // _window is null while the constructor runs, so this call does nothing yet;
            // ShowWindow calls Localize again once _window is set.
            Localize();
            ThemeChanged();

            PagingControl.NextButton.Click += NextButtonClick;
            PagingControl.BackButton.Click += BackButtonClick;
            // The chained assignment gives the pager and this window's own bound ControlsFontSize
            // the same size.
            PagingControl.ControlsFontSize = ControlsFontSize = BUTTONS_FONT_SIZE;
        }

        /// <summary>
        /// Builds the single window, gives it the main form's bounds, and makes the main form's
        /// handle its Win32 owner so the dialog stays above it. ShowDialog blocks until the tour is
        /// closed; only then is IsShown set and the static reference cleared.
        /// </summary>
        public static void ShowWindow()
        {
            _window = new OnBoardingWindow();
            _window.Items = OnBoardingLoader.LoadNextJson();
            _window.Width = MainForm.Instance.Width;
            _window.Height = MainForm.Instance.Height;
            _window.Left = MainForm.Instance.Location.X;
            _window.Top = MainForm.Instance.Location.Y;
            WindowInteropHelper helper = new WindowInteropHelper(_window)
            {
                Owner = MainForm.Instance.Handle
            };
            _window.Localize();
            _window.ShowDialog();
            IsShown = true;
            _window = null;
        }

        protected override void OnStateChanged(EventArgs e)
        {
            base.OnStateChanged(e);
            // Maximizing is undone unless the main form is already maximized. Minimizing or
            // restoring this window is copied to the main form, so the two always change state
            // together.
            if (WindowState == WindowState.Maximized && MainForm.Instance.WindowState != System.Windows.Forms.FormWindowState.Maximized)
                WindowState = WindowState.Normal;
            else if (WindowState == WindowState.Minimized)
                MainForm.Instance.WindowState = System.Windows.Forms.FormWindowState.Minimized;
            else
                MainForm.Instance.WindowState = System.Windows.Forms.FormWindowState.Normal;
        }

        protected override void OnLocationChanged(EventArgs e)
        {
            base.OnLocationChanged(e);
            // The main form follows every move; WPF coordinates are truncated to whole pixels.
            MainForm.Instance.Location = new System.Drawing.Point((int)Left, (int)Top);
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // The main form takes the same size, and the page is redrawn because all image and
            // text positions are computed from the canvas's actual size.
            MainForm.Instance.Size = new System.Drawing.Size((int)Width, (int)Height);
            UpdatePictureCanvas();
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            // Dragging by any mouse press is allowed only while the main form is in its normal
            // state, so a maximized pair cannot be pulled apart.
            if (MainForm.Instance.WindowState == System.Windows.Forms.FormWindowState.Normal)
                DragMove();
        }

        private void BackButtonClick(object sender, RoutedEventArgs e)
        {
            // Stepping back from page 1 to page 0 shows the start button again. The animated
            // control is disposed because it exists only for the last page. When already on page
            // 0, only the start button is shown.
            if (_items != null && _items.Count > 0 && _current > 0)
            {
                _gifAnimateControl?.Dispose();
                _current--;
                if (_current == 0)
                    StartButton.Visibility = Visibility.Visible;
                UpdateButtonsVisibility();
                PagingControl.SetPageNumber(_current, _items.Count);
                UpdatePictureCanvas();
            }
            else
                StartButton.Visibility = Visibility.Visible;
        }

        private void NextButtonClick(object sender, RoutedEventArgs e)
        {
            // On the last page Next closes the window. The range check below then fails, so the
            // index is not advanced.
            if (_current == _items.Count - 1)
                CloseButton_Click(null, null);
            if (_items != null && _current < _items.Count - 1 && _current >= 0)
            {
                _current++;
                UpdateButtonsVisibility();
                PagingControl.SetPageNumber(_current, _items.Count);
                UpdatePictureCanvas();
            }
        }

        private void UpdateButtonsVisibility()
        {
            // The close button is hidden on the last page; there, Next does the closing instead.
            CloseButton.Visibility = _current == _items.Count - 1 ? Visibility.Hidden : Visibility.Visible;
        }
        protected override void OnContentRendered(EventArgs e)
        {
            base.OnContentRendered(e);
            // PictureCanvas has no actual size until the first render, so the first page is drawn
            // here rather than in the constructor.
            UpdatePictureCanvas();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Key == Key.Escape)
                Close();
        }
        /// <summary>
        /// Leaves the intro page by hiding the start button and advancing _current from 0 to 1, the
        /// same way Next does.
        /// </summary>
        private void StartButton_Click(object sender, RoutedEventArgs e)
        {
            if (_items != null && _items.Count > 0)
            {
                StartButton.Visibility = Visibility.Hidden;
                _current++;
                UpdateButtonsVisibility();
                PagingControl.SetPageNumber(_current, _items.Count);
                UpdatePictureCanvas();
            }
        }
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void UpdatePictureCanvas()
        {
            // Drawing is skipped while the window is not visible, so measurements are taken only
            // from a laid-out canvas.
            if (Visibility == Visibility.Visible)
                SetPicture(_current);
        }

        private void SetPicture(int index)
        {
            // The canvas is cleared before the bounds check, so an out-of-range index leaves an
            // empty page.
            PictureCanvas.Children.Clear();
            if (_items != null && _items.Count > 0 && index >= 0 && index < _items.Count)
            {
                // The last item is drawn as the animated closing page instead of as a static
                // picture.
                if (index == _items.Count - 1)
                    AddLastPage();
                else
                {
                    string extension = Path.GetExtension(Items[index].Path());
                    string imageName = Path.GetFileNameWithoutExtension(Items[index].Path());
                    System.Drawing.Bitmap bitmap;
                    // When the localizer flag is set, a variant named with ".Validity" before the
                    // extension is tried first: "page1.png" becomes "page1.Validity.png". If that
                    // returns null, the plain path is used.
                    if (!Localizer.GetBoolean("AdditionalProperty.ChangeValidityToTIF"))
                        bitmap = AppContext2.Instance.ThemeColors.GetBitmap(Items[index].Path(), false);
                    else
                        bitmap = AppContext2.Instance.ThemeColors.GetBitmap($"{imageName}.Validity{extension}", false) ?? AppContext2.Instance.ThemeColors.GetBitmap(Items[index].Path(), false);

                    // GetHbitmap creates a GDI handle. It is deleted in the finally block so it is
                    // released even if conversion throws.
                    IntPtr hBitmap = bitmap.GetHbitmap();
                    BitmapSource source;
                    try
                    {
                        source = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    }
                    finally
                    {
                        DeleteObject(hBitmap);
                    }

                    // The image fills the whole canvas, so its Width and Height equal the canvas
                    // size; AddText reads them back to derive its scale.
                    Image myImage = new Image
                    {
                        Source = source,
                        VerticalAlignment = VerticalAlignment.Stretch,
                        HorizontalAlignment = HorizontalAlignment.Stretch,
                        Width = PictureCanvas.ActualWidth,
                        Height = PictureCanvas.ActualHeight,
                    };

                    PictureCanvas.Children.Add(myImage);

                    foreach (var item in Items[index].TextItems())
                        AddText(item, myImage);
                }
            }
        }

        /// <summary>
        /// Maps an item's design coordinates, measured against a MAXWIDTH by MAXHEIGHT layout, onto
        /// the canvas. The scale K comes from whichever image side fills the canvas, and the unused
        /// band on the other axis is split evenly as an offset on both sides.
        /// </summary>
        private void AddText(OnBoardingTextItem item, Image image)
        {
            double actualMaxImageWidth;
            double actualMaxImageHeight;
            double K;

            // When the canvas aspect ratio is wider than this threshold, height limits the layout
            // and K = image.Height / MAXHEIGHT. Otherwise width limits it and K = image.Width /
            // MAXWIDTH. For example, a 1200 by 600 canvas has ratio 2.0 and so is scaled by
            // height.
            K = PictureCanvas.ActualWidth / PictureCanvas.ActualHeight > 1.6539351851851851 ? image.Height / MAXHEIGHT : image.Width / MAXWIDTH;

            if (PictureCanvas.ActualWidth / PictureCanvas.ActualHeight > 1.6539351851851851)
            {
                actualMaxImageHeight = image.Height;
                actualMaxImageWidth = MAXWIDTH * K;
            }
            else
            {
                actualMaxImageWidth = image.Width;
                actualMaxImageHeight = MAXHEIGHT * K;
            }

            // Left and top are the scaled design position plus half of the leftover space. For a
            // height-bound canvas 1200 wide, the horizontal offset is (1200 − MAXWIDTH·K) / 2.
            double lft = K * item.Left() + (PictureCanvas.ActualWidth - actualMaxImageWidth) / 2;
            double tp = K * item.Top() + (PictureCanvas.ActualHeight - actualMaxImageHeight) / 2;

            // The close button is pinned 51 pixels below the top edge of the scaled layout and 1
            // pixel inside its right edge. It is recomputed for every text item with the same
            // result.
            CloseButton.Margin = new Thickness(0, 51 + (PictureCanvas.ActualHeight - actualMaxImageHeight) / 2, (PictureCanvas.ActualWidth - actualMaxImageWidth) / 2 + 1, 0);

            Brush color = item.IsUnderlined() ? AppContext2.Instance.ThemeColors.Brushes.OnBoardingHeaderBrush : AppContext2.Instance.ThemeColors.Brushes.OnBoardingTextBrush;
            string text = Charting.Localization2.Translate(item.LocalizationKey());

            // canvasTop starts at -1 and becomes positive only for Absolute alignment, where it
            // holds K times the item width. It is used only as a flag to give the element a fixed
            // width; the vertical position always comes from tp.
            double canvasLeft = 0f;
            double canvasTop = -1f;

            if (item.Alignment() == OnBoardingAlignment.Absolute)
            {
                canvasLeft = lft;
                canvasTop = K * item.Width();
            }
            else if (item.Alignment() == OnBoardingAlignment.Center)
            {
                // Centered text is placed by measuring its rendered width at the scaled font size
                // and centering it across the full canvas, not across the scaled layout.
                double width = MeasureString(text, TextFontFamily, FontStyles.Normal, FontWeight.FromOpenTypeWeight(FONT_WEIGHT), FontStretches.Normal, K * item.FontSize()).Width;
                canvasLeft = (PictureCanvas.ActualWidth - width) / 2;
            }
            else if (item.Alignment() == OnBoardingAlignment.Left)
                canvasLeft = 0;
            else if (item.Alignment() == OnBoardingAlignment.Right)
                canvasLeft = PictureCanvas.ActualWidth - MeasureString(text, TextFontFamily, FontStyles.Normal, FontWeight.FromOpenTypeWeight(FONT_WEIGHT), FontStretches.Normal, K * item.FontSize()).Width;

            if (item.IsUnderlined())
            {
                Brush underLineColor = AppContext2.Instance.ThemeColors.Brushes.OnBoardingTextBrush;
                // Underlined items become a Label with a 1-pixel bottom border in the text brush,
                // while their own text uses the header brush. With K = 0.5, Height = (0.5 + 0.04)
                // × FontHeight.
                Label label = new Label
                {
                    Height = (K + 0.02 / K) * item.FontHeight(),
                    Foreground = color,
                    FontSize = K * item.FontSize(),
                    FontWeight = FontWeight.FromOpenTypeWeight(FONT_WEIGHT),
                    FontFamily = TextFontFamily,
                    BorderBrush = underLineColor,
                    BorderThickness = new Thickness(0, 0, 0, 1),
                    Content = text
                };
                if (canvasTop > 0)
                    label.Width = K * item.Width();
                label.SetValue(Canvas.TopProperty, tp);
                label.SetValue(Canvas.LeftProperty, canvasLeft);

                PictureCanvas.Children.Add(label);
            }
            else
            {
                // Other items become wrapping TextBlocks. Their in-block alignment comes from the
                // item's TextAlignment, which is separate from the canvas placement chosen above.
                TextBlock textBlock = new TextBlock()
                {
                    Foreground = color,
                    FontSize = K * item.FontSize(),
                    FontWeight = FontWeight.FromOpenTypeWeight(FONT_WEIGHT),
                    FontFamily = TextFontFamily,
                    TextWrapping = TextWrapping.Wrap,
                    Text = text
                };

                if (item.TextAlignment() == OnBoardingAlignment.Left)
                    textBlock.TextAlignment = TextAlignment.Left;
                else if (item.TextAlignment() == OnBoardingAlignment.Center)
                    textBlock.TextAlignment = TextAlignment.Center;
                else if (item.TextAlignment() == OnBoardingAlignment.Right)
                    textBlock.TextAlignment = TextAlignment.Right;

                if (canvasTop > 0)
                    textBlock.Width = K * item.Width();

                textBlock.SetValue(Canvas.TopProperty, tp);
                textBlock.SetValue(Canvas.LeftProperty, canvasLeft);

                PictureCanvas.Children.Add(textBlock);
            }

            // On the intro page the start button is positioned and sized from the current item.
            // Each text item overwrites this, so the last one sets the final values. With K = 1,
            // its top margin is tp + 143.
            if (_current == 0)
            {
                StartButton.SetValue(MarginProperty, new Thickness(0, tp + 130 * (K + 0.1 / K), 0, 0));
                StartButton.Width = K * START_BUTTON_WIDTH;
                StartButton.Height = K * START_BUTTON_HEIGHT;
                StartButtonfontSize = START_BUTTON_FONT_SIZE * K;
            }
        }
        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// Returns the unwrapped size of a single line of text, using the current culture and a
        /// pixels-per-DIP of 1.
        /// </summary>
        private Size MeasureString(string text, FontFamily fam, FontStyle st, FontWeight weight, FontStretch stretch, double fontSize)
        {
            var formattedText = new FormattedText(text, System.Globalization.CultureInfo.CurrentCulture, System.Windows.FlowDirection.LeftToRight, new Typeface(fam, st, weight, stretch), fontSize, Brushes.Black, new NumberSubstitution(), 1);
            return new Size(formattedText.Width, formattedText.Height);
        }
        public void Localize()
        {
            // The body runs only while the static _window exists, so calls made during
            // construction are skipped. The start text is set on this instance, but the pager and
            // the redraw go through _window.
            if (_window != null)
            {
                StartButtonText = Charting.Localization2.Translate("onBoardingWindow.startButton");
                _window.PagingControl.Localize();
                _window.UpdatePictureCanvas();
            }
        }
        /// <summary>
        /// Copies the current theme's brushes and main font into the bound properties. Each raise
        /// PropertyChanged, so the XAML restyles without a redraw.
        /// </summary>
        public void ThemeChanged()
        {
            OnBoardingButtonTextDefaultBrush = AppContext2.Instance.ThemeColors.Brushes.OnBoardingButtonTextDefaultBrush;
            OnBoardingBackDefaultBrush = AppContext2.Instance.ThemeColors.Brushes.OnBoardingBackDefaultBrush;
            OnBoardingButtonBackHoverBrush = AppContext2.Instance.ThemeColors.Brushes.OnBoardingButtonBackHoverBrush;
            OnBoardingCloseButtonBackHoverBrush = AppContext2.Instance.ThemeColors.Brushes.OnBoardingCloseButtonBackHoverBrush;
            OnBoardingStartButtonHovertBrush = AppContext2.Instance.ThemeColors.Brushes.OnBoardingStartButtonHoverBrush;
            TextFontFamily = AppContext2.Instance.FontsManager().MainFontFamily;
        }

        private void AddLastPage()
        {
            OnBoardingItem item = Items.LastOrDefault();
            System.Drawing.Bitmap bitMap = AppContext2.Instance.ThemeColors.GetBitmap(item.Path(), false);

            // On this page the scale uses height only: canvas height over MAXHEIGHT, with no
            // aspect-ratio check.
            double actualMaxImageHeight = PictureCanvas.ActualHeight / MAXHEIGHT;

            CreateAnimatedControl(bitMap, actualMaxImageHeight);

            // A two-row grid of equal star rows fills the canvas. The animation sits at the bottom
            // of the upper row and the caption at the top of the lower row, so both meet at the
            // middle.
            Grid grid = new Grid();
            grid.SetValue(WidthProperty, PictureCanvas.ActualWidth);
            grid.SetValue(HeightProperty, PictureCanvas.ActualHeight);

            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            grid.Children.Add(_gifAnimateControl);
            _gifAnimateControl.Play();
            // Only the first text item of the last page is shown, as a single header-colored
            // caption.
            OnBoardingTextItem text = item.TextItems().FirstOrDefault();
            Label label = new Label
            {
                Height = actualMaxImageHeight * text.FontHeight(),
                Foreground = AppContext2.Instance.ThemeColors.Brushes.OnBoardingHeaderBrush,
                FontSize = actualMaxImageHeight * text.FontSize(),
                FontWeight = FontWeight.FromOpenTypeWeight(FONT_WEIGHT),
                FontFamily = TextFontFamily,

            };
            label.SetValue(VerticalAlignmentProperty, VerticalAlignment.Top);
            label.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Center);
            label.SetValue(MarginProperty, new Thickness(0, 5, 0, 0));
            label.SetValue(Grid.RowProperty, 1);
            label.Content = Charting.Localization2.Translate(text.LocalizationKey());

            grid.Children.Add(label);

            PictureCanvas.Children.Add(grid);
        }
        /// <summary>
        /// Disposes any previous animation before creating a new one, so at most one is held. It
        /// plays once, with a square size of 200 times k.
        /// </summary>
        private void CreateAnimatedControl(System.Drawing.Bitmap bitMap, double k)
        {
            _gifAnimateControl?.Dispose();
            _gifAnimateControl = new GifAnimateControl();
            _gifAnimateControl.Delay = 2;
            _gifAnimateControl.Source = bitMap;
            _gifAnimateControl.Repeat = false;
            _gifAnimateControl.Width = k * 200;
            _gifAnimateControl.Height = k * 200;
            _gifAnimateControl.SetValue(VerticalAlignmentProperty, VerticalAlignment.Bottom);
            _gifAnimateControl.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Center);
            _gifAnimateControl.SetValue(MarginProperty, new Thickness(0, 0, 0, 5));
            _gifAnimateControl.SetValue(Grid.RowProperty, 0);
        }
        protected override void OnClosed(EventArgs e)
        {
            // The animated control is disposed on close so its resources are not held after the
            // dialog ends.
            _gifAnimateControl?.Dispose();
            base.OnClosed(e);
        }
    }
}
