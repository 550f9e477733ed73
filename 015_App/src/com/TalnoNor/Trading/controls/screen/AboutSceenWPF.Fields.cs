using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace com.TalnoNor.Trading.controls.screen
{
    /// <summary>
    /// The parts AboutSceenWPF.xaml declares, built in code as that file lays them out (the markup is not
    /// compiled here): a borderless window sized to its content, a border round the OK button at the bottom
    /// right and a column of the caption, the logo, the version lines, the trademark and the copyright link,
    /// each bound to the window's property of that name (the window is its own DataContext). The markup's
    /// WPFControls.AdvancedButton / AdvancedLink are not in the build: a plain WPF button and a text block stand
    /// in their place with the same handlers.
    /// </summary>
    public partial class AboutSceenWPF
    {
        private bool _processDrag;
        private System.Windows.Point _processDragAnchorPoint;

        public static readonly DependencyProperty CaptionProperty = Register<string>(nameof(Caption));
        public static readonly DependencyProperty LogoImageProperty = Register<ImageSource>(nameof(LogoImage));
        public static readonly DependencyProperty ProductVersionProperty = Register<string>(nameof(ProductVersion));
        public static readonly DependencyProperty InstallerVersionProperty = Register<string>(nameof(InstallerVersion));
        public static readonly DependencyProperty ReleaseLabProperty = Register<string>(nameof(ReleaseLab));
        public static readonly DependencyProperty BuildProperty = Register<string>(nameof(Build));
        public static readonly DependencyProperty TrademarksProperty = Register<string>(nameof(Trademarks));
        public static readonly DependencyProperty TrademarksVisibilityProperty = Register<Visibility>(nameof(TrademarksVisibility));
        public static readonly DependencyProperty CopyrightsProperty = Register<string>(nameof(Copyrights));
        public static readonly DependencyProperty CopyrightsVisibilityProperty = Register<Visibility>(nameof(CopyrightsVisibility));

        public string Caption { get { return (string)GetValue(CaptionProperty); } set { SetValue(CaptionProperty, value); } }
        public ImageSource LogoImage { get { return (ImageSource)GetValue(LogoImageProperty); } set { SetValue(LogoImageProperty, value); } }
        public string ProductVersion { get { return (string)GetValue(ProductVersionProperty); } set { SetValue(ProductVersionProperty, value); } }
        public string InstallerVersion { get { return (string)GetValue(InstallerVersionProperty); } set { SetValue(InstallerVersionProperty, value); } }
        public string ReleaseLab { get { return (string)GetValue(ReleaseLabProperty); } set { SetValue(ReleaseLabProperty, value); } }
        public string Build { get { return (string)GetValue(BuildProperty); } set { SetValue(BuildProperty, value); } }
        public string Trademarks { get { return (string)GetValue(TrademarksProperty); } set { SetValue(TrademarksProperty, value); } }
        public Visibility TrademarksVisibility { get { return (Visibility)GetValue(TrademarksVisibilityProperty); } set { SetValue(TrademarksVisibilityProperty, value); } }
        public string Copyrights { get { return (string)GetValue(CopyrightsProperty); } set { SetValue(CopyrightsProperty, value); } }
        public Visibility CopyrightsVisibility { get { return (Visibility)GetValue(CopyrightsVisibilityProperty); } set { SetValue(CopyrightsVisibilityProperty, value); } }

        private static DependencyProperty Register<T>(string name)
        {
            return DependencyProperty.Register(name, typeof(T), typeof(AboutSceenWPF));
        }

        private void InitializeComponent()
        {
            SetBinding(TitleProperty, nameof(Caption));
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ShowInTaskbar = false;

            DockPanel dock = new DockPanel();
            Button okButton = new Button { Content = "OK", IsDefault = true, HorizontalAlignment = HorizontalAlignment.Right, MinWidth = 80, Margin = new Thickness(0, 12, 0, 0) };
            okButton.Click += AdvancedButton_Click;
            DockPanel.SetDock(okButton, Dock.Bottom);
            dock.Children.Add(okButton);

            StackPanel lines = new StackPanel();
            lines.Children.Add(Bound(new TextBlock { FontWeight = FontWeights.Bold, Margin = new Thickness(0, 0, 0, 8) }, TextBlock.TextProperty, nameof(Caption)));
            lines.Children.Add(Bound(new Image { Stretch = Stretch.None, HorizontalAlignment = HorizontalAlignment.Left, Margin = new Thickness(0, 0, 0, 8) }, Image.SourceProperty, nameof(LogoImage)));
            foreach (string line in new[] { nameof(ProductVersion), nameof(InstallerVersion), nameof(ReleaseLab), nameof(Build) })
                lines.Children.Add(Bound(new TextBlock(), TextBlock.TextProperty, line));
            TextBlock trademarks = Bound(new TextBlock { Margin = new Thickness(0, 8, 0, 0) }, TextBlock.TextProperty, nameof(Trademarks));
            lines.Children.Add(Bound(trademarks, VisibilityProperty, nameof(TrademarksVisibility)));
            TextBlock copyrights = Bound(new TextBlock { TextDecorations = TextDecorations.Underline, Cursor = System.Windows.Input.Cursors.Hand }, TextBlock.TextProperty, nameof(Copyrights));
            copyrights.PreviewMouseLeftButtonUp += AdvancedLink_PreviewMouseLeftButtonUp;
            lines.Children.Add(Bound(copyrights, VisibilityProperty, nameof(CopyrightsVisibility)));
            dock.Children.Add(lines);

            Content = new Border { BorderThickness = new Thickness(1), Padding = new Thickness(12), Child = dock };
        }

        private static T Bound<T>(T element, DependencyProperty property, string path) where T : FrameworkElement
        {
            element.SetBinding(property, new Binding(path));
            return element;
        }
    }
}
