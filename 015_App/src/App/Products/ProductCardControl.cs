/*
 * Shows one product entitlement as a Windows Forms card with a logo, the symbol, a price and an
 * action button. The button's text and colors follow whether the product is subscribable,
 * subscribed or has a pending request. The constructor builds the child controls, applies the
 * product, then themes and localizes the card, and ApplyProduct can be called later to refresh the
 * same card. Flags set by ApplyProduct drive UpdateActionButton and UpdateProductPriceBrush, while
 * the price text comes from a ProductPrices object and is split into styled parts for the price
 * label. Hover state is tracked across the card and its children, and button clicks are passed on
 * through ActionButtonClick.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Bindings2;
using Catalog;
using Controls2;
using Core2;
using Resources;
using App.Shared;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using ButtonStyle = AdvancedControls.PaintStyle;
using Product = EntitlementSubscriptions.ProductEntitlement;
using BitmapScaling = App.Runtime.ScaleMode;

namespace App.Products
{
    /// <summary>
    /// Each instance gets its own identifier at construction, exposed through Guid. The fields
    /// below hold theme-derived colors, pens and icons plus translated button texts, refreshed by
    /// ThemeChanged and Localize rather than at the point of use.
    /// </summary>
    [ScreenName("ProductCardControl")]
    public class ProductCardControl : UserControl, IThemeChangedHandler, ILocalizable, CellBase
    {
        private System.ComponentModel.IContainer components = null;
        private AdvancedPictureBox logoPictureBox;
        private AdvancedPictureBox infoPictureBox;
        private AdvancedLabel nameLabel;
        private AdvancedPriceLabel priceLabel;
        private AdvancedButton actionButton;

        /// <summary>
        /// Background and border choices for the two hover states. OnPaint and the mouse handlers
        /// pick between them, and ThemeChanged replaces them; the constructor runs ThemeChanged
        /// before any painting can use them.
        /// </summary>
        private Color defaultBackColor;
        private Color hoverBackColor;
        private Pen defaultBorderPen;
        private Pen hoverBorderPen;
        private Image infoDefaultImage;
        private Image infoHoverImage;
        private ProductPrices priceObject;
        /// <summary>
        /// Button texts filled by Localize. They are still null while the constructor runs
        /// ApplyProduct, which is why Localize runs afterwards and sets the button text again.
        /// </summary>
        private string unsubscribeLabel;
        private string subscribeLabel;
        private string subscribedLabel;
        private string cancelLabel;
        private string cancelLabelTooltip;
        /// <summary>
        /// The pending request's date, time and symbol joined by spaces, inserted into
        /// cancelLabelTooltip as its first placeholder; null when there is no pending request,
        /// which leaves the button without a tooltip.
        /// </summary>
        private string cancelTooltipValues;
        /// <summary>
        /// Set by ApplyProduct: isSubscribable is the inverse of the product's subscribed flag, and
        /// requestExistsAndCancellable mirrors its pending flag. Wherever both are tested, the
        /// pending flag is checked first and wins.
        /// </summary>
        private bool isSubscribable;
        private bool requestExistsAndCancellable;
        /// <summary>
        /// True while the pointer is over the info icon; ThisControl_MouseEnter then keeps the card
        /// out of its hover look.
        /// </summary>
        private bool isInfoImageHovered;
        private bool isHovered;
        /// <summary>
        /// True only when ApplyProduct loaded a product logo bitmap. False means the default vector
        /// image is shown, which ThemeChanged reloads and UpdateShadowImages leaves without a
        /// shadow.
        /// </summary>
        private bool vectorImagedSuccessfully;
        private readonly string guid;

        public ProductCardControl(Product product)
        {
            // The identifier is readonly, so it stays fixed for the card's lifetime even when
            // ApplyProduct swaps products. Children must exist before ApplyProduct touches them.
            // The price text is not built here because Localize, which runs last, fills the labels
            // and then rebuilds both the button text and the price text.
            guid = GuidFactory.NewGuid();
            InitializeComponents();
            ApplyProduct(product, false);
            ThemeChanged();
            Localize();
        }

        /// <summary>
        /// Raised after a click on the action button, with the card as sender so a handler can read
        /// ProductId; the card itself does not change any subscription state.
        /// </summary>
        public event EventHandler ActionButtonClick;

        public int ProductId { get; private set; }

        /// <summary>
        /// Fonts and texts are reread from the app context and the translation table, then the
        /// button text and price parts are rebuilt from them. priceObject must already exist, which
        /// the constructor guarantees by applying a product first.
        /// </summary>
        public void Localize()
        {
            nameLabel.Font = AppContext2.Instance.GetFonts().ProductNameFont();
            priceLabel.Font = AppContext2.Instance.GetFonts().ProductPriceFont();
            subscribeLabel = global::Charting.Localization2.Translate("AdditionalProperty.Subscribe");
            subscribedLabel = global::Charting.Localization2.Translate("AdditionalProperty.Subscribed");
            unsubscribeLabel = global::Charting.Localization2.Translate("AdditionalProperty.Unsubscribe");
            cancelLabel = global::Charting.Localization2.Translate("panel.Products.Request.CancelRequest");
            cancelLabelTooltip = global::Charting.Localization2.Translate("panel.Products.Request.CancelRequest.Tooltip");
            UpdateActionButton();
            UpdateProductPrice();
        }
        /// <summary>
        /// Recolors the labels, button styles, icons and hover colors from the current theme. A
        /// loaded product logo is kept; only the default vector image is reloaded at the logo box
        /// size. New pens are created on each call, and the card is returned to its non-hover
        /// background.
        /// </summary>
        public void ThemeChanged()
        {
            Theme theme = AppContext2.Instance.ThemeColors;
            ThemeColors colors = theme.Colors;
            nameLabel.CustomForeColor = colors.ProductCardDescriptionForegroundColor;
            priceLabel.CustomForeColor = colors.ProductCardPriceDescriptionForegroundColor;
            UpdateProductPriceBrush();
            if (!vectorImagedSuccessfully)
            {
                logoPictureBox.Image = ComboBoxHelper.LoadVectorImageFromResource("products.product_default.svg", logoPictureBox.Size);
            }
            infoDefaultImage = theme.GetBitmap("components.advanced_symbol_lookup.info_icon_default.png", BitmapScaling.None);
            infoHoverImage = theme.GetBitmap("components.advanced_symbol_lookup.info_icon_hover.png", BitmapScaling.None);
            infoPictureBox.Image = infoDefaultImage;
            UpdateShadowImages();
            defaultBackColor = colors.ProductCardBackgroundDefaultColor;
            hoverBackColor = colors.ProductCardBackgroundHoverColor;
            defaultBorderPen = BrushFactory.CreatePen(colors.ProductCardBorderDefaultColor);
            hoverBorderPen = BrushFactory.CreatePen(colors.ProductCardBorderHoverColor);
            this.BackColor = defaultBackColor;
        }
        /// <summary>
        /// Copies the product's state into the card and refreshes each dependent part in order. The
        /// flags come first because the tooltip values, button styles and button text all read
        /// them, and priceObject is replaced before the price text is rebuilt. Pass updatePriceText
        /// as false when Localize will run afterwards, as in the constructor, so the price text is
        /// not built twice.
        /// </summary>
        public void ApplyProduct(Product product, bool updatePriceText)
        {
            ProductId = product.ProductId;
            nameLabel.Text = product.Symbol;
            isSubscribable = !product.IsSubscribed;
            requestExistsAndCancellable = product.IsPending;
            // An empty or missing description hides the info icon and drops its tooltip, so a card
            // reused for another product does not keep the previous description.
            if (!String.IsNullOrEmpty(product.Description))
            {
                infoPictureBox.Visible = true;
                TooltipTypes.ToolTipR.Instance().SetToolTip(infoPictureBox, product.Description, false, false);
            }
            else
            {
                TooltipTypes.ToolTipR.Instance().RemoveTooltip(infoPictureBox);
                infoPictureBox.Visible = false;
            }
            // The session cache may be absent. Then the currency passed to ProductPrices is null,
            // and prices are shown as plain two-decimal numbers.
            var cache = global::Charting.UserSession.Current?.DCache;
            if (requestExistsAndCancellable)
            {
                // Example: a pending request yields "<date> <time> <symbol>", joined by single
                // spaces, which UpdateActionButton later places into the translated cancel
                // tooltip.
                cancelTooltipValues =
                    string.Format(
                        "{0} {1} {2}",
                        product.GetRequestDate(),
                        product.GetRequestTime(),
                        product.Symbol
                    );
            }
            else
            {
                cancelTooltipValues = null;
            }

            // A missing product image falls back to the bundled default vector image. The flag
            // recorded after this decides whether a dark-theme shadow is drawn and whether
            // ThemeChanged may replace the logo.
            Bitmap productLogo = ComboBoxHelper.LoadProductLogo(product.Image, logoPictureBox.Size);
            if (productLogo != null)
            {
                logoPictureBox.Image = productLogo;
            }
            else
            {
                logoPictureBox.Image = ComboBoxHelper.LoadVectorImageFromResource("products.product_default.svg", logoPictureBox.Size);
            }
            vectorImagedSuccessfully = productLogo != null;

            // Runs after the logo is set, because the shadow is built from the current logo image.
            UpdateShadowImages();

            // MaxPrice is passed as the pro price and MinPrice as the non-pro price. The asset
            // found for the product's Decimals value supplies the currency formatting.
            priceObject = new ProductPrices(product.MaxPrice, product.MinPrice, cache?.FindAsset(product.Decimals));

            UpdateProductPriceBrush();

            UpdateActionButton();
            if (updatePriceText)
                UpdateProductPrice();
            // The button is hidden only for a product that is both subscribed and read-only. Any
            // other combination shows it, so a later refresh can bring it back.
            if (product.IsSubscribed && product.IsReadOnly)
            {
                actionButton.Visible = false;
            }
            else
            {
                actionButton.Visible = true;
            }
        }

        /// <summary>
        /// A drop shadow is made only in the dark theme and only for a loaded product logo;
        /// otherwise ShadowImages is set to null. The cast to Bitmap holds because the flag is true
        /// only after ApplyProduct stored the Bitmap from LoadProductLogo, and ThemeChanged leaves
        /// that image in place.
        /// </summary>
        private void UpdateShadowImages()
        {
            List<Image> _shadowImages;
            if (AppContext2.Instance.GetTheme() != ThemeCode.Dark || !vectorImagedSuccessfully)
            {
                _shadowImages = null;
            }
            else
            {
                _shadowImages = new List<Image>();
                _shadowImages.Add(
                    ImageEffects.CreateShadow(
                        (Bitmap)logoPictureBox.Image,
                        1, 
                        0.5f,
                        0,
                        0
                    )
                );
            }
            logoPictureBox.ShadowImages = _shadowImages?.ToArray();
        }

        /// <summary>
        /// Styles the action button rather than the price label. It picks default, hover and
        /// pressed styles from the theme: cancel-request colors for a pending request, otherwise
        /// subscribe colors, otherwise unsubscribe colors. It must run after the flags change and
        /// after a theme change.
        /// </summary>
        private void UpdateProductPriceBrush()
        {
            var colors = AppContext2.Instance.ThemeColors.Colors;
            ButtonStyle @default, hover, pressed;
            if (requestExistsAndCancellable)
            {
                @default = new ButtonStyle(
                        colors.ProductCardCancelRequestButtonDefaultBackgroundColor,
                        colors.ProductCardCancelRequestButtonDefaultForegroundColor,
                        colors.ProductCardCancelRequestButtonDefaultBorderColor
                    );
                hover = new ButtonStyle(
                        colors.ProductCardCancelRequestButtonHoverBackgroundColor,
                        colors.ProductCardCancelRequestButtonHoverForegroundColor,
                        colors.ProductCardCancelRequestButtonHoverBorderColor
                    );
                pressed = new ButtonStyle(
                        colors.ProductCardCancelRequestButtonPressedBackColor,
                        colors.ProductCardCancelRequestButtonPressedForegroundColor,
                        colors.ProductCardCancelRequestButtonPressedBorderColor
                    );
            }
            else if (isSubscribable)
            {
                @default = new ButtonStyle(
                        colors.ProductCardSubscribeButtonDefaultBackgroundColor,
                        colors.ProductCardSubscribeButtonDefaultForegroundColor,
                        colors.ProductCardSubscribeButtonDefaultBorderColor
                    );
                hover = new ButtonStyle(
                        colors.ProductCardSubscribeButtonHoverBackgroundColor,
                        colors.ProductCardSubscribeButtonHoverForegroundColor,
                        colors.ProductCardSubscribeButtonHoverBorderColor
                    );
                pressed = new ButtonStyle(
                        colors.ProductCardSubscribeButtonPressedBackgroundColor,
                        colors.ProductCardSubscribeButtonPressedForegroundColor,
                        colors.ProductCardSubscribeButtonPressedBorderColor
                    );
            }
            else
            {
                @default = new ButtonStyle(
                        colors.ProductCardUnsubscribeButtonDefaultBackgroundColor,
                        colors.ProductCardUnsubscribeButtonDefaultForegroundColor,
                        colors.ProductCardUnsubscribeButtonDefaultBorderColor
                    );
                hover = new ButtonStyle(
                        colors.ProductCardUnsubscribeButtonHoverBackgroundColor,
                        colors.ProductCardUnsubscribeButtonHoverForegroundColor,
                        colors.ProductCardUnsubscribeButtonHoverBorderColor
                    );
                pressed = new ButtonStyle(
                        colors.ProductCardUnsubscribeButtonPressedBackgroundColor,
                        colors.ProductCardUnsubscribeButtonPressedForegroundColor,
                        colors.ProductCardUnsubscribeButtonPressedBorderColor
                    );
            }
            actionButton.ApplyStyles(
                AdvancedControls.ButtonStyleMap.CreateStateStyles(@default, hover, pressed)
            );
        }

        /// <summary>
        /// The tooltip is cleared first, so it appears only for a pending request. The cancel
        /// tooltip needs both the translated pattern and the request values; if either is empty,
        /// the button has no tooltip. A subscribed product shows the subscribed label, which is
        /// swapped for the unsubscribe label while the button is hovered.
        /// </summary>
        private void UpdateActionButton()
        {
            actionButton.Tooltip = null;
            if (requestExistsAndCancellable)
            {
                actionButton.Text = cancelLabel;
                if (!String.IsNullOrEmpty(cancelLabelTooltip) && !String.IsNullOrEmpty(cancelTooltipValues))
                {
                    actionButton.Tooltip = String.Format(cancelLabelTooltip, cancelTooltipValues);
                }
            }
            else if (isSubscribable)
            {
                actionButton.Text = this.subscribeLabel;
            }
            else
            {
                actionButton.Text = this.subscribedLabel;
            }
            // If the pointer is already over the button when the state changes, the hover handler
            // runs again. A subscribed product then shows the unsubscribe label at once instead of
            // waiting for the next mouse entry.
            if (actionButton.MoiseIn)
            {
                ActionButton_MouseEnter(actionButton, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Rebuilds the price label from scratch. Clear comes first so that repeated calls from
        /// Localize and ApplyProduct do not append duplicate parts. The subscriber status rule
        /// picks which priceObject text is shown.
        /// </summary>
        private void UpdateProductPrice()
        {
            priceLabel.Clear();
            string priceText;
            string tooltipText = String.Empty;
            string proPriceText = priceObject.ProPriceText;
            string nonProPriceText = priceObject.NonProPriceText;
            switch (GetCurrentSubscriberStatus())
            {
                // With no status chosen, both prices are shown, joined by the separator. A tooltip
                // lists them separately unless neither price exists.
                case SubscriberStatus.NOT_SELECTED:
                    priceText = priceObject.CombinedPriceText;
                    if (!priceObject.HasNoPrice)
                    {
                        tooltipText = 
                            String.Concat( 
                                "Non-pro price: ", nonProPriceText,
                                "\nPro price: ", proPriceText
                            );
                    }
                    break;
                case SubscriberStatus.PRO:
                case SubscriberStatus.NON_PRO:
                    priceText = nonProPriceText;
                    break;
                case SubscriberStatus.FREE:
                    priceText = proPriceText;
                    break;
                default:
                    priceText = nonProPriceText;
                    break;
            }
            // priceObject splits the chosen text into primary and secondary parts, which are added
            // to the label one by one.
            AddPriceParts(priceText);
            if (!String.IsNullOrEmpty(tooltipText))
            {
                // Text exists here only in the NOT_SELECTED case with at least one price, so the
                // other statuses attach no tooltip.
                TooltipTypes.ToolTipR.Instance().AddTooltip(priceLabel, tooltipText);
            }
        }

        void AddPriceParts(string priceText)
        {
            var parts = priceObject.SplitPriceText(priceText);
            foreach (var part in parts)
            {
                priceLabel.AddText(part);
            }
        }

        /// <summary>
        /// Reads the session rule as a boxed integer: 0 maps to NOT_SELECTED, 1 to PRO, 2 to
        /// NON_PRO, 3 to FREE, and any other number to NOT_SELECTED. A current session is required.
        /// </summary>
        SubscriberStatus GetCurrentSubscriberStatus()
        {
            switch ((int)global::Charting.UserSession.Current.GetRuleValue("VALUE_MARKET_DATA_SUBSCRIBER_STATUS", null))
            {
                case 0: return SubscriberStatus.NOT_SELECTED;
                case 1: return SubscriberStatus.PRO;
                case 2: return SubscriberStatus.NON_PRO;
                case 3: return SubscriberStatus.FREE;
                default: return SubscriberStatus.NOT_SELECTED;
            }    
        }
        /// <summary>
        /// The border is drawn inside the client area after normal painting, using the hover pen
        /// while hovered. Example: a 117 by 132 client area gives a border rectangle at (1,1),
        /// sized 116 by 131, with corner radius 3.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var borderPen = isHovered ? hoverBorderPen : defaultBorderPen;
            Rectangle borderRect = this.ClientRectangle;
            borderRect.X += 1;
            borderRect.Y += 1;
            borderRect.Width -= 1;
            borderRect.Height -= 1;
            UiDrawingSystem.DrawRoudedRectangle(e.Graphics, borderPen, borderRect, 3);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // The region clips the card to a rounded outline of radius 7. It is rebuilt on every
            // resize so the clip follows the new client size.
            GraphicsPath path = AppHost.AppContext2.CreateRoundedPath(this.ClientRectangle, 7, AppHost.TextAnchor.All, true);
            this.Region = new Region(path);
        }

        /// <summary>
        /// Each child gets the card's enter and leave handlers. Moving the pointer onto a child
        /// raises MouseLeave on the card, and the child's MouseEnter that follows restores the
        /// hover look.
        /// </summary>
        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            e.Control.MouseLeave += new EventHandler(ThisControl_MouseLeave);
            e.Control.MouseEnter += new EventHandler(ThisControl_MouseEnter);
        }

        /// <summary>
        /// Removal uses new delegates to the same methods; C# delegate equality matches them to the
        /// ones added in OnControlAdded.
        /// </summary>
        protected override void OnControlRemoved(ControlEventArgs e)
        {
            e.Control.MouseLeave -= new EventHandler(ThisControl_MouseLeave);
            e.Control.MouseEnter -= new EventHandler(ThisControl_MouseEnter);
            TooltipTypes.ToolTipR.Instance().RemoveTooltip(priceLabel);
            base.OnControlRemoved(e);
        }
        /// <summary>
        /// Both overrides go through the shared handlers, which call the base methods themselves,
        /// so the card's own MouseEnter and MouseLeave events are still raised.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            ThisControl_MouseLeave(this, e);
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            ThisControl_MouseEnter(this, e);
        }
        void ThisControl_MouseLeave(object sender, EventArgs e)
        {
            if (this.RectangleToScreen(Rectangle.Empty).Contains(MousePosition))
                return;
            isHovered = false;
            this.BackColor = defaultBackColor;
            base.OnMouseLeave(e);
        }
        /// <summary>
        /// No hover look is applied while the action button is pressed or the info icon is hovered.
        /// The base call runs in every case.
        /// </summary>
        void ThisControl_MouseEnter(object sender, EventArgs e)
        {
            if (actionButton.MainButtonState != AdvancedButtonState.DOWN && !isInfoImageHovered)
            {
                isHovered = true;
                this.BackColor = hoverBackColor;
            }
            base.OnMouseEnter(e);
        }


        /// <summary>
        /// Only in the subscribed state with no pending request does hovering swap the label to the
        /// unsubscribe text; the leave handler swaps it back. Invalidate repaints the button with
        /// the new text.
        /// </summary>
        void ActionButton_MouseEnter(object sender, EventArgs e)
        {
            if (isSubscribable == false && requestExistsAndCancellable == false)
            {
                actionButton.Text = unsubscribeLabel;
            }
            actionButton.Invalidate();
        }
        void ActionButton_MouseLeave(object sender, EventArgs e)
        {
            if (isSubscribable == false && requestExistsAndCancellable == false)
            {
                actionButton.Text = this.subscribedLabel;
            }
            actionButton.Invalidate();
        }

        /// <summary>
        /// Swaps between the info icon images loaded by ThemeChanged and records the hover for
        /// ThisControl_MouseEnter.
        /// </summary>
        void InfoPictureBox_MouseEnter(object sender, EventArgs e)
        {
            infoPictureBox.Image = infoHoverImage;
            isInfoImageHovered = true;
        }

        void InfoPictureBox_MouseLeave(object sender, EventArgs e)
        {
            infoPictureBox.Image = infoDefaultImage;
            isInfoImageHovered = false;
        }

        /// <summary>
        /// Focus moves to the name label before ActionButtonClick is raised. The null-conditional
        /// call makes a click harmless when no handler is attached.
        /// </summary>
        private void ActionButton_Click(object sender, EventArgs e)
        {
            nameLabel.Focus();
            ActionButtonClick?.Invoke(this, e);
        }

        #region INTERFACES

        /// <summary>
        /// Returns the identifier created in the constructor, which never changes afterwards.
        /// </summary>
        public string Guid => guid;
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        /// <summary>
        /// Builds the fixed layout of a 117 by 132 card: the logo and info icon at the top, then
        /// the name, price and action button stacked at x 8. Tab order puts the button first, then
        /// the price, then the name. The info icon and button get their mouse and click handlers
        /// here, while each child's hover handlers come from OnControlAdded as it is added.
        /// </summary>
        private void InitializeComponents()
        {
            this.logoPictureBox = new AdvancedPictureBox();
            this.infoPictureBox = new AdvancedPictureBox();
            this.nameLabel = new AdvancedLabel();
            this.priceLabel = new AdvancedPriceLabel();
            this.actionButton = new AdvancedButton();
            ((System.ComponentModel.ISupportInitialize)(this.logoPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.infoPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actionButton)).BeginInit();
            this.SuspendLayout();
            // logoPictureBox
            this.logoPictureBox.Location = new Point(21, 7);
            this.logoPictureBox.Name = "logoPictureBox";
            this.logoPictureBox.Size = new Size(72, 35);
            this.logoPictureBox.SizeMode = PictureBoxSizeMode.CenterImage;
            this.logoPictureBox.TabIndex = 3;
            this.logoPictureBox.TabStop = false;
            // infoPictureBox
            this.infoPictureBox.Location = new Point(95, 6);
            this.infoPictureBox.Name = "infoPictureBox";
            this.infoPictureBox.Size = new Size(17, 17);
            this.infoPictureBox.SizeMode = PictureBoxSizeMode.CenterImage;
            this.infoPictureBox.TabIndex = 4;
            this.infoPictureBox.TabStop = false;
            this.infoPictureBox.MouseEnter += new EventHandler(this.InfoPictureBox_MouseEnter);
            this.infoPictureBox.MouseLeave += new EventHandler(this.InfoPictureBox_MouseLeave);
            // nameLabel
            this.nameLabel.CustomBackColor = Color.Empty;
            this.nameLabel.CustomForeColor = Color.Empty;
            this.nameLabel.CustomShadowColor = Color.Empty;
            this.nameLabel.Location = new Point(8, 42);
            this.nameLabel.Name = "nameLabel";
            this.nameLabel.ShowToolTip = false;
            this.nameLabel.Size = new Size(100, 32);
            this.nameLabel.TabIndex = 2;
            this.nameLabel.Text = "Name";
            this.nameLabel.TextAlign = ContentAlignment.BottomLeft;
            this.nameLabel.TextAlignment = StringAlignment.Near;
            this.nameLabel.TextLineAlignment = StringAlignment.Center;
            // priceLabel
            this.priceLabel.CustomBackColor = Color.Empty;
            this.priceLabel.CustomForeColor = Color.Empty;
            this.priceLabel.CustomShadowColor = Color.Empty;
            this.priceLabel.Location = new Point(8, 72);
            this.priceLabel.Name = "priceLabel";
            this.priceLabel.ShowToolTip = false;
            this.priceLabel.Size = new Size(100, 22);
            this.priceLabel.TabIndex = 1;
            this.priceLabel.Text = "FREE";
            this.priceLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.priceLabel.TextAlignment = StringAlignment.Near;
            this.priceLabel.TextLineAlignment = StringAlignment.Center;
            // actionButton
            this.actionButton.Style = AdvancedButtonStyle.Custom;
            this.actionButton.Checked = false;
            this.actionButton.DialogResult = DialogResult.None;
            this.actionButton.Group = null;
            this.actionButton.Image = null;
            this.actionButton.ImageAlign = ContentAlignment.MiddleLeft;
            this.actionButton.ImageCheked = null;
            this.actionButton.IsTradingButton = false;
            this.actionButton.LinkArea = new LinkArea(0, 0);
            this.actionButton.Location = new Point(8, 100);
            this.actionButton.MinimumDropDownSize = new Size(0, 0);
            this.actionButton.Name = "actionButton";
            this.actionButton.NotAllowedReasonMainButtons = null;
            this.actionButton.Size = new Size(100, 22);
            this.actionButton.TabIndex = 0;
            this.actionButton.Text = "Action";
            this.actionButton.TextAlign = ContentAlignment.MiddleCenter;
            this.actionButton.ToolStripItemGroupIndex = -1;
            this.actionButton.ToolStripItemText = "Action";
            this.actionButton.Tooltip = null;
            this.actionButton.TooltipDirection = AdvancedControls.TooltipPlacement.Default;
            this.actionButton.Click += new EventHandler(this.ActionButton_Click);
            this.actionButton.MouseEnter += new EventHandler(this.ActionButton_MouseEnter);
            this.actionButton.MouseLeave += new EventHandler(this.ActionButton_MouseLeave);
            // ProductCardControl
            this.Controls.Add(this.infoPictureBox);
            this.Controls.Add(this.logoPictureBox);
            this.Controls.Add(this.nameLabel);
            this.Controls.Add(this.priceLabel);
            this.Controls.Add(this.actionButton);
            this.Name = "ProductCardControl";
            this.Size = new Size(117, 132);
            ((System.ComponentModel.ISupportInitialize)(this.logoPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.infoPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actionButton)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
