using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AdvancedControls;
using App.Runtime;
using App.Shared;
using TradingServices;

namespace com.TalnoNor.Trading.controls.AdvancedStyle {
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    [ComponentName("AdvancedButton")]
    public partial class AdvancedButton : LinkLabel, IButtonControl, ISupportInitialize, IToolStripItemHost, ITooltipProvider, IIdentifiedItem {
        public string Guid {
            get;
        }

        public bool IsTradingButton {
            get;
            set;
        }

        public new bool Enabled {
            get => _enabled;
            set {
                if (_enabled != value) {
                    _enabled = value;

                    SetCurrentImage();
                }

                EnabledChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool Checked {
            get => _checked;
            set {
                _checked = value;

                CheckedChanged?.Invoke(this, EventArgs.Empty);

                SetCurrentImage();
                Refresh();
            }
        }

        public AdvancedButtonState MainButtonState {
            get {
                if (!_enabled || !EnabledMainButton) {
                    return Checked ? AdvancedButtonState.CheckedDisabled : AdvancedButtonState.Disabled;
                }

                if (mouseDown) {
                    return Checked ? AdvancedButtonState.CheckedPressed : AdvancedButtonState.Pressed;
                }

                if (Checked && mouseIn && !mouseSplitIn) {
                    return AdvancedButtonState.CheckedHover;
                }

                return Checked ? AdvancedButtonState.Checked : mouseIn && !mouseSplitIn ? AdvancedButtonState.Hover : AdvancedButtonState.Normal;
            }
        }

        public AdvancedButtonState SplitButtonState {
            get {
                if (!_enabled) {
                    return AdvancedButtonState.Disabled;
                }

                return mouseSplitDown ? AdvancedButtonState.Pressed : mouseSplitIn ? AdvancedButtonState.Hover : AdvancedButtonState.Normal;
            }
        }

        public AdvancedButtonStyle Style {
            get => _style;
            set {
                _style = value;
                Refresh();
            }
        }

        public AdvancedButtonGroupLocation MainButtonGroupLocation {
            get;
            set;
        }

        public AdvancedButtonGroupLocation SplitButtonGroupLocation =>
            Style == AdvancedButtonStyle.RssManager || Style == AdvancedButtonStyle.ToolBar || Style == AdvancedButtonStyle.CancelButton ? AdvancedButtonGroupLocation.Last : AdvancedButtonGroupLocation.Middle;

        public AdvancedButtonGroup Group {
            get => _group;
            set {
                _group = value;
                _group?.AddToGroup(this);
            }
        }

        public DialogResult DialogResult {
            get;
            set;
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Font Font {
            get => base.Font;
            set => base.Font = value;
        }

        public bool MoiseIn => mouseIn;

        private readonly StringFormat sf =
            new StringFormat() { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center, FormatFlags = StringFormatFlags.NoWrap };
        private AdvancedButtonStyle _style = AdvancedButtonStyle.Standard;
        private bool _isUsingTheme = true;
        private bool _enabled = true;

        public bool EnabledMainButton = true;
        private bool standartContextMenuBehaviour = true;

        public virtual int ToolStripItemGroupIndex {
            get;
            set;
        } = -1;

        public List<ToolStripItem> DropDownItems = new List<ToolStripItem>();
        private Rectangle dropDownButtonRect = Rectangle.Empty;

        public AdvancedButton() {
            Guid = SessionIdProvider.CreateSessionGuid();

            DoubleBuffered = true;

            ImageAlign = ContentAlignment.MiddleLeft;
            ForeColor = Color.Transparent;

            LinkArea = new LinkArea(0, 0);
            Font = ThemeManager.Instance.ThemeState.DefaultFont;

            TabStop = true;
        }

        public void ApplyImages(Image normalStateImage, Image hoverStateImage, Image disabledStateImage, Image pressedStateImage, Image checkedStateImage,
            Image checkedHoverStateImage = null, bool drawBackground = false) {
            _isUsingTheme = false;
            ApplyImagesDrawBackground = drawBackground;

            CustomnormalStateImage = normalStateImage;
            CustomhoverStateImage = hoverStateImage;
            CustomdisabledStateImage = disabledStateImage;
            CustompressedStateImage = pressedStateImage;
            CustomcheckedStateImage = checkedStateImage;
            CustomcheckedHoverStateImage = checkedHoverStateImage;

            ImageAlign = ContentAlignment.MiddleCenter;

            SetCurrentImage();
        }

        public void ApplyCustomBackgroundStyle(Brush normalStateBrush, Brush hoverStateBrush, Brush disabledStateBrush, Brush pressedStateBrush,
            Brush checkedHoverStateBrush) {
            _isUsingTheme = false;
            IsCustomBackgroundStyle = true;

            CustomnormalStateBackgroundBrush = normalStateBrush;
            CustomhoverStateBackgroundBrush = hoverStateBrush;
            CustomdisabledStateBackgroundBrush = disabledStateBrush;
            CustompressedStateBackgroundBrush = pressedStateBrush;
            CustomcheckedHoverStateBackgroundBrush = checkedHoverStateBrush;
        }

        public void ApplyStyles(ButtonStyleMap buttonStyles) {
            _isUsingTheme = false;
            IsCustomButtonStyles = true;

            _customStyles = buttonStyles;
        }
        private Image CustomnormalStateImage;
        private Image CustomhoverStateImage;
        private Image CustomdisabledStateImage;
        private Image CustompressedStateImage;
        private Image CustomcheckedStateImage;
        private Image CustomcheckedHoverStateImage;
        private Brush CustomnormalStateBackgroundBrush;
        private Brush CustomhoverStateBackgroundBrush;
        private Brush CustomdisabledStateBackgroundBrush;
        private Brush CustompressedStateBackgroundBrush;
        private Brush CustomcheckedHoverStateBackgroundBrush;
        private ButtonStyleMap _customStyles;
        public Pen CustomBorderPen;

        public bool DontDrawAutoExpandArrow;

        public Image ThemeImage;
        public Image ThemeImageCheked;
        protected bool mouseIn = false;
        protected bool mouseSplitIn = false;
        protected bool mouseDown = false;
        protected bool mouseSplitDown = false;

        public const int DotSize = 8;
        private static SolidBrush DotBrush = new SolidBrush(Color.Empty);

        private static Image _rssImageSplitDefault = null;

        private static Image _standardButtonImageSplitDefault = null;
        private static Image _standardButtonImageSplitDisabled = null;
        private static Image _standardButtonImageSplitHover = null;

        private static Image _numericButtonImageSplitDefault = null;
        private static Image _numericButtonImageSplitDisabled = null;
        private static Image _numericButtonImageSplitHover = null;

        private static Image _cancelButtonImageSplitDefault = null;
        private static Image _cancelButtonImageSplitDisabled = null;
        private static Image _cancelButtonImageSplitHover = null;

        private static System.Drawing.Imaging.ImageAttributes _disabledImageOpacity = new System.Drawing.Imaging.ImageAttributes();

        static AdvancedButton() {
            System.Drawing.Imaging.ColorMatrix matrix = new System.Drawing.Imaging.ColorMatrix();

            matrix.Matrix33 = 0.5f;
            _disabledImageOpacity.SetColorMatrix(matrix, System.Drawing.Imaging.ColorMatrixFlag.Default, System.Drawing.Imaging.ColorAdjustType.Bitmap);

            ThemeChanged();

            ThemeManager.Instance.AddBaseThemeHandler(ThemeChanged, true);
        }

        private bool ApplyImagesDrawBackground;
        private bool IsCustomBackgroundStyle;
        private bool IsCustomButtonStyles;

        public bool AutoExpandOnClick = false;

        public bool ShowSubItems = false;
        public bool AutoCheckOnClick = false;

        private SubItemsDropDown subItemsStrip = null;

        private AdvancedButtonGroup _group;

        private string notAllowedReasonMainButton = null;

        private bool _checked = false;

        private string tooltip = null;
        public string TooltipSubButton = null;

        public void ResetState() {
            mouseIn = mouseSplitIn = mouseDown = mouseSplitDown = false;

            Invalidate();
        }

        public static void ThemeChanged() {
            Theme theme = ThemeManager.Instance.ActiveTheme;

            _rssImageSplitDefault = theme.GetBitmap("components.buttons.04_toolbar_settings_button_default.png", ScaleMode.Default);

            _cancelButtonImageSplitDefault = theme.GetBitmap("components.select.splitbutton_cancel_default.png", ScaleMode.Default);
            _cancelButtonImageSplitDisabled = theme.GetBitmap("components.select.splitbutton_cancel_disabled.png", ScaleMode.Default);
            _cancelButtonImageSplitHover = theme.GetBitmap("components.select.splitbutton_cancel_checked.png", ScaleMode.Default);

            _standardButtonImageSplitDefault = theme.GetBitmap("components.select.splitbutton_standard_default.png", ScaleMode.Default);
            _standardButtonImageSplitDisabled = theme.GetBitmap("components.select.splitbutton_standard_disabled.png", ScaleMode.Default);
            _standardButtonImageSplitHover = theme.GetBitmap("components.select.splitbutton_standard_checked.png", ScaleMode.Default);

            _numericButtonImageSplitDefault = theme.GetBitmap("components.select.numericbutton_standard_default.png", ScaleMode.Default);
            _numericButtonImageSplitDisabled = theme.GetBitmap("components.select.numericbutton_standard_disabled.png", ScaleMode.Default);
            _numericButtonImageSplitHover = theme.GetBitmap("components.select.numericbutton_standard_checked.png", ScaleMode.Default);

            DotBrush.Color = ThemeManager.Instance.ActiveTheme.Colors.MenuStripDotColor;

            Dictionary<AdvancedButtonStyle, ButtonStyleMap> calculatedData = new Dictionary<AdvancedButtonStyle, ButtonStyleMap>();

            foreach (AdvancedButtonStyle style in Enum.GetValues(typeof(AdvancedButtonStyle)).OfType<AdvancedButtonStyle>()) {
                calculatedData.Add(style, ButtonStyleMap.CreateFromStyle(style));
            }

            _styles = calculatedData;
        }

        private static Dictionary<AdvancedButtonStyle, ButtonStyleMap> _styles = new Dictionary<AdvancedButtonStyle, ButtonStyleMap>();
        protected override void OnPaint(PaintEventArgs e) {
            base.OnPaint(e);
            // Mono's link label leaves the clip on its text; the button paints its whole face.
            e.Graphics.SetClip(e.ClipRectangle);

            if (AdvancedForm.myDesignMode) {
                return;
            }

            if (_isUsingTheme) {
                Rectangle clientRectangleNotIncludeSplitButton = new Rectangle(0, 0, Width, Height);

                if (ShowSubItems && !AutoExpandOnClick) {
                    dropDownButtonRect.X = clientRectangleNotIncludeSplitButton.Right - DROPDOWN_WIDTH;
                    dropDownButtonRect.Y = clientRectangleNotIncludeSplitButton.Y;
                    dropDownButtonRect.Width = DROPDOWN_WIDTH;
                    dropDownButtonRect.Height = clientRectangleNotIncludeSplitButton.Height;

                    clientRectangleNotIncludeSplitButton.Width -= DROPDOWN_WIDTH;
                } else {
                    dropDownButtonRect = Rectangle.Empty;
                }

                AdvancedButtonState currentMainButtonState = MainButtonState;

                AdvancedButtonGroupLocation btnGroupLocation = Style == AdvancedButtonStyle.Standard ? AdvancedButtonGroupLocation.Middle : MainButtonGroupLocation;

                PaintStyle buttonStyles = _styles[Style][currentMainButtonState];

                Brush buttonBackground = buttonStyles.BackgroundBrush;
                Brush buttonTextColor = buttonStyles.ForegroundBrush;
                Pen borderPen = buttonStyles.BorderPen;

                if (CustomBorderPen != null) {
                    borderPen = CustomBorderPen;
                }

                ThemeManager.DrawButtonFrame(e.Graphics, buttonBackground, borderPen, ClientRectangle, null, btnGroupLocation, true);

                Image mainImage = null;

                if (currentMainButtonState == AdvancedButtonState.CheckedHover) {
                    mainImage = ThemeImage;
                } else {
                    mainImage = Checked ? ThemeImageCheked : ThemeImage;
                }

                if (mainImage == null) {
                    mainImage = Image;
                }

                if (mainImage != null) {
                    if (ImageAlign == ContentAlignment.MiddleCenter) {
                        int imageCenterGap = clientRectangleNotIncludeSplitButton.Width;
                        if (ShowSubItems && AutoExpandOnClick && !DontDrawAutoExpandArrow) {
                            imageCenterGap -= 15;
                        }

                        if (currentMainButtonState == AdvancedButtonState.Disabled) {
                            e.Graphics.DrawImage(mainImage,
                                new Rectangle(clientRectangleNotIncludeSplitButton.X + imageCenterGap / 2 - mainImage.Width / 2, Height / 2 - mainImage.Height / 2,
                                    mainImage.Width, mainImage.Height),
                                0, 0, mainImage.Width, mainImage.Height, GraphicsUnit.Pixel, _disabledImageOpacity);
                        } else {
                            e.Graphics.DrawImage(mainImage, clientRectangleNotIncludeSplitButton.X + imageCenterGap / 2 - mainImage.Width / 2, Height / 2 - mainImage.Height / 2,
                                mainImage.Width, mainImage.Height);
                        }
                    } else if (ImageAlign == ContentAlignment.MiddleLeft) {
                        if (currentMainButtonState == AdvancedButtonState.Disabled) {
                            e.Graphics.DrawImage(mainImage, new Rectangle(4, Height / 2 - mainImage.Height / 2, mainImage.Width, mainImage.Height), 0, 0, mainImage.Width, mainImage.Height,
                                GraphicsUnit.Pixel, _disabledImageOpacity);
                        } else {
                            e.Graphics.DrawImage(mainImage, 4, Height / 2 - mainImage.Height / 2, mainImage.Width, mainImage.Height);
                        }

                        clientRectangleNotIncludeSplitButton.X += mainImage.Width;
                        clientRectangleNotIncludeSplitButton.Width -= mainImage.Width;
                    } else if (ImageAlign == ContentAlignment.MiddleRight) {
                        if (currentMainButtonState == AdvancedButtonState.Disabled) {
                            e.Graphics.DrawImage(mainImage, new Rectangle(Width - mainImage.Width - 4, Height / 2 - mainImage.Height / 2, mainImage.Width, mainImage.Height), 0, 0, mainImage.Width,
                                mainImage.Height, GraphicsUnit.Pixel, _disabledImageOpacity);
                        } else {
                            e.Graphics.DrawImage(mainImage, Width - mainImage.Width - 4, Height / 2 - mainImage.Height / 2, mainImage.Width, mainImage.Height);
                        }

                        clientRectangleNotIncludeSplitButton.Width -= mainImage.Width;
                    }
                }

                if (ShowSubItems) {
                    if (AutoExpandOnClick) {
                        if (!DontDrawAutoExpandArrow) {
                            Image dd_arrow = GetSubButtonImage(_style, MainButtonState);

                            if (dd_arrow != null) {
                                e.Graphics.DrawImage(dd_arrow, Width - 17, clientRectangleNotIncludeSplitButton.Y + (clientRectangleNotIncludeSplitButton.Height - dd_arrow.Height) / 2 + 1);
                            }
                        }
                    } else {
                        AdvancedButtonState currentArrowButtonState = SplitButtonState;

                        Image split_button = GetSubButtonImage(_style, currentArrowButtonState);

                        PaintStyle arrowbuttonStyles = _styles[_style][currentArrowButtonState];

                        ThemeManager.DrawButtonFrame(e.Graphics, arrowbuttonStyles.BackgroundBrush, arrowbuttonStyles.BorderPen, dropDownButtonRect, split_button, SplitButtonGroupLocation, true);
                    }
                }

                if (ShowSubItems && AutoExpandOnClick && !DontDrawAutoExpandArrow) {
                    clientRectangleNotIncludeSplitButton.Width -= 15;
                }

                clientRectangleNotIncludeSplitButton.X += TextLeftOffset;
                clientRectangleNotIncludeSplitButton.Width -= TextLeftOffset;
                e.Graphics.DrawString(Text, Font, buttonTextColor,
                    clientRectangleNotIncludeSplitButton, sf);
            } else if (IsCustomButtonStyles) {
                PaintStyle buttonStyles = _customStyles[MainButtonState];
                Rectangle clientRectangleNotIncludeImage = new Rectangle(0, 0, Width, Height);
                ThemeManager.DrawButtonFrame(e.Graphics, buttonStyles.BackgroundBrush, buttonStyles.BorderPen, clientRectangleNotIncludeImage,
                    null,  MainButtonGroupLocation, true);

                Image leftImage = buttonStyles.BackgroundImage;
                Image rightImage = buttonStyles.ForegroundImage;

                if (leftImage != null) {
                    Rectangle imageBound;

                    switch (ImageAlign) {
                        case ContentAlignment.MiddleLeft: {
                                imageBound = new Rectangle(8, Height / 2 - (leftImage.Height) / 2, leftImage.Width, leftImage.Height);
                                clientRectangleNotIncludeImage.X += imageBound.Right + 8;
                                clientRectangleNotIncludeImage.Width -= imageBound.Width + 8;
                            }
                            break;
                        case ContentAlignment.MiddleRight: {
                                imageBound = new Rectangle(Width - leftImage.Width - 8, Height / 2 - (leftImage.Height) / 2, leftImage.Width, leftImage.Height);
                                clientRectangleNotIncludeImage.Width -= imageBound.Width + 8;
                            }
                            break;
                        default: {
                                imageBound = new Rectangle(Width / 2 - leftImage.Width / 2, Height / 2 - (leftImage.Height) / 2, leftImage.Width, leftImage.Height);
                                clientRectangleNotIncludeImage = Rectangle.Empty;
                            }
                            break;
                    }

                    e.Graphics.DrawImageUnscaledAndClipped(leftImage, imageBound);
                }

                if (rightImage != null) {
                    Rectangle imageBound = new Rectangle(Width - 17, (Height - rightImage.Height) / 2 + 1, rightImage.Width, rightImage.Height);
                    e.Graphics.DrawImageUnscaledAndClipped(rightImage, imageBound);

                    clientRectangleNotIncludeImage.Width = Math.Max(0, clientRectangleNotIncludeImage.Width - 17);
                }

                if (!string.IsNullOrEmpty(Text)) {
                    e.Graphics.DrawString(Text, Font, buttonStyles.ForegroundBrush,
                        clientRectangleNotIncludeImage, sf);
                }
            } else {
                if (ApplyImagesDrawBackground || IsCustomBackgroundStyle) {
                    ButtonStyleMap std = _styles[AdvancedButtonStyle.Standard];
                    Brush buttonBackground = IsCustomBackgroundStyle ? CustomnormalStateBackgroundBrush : std[AdvancedButtonState.Normal].BackgroundBrush;
                    if (MainButtonState == AdvancedButtonState.Disabled || MainButtonState == AdvancedButtonState.CheckedDisabled) {
                        buttonBackground = IsCustomBackgroundStyle ? CustomdisabledStateBackgroundBrush : std[AdvancedButtonState.Disabled].BackgroundBrush;
                    } else if (MainButtonState == AdvancedButtonState.Pressed) {
                        if (IsCustomBackgroundStyle) {
                            buttonBackground = _checked ? CustomcheckedHoverStateBackgroundBrush : CustompressedStateBackgroundBrush;
                        } else {
                            buttonBackground = std[AdvancedButtonState.Pressed].BackgroundBrush;
                        }
                    } else if (MainButtonState == AdvancedButtonState.CheckedHover || MainButtonState == AdvancedButtonState.Hover) {
                        if (IsCustomBackgroundStyle) {
                            buttonBackground = _checked ? CustomcheckedHoverStateBackgroundBrush : CustomhoverStateBackgroundBrush;
                        } else {
                            buttonBackground = std[AdvancedButtonState.Hover].BackgroundBrush;
                        }
                    } else if (_checked) {
                        buttonBackground = IsCustomBackgroundStyle ? CustompressedStateBackgroundBrush : std[AdvancedButtonState.Pressed].BackgroundBrush;
                    }

                    if (buttonBackground != null) {
                        var borderPen = IsCustomBackgroundStyle && CustomBorderPen == null && buttonBackground is SolidBrush sb ? Drawing.ColorExtensions.ToPen(sb.Color) : null;

                        ThemeManager.DrawButtonFrame(e.Graphics, buttonBackground, borderPen, new Rectangle(0, 0, Width, Height),null, MainButtonGroupLocation, true);
                    }
                }

                int x = 0;
                if (!string.IsNullOrEmpty(Text)) {
                    Rectangle textRectangle = ClientRectangle;
                    if (Image != null) {
                        // Nudge from where the image draws to next to the image
                        textRectangle.X += Image.Width;
                        textRectangle.Width -= Image.Width;

                        // Adjust text to account for wrapped the image takes up
                        x = -(e.Graphics.MeasureString(Text, Font, textRectangle.Width, sf).ToSize().Width / 2);
                    }

                    e.Graphics.DrawString(Text, Font, _styles[AdvancedButtonStyle.Standard][AdvancedButtonState.Normal].ForegroundBrush, textRectangle, sf);
                }

                if (Image != null) {
                    Rectangle imageRectangle = ClientRectangle;
                    imageRectangle.Width = Image.Width;
                    imageRectangle.Height = Image.Height;

                    // Adjust the image based to account for the wrapped x value
                    imageRectangle.X = ((ClientRectangle.Width - imageRectangle.Width) / 2) + x;
                    imageRectangle.Y = (ClientRectangle.Height - imageRectangle.Height) / 2;

                    e.Graphics.DrawImage(Image, imageRectangle);
                }

                if (CustomBorderPen != null) {
                    Rectangle rect = new Rectangle(ClientRectangle.X, ClientRectangle.Y, ClientRectangle.Width - (int)CustomBorderPen.Width,
                        ClientRectangle.Height - (int)CustomBorderPen.Width);

                    if (MainButtonGroupLocation == AdvancedButtonGroupLocation.Middle) {
                        e.Graphics.DrawRectangle(CustomBorderPen, rect);
                    } else {
                        rect.Width += 1;
                        rect.Height += 1;
                        ThemeManager.DrawButtonFrame(e.Graphics, null, CustomBorderPen, rect,null, MainButtonGroupLocation, true);
                    }
                }
            }

            foreach (var item in DropDownItems) {
                e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                if (item.Tag is Drawing.IThemeResources themeResources && !themeResources.UseCustomImages) {
                    e.Graphics.FillEllipse(DotBrush, new Rectangle(Width - DotSize - 2, 2, DotSize, DotSize));
                }
            }
        }

        private static Image GetSubButtonImage(AdvancedButtonStyle buttonStyle, AdvancedButtonState ButtonState) {
            Image result = null;

            switch (buttonStyle) {
                case AdvancedButtonStyle.RssManager: {
                        result = _rssImageSplitDefault;
                    }
                    break;

                case AdvancedButtonStyle.ToolBar:
                case AdvancedButtonStyle.Standard:
                case AdvancedButtonStyle.Blue:
                case AdvancedButtonStyle.StrongRounded:
                case AdvancedButtonStyle.PrimaryFlat:
                case AdvancedButtonStyle.Link:
                case AdvancedButtonStyle.Custom:
                case AdvancedButtonStyle.Default:
                case AdvancedButtonStyle.Normal:
                case AdvancedButtonStyle.None:
                case AdvancedButtonStyle.PanelButtonStyle: {
                        result = _standardButtonImageSplitDefault;

                        if (ButtonState == AdvancedButtonState.Disabled) {
                            result = _standardButtonImageSplitDisabled;
                        } else if (ButtonState == AdvancedButtonState.Pressed || ButtonState == AdvancedButtonState.Hover) {
                            result = _standardButtonImageSplitHover;
                        }
                    }
                    break;

                case AdvancedButtonStyle.NumericButton: {
                        result = _numericButtonImageSplitDefault;

                        if (ButtonState == AdvancedButtonState.Disabled) {
                            result = _numericButtonImageSplitDisabled;
                        } else if (ButtonState == AdvancedButtonState.Pressed || ButtonState == AdvancedButtonState.Hover) {
                            result = _numericButtonImageSplitHover;
                        }
                    }
                    break;

                case AdvancedButtonStyle.CancelButton: {
                        result = _cancelButtonImageSplitDefault;

                        if (ButtonState == AdvancedButtonState.Disabled) {
                            result = _cancelButtonImageSplitDisabled;
                        } else if (ButtonState == AdvancedButtonState.Pressed || ButtonState == AdvancedButtonState.Hover) {
                            result = _cancelButtonImageSplitHover;
                        }
                    }
                    break;
            }

            return result;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool StandartContextMenuBehaviour {
            get {
                return standartContextMenuBehaviour;
            }
            set {
                standartContextMenuBehaviour = value;

                if (subItemsStrip != null) {
                    subItemsStrip.StandardContextMenuBehaviour = value;
                }
            }
        }

        public void ActionHideDropDown() {
            if (subItemsStrip != null) {
                subItemsStrip.Hide();
            }
        }

        public Size MinimumDropDownSize {
            get;
            set;
        }

        public void ShowSubItemsFunc() {
            if (DropDownItems == null || DropDownItems.Count == 0) {

                return;
            }

            PopupOpening?.Invoke(this, EventArgs.Empty);

            if (subItemsStrip == null) {
                subItemsStrip = new SubItemsDropDown();
                subItemsStrip.MinimumSize = MinimumDropDownSize;
                subItemsStrip.Renderer = ThemedMenuRenderer.Instance;

                subItemsStrip.Closed += new ToolStripDropDownClosedEventHandler(subItemsStrip_Closed);
                subItemsStrip.StandardContextMenuBehaviour = standartContextMenuBehaviour;
            }

            subItemsStrip.Items.Clear();

            subItemsStrip.Items.AddRange(DropDownItems.ToArray());

            foreach (var item in DropDownItems) {
                if (item.Text == "#hidden#") {
                    item.Visible = false;
                }
            }

            var dropDownRect = subItemsStrip.Bounds;
            dropDownRect.Location = this.PointToScreen(new Point(0, Height));

            subItemsStrip.Show(AdvancedComboBox.CorrectPopupLocation(this, dropDownRect));

            PopupOpen?.Invoke(this, EventArgs.Empty);
        }

        public void ClearDropDownItems() {
            DropDownItems.Clear();

            if (subItemsStrip != null) {
                subItemsStrip.Closed -= new ToolStripDropDownClosedEventHandler(subItemsStrip_Closed);
                subItemsStrip.Dispose();
                subItemsStrip = null;
            }
        }

        private void subItemsStrip_Closed(object sender, ToolStripDropDownClosedEventArgs e) {
            foreach (var item in DropDownItems) {
                if (item.Tag is Drawing.IThemeResources themeResources) {
                    themeResources.UseCustomImages = true;
                    Refresh();
                }
            }

            PopupClose?.Invoke(this, EventArgs.Empty);
        }

        public string NotAllowedReasonMainButtons {
            get => notAllowedReasonMainButton;
            set {
                notAllowedReasonMainButton = value;
                ToolTipForm.Instance.SetButtonCaption(this, notAllowedReasonMainButton);
            }
        }

        public void SetEnabilityByIsAllowed(bool enable, string caption) {
            if (InvokeRequired) {
                this.BeginInvoke(new Action<bool, string>(SetEnabilityByIsAllowed), enable, caption);
                return;
            }

            try {
                NotAllowedReasonMainButtons = enable ? null : caption;
                Enabled = enable;
            } catch {
            }
        }

        public string Tooltip {
            get => tooltip;
            set {
                if (value != tooltip) {
                    tooltip = value;

                    // Doesn't need to have a StayVisible time.
                    ToolTipForm.Instance.ShowTip(this, tooltip, false);
                }
            }
        }

        public System.Drawing.Image Image {
            get {
                if (_isUsingTheme) {
                    return ThemeImage;
                } else {
                    return base.Image;
                }
            }
            set {
                if (_isUsingTheme) {
                    ThemeImage = value;
                } else {
                    base.Image = value;
                }
            }
        }

        public System.Drawing.Image ImageCheked {
            get {
                if (_isUsingTheme) {
                    return ThemeImageCheked;
                } else {
                    return base.Image;
                }
            }
            set {
                if (_isUsingTheme) {
                    ThemeImageCheked = value;
                } else {
                    base.Image = value;
                }
            }
        }

        private void SetCurrentImage() {
            if (_isUsingTheme || IsCustomBackgroundStyle || IsCustomButtonStyles) {
                if (InvokeRequired) {
                    Invoke(new System.Action(Refresh));
                } else {
                    Refresh();
                }

                if (_isUsingTheme) {
                    return;
                }
            }

            System.Drawing.Image currentImage = CustomnormalStateImage;

            switch (MainButtonState) {
                case AdvancedButtonState.Hover: {
                        currentImage = CustomhoverStateImage;
                        break;
                    }
                case AdvancedButtonState.Pressed: {
                        currentImage = CustompressedStateImage;
                        break;
                    }
                case AdvancedButtonState.Disabled: {
                        currentImage = CustomdisabledStateImage;
                        break;
                    }
                case AdvancedButtonState.Checked: {
                        currentImage = CustomcheckedStateImage;
                        break;
                    }
                case AdvancedButtonState.CheckedHover: {
                        currentImage = CustomcheckedHoverStateImage != null ? CustomcheckedHoverStateImage : CustomcheckedStateImage;
                        break;
                    }
            }

            Image = currentImage;
        }

        #region Events ...

        public event EventHandler EnabledChanged;
        public event MouseEventHandler MouseDoubleClick;
        public event EventHandler SubButtonClick;
        public event EventHandler CheckedChanged;

        public event EventHandler PopupOpening;
        public event EventHandler PopupOpen;
        public event EventHandler PopupClose;

        protected override void OnMouseDown(MouseEventArgs e) {
            EnsureLinkOrder();
            if (!Enabled) {
                return;
            }

            if (!Focused) { 
                Focus();
            }

            if (e.Button != MouseButtons.Left) {
                return;
            }

            if (ShowSubItems) {
                if (dropDownButtonRect.Contains(e.Location) || AutoExpandOnClick) {
                    if (!dropDownButtonRect.Contains(e.Location)) {
                        mouseDown = true;
                    } else {
                        mouseSplitDown = true;
                    }

                    SetCurrentImage();

                    ShowSubItemsFunc();
                    return;
                }
            }

            mouseDown = true;
            SetCurrentImage();

            base.OnMouseDown(e);

            if (AutoCheckOnClick) {
                Checked = !Checked;
            }
        }

        protected override void OnMouseUp(MouseEventArgs e) {
            mouseDown = false;
            mouseSplitDown = false;

            SetCurrentImage();

            base.OnMouseUp(e);
        }

        protected override void OnMouseEnter(EventArgs e) {
            mouseIn = true;

            SetCurrentImage();

            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e) {
            base.OnMouseLeave(e);

            mouseIn = mouseSplitIn = false;

            SetCurrentImage();
        }

        protected override void OnMouseMove(MouseEventArgs e) {
            EnsureLinkOrder();
            base.OnMouseMove(e);

            if (ShowSubItems) {
                var xy = dropDownButtonRect.Contains(e.Location);

                if (xy != mouseSplitIn) {
                    // Doesn't need to have a StayVisible time.
                    ToolTipForm.Instance.ShowTip(this, xy ? TooltipSubButton : tooltip, false);

                    if (!xy) {
                        ToolTipForm.Instance.SetButtonCaption(this, notAllowedReasonMainButton);
                    }

                    mouseSplitIn = xy;
                    Refresh();
                }
            } else {
                mouseSplitIn = false;
            }
        }

        protected override void OnClick(EventArgs e) {
            if (!Enabled || (e is MouseEventArgs mouseEventArgs && mouseEventArgs.Button != MouseButtons.Left)) {
                return;
            }

            if (!mouseSplitIn && EnabledMainButton) {
                base.OnClick(e);
            } else if (mouseSplitIn && SubButtonClick != null) {
                SubButtonClick(this, e);
            }

            try {
                if (DialogResult != DialogResult.None) {
                    Form form = FindForm();
                    if (form != null) {
                        form.DialogResult = DialogResult;
                    }
                }
            } catch {
            }

            if (Group != null) {
                Group.ClickButton(this);
            }

            if (IsTradingButton) {
                TradeActions.RegisterTradingButtonClick();
            }
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e) {
            MouseDoubleClick?.Invoke(this, e);
        }

        protected override void OnEnabledChanged(EventArgs e) {
            base.OnEnabledChanged(e);
            Enabled = base.Enabled;
        }

        protected override void OnVisibleChanged(EventArgs e) {
            base.OnVisibleChanged(e);

            if (Group != null) {
                Group.UpdateButtonsGroupLocation();
            }
        }

        protected override void OnGotFocus(EventArgs e) {
            linkOrderField?.SetValue(this, null);
            base.OnGotFocus(e);
            EnsureLinkOrder();

            SetCurrentImage();
        }

        protected override void OnLostFocus(EventArgs e) {
            base.OnLostFocus(e);

            SetCurrentImage();
        }

        #endregion

        protected override void Dispose(bool disposing) {
            CheckedChanged = null;
            PopupClose = null;
            PopupOpen = null;

            if (DropDownItems != null) {
                while (DropDownItems.Count != 0) {
                    DropDownItems[0].Dispose();
                    DropDownItems.RemoveAt(0);
                }
            }

            if (subItemsStrip != null) {
                subItemsStrip.Dispose();
            }

            subItemsStrip = null;

            base.Dispose(disposing);
        }

        #region IButtonControl

        public void PerformClick() {
            if (!Enabled) {
                return;
            }

            try {
                if (this.DialogResult != DialogResult.None) {
                    Form form = this.FindForm();
                    if (form != null) {
                        form.DialogResult = this.DialogResult;
                    }
                }
            } catch {
            }

            if (Group != null) {
                Group.ClickButton(this);
            }

            base.OnClick(EventArgs.Empty);
            mouseDown = false;

            if (this.IsTradingButton) {
                TradeActions.RegisterTradingButtonClick();
            }
        }

        public void BeginInit() {
        }

        public void EndInit() {
        }

        #endregion

        #region ToolStripItem Impl ...

        public string ToolStripItemText {
            get {
                if (!string.IsNullOrEmpty(toolStripItemText)) {
                    return toolStripItemText;
                }

                if (!string.IsNullOrEmpty(Text)) {
                    return Text;
                }

                if (!string.IsNullOrEmpty(tooltip)) {
                    return tooltip;
                }

                return ToolTipForm.Instance.GetTipText(this);
            }
            set => toolStripItemText = value;
        }

        private string toolStripItemText;

        public void SetToolStripItemImages(Image normalStateImage, Image hoverStateImage) {
            normalStateToolStripItemImage = normalStateImage;
            hoverStateToolStripItemImage = hoverStateImage;
        }

        public Func<ToolStripItem> GetCustomToolstripItem;

        private System.Drawing.Image normalStateToolStripItemImage;
        private System.Drawing.Image hoverStateToolStripItemImage;
        public ToolStripItem GetToolstripItem() {
            if (GetCustomToolstripItem == null) {
                ToolStripMenuItem item = new ToolStripMenuItem(
                    ToolStripItemText) {
                        Enabled = Enabled,
                        ToolTipText = tooltip,
                        DisplayStyle = ToolStripItemDisplayStyle.Text,
                        Checked = Checked,
                        Image = normalStateToolStripItemImage == null ? Image : normalStateToolStripItemImage
                    };

                if (normalStateToolStripItemImage != null && hoverStateToolStripItemImage != null) {
                    item.MouseEnter += new EventHandler((object obj, EventArgs e) => {
                        item.Image = hoverStateToolStripItemImage;
                    });

                    item.MouseLeave += new EventHandler((object obj, EventArgs e) => {
                        item.Image = normalStateToolStripItemImage;
                    });
                }

                if (DropDownItems != null && DropDownItems.Count > 0) {
                    item.DropDownItems.AddRange(DropDownItems.ToArray());
                }

                item.Click += new EventHandler((object obj, EventArgs e) => {
                    base.OnClick(e);
                });

                return item;
            }

            return GetCustomToolstripItem();
        }

        #endregion

        #region IToolTipProvider Impl ...

        public TooltipPlacement TooltipDirection { get; set; }

        public Rectangle TooltipArea {
            get {
                Rectangle rect = (mouseSplitIn) ? dropDownButtonRect : this.Bounds;

                return (mouseSplitIn || this.Parent == null) ? RectangleToScreen(rect) : this.Parent.RectangleToScreen(rect);
            }
        }

        #endregion
    }
}
