/*
 * A password text box that masks input with a bullet and can show an optional toggle icon at its
 * right edge. Clicking the icon flips ShowPassword, switches the mask character and re-picks the
 * icon and tooltip. Mouse enter and leave pick the hovered or default variant of the icon.
 * ThemeChanged must load the four icon bitmaps before UpdateShowPasswordImage uses them. Resizing
 * shrinks the inner text box and moves the icon back into place.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using AdvancedControls;
using OriginalName = AdvancedControls.ComponentNameAttribute;

// ReSharper disable ConditionIsAlwaysTrueOrFalse
namespace com.TalnoNor.Trading.controls.AdvancedStyle
{
    // Inside the namespace, so that the class comes before the namespace Terminal.
    using Terminal = dm.Terminal;

    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    [OriginalName("AdvancedPasswordBox")]
    public class AdvancedPasswordBox : AdvancedTextBox
    {
        #region Поля

        private const char PASSWORD_CHAR = '●';

        /// <summary>
        /// Child control that hosts the toggle icon; it stays hidden until ShowPasswordAllowed is
        /// set to true.
        /// </summary>
        private readonly PictureBox _showPasswordPictureBox = new PictureBox();

        private string _showPasswordOffToolTip;
        private string _showPasswordOnToolTip;
        private Image _showPasswordOnImageDefault;
        private Image _showPasswordOnImageHovered;
        private Image _showPasswordOffImageDefault;
        private Image _showPasswordOffImageHovered;
        private bool _showPasswordAllowed;
        private bool _isShowPasswordImageHovered;

        #endregion Поля

        #region Свойства

        /// <summary>
        /// PasswordChar follows this value only in the icon click handler; assigning it directly
        /// changes just which icon and tooltip the next update picks.
        /// </summary>
        public bool ShowPassword { get; set; }

        /// <summary>
        /// Forwards to the inner textBox, so handlers fire on each text change and receive the
        /// inner box as sender.
        /// </summary>
        public event EventHandler PasswordChanged
        {
            add { textBox.TextChanged += value; }
            remove { textBox.TextChanged -= value; }
        }

        public bool ShowPasswordAllowed
        {
            get { return _showPasswordAllowed; }
            set
            {
                _showPasswordAllowed = value;
                _showPasswordPictureBox.Visible = _showPasswordAllowed;
            }
        }
        #endregion Свойства



        #region Конструкторы

        public AdvancedPasswordBox()
        {
            PasswordChar = PASSWORD_CHAR;
            RemoveSpacesWhenPasting = true;

            // Called before UpdateShowPasswordImage below, which needs the bitmaps it loads.
            ThemeChanged();

            _showPasswordOffToolTip = Charting.Localization2.Translate("AdvancedPasswordBoxWPF.showPasswordOff.ToolTip");
            _showPasswordOnToolTip = Charting.Localization2.Translate("AdvancedPasswordBoxWPF.showPasswordOn.ToolTip");

            _showPasswordPictureBox.Size = new Size(16, 15);
            _showPasswordPictureBox.SizeMode = PictureBoxSizeMode.CenterImage;
            _showPasswordPictureBox.Click += _showPasswordPictureBox_Click;
            // Hover state only chooses the icon variant; the click handler is what flips the mode.
            _showPasswordPictureBox.MouseLeave += delegate
            {
                _isShowPasswordImageHovered = false;
                UpdateShowPasswordImage();
            };
            _showPasswordPictureBox.MouseEnter += delegate
            {
                _isShowPasswordImageHovered = true;
                UpdateShowPasswordImage();
            };

            UpdateShowPasswordImage();
            _showPasswordPictureBox.BringToFront();
            // Hidden whatever the theme; setting ShowPasswordAllowed reveals it.
            _showPasswordPictureBox.Visible = false;
            _showPasswordPictureBox.SizeMode = PictureBoxSizeMode.CenterImage;
            Controls.Add(_showPasswordPictureBox);
        }


        #endregion Конструкторы

        #region Методы

        private void _showPasswordPictureBox_Click(object sender, EventArgs e)
        {
            // Toggles between no mask character ('\0') and the bullet.
            ShowPassword = !ShowPassword;
            PasswordChar = ShowPassword ? '\0' : PASSWORD_CHAR;
            UpdateShowPasswordImage();
        }

        private void UpdateShowPasswordImage()
        {
            // The tooltip names the action the next click performs: with the password shown, it
            // offers the "off" text.
            ToolTipForm.Instance.ShowTipDirected(_showPasswordPictureBox, ShowPassword ? _showPasswordOffToolTip : _showPasswordOnToolTip, TooltipPlacement.Top, Rectangle.Empty, false, false);

            Image dataOff, dataOn;
            if (_isShowPasswordImageHovered)
            {
                dataOff = _showPasswordOffImageHovered;
                dataOn = _showPasswordOnImageHovered;
            }
            else
            {
                dataOff = _showPasswordOffImageDefault;
                dataOn = _showPasswordOnImageDefault;
            }
            // For example, shown and hovered gives _showPasswordOffImageHovered, and hidden and
            // not hovered gives _showPasswordOnImageDefault.
            _showPasswordPictureBox.Image = ShowPassword ? dataOff : dataOn;
            UpdateShowPasswordImageLocation();
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();

            _showPasswordOnImageDefault = Terminal.Instance.AppTheme.GetBitmap("components.passwordbox.show_password_on_default.png", false);
            _showPasswordOnImageHovered = Terminal.Instance.AppTheme.GetBitmap("components.passwordbox.show_password_on_hovered.png", false);
            _showPasswordOffImageDefault = Terminal.Instance.AppTheme.GetBitmap("components.passwordbox.show_password_off_default.png", false);
            _showPasswordOffImageHovered = Terminal.Instance.AppTheme.GetBitmap("components.passwordbox.show_password_off_hovered.png", false);
            // Applies the new bitmaps directly, without the tooltip and relocation that
            // UpdateShowPasswordImage performs.
            _showPasswordPictureBox.Image = ShowPassword
                ? (_isShowPasswordImageHovered ? _showPasswordOffImageHovered : _showPasswordOffImageDefault)
                : (_isShowPasswordImageHovered ? _showPasswordOnImageHovered : _showPasswordOnImageDefault);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (textBox != null)
                textBox.Width -= _showPasswordPictureBox.Width + 5;
            UpdateShowPasswordImageLocation();
        }

        private void UpdateShowPasswordImageLocation()
        {
            // Right-aligned with a 5 px margin and centred vertically: in a 120x24 client area the
            // 16x15 icon lands at (99, 4), the height difference of 9 halved by integer division.
            _showPasswordPictureBox.Location = new Point(ClientSize.Width - _showPasswordPictureBox.Width - 5, (ClientSize.Height - _showPasswordPictureBox.Height) / 2);
        }
        #endregion Методы
    }
}
