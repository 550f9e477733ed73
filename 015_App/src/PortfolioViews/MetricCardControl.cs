/*
 * Card control that shows one metric's name and value, with a remove button that is visible only
 * while the card is hovered. Assigning Model binds the value label to the model's Value and then
 * sets the name and tooltip through Localize. Hover follows the Hovered property rather than the
 * mouse. Its setter calls the enter and leave handlers and raises PropertyChanged, the handlers
 * change the border only when the property agrees, and the data binding on Hovered shows or hides
 * the remove button. The tooltip registered with the shared tooltip instance is removed when the
 * control is disposed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using com.TalnoNor.Trading.commons.cache.PortfolioManagement;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using Core2;
using PortfolioText;
using Resources;
using Controls2;

namespace PortfolioViews
{
    public partial class MetricCardControl : UserControl, App.ModelCards.IModelHost<MetricCardModel>, IDisposable, INotifyPropertyChanged, ILocalizable, IThemeable
    {
        public MetricCardModel Model
        {
            get
            {
                return model;
            }
            set
            {
                model = value;
                // Every assignment rebinds, even when the same model is assigned again.
                BindModel(model);
            }
        }
        public event EventHandler OnAdditionalAction;
        public event EventHandler OnRemove;
        public bool Hovered
        {
            get
            {
                return hovered;
            }
            set
            {
                // Acts only on a change, so setting the same value again raises no events.
                if (hovered != value)
                {
                    hovered = value;
                    if (hovered)
                    {
                        // Hovered is already updated at this point, so the check inside
                        // OnMouseEnter or OnMouseLeave passes.
                        OnMouseEnter(EventArgs.Empty);
                    }
                    else
                    {
                        OnMouseLeave(EventArgs.Empty);
                    }
                    OnPropertyChanged("Hovered");
                }
            }
        }
        public MetricCardControl()
        {
            InitializeComponent();
            base.Disposed += OnControlDisposed;
            ThemeChanged();
            Localize();
        }
        private void BindModel(MetricCardModel modelInfo)
        {
            // Clearing first stops repeated Model assignments from stacking a second binding on
            // the same property, which Windows Forms rejects.
            removeButton.DataBindings.Clear();
            nameLabel.DataBindings.Clear();
            valueLabel.DataBindings.Clear();
            // One-way binding: the remove button's Visible follows Hovered through the "Hovered"
            // PropertyChanged notification, and DataSourceUpdateMode.Never stops the button from
            // writing back.
            removeButton.DataBindings.Add("Visible", this, "Hovered", formattingEnabled: false, DataSourceUpdateMode.Never);
            valueLabel.DataBindings.Add("Text", modelInfo, "Value", formattingEnabled: false, DataSourceUpdateMode.Never);
            // The name label has no binding; its text is set by Localize from the model's
            // PortfolioMetrics.
            Localize();
        }
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        protected override void OnMouseEnter(EventArgs e)
        {
            // A real mouse enter that arrives while Hovered is false is ignored here, so the
            // border changes only when the Hovered property changes.
            if (Hovered)
            {
                backgroundPanel.SetBorderColors(AppContext2.Instance.ThemeColors.Colors.MetricCard_BorderHoverColor, Color.Empty);
                backgroundPanel.Invalidate();
                base.OnMouseEnter(e);
            }
        }
        protected override void OnMouseLeave(EventArgs e)
        {
            if (!Hovered)
            {
                backgroundPanel.SetBorderColors(AppContext2.Instance.ThemeColors.Colors.MetricCard_BorderDefaultColor, Color.Empty);
                backgroundPanel.Invalidate();
                base.OnMouseLeave(e);
            }
        }
        public void ThemeChanged()
        {
            BackColor = AppContext2.Instance.ThemeColors.Colors.MetricCard_BackgroundColor;
            backgroundPanel.BackColor = AppContext2.Instance.ThemeColors.Colors.MetricCard_BackgroundColor;
            // Chooses the border from the current hover state, so a theme switch keeps a hovered
            // card's border.
            Color borderColor = (Hovered ? AppContext2.Instance.ThemeColors.Colors.MetricCard_BorderHoverColor : AppContext2.Instance.ThemeColors.Colors.MetricCard_BorderDefaultColor);
            backgroundPanel.SetBorderColors(borderColor, Color.Empty);
            headerPanel.BackColor = AppContext2.Instance.ThemeColors.Colors.MetricCard_NameBackgroundColor;
            Bitmap bitmap = AppContext2.Instance.ThemeColors.GetBitmap("components.window_header.16_16_close_default.png", false);
            SolidBrush brush_FontSizeGrade = AppContext2.Instance.ThemeColors.Brushes.WindowHeaderCloseButtonHoverBackBrush;
            removeButton.ApplyCustomBackgroundStyle(null, brush_FontSizeGrade, null, brush_FontSizeGrade, brush_FontSizeGrade);
            removeButton.ApplyImages(bitmap, bitmap, bitmap, bitmap, bitmap, bitmap, false);
        }
        public void Localize()
        {
            // Model is null during the constructor, so that first call does nothing; BindModel
            // calls Localize again once a model is assigned.
            if (Model != null)
            {
                nameLabel.Text = PortfolioMetricsText.GetName(Model.PortfolioMetrics);
                TooltipTypes.ToolTipR.Instance().SetTooltip(this, PortfolioMetricsText.GetDescription(Model.PortfolioMetrics), AdvancedControls.TooltipPlacement.Top, Rectangle.Empty, false, false);
            }
        }
        private void OnRemoveButtonClick(object sender, EventArgs e)
        {
            this.OnRemove?.Invoke(this, e);
        }
        private void OnControlDisposed(object sender, EventArgs e)
        {
            base.Disposed -= OnControlDisposed;
            // Removes this control's entry from the shared tooltip instance when the control is
            // disposed.
            TooltipTypes.ToolTipR.Instance().RemoveTooltip(this);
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
            backgroundPanel = new AdvancedControls.AdvancedPanel();
            headerPanel = new Panel();
            nameLabel = new AdvancedLabel();
            removeButton = new AdvancedButton();
            valueLabel = new AdvancedLabel();
            headerPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)removeButton).BeginInit();
            SuspendLayout();
            backgroundPanel.Controls.Add(valueLabel);
            backgroundPanel.Controls.Add(headerPanel);
            backgroundPanel.Dock = DockStyle.Fill;
            backgroundPanel.Location = new Point(0, 0);
            backgroundPanel.Padding = new Padding(1);
            backgroundPanel.Name = "backgroundPanel";
            backgroundPanel.Size = new Size(170, 80);
            backgroundPanel.TabIndex = 0;
            headerPanel.Controls.Add(nameLabel);
            headerPanel.Dock = DockStyle.Top;
            headerPanel.Location = new Point(0, 0);
            headerPanel.Margin = new Padding(0);
            headerPanel.Name = "headerPanel";
            headerPanel.Size = new Size(170, 25);
            headerPanel.TabIndex = 0;
            nameLabel.Controls.Add(removeButton);
            nameLabel.CustomBackColor = Color.Empty;
            nameLabel.CustomForeColor = Color.Empty;
            nameLabel.CustomShadowColor = Color.Empty;
            nameLabel.Dock = DockStyle.Fill;
            nameLabel.Location = new Point(0, 0);
            nameLabel.Margin = new Padding(0);
            nameLabel.Name = "nameLabel";
            nameLabel.WordWrap = false;
            nameLabel.ShowToolTip = false;
            nameLabel.Size = new Size(145, 25);
            nameLabel.TabIndex = 1;
            nameLabel.Text = "Name";
            nameLabel.TextAlign = ContentAlignment.MiddleCenter;
            nameLabel.TextAlignment = StringAlignment.Center;
            nameLabel.TextLineAlignment = StringAlignment.Center;
            removeButton.MainButtonGroupLocation = AdvancedButtonGroupLocation.First;
            removeButton.Checked = false;
            removeButton.DialogResult = DialogResult.None;
            removeButton.Dock = DockStyle.Right;
            removeButton.Group = null;
            removeButton.Image = null;
            removeButton.ImageAlign = ContentAlignment.MiddleLeft;
            removeButton.ImageCheked = null;
            removeButton.LinkArea = new LinkArea(0, 0);
            removeButton.Location = new Point(145, 0);
            removeButton.MinimumDropDownSize = new Size(0, 0);
            removeButton.Name = "removeButton";
            removeButton.NotAllowedReasonMainButtons = null;
            removeButton.Size = new Size(25, 25);
            removeButton.TabIndex = 0;
            removeButton.ToolStripItemGroupIndex = -1;
            removeButton.Tooltip = null;
            removeButton.TooltipDirection = AdvancedControls.TooltipPlacement.Top;
            removeButton.Click += OnRemoveButtonClick;
            valueLabel.CustomBackColor = Color.Empty;
            valueLabel.CustomForeColor = Color.Empty;
            valueLabel.CustomShadowColor = Color.Empty;
            valueLabel.Dock = DockStyle.Fill;
            valueLabel.Location = new Point(0, 25);
            valueLabel.Margin = new Padding(0);
            valueLabel.Name = "valueLabel";
            valueLabel.ShowToolTip = false;
            valueLabel.Size = new Size(170, 55);
            valueLabel.TabIndex = 1;
            valueLabel.Text = "Value";
            valueLabel.TextAlign = ContentAlignment.MiddleCenter;
            valueLabel.TextAlignment = StringAlignment.Center;
            valueLabel.TextLineAlignment = StringAlignment.Center;
            Controls.Add(backgroundPanel);
            Margin = new Padding(0);
            Name = "MetricCardControl";
            Size = new Size(170, 80);
            headerPanel.ResumeLayout(performLayout: false);
            ((System.ComponentModel.ISupportInitialize)removeButton).EndInit();
            ResumeLayout(performLayout: false);
        }
    }
}
