/*
 * Defines four Windows Forms controls used in order entry. AccountLinkControl pairs an account
 * lookup with a toggle button, passing the lookup's selection and the button's checked state to
 * its owner as events. AccountsMultiCheckBoxSelector fills a drop-down with checkable account
 * items and reports the checked accounts when its popup closes. StyledButtonBase is an owner-drawn
 * button clipped to a rounded shape that chooses image and background from hover and checked
 * state. BadgeButton draws a small count bubble on top of that button.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using Core2;
using Controls2;
using Resources;
using Rendering;
using AccountLookup;
using AccountMenu;

namespace OrderEntry2
{
    /// <summary>
    /// Composite control that lays a lookup and a toggle button side by side and raises its own
    /// events for their changes.
    /// </summary>
    internal class AccountLinkControl : Control, IThemeable, ILocalizable
    {
        private AccountLookup2 accountLookup;

        private AdvancedButton linkButton;

        /// <summary>
        /// Raised with the link button's new checked state each time that state changes, whether
        /// from a click or from LinkButtonChecked.
        /// </summary>
        public event EventHandler<bool> AccountLinkingChanged;

        public event EventHandler<List<Account>> AccountChanged;

        /// <summary>
        /// Handlers are attached directly to the inner lookup's AccountLookupFormShown event, so
        /// they depend on accountLookup being created, which the constructor does before anyone can
        /// subscribe.
        /// </summary>
        public event Action ClearRequested
        {
            add
            {
                accountLookup.AccountLookupFormShown += value;
            }
            remove
            {
                accountLookup.AccountLookupFormShown -= value;
            }
        }

        public bool ButtonVisible
        {
            get
            {
                return ((Control)linkButton).Visible;
            }
            set
            {
                ((Control)linkButton).Visible = value;
            }
        }

        public bool LinkButtonChecked
        {
            get
            {
                return linkButton.Checked;
            }
            set
            {
                linkButton.Checked = value;
            }
        }

        public AccountLinkControl()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            BackColor = Color.Transparent;

            // Controls must exist before ThemeChanged runs, because it styles linkButton.
            InitializeControls();
            ThemeChanged();
        }

        /// <summary>
        /// Reloads the lookup with the accounts filtered from the current user session cache,
        /// passing selectedAccount so the lookup can mark it.
        /// </summary>
        public void SetSelectedAccount(Account selectedAccount)
        {
            accountLookup.AddItems(global::Charting.UserSession.Current.GetAccountCache().GetFilteredAccounts(true, true, false), false, selectedAccount, true);
        }

        private void InitializeControls()
        {
            Margin = Padding.Empty;
            Padding = Padding.Empty;
            Dock = DockStyle.Fill;
            accountLookup = new AccountLookup2
            {
                ForceShow = true,
                Size = new Size(100, 25)
            };
            // Relays the lookup's selection list unchanged, with this control as sender.
            accountLookup.SelectedItemsChanged += delegate (List<Account> selectedAccounts)
            {
                this.AccountChanged?.Invoke(this, selectedAccounts);
            };
            // AutoCheckOnClick makes each click flip Checked, which then reaches
            // AccountLinkingChanged through the CheckedChanged handler below.
            linkButton = new AdvancedButton
            {
                Name = "accountLinkButton",
                Size = new Size(25, 25),
                ImageAlign = ContentAlignment.MiddleCenter,
                MainButtonGroupLocation = AdvancedButtonGroupLocation.Single, // a button on its own, framed on all sides
                AutoCheckOnClick = true,
                TabStop = false
            };
            linkButton.CheckedChanged += delegate
            {
                OnLinkButtonCheckedChanged();
            };
            // Children are placed by OnResize rather than by docking.
            Controls.Add(accountLookup);
            Controls.Add(linkButton);
        }

        /// <summary>
        /// Both children are centred vertically. The lookup stays at the left edge and the button
        /// is placed against the right edge.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            // For example, with Height 31 and a lookup 25 high, the lookup's top is 31 / 2 - 25 /
            // 2 = 15 - 12 = 3.
            base.OnResize(e);
            ((Control)accountLookup).Location = new Point(0, Height / 2 - ((Control)accountLookup).Height / 2);
            ((Control)linkButton).Location = new Point(Width - ((Control)linkButton).Width, Height / 2 - ((Control)linkButton).Height / 2);
        }

        private void OnLinkButtonCheckedChanged()
        {
            this.AccountLinkingChanged?.Invoke(this, linkButton.Checked);
        }

        public void ThemeChanged()
        {
            // Can be called again after construction to restyle the button for a new theme; each
            // call builds a fresh style map and applies it.
            Theme theme = AppContext2.Instance.ThemeColors;

            // Checked pressed and disabled states reuse the plain checked image. Only hover has
            // its own checked image.
            // The style table has no "custom" style: the toolbar one, whose images are replaced below.
            AdvancedControls.ButtonStyleMap avancedButtonStyle = AdvancedControls.ButtonStyleMap.Create(AdvancedButtonStyle.ToolBar);
            avancedButtonStyle.SetImages(theme.GetBitmap("components.window_header.account_default.png"),
                theme.GetBitmap("components.window_header.account_hover.png"),
                theme.GetBitmap("components.window_header.account_pressed.png"),
                theme.GetBitmap("components.window_header.account_disabled.png"));

            avancedButtonStyle.SetCheckedImages(theme.GetBitmap("components.window_header.account_checked.png"),
                theme.GetBitmap("components.window_header.account_checked_hover.png"),
                theme.GetBitmap("components.window_header.account_checked.png"),
                theme.GetBitmap("components.window_header.account_checked.png"));

            // The dropdown background fills every state except hover, which takes the toolbar
            // hover colour, and the checked states use the same pair.
            Color backgroundColor = theme.Colors.DropdownMenu_BackgroundColor;
            Color colorProperty = theme.Colors.Button_Toolbar_BackgroundHoverColor;
            avancedButtonStyle.SetBackgroundColors(backgroundColor, colorProperty, backgroundColor, backgroundColor);
            avancedButtonStyle.SetCheckedBackgroundColors(backgroundColor, colorProperty, backgroundColor, backgroundColor);

            linkButton.ApplyStyles(avancedButtonStyle);
            // The border pen uses the background colour, so the frame blends into the fill.
            linkButton.CustomBorderPen = BrushFactory.CreatePen(backgroundColor);
        }

        public void Localize()
        {
            // The null check covers a call made before InitializeControls has created the lookup.
            accountLookup?.Localize();
        }
    }

    [ScreenName("AccountsMultiCkeckBoxSelector")]
    internal class AccountsMultiCheckBoxSelector : SelectionDropDownControl
    {
        /// <summary>
        /// Sets the drop-down's starting minimum size and the text layout of the main button.
        /// </summary>
        public AccountsMultiCheckBoxSelector()
        {
            mainButton.MinimumDropDownSize = new Size(198, 25);
            mainButton.StandartContextMenuBehaviour = false;
            // Values are reported once, when the popup closes, rather than on each check change.
            mainButton.PopupClose += delegate
            {
                RaiseValuesChanged();
            };
            mainButton.TextAlignment = StringAlignment.Near;
            mainButton.TextLeftOffset = 8;
        }

        /// <summary>
        /// Replaces all drop-down items with one AccountCheckItem per tuple, using Item2 as the
        /// starting checked state.
        /// </summary>
        public void LoadAccounts(List<Tuple<Account, bool>> data)
        {
            mainButton.DropDownItems.Clear();

            List<Account> accounts = data.Select(delegate (Tuple<Account, bool> x)
            {
                return x.Item1;
            }).ToList();
            // Preference display is turned on for all items if any one account has a known
            // preferred instrument type, so every row shares one layout.
            bool checkPreferences = accounts.Any(((Account acc) => acc.PrefferedInstrumentType != global::LorbeVik.Cache.Instruments.InstrumentTypeEnum.UNKNOWN));
            int maxDealerWidth = AccountTypeMenuItem.GetMaxAccountTypeWidth(accounts);
            // Widest item plus 28, floored at 198. For example, a measured width of 150 gives 178
            // and the drop-down stays 198 wide; 220 gives 248.
            int num = AccountTypeMenuItem.GetMaxItemWidth(accounts, ((Control)mainButton).Font, checkPreferences, maxDealerWidth) + 28;
            int num2 = Math.Max(198, num);

            mainButton.MinimumDropDownSize = new Size(Math.Max(198, num), 25);

            foreach (Tuple<Account, bool> dataItem in data)
            {
                // Each item receives the shared column width and total width so all rows line up.
                AccountCheckItem item = new AccountCheckItem(dataItem.Item1, checkPreferences, maxDealerWidth, num2);
                item.Checked = dataItem.Item2;
                mainButton.DropDownItems.Add(item);
            }
        }

        /// <summary>
        /// Adds no click handling of its own, so the selection is only reported through PopupClose.
        /// </summary>
        protected override void OnButtonClicked()
        {

        }

        /// <summary>
        /// Yields nothing when the button or its item collection is null, so the counts below
        /// return 0 instead of throwing.
        /// </summary>
        private IEnumerable<AccountCheckItem> GetItems()
        {
            return from item in mainButton?.DropDownItems?.OfType<AccountCheckItem>() ?? Enumerable.Empty<AccountCheckItem>()
                   select item;
        }

        /// <summary>
        /// Counts every drop-down item, while SelectedCount only counts AccountCheckItem entries.
        /// </summary>
        public override int Count => mainButton?.DropDownItems?.Count ?? 0;

        public override int SelectedCount => GetItems().Count((item) => item.Checked);

        public override bool IsAnyItemChecked => SelectedCount > 0;

        public override string GetSelectedItemText()
        {
            // Returns the login of the first checked item in list order, or an empty string when
            // none is checked.
            return GetItems().FirstOrDefault((item) => item.Checked)?.Account.AccountLogin ?? String.Empty;
        }

        /// <summary>
        /// Lazily evaluated: the checked state is read when the result is enumerated, not when this
        /// is called.
        /// </summary>
        public IEnumerable<Account> GetCheckedAccounts()
        {
            return from item in GetItems()
                   where item.Checked
                   select item.Account;
        }
    }

    /// <summary>
    /// Owner-drawn button base; derived classes set images, text and colours, and painting, click
    /// and hover handling live here.
    /// </summary>
    public abstract class StyledButtonBase : UserControl, IThemeable, ILocalizable
    {
        /// <summary>
        /// Shared by every instance and by BadgeButton's badge text; it is a clone, so it is a
        /// separate copy from the default format.
        /// </summary>
        protected static readonly StringFormat textFormat;

        private System.ComponentModel.IContainer components = null;

        private Image normalImage;

        private Image checkedImage;

        private Brush normalBrush;

        private Brush checkedBrush;

        private string buttonText;

        private string imageName;

        private bool isToggleButton;

        private bool isChecked;

        /// <summary>
        /// One-shot flag: when set, the next click is swallowed and the flag resets.
        /// </summary>
        private bool suppressClick;

        private bool isHovered;

        public Image NormalImage
        {
            get
            {
                return normalImage;
            }
            set
            {
                normalImage = value;
            }
        }

        public Image CheckedImage
        {
            get
            {
                return checkedImage;
            }
            set
            {
                checkedImage = value;
            }
        }

        public Brush NormalBrush
        {
            get
            {
                return normalBrush;
            }
            set
            {
                normalBrush = value;
            }
        }

        public Brush CheckedBrush
        {
            get
            {
                return checkedBrush;
            }
            set
            {
                checkedBrush = value;
            }
        }

        public string ButtonText
        {
            get
            {
                return buttonText;
            }
            set
            {
                buttonText = value;
            }
        }

        public string ImageName
        {
            get
            {
                return imageName;
            }
            set
            {
                if (imageName != value)
                {
                    imageName = value;
                    // Applied only when the name actually changes. The constructor sets the field
                    // directly, so the empty initial name is never applied. The derived buttons
                    // set it to their localized tooltip text, which the tooltip service shows.
                    TooltipTypes.ToolTipR.Instance().SetToolTip(this, imageName, false, false);
                }
            }
        }

        public bool IsToggleButton
        {
            get
            {
                return isToggleButton;
            }
            set
            {
                isToggleButton = value;
            }
        }

        public bool Checked
        {
            get
            {
                return isChecked;
            }
            set
            {
                // Only a real change raises CheckedStateChanged and repaints, so setting the same
                // value twice raises nothing.
                if (isChecked != value)
                {
                    isChecked = value;
                    this.CheckedStateChanged?.Invoke(this, EventArgs.Empty);
                    Refresh();
                }
            }
        }

        public bool SuppressClick
        {
            get
            {
                return suppressClick;
            }
            internal set
            {
                suppressClick = value;
            }
        }

        public event EventHandler CheckedStateChanged;

        protected StyledButtonBase()
        {
            imageName = "";
            InitializeComponent();
            DoubleBuffered = true;
            ResizeRedraw = true;
            // ThemeChanged is virtual and runs here, before any derived constructor body, so
            // overrides must not rely on fields that a derived constructor sets.
            ThemeChanged();
        }

        static StyledButtonBase()
        {
            textFormat = RenderResources.DefaultStringFormat.Clone() as StringFormat;
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            UpdateRegion();
        }

        private void UpdateRegion()
        {
            // Corner radius 7; the region clips both painting and mouse hit-testing to the rounded
            // shape, and the path is disposed once the region has been built from it.
            using (GraphicsPath path = AppHost.AppContext2.CreateRoundedPath(ClientRectangle, 7, AppHost.TextAnchor.All, true))
            {
                Region = new Region(path);
            }

            // Repaints at once, because the new region changes what is visible.
            Refresh();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Hover shows the checked image even on an unchecked button, but the background
            // changes only with the checked state.
            Image image = ((isHovered || isChecked) ? CheckedImage : NormalImage);
            Brush background = (isChecked ? CheckedBrush : NormalBrush);
            // The foreground brush is created for each paint and disposed right after drawing.
            using (SolidBrush foreground = BrushFactory.CreateSolidBrush(ForeColor))
            {
                DrawButton(e.Graphics, image, background, foreground, null,
                    ButtonText, ClientRectangle, Font);
            }
        }

        /// <summary>
        /// Order matters: a suppressed click returns before the toggle logic; a toggle button flips
        /// Checked and skips base.OnClick, so its Click event is not raised.
        /// </summary>
        protected override void OnClick(EventArgs e)
        {
            if (SuppressClick)
            {
                SuppressClick = false;
                return;
            }

            if (isToggleButton)
            {
                Checked = !Checked;
                return;
            }

            base.OnClick(e);
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            isHovered = true;
            Refresh();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            isHovered = false;
            Refresh();
        }

        /// <summary>
        /// Static so it can draw with any brushes and rectangle; null background, border or image
        /// simply skip that layer.
        /// </summary>
        internal static void DrawButton(Graphics gr, Image image, Brush background, Brush foreground, Pen border, string text, Rectangle buttonRect, Font font)
        {
            if (background != null)
            {
                gr.FillRectangle(background, buttonRect);
            }

            if (border != null)
            {
                App.Rendering.GraphicsExtensions.DrawRectangleInset(gr, border, buttonRect, 0, 0, 0, 0);
            }

            if (string.IsNullOrEmpty(text))
            {
                if (image != null)
                {
                    Rectangle dstRect = App.Runtime.ThemeManager.CenterImageRect(buttonRect, image.Size);
                    // With no text, the image is centred and then moved 4 pixels left.
                    dstRect.Offset(-4, 0);
                    gr.DrawImageUnscaledAndClipped(image, dstRect);
                }
            }
            else
            {
                if (image != null)
                {
                    // The image is centred in the space above a 24-pixel text strip. For example,
                    // a 60-pixel-high button and 16-pixel image give a top of (60 - 16 - 24) / 2 =
                    // 10.
                    Rectangle dstRect2 = new Rectangle(buttonRect.X + (buttonRect.Width - image.Width) / 2, buttonRect.Y + (buttonRect.Height - image.Height - 24) / 2, image.Width, image.Height);
                    gr.DrawImageUnscaledAndClipped(image, dstRect2);
                }

                // Text gets a 15-pixel band starting 24 pixels above the bottom, so for a 60-pixel
                // button it spans y 36 to 51.
                Rectangle layoutRectangle = new Rectangle(buttonRect.X, buttonRect.Bottom - 24, buttonRect.Width, 15);
                gr.DrawString(text, font, foreground, layoutRectangle, textFormat);
            }
        }

        public virtual void ThemeChanged()
        {
            com.TalnoNor.Trading.ThemeColors colors = AppContext2.Instance.ThemeColors.Colors;

            // Replaces both brushes with new ones from the current theme; OnPaint picks between
            // them.
            NormalBrush = BrushFactory.CreateSolidBrush(colors.AppWindow_BackgroundColor);
            CheckedBrush = BrushFactory.CreateSolidBrush(colors.SlidingPanel_BackgroundColor);
        }

        public virtual void Localize()
        {

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
        }
    }

    /// <summary>
    /// Adds a count bubble drawn after the base button's content, so it sits on top.
    /// </summary>
    public class BadgeButton : StyledButtonBase
    {
        private int badgeCount;

        private SolidBrush badgeBackground;

        private SolidBrush badgeForeground;

        /// <summary>
        /// Virtual so a derived class can supply the count; DrawBadge reads the count only through
        /// this method.
        /// </summary>
        public virtual int GetCount()
        {
            return badgeCount;
        }

        /// <summary>
        /// Stores the value without repainting, so the bubble changes at the next paint.
        /// </summary>
        public void SetBadgeCount(int value)
        {
            badgeCount = value;
        }

        public SolidBrush BadgeBackground
        {
            get
            {
                return badgeBackground;
            }
            set
            {
                badgeBackground = value;
            }
        }

        public SolidBrush BadgeForeground
        {
            get
            {
                return badgeForeground;
            }
            set
            {
                badgeForeground = value;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            DrawBadge(e.Graphics);
        }

        public void DrawBadge(Graphics gr)
        {
            int num = GetCount();
            // Zero and negative counts draw nothing.
            if (num <= 0)
            {
                return;
            }

            gr.SmoothingMode = SmoothingMode.AntiAlias;
            int width = (num < 10) ? 12 : ((num <= 99) ? 12 : 16);
            int height = 12;
            // Anchored to the upper right of the centre. For a 40 by 40 client area and count 5,
            // width is 12, x is 20 + 4 = 24 and y is 20 - 4 - 12 = 4.
            int x = ClientRectangle.X + ClientRectangle.Width / 2 + 4;
            int y = ClientRectangle.Y + ClientRectangle.Height / 2 - 4 - width;
            int length = num.ToString().Length;
            // Digit count adjusts the text rectangle: one digit moves it 1 right and 1 up from the
            // ellipse; three or more characters move both rectangles 1 left and 3 down.
            int num2 = ((length < 2) ? 1 : 0);
            int num3 = ((length < 2) ? (-1) : 1);
            int num4 = ((length > 2) ? 1 : 0);
            // For count 5 above, the ellipse is at (24, 4) and the text at (25, 3). For count 150,
            // width is 16, y is 0, the ellipse is at (23, 3) and the text at (23, 4).
            Rectangle rectangle = new Rectangle(x - num4, y + 3 * num4, width, height);
            Rectangle rect = new Rectangle(x + num2 - num4, y + num3 + 3 * num4, width, height);
            gr.FillEllipse(BadgeBackground, rectangle);
            // Counts over 99 show "99+", so the text never needs more than three characters.
            string s = ((num > 99) ? "99+" : num.ToString());
            // Single digits use the larger bold font; all higher counts use the smaller one so
            // they fit the bubble.
            Font font = ((num < 10) ? AppContext2.Instance.GetFonts().Font9Bold : AppContext2.Instance.GetFonts().Font7);
            gr.DrawString(s, font, BadgeForeground, rect, StyledButtonBase.textFormat);
        }
    }
}
