/*
 * A WinForms button that shows a filter icon while its filter is inactive and a remove icon while
 * it is active, each with a hover variant. Mouse moves track whether the pointer is over
 * imageRectangle. The hover and active-filter setters both re-pick the icon, and a hover change
 * also swaps the tooltip. A left click on the icon of an active filter raises RemoveClick instead
 * of the normal click. ThemeChanged loads the bitmaps and background styles, so the constructor
 * calls it before any icon is picked.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using j;
using h;
using ac;
using com.TalnoNor.Trading.objects;

namespace com.TalnoNor.Trading.controls.AdvancedStyle
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    [OriginalName("AdvancedFilterButton")]
    class AdvancedFilterButton : AdvancedButton, IThemeAdvancedStylizable
    {
        #region Поля

        /// <summary>
        /// Selects which icon pair is used; change it through IsActiveFilter so the icon is
        /// refreshed.
        /// </summary>
        private bool _isActiveFilter;
        private bool _isHoveredImage;

        private Image _imageRemoveDefault;
        private Image _imageRemoveHover;
        private Image _imageFilterDefault;
        private Image _imageFilterHover;

        #endregion Поля

        #region События

        public event EventHandler RemoveClick;

        #endregion События

        #region Свойства

        public bool IsActiveFilter
        {
            get { return _isActiveFilter; }
            set
            {
                _isActiveFilter = value;
                UpdateButtonImage();
            }
        }

        public string ImageTooltip { get; set; }

        public override Rectangle TooltipArea
        {
            get
            {
                // While the pointer is on the remove icon, the tooltip is placed against the
                // icon's screen rectangle instead of the whole button.
                if (IsActiveFilter && IsHoveredImage)
                    return RectangleToScreen(imageRectangle);
                return base.TooltipArea;
            }
        }

        private bool IsHoveredImage
        {
            get { return _isHoveredImage; }
            set
            {
                // Mouse moves fire constantly, so returning when nothing changed avoids a repaint
                // and a tooltip call for every pixel moved.
                if (_isHoveredImage == value)
                    return;

                _isHoveredImage = value;
                UpdateButtonImage();
                UpdateTooltip();
            }
        }

        #endregion Свойства

        #region Конструкторы

        public AdvancedFilterButton()
        {
            ImageAlign = ContentAlignment.MiddleLeft;
            TextAlignment = StringAlignment.Near;
            TextLineAlignment = StringAlignment.Center;
            ThemeChanged();
        }

        #endregion Конструкторы

        #region Методы

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // Hover is measured against the icon rectangle only, not the whole button.
            IsHoveredImage = imageRectangle.Contains(e.Location);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            IsHoveredImage = false;
            base.OnMouseLeave(e);
        }

        protected override void OnClick(EventArgs e)
        {
            if (Enabled)
            {
                MouseEventArgs mEvent = e as MouseEventArgs;
                // Keyboard-triggered clicks arrive without MouseEventArgs, so they, right clicks
                // and clicks on an inactive filter all go on to the normal Click.
                if (mEvent != null && mEvent.Button == MouseButtons.Left && IsActiveFilter && IsHoveredImage)
                {
                    if (RemoveClick != null)
                        RemoveClick(this, e);
                    return;
                }
            }
            base.OnClick(e);
        }

        public void ThemeChanged()
        {
            Theme t = Terminal.Instance.AppTheme;

            _imageRemoveDefault = t.GetBitmap("common_icons.16x16_icon_remove_default.png", ThemeBitmapMode.Default);
            _imageRemoveHover = t.GetBitmap("common_icons.16x16_icon_remove_hover.png", ThemeBitmapMode.Default);
            _imageFilterDefault = t.GetBitmap("components.tables.16x16_icon_filter.png", ThemeBitmapMode.Default);
            _imageFilterHover = t.GetBitmap("components.tables.16x16_icon_filter.png", ThemeBitmapMode.Default);

            StyleCollection styles = StyleCollection.GetInstance(AdvancedButtonStyle.NumericButton);
            Bitmap backDataGrid = t.GetBitmap("components.select.numericbutton_standard_default.png", ThemeBitmapMode.Default);
            Bitmap backCheckedVertical = t.GetBitmap("components.select.numericbutton_standard_disabled.png", ThemeBitmapMode.Default);
            Bitmap backChecked = t.GetBitmap("components.select.splitbutton_standard_checked.png", ThemeBitmapMode.Default);

            // The checked bitmap fills two of the four background slots.
            styles.SetBackgroundsLikeCheckBox(backDataGrid, backChecked, backChecked, backCheckedVertical);

            ApplyStyles(styles);
            UpdateButtonImage();
        }

        private void UpdateButtonImage()
        {
            Theme t = Terminal.Instance.AppTheme;

            // For example, an active filter with the pointer on the icon gives _imageRemoveHover,
            // and an inactive filter not hovered gives _imageFilterDefault.
            var image = _isActiveFilter
                ? (IsHoveredImage ? _imageRemoveHover : _imageRemoveDefault)
                : (IsHoveredImage ? _imageFilterHover : _imageFilterDefault);

            // The same image goes into all four slots, so the icon does not change with the
            // button's own state; Refresh repaints at once.
            _customStyles.SetImages(image, image, image, image);
            Refresh();
        }

        private void UpdateTooltip()
        {
            // Shows ImageTooltip only over the remove icon of an active filter, and the button's
            // regular Tooltip everywhere else.
            if (_isActiveFilter && IsHoveredImage)
                ToolTipService.Instance.ShowToolTip(this, ImageTooltip, false, false);
            else
                ToolTipService.Instance.ShowToolTip(this, Tooltip, false, false);
        }

        #endregion Методы
    }
}
