/*
 * A combo box whose split button is drawn with one of four theme images, chosen from the focus and
 * hover state. Clicking its drop-down button raises DropDownPressed, with the control as sender.
 * The images are static and shared by all instances. They are loaded in the static constructor and
 * reloaded on theme changes.
 */
using com.TalnoNor.Trading.controls.AdvancedStyle;
using System.Drawing;
using System.Windows.Forms;

namespace App.Trading.Ui
{
    public partial class SplitButtonComboBox : AdvancedComboBox
    {
        /// <summary>
        /// These are shared by every instance and replaced together by LoadImages.
        /// </summary>
        private static Image defaultImage, hoverImage, activeImage, activeHoverImage;

        public SplitButtonComboBox()
        {
            comboTextBox.Enabled = false;
            DropDownStyle = ComboBoxStyle.DropDown;
        }

        static SplitButtonComboBox()
        {
            // Subscribing makes later theme switches reload the images, and the explicit call then
            // loads them for the current theme.
            ThemeManager.GetCurrent().AddThemeChangedHandler(new ThemeChangedHandler(LoadImages), true);
            LoadImages();
        }

        protected override void GetCurSplitButtonStyle(out Image image, out Brush background)
        {
            image = defaultImage;
            background = null;
            // Focus selects the active pair and hover selects within it, while the background
            // stays null.
            if (IsFocused)
                image = IsHovered ? activeHoverImage : activeImage;
            else if (IsHovered)
                image = hoverImage;
        }

        protected override void OnDropDownButtonClicked(MouseEventArgs e)
        {
            if (DropDownPressed != null) DropDownPressed(this);
        }

        private static void LoadImages()
        {
            defaultImage = ThemeManager.GetCurrent().ActiveTheme.GetBitmap("components.lookup.combobox_split_button_default.png", false);
            hoverImage = ThemeManager.GetCurrent().ActiveTheme.GetBitmap("components.lookup.combobox_split_button_hover.png", false);
            activeImage = ThemeManager.GetCurrent().ActiveTheme.GetBitmap("components.lookup.combobox_active_split_button_default.png", false);
            activeHoverImage = ThemeManager.GetCurrent().ActiveTheme.GetBitmap("components.lookup.combobox_active_split_button_hover.png", false);
        }
    }
}
