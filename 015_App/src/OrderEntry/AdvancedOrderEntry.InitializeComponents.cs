/*
 * Creates and lays out the child controls of the order-entry user control and wires their events
 * to the control's own handlers. InitializeComponents first creates every instance and then sets
 * each one's position, size, text, limits and handlers. At the end it calls
 * InitializeCommentControls, which depends on those instances already existing. The
 * position-sizing and comment controls start hidden and have no position here. The smaller helpers
 * trigger a recalculation on load, register the advanced panel's refresh callback, reset the
 * interface and find the Form that contains this control.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace OrderEntry
{
    [Controls2.ScreenName("AdvancedOE")]
    public partial class AdvancedOrderEntry : System.Windows.Forms.UserControl, IQuoteListener, Resources.CustomCancellationProvider, Resources.INameOfRequestScopeProvider, Resources.OrderEntryComponentReference, App.Shared.ICommandHandler<com.TalnoNor.Trading.controls.AdvancedComboBoxCommand>, IChartQuantityHost, Resources.IPropertyProvider, CellBase, App.Panels.ChartSymbol
    {
        /// <summary>
        /// Every field is assigned before any property is set, because the configuration below
        /// dereferences these fields. Handlers are attached only after each control's initial state
        /// is set.
        /// </summary>
        protected void InitializeComponents()
        {
            this.tiffButtonList = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox();
            this.productTypeComboBox = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox();
            this.lotsInput = new OrderEntry2.QuantityControl();
            this.orderTypeLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            this.powerOfAttorneyLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            // No new combo box is created here: orderTypeComboBox takes whatever orderTypeCombo
            // holds when this runs, so that field must already be filled or this alias stays null.
            this.orderTypeComboBox = this.orderTypeCombo;
            this.tifLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            this.labelProductType = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            this.amountLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            this.disclosedQtyNumeric = new AdvancedControls.NumericControl();
            this.disclosedLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            this.instrumentLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            this.advancedControlsPanel = new AdvancedControls.AdvancedScrollablePanel();
            this.primaryPositionSizingRiskLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            this.secondaryPositionSizingRiskLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            this.positionSizingRiskNumeric = new Controls2.AdvancedNumericGroup();
            this.secondaryPositionSizingRiskResultLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            this.careCommentLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            this.careCommentTextBox = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedTextBox();
            // Labels use Color.Empty for their custom colours, which is the unset Color value.
            // BackColor is transparent so the label shows whatever is behind it.
            this.instrumentLabel.BackColor = Color.Transparent;
            this.instrumentLabel.CustomBackColor = Color.Empty;
            this.instrumentLabel.CustomForeColor = Color.Empty;
            this.instrumentLabel.CustomShadowColor = Color.Empty;
            this.instrumentLabel.Location = new Point((int)6, (int)29);
            this.instrumentLabel.Name = "instrumentLabel";
            this.instrumentLabel.ShowToolTip = (bool)false;
            this.instrumentLabel.Size = new Size((int)100, (int)16);
            // All labels share TabIndex 100. WinForms orders controls with equal TabIndex by
            // z-order, so they all sit together after the input controls numbered 7 to 10.
            this.instrumentLabel.TabIndex = (int)100;
            this.instrumentLabel.Text = "Instrument:";
            this.instrumentLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.instrumentLabel.TextAlignment = StringAlignment.Near;
            this.instrumentLabel.TextLineAlignment = StringAlignment.Center;
            this.orderTypeLabel.BackColor = Color.Transparent;
            this.orderTypeLabel.CustomBackColor = Color.Empty;
            this.orderTypeLabel.CustomForeColor = Color.Empty;
            this.orderTypeLabel.CustomShadowColor = Color.Empty;
            this.orderTypeLabel.Location = new Point((int)6, (int)75);
            this.orderTypeLabel.Name = "orderTypeLabel";
            this.orderTypeLabel.ShowToolTip = (bool)false;
            this.orderTypeLabel.Size = new Size((int)100, (int)16);
            this.orderTypeLabel.TabIndex = (int)100;
            this.orderTypeLabel.Text = "Order type:";
            this.orderTypeLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.orderTypeLabel.TextAlignment = StringAlignment.Near;
            this.orderTypeLabel.TextLineAlignment = StringAlignment.Center;
            this.powerOfAttorneyLabel.BackColor = Color.Transparent;
            this.powerOfAttorneyLabel.CustomBackColor = Color.Empty;
            this.powerOfAttorneyLabel.CustomForeColor = Color.Empty;
            this.powerOfAttorneyLabel.CustomShadowColor = Color.Empty;
            // This label gets the same location and size as orderTypeLabel at (6, 75), so the two
            // occupy the same rectangle.
            this.powerOfAttorneyLabel.Location = new Point((int)6, (int)75);
            this.powerOfAttorneyLabel.Name = "powerOfAttorneyLabel";
            this.powerOfAttorneyLabel.ShowToolTip = (bool)false;
            this.powerOfAttorneyLabel.Size = new Size((int)100, (int)16);
            this.powerOfAttorneyLabel.TabIndex = (int)100;
            this.powerOfAttorneyLabel.Text = "Power of attorny:";
            this.powerOfAttorneyLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.powerOfAttorneyLabel.TextAlignment = StringAlignment.Near;
            this.powerOfAttorneyLabel.TextLineAlignment = StringAlignment.Center;
            // DropDownList allows a choice only from the list, with no typed text. SelectedIndex
            // -1 and SelectedItem null start the control with nothing selected.
            this.tiffButtonList.DropDownStyle = ComboBoxStyle.DropDownList;
            this.tiffButtonList.DroppedDown = (bool)false;
            this.tiffButtonList.Location = new Point((int)73, (int)106);
            this.tiffButtonList.MaxDisplayedItems = (int)10;
            this.tiffButtonList.MaxDropDownWidth = (int)400;
            this.tiffButtonList.MinDropDownWidth = (int)20;
            // The Name here is a constant-style identifier rather than the field name, so any
            // lookup of this control by Name must use this exact string.
            this.tiffButtonList.Name = "ADVANCED_OE_ORDER_TIME_IN_FORCE_NAME";
            this.tiffButtonList.SelectedIndex = (int)-1;
            this.tiffButtonList.SelectedItem = null;
            this.tiffButtonList.Size = new Size((int)196, (int)21);
            this.tiffButtonList.TabIndex = (int)9;
            // Handlers are attached after the initial SelectedIndex of -1 is set. That setup step
            // therefore cannot run tiffButtonList_SelectedIndexChanged while the control is only
            // half configured.
            this.tiffButtonList.SelectedIndexChanged += new EventHandler(this.tiffButtonList_SelectedIndexChanged);
            this.tiffButtonList.OnSameItemSelected += new EventHandler(this.tiffButtonList_OnSameItemSelected);
            this.productTypeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.productTypeComboBox.DroppedDown = (bool)false;
            this.productTypeComboBox.Location = new Point((int)73, (int)126);
            this.productTypeComboBox.MaxDisplayedItems = (int)10;
            this.productTypeComboBox.MaxDropDownWidth = (int)400;
            this.productTypeComboBox.MinDropDownWidth = (int)20;
            this.productTypeComboBox.Name = "productTypeComboBox";
            this.productTypeComboBox.SelectedIndex = (int)-1;
            this.productTypeComboBox.SelectedItem = null;
            this.productTypeComboBox.Size = new Size((int)196, (int)21);
            this.productTypeComboBox.TabIndex = (int)10;
            // As with the TIF list, OnProductTypeChanged is attached after the initial empty
            // selection, so it fires only for later changes.
            this.productTypeComboBox.SelectedIndexChanged += new EventHandler(this.OnProductTypeChanged);
            this.tifLabel.BackColor = Color.Transparent;
            this.tifLabel.CustomBackColor = Color.Empty;
            this.tifLabel.CustomForeColor = Color.Empty;
            this.tifLabel.CustomShadowColor = Color.Empty;
            // The label sits at the same y as its combo box (106) but is 16 high against the
            // combo's 21. Their centres are 114 and 116.5, so the text lines up almost level with
            // the box.
            this.tifLabel.Location = new Point((int)0, (int)106);
            this.tifLabel.Name = "tifLabel";
            this.tifLabel.ShowToolTip = (bool)false;
            this.tifLabel.Size = new Size((int)100, (int)16);
            this.tifLabel.TabIndex = (int)100;
            this.tifLabel.Text = "Tif:";
            this.tifLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.tifLabel.TextAlignment = StringAlignment.Near;
            this.tifLabel.TextLineAlignment = StringAlignment.Center;
            this.labelProductType.BackColor = Color.Transparent;
            this.labelProductType.CustomBackColor = Color.Empty;
            this.labelProductType.CustomForeColor = Color.Empty;
            this.labelProductType.CustomShadowColor = Color.Empty;
            this.labelProductType.Location = new Point((int)0, (int)126);
            this.labelProductType.Name = "labelProductType";
            this.labelProductType.ShowToolTip = (bool)false;
            this.labelProductType.Size = new Size((int)100, (int)16);
            this.labelProductType.TabIndex = (int)100;
            this.labelProductType.Text = "Product type:";
            this.labelProductType.TextAlign = ContentAlignment.MiddleLeft;
            this.labelProductType.TextAlignment = StringAlignment.Near;
            this.labelProductType.TextLineAlignment = StringAlignment.Center;
            // With one decimal place and an increment of 1, the value shows as e.g. 5.0, and one
            // arrow step moves it to 6.0. Both typed and stepped values are kept between 0 and
            // 1,000,000,000.
            this.disclosedQtyNumeric.DecimalPlaces = (int)1;
            this.disclosedQtyNumeric.Name = "disclosedQtyNumeric";
            this.disclosedQtyNumeric.ShowControlButtons = (bool)true;
            this.disclosedQtyNumeric.Increment = (decimal)1m;
            this.disclosedQtyNumeric.CustomBorderColor = Color.Empty; // the border colour (no custom colour)
            this.disclosedQtyNumeric.EvenOddMode = com.TalnoNor.Trading.controls.AdvancedStyle.EvenOddMode.None;
            this.disclosedQtyNumeric.ArrowIncrement = (decimal)1m;
            this.disclosedQtyNumeric.Location = new Point((int)73, (int)144);
            this.disclosedQtyNumeric.LocationStyle = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonGroupLocation.First;
            this.disclosedQtyNumeric.Margin = new System.Windows.Forms.Padding(0);
            // Minimum 0 rules out a negative disclosed quantity. Maximum is a decimal cast from an
            // integer literal, so the bound is exact.
            this.disclosedQtyNumeric.Maximum = (decimal)1000000000;
            this.disclosedQtyNumeric.Minimum = 0m;
            this.disclosedQtyNumeric.Size = new Size((int)196, (int)25);
            this.disclosedQtyNumeric.TabIndex = (int)7;
            this.disclosedLabel.BackColor = Color.Transparent;
            this.disclosedLabel.CustomBackColor = Color.Empty;
            this.disclosedLabel.CustomForeColor = Color.Empty;
            this.disclosedLabel.CustomShadowColor = Color.Empty;
            // The label is placed 5 pixels below the numeric's top because the numeric is 25 high
            // and the label 16. Centres are 157 and 156.5, so they line up.
            this.disclosedLabel.Location = new Point((int)0, (int)149);
            this.disclosedLabel.Name = "disclosedLabel";
            this.disclosedLabel.ShowToolTip = (bool)false;
            this.disclosedLabel.Size = new Size((int)100, (int)16);
            this.disclosedLabel.TabIndex = (int)100;
            this.disclosedLabel.Text = "Disclosed qty.:";
            this.disclosedLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.disclosedLabel.TextAlignment = StringAlignment.Near;
            this.disclosedLabel.TextLineAlignment = StringAlignment.Center;
            this.advancedControlsPanel.BackColor = Color.Transparent;
            // The panel sits at (294, 297), 107 by 21, below and to the right of the other inputs.
            // TabIndex 105 puts it after the labels in tab order.
            this.advancedControlsPanel.Location = new Point((int)294, (int)297);
            this.advancedControlsPanel.Name = "advancedControlPanel";
            this.advancedControlsPanel.Size = new Size((int)107, (int)21);
            this.advancedControlsPanel.TabIndex = (int)105;
            // ShowAdvanced and UseAdvancedButton are set to true and ShowBorder to false; what
            // each flag does is decided by the panel class.
            this.advancedControlsPanel.ShowAdvanced = true;
            this.advancedControlsPanel.UseAdvancedButton = true;
            this.advancedControlsPanel.ShowBorder = false;
            // The position-sizing controls get a name and text alignment but no Location or Size.
            // They are made invisible, so they take no visible space until something sets their
            // bounds and shows them.
            this.primaryPositionSizingRiskLabel.Name = "primaryPositionSizingRiskLabel";
            this.primaryPositionSizingRiskLabel.Text = "primaryPositionSizingRiskLabel";
            this.primaryPositionSizingRiskLabel.ShowToolTip = (bool)false;
            this.primaryPositionSizingRiskLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.primaryPositionSizingRiskLabel.TextAlignment = StringAlignment.Near;
            this.primaryPositionSizingRiskLabel.TextLineAlignment = StringAlignment.Center;
            this.primaryPositionSizingRiskLabel.Visible = (bool)false;
            this.secondaryPositionSizingRiskLabel.Name = "secondaryPositionSizingRiskLabel";
            this.secondaryPositionSizingRiskLabel.Text = "secondaryPositionSizingRiskLabel";
            this.secondaryPositionSizingRiskLabel.ShowToolTip = (bool)false;
            this.secondaryPositionSizingRiskLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.secondaryPositionSizingRiskLabel.TextAlignment = StringAlignment.Near;
            this.secondaryPositionSizingRiskLabel.TextLineAlignment = StringAlignment.Center;
            this.secondaryPositionSizingRiskLabel.Visible = (bool)false;
            this.positionSizingRiskNumeric.Name = "positionSizingRiskNumeric";
            this.positionSizingRiskNumeric.ShowButtons = true;
            this.positionSizingRiskNumeric.ShowUnitSelector = true;
            // LengthAfterPoint 2 gives two digits after the decimal point, e.g. 12.34.
            this.positionSizingRiskNumeric.LengthAfterPoint = (decimal)2;
            this.positionSizingRiskNumeric.GetUnitLabel().DontDrawAutoExpandArrow = (bool)true;
            ((Label)this.positionSizingRiskNumeric.GetUnitLabel()).TextAlign = ContentAlignment.MiddleCenter;
            this.positionSizingRiskNumeric.GetNumeric().TradingNumeric = (bool)true;
            this.positionSizingRiskNumeric.GetNumeric().LostFocusAction = AdvancedControls.HitArea.Correct; // on leaving: rounded to the increment
            // Each change of the numeric inside the group goes to OnRiskAmountChanged, and a click
            // on the calculation-type selector goes to OnCalculationTypeClicked.
            this.positionSizingRiskNumeric.GetNumeric().ValueChanged += new EventHandler(this.OnRiskAmountChanged);
            this.positionSizingRiskNumeric.AddCalculationTypeClickHandler(new EventHandler(this.OnCalculationTypeClicked));
            this.positionSizingRiskNumeric.Visible = (bool)false;
            this.secondaryPositionSizingRiskResultLabel.Name = "secondaryPositionSizingRiskResultLabel";
            // The result label starts with empty text and hidden, so nothing appears until a risk
            // value is worked out and the label is shown.
            this.secondaryPositionSizingRiskResultLabel.Text = "";
            this.secondaryPositionSizingRiskResultLabel.ShowToolTip = (bool)false;
            this.secondaryPositionSizingRiskResultLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.secondaryPositionSizingRiskResultLabel.TextAlignment = StringAlignment.Near;
            this.secondaryPositionSizingRiskResultLabel.TextLineAlignment = StringAlignment.Center;
            this.secondaryPositionSizingRiskResultLabel.Visible = (bool)false;
            // This must stay after the creation block at the top, because
            // InitializeCommentControls uses careCommentLabel and careCommentTextBox without
            // creating them.
            this.InitializeCommentControls();
            // AutoScroll is switched off on the user control itself, so content outside its bounds
            // is clipped rather than scrolled.
            this.AutoScroll = (bool)false;
        }
        /// <summary>
        /// Configures the comment label and text box that InitializeComponents created. Both start
        /// invisible. TabIndex 110 puts the text box after every other control numbered here
        /// (highest 105) in tab order. MaxLength 128 stops typing or pasting beyond 128 characters
        /// in the box.
        /// </summary>
        protected void InitializeCommentControls()
        {
            this.careCommentLabel.Name = "careCommentLabel";
            this.careCommentLabel.Text = "Comment";
            this.careCommentLabel.ShowToolTip = (bool)false;
            this.careCommentLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.careCommentLabel.TextAlignment = StringAlignment.Near;
            this.careCommentLabel.TextLineAlignment = StringAlignment.Center;
            this.careCommentLabel.Visible = (bool)false;
            this.careCommentTextBox.Name = "careCommentTextBox";
            this.careCommentTextBox.TabIndex = (int)110;
            this.careCommentTextBox.Visible = (bool)false;
            this.careCommentTextBox.MaxLength = (int)128;
        }
        /// <summary>
        /// Has the (object, EventArgs) signature so it can be attached as an EventHandler. It only
        /// asks for a recalculation, passing true.
        /// </summary>
        private void HandleLoad(object s, EventArgs e)
        {
            this.RequestRecalculation(true);
        }
        /// <summary>
        /// Gives the layout helper PopulateAdvancedControls as the refresh callback for
        /// advancedControlsPanel. It must run after InitializeComponents, or the helper receives a
        /// null panel.
        /// </summary>
        private void SubscribePanelUpdates()
        {
            TableItems.AdvancedLayoutHelper.RegisterRefresh(this.advancedControlsPanel, new RefreshHandler(this.PopulateAdvancedControls));
        }
        /// <summary>
        /// Runs the interface update with ONLY_FLAGS_RESULT_CHANGE first and then refills the
        /// advanced panel, so the panel is rebuilt after that update has run.
        /// </summary>
        private void ResetInterface2()
        {
            this.UpdateInterface(DefaultValueUpdate.ONLY_FLAGS_RESULT_CHANGE);
            this.PopulateAdvancedControls();
        }
        /// <summary>
        /// Walks up the Parent chain and stops at the first ancestor that is a Form, which is
        /// returned. Example: inside a panel on a form, the first step reaches the panel (not a
        /// Form) and the second reaches the form, which ends the loop. With no parent, or a chain
        /// whose topmost control is not a Form, the "as" cast yields null.
        /// </summary>
        private Form GetOwningForm()
        {
            Control parent = this;
            // The check runs only after moving to a parent, so the starting control itself is
            // never tested as a Form.
            while (parent.Parent != null)
            {
                parent = parent.Parent;
                if (parent is Form)
                {
                    break;
                }
            }
            return parent as Form;
        }
    }
}
