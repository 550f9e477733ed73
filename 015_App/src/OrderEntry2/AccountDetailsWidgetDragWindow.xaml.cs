/*
 * A small WPF window that shows a description text and an icon, with its font and colors taken
 * from the application theme. The label's text starts out invisible and only gets a visible color
 * when ThemeChanged runs. SetDescription fills in the text and image and leaves styling alone.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Core2;
using Resources;

namespace OrderEntry2
{
    /// <summary>
    /// Interaction logic for AccountDetailsWidgetDragWindow.xaml
    /// </summary>
    public partial class AccountDetailsDragWindow : Window, IThemeable
    {
        private SolidColorBrush foregroundBrush;
        private System.Drawing.Font currentFont;

        public AccountDetailsDragWindow()
        {
            InitializeComponent();
            // The label keeps a reference to this one brush. ThemeChanged later changes its Color
            // in place instead of assigning a new brush, so the text stays transparent until the
            // first theme update.
            foregroundBrush = new SolidColorBrush(System.Windows.Media.Colors.Transparent);
            descriptionLabel.Foreground = foregroundBrush;

        }


        public System.Drawing.Font CurrentFont
        {
            get { return currentFont; }
            internal set { currentFont = value; }
        }


        public void ThemeChanged()
        {
            // Only the size, the family name and the bold flag are copied from the theme's
            // System.Drawing font into the WPF label properties. Italic and any other styles are
            // not carried over.
            CurrentFont = AppContext2.Instance.GetFonts().GetDefaultFont();
            descriptionLabel.FontSize = CurrentFont.Size;
            descriptionLabel.FontFamily = new System.Windows.Media.FontFamily(CurrentFont.FontFamily.Name);
            descriptionLabel.FontWeight = CurrentFont.Bold ? FontWeights.Bold : FontWeights.Regular;

            var descriptionWindowBackroundColor = global::Drawing.ColorExtensions.ToMediaColor(AppContext2.Instance.ThemeColors.Colors.AccountDetailsWidgetDragWindow_BackgroundColor);

            var descriptionWindowBorderColor = global::Drawing.ColorExtensions.ToMediaColor(AppContext2.Instance.ThemeColors.Colors.AccountDetailsWidgetDragWindow_BorderColor);
            this.Background = new SolidColorBrush(descriptionWindowBackroundColor);
            frameBorder.BorderBrush = new SolidColorBrush(descriptionWindowBorderColor);

            foregroundBrush.Color = global::Drawing.ColorExtensions.ToMediaColor(AppContext2.Instance.ThemeColors.Colors.TextBox_ForeGround_Color);
        }


        public void SetDescription(String descriptionText, BitmapSource imageSource)
        {
            this.descriptionLabel.Content = descriptionText;
           
            this.iconImage.Source = imageSource;
        }

       
    }
}
