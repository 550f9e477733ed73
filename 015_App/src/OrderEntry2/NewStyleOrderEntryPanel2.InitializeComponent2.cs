/*
 * Builds and configures the order-entry panel's labels, combo boxes, numeric inputs and scrollable
 * advanced-control panel, and wires their selection events to handlers of this class. The helper
 * methods look up instruments by name through the connection's instrument service. When the
 * instrument control has no items yet, SelectInstrumentByName only stores the requested name in
 * the shared instrument field, and ApplyPendingInstrument later resolves that name, clears the
 * field and passes the result to the control. Other helpers reload the time-in-force list from the
 * values held by initConfStandard, forward form-change notifications to the access-control
 * singleton, and register the advanced panel with the action dispatcher.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using LorbeVik.Cache.Instruments;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace OrderEntry2
{
    [ControlName("AdvancedOE")]
    public partial class NewStyleOrderEntryPanel2 : Panels.OrderEntryBase, IQuoteListener
    {
        /// <summary>
        /// Creates every control first (seventeen constructor calls) and only then sets their
        /// properties, so any property block may refer to any field without meeting a null. Within
        /// each combo box block, SelectedIndex and SelectedItem are assigned before the event
        /// handlers are attached, so those initial assignments cannot invoke the handlers added
        /// here. The method ends by turning off AutoScroll on the panel itself.
        /// </summary>
        protected void InitializeComponent2()
        {
            this.tiffButtonList = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox();
            this.CounterpartyList = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox();
            this.CounterpartyLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            this.productType = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox();
            this.quantityNumeric = new OrderEntry.NumericComboControl();
            this.orderTypeLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            this.powerOfAttorneyLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            this.receivedByLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            this.orderClassTypeComboBox = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox();
            this.orderClassSubTypeComboBox = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox();
            this.tifLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            this.labelProductType = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            this.amountLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            this.disclosedQtyNumeric = new NumericInput();
            this.disclosedLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            this.instrumentLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            this.advancedControlPanel = new AppSettings.ScrollablePanel();
            // 
            // instrumentLabel
            // 
            this.instrumentLabel.BackColor = System.Drawing.Color.Transparent;
            // Color.Empty in the three custom colour properties leaves them unset, so the label's
            // ordinary transparent BackColor and inherited colours are what it shows; the same
            // pattern repeats on every AdvancedLabel below.
            this.instrumentLabel.CustomBackColor = System.Drawing.Color.Empty;
            this.instrumentLabel.CustomForeColor = System.Drawing.Color.Empty;
            this.instrumentLabel.CustomShadowColor = System.Drawing.Color.Empty;
            this.instrumentLabel.Location = new System.Drawing.Point(6, 29);
            this.instrumentLabel.Name = "instrumentLabel";
            this.instrumentLabel.ShowToolTip = false;
            this.instrumentLabel.Size = new System.Drawing.Size(100, 16);
            this.instrumentLabel.TabIndex = 100;
            this.instrumentLabel.Text = "Instrument:";
            this.instrumentLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // TextAlign is the standard WinForms alignment, while TextAlignment and
            // TextLineAlignment take StringAlignment values, where Near is the leading edge
            // horizontally and Center is the vertical middle, matching MiddleLeft.
            this.instrumentLabel.TextAlignment = System.Drawing.StringAlignment.Near;
            this.instrumentLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
            // 
            // orderTypeLabel
            // 
            this.orderTypeLabel.BackColor = System.Drawing.Color.Transparent;
            this.orderTypeLabel.CustomBackColor = System.Drawing.Color.Empty;
            this.orderTypeLabel.CustomForeColor = System.Drawing.Color.Empty;
            this.orderTypeLabel.CustomShadowColor = System.Drawing.Color.Empty;
            this.orderTypeLabel.Location = new System.Drawing.Point(6, 75);
            this.orderTypeLabel.Name = "orderTypeLabel";
            this.orderTypeLabel.ShowToolTip = false;
            this.orderTypeLabel.Size = new System.Drawing.Size(100, 16);
            this.orderTypeLabel.TabIndex = 100;
            this.orderTypeLabel.Text = "Order type:";
            this.orderTypeLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.orderTypeLabel.TextAlignment = System.Drawing.StringAlignment.Near;
            this.orderTypeLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
            // 
            // powerOfAttorneyLabel
            // 
            this.powerOfAttorneyLabel.BackColor = System.Drawing.Color.Transparent;
            this.powerOfAttorneyLabel.CustomBackColor = System.Drawing.Color.Empty;
            this.powerOfAttorneyLabel.CustomForeColor = System.Drawing.Color.Empty;
            this.powerOfAttorneyLabel.CustomShadowColor = System.Drawing.Color.Empty;
            // This label is given the same Location, Size and TabIndex as orderTypeLabel, and
            // receivedByLabel below repeats them again, so all three occupy the point (6, 75) as
            // set here.
            this.powerOfAttorneyLabel.Location = new System.Drawing.Point(6, 75);
            this.powerOfAttorneyLabel.Name = "powerOfAttorneyLabel";
            this.powerOfAttorneyLabel.ShowToolTip = false;
            this.powerOfAttorneyLabel.Size = new System.Drawing.Size(100, 16);
            this.powerOfAttorneyLabel.TabIndex = 100;
            this.powerOfAttorneyLabel.Text = "Power of attorny:";
            this.powerOfAttorneyLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.powerOfAttorneyLabel.TextAlignment = System.Drawing.StringAlignment.Near;
            this.powerOfAttorneyLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
            // 
            // receivedByLabel
            // 
            this.receivedByLabel.BackColor = System.Drawing.Color.Transparent;
            this.receivedByLabel.CustomBackColor = System.Drawing.Color.Empty;
            this.receivedByLabel.CustomForeColor = System.Drawing.Color.Empty;
            this.receivedByLabel.CustomShadowColor = System.Drawing.Color.Empty;
            this.receivedByLabel.Location = new System.Drawing.Point(6, 75);
            this.receivedByLabel.Name = "receivedByLabel";
            this.receivedByLabel.ShowToolTip = false;
            this.receivedByLabel.Size = new System.Drawing.Size(100, 16);
            this.receivedByLabel.TabIndex = 100;
            this.receivedByLabel.Text = "Received By:";
            this.receivedByLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.receivedByLabel.TextAlignment = System.Drawing.StringAlignment.Near;
            this.receivedByLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
            // 
            // tiffButtonList
            // 
            this.tiffButtonList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.tiffButtonList.DroppedDown = false;
            this.tiffButtonList.Location = new System.Drawing.Point(73, 106);
            this.tiffButtonList.MaxDisplayedItems = 10;
            this.tiffButtonList.MaxDropDownWidth = 400;
            this.tiffButtonList.MinDropDownWidth = 20;
            // The Name is a fixed identifier string rather than the field name; code that finds
            // controls by Name will match this string. CounterpartyList below is given the
            // identical string.
            this.tiffButtonList.Name = "ADVANCED_OE_ORDER_TIME_IN_FORCE_NAME";
            // SelectedIndex -1 with SelectedItem null starts the list with nothing chosen, so no
            // time-in-force is picked until items are loaded and one is selected.
            this.tiffButtonList.SelectedIndex = -1;
            this.tiffButtonList.SelectedItem = null;
            this.tiffButtonList.Size = new System.Drawing.Size(196, 21);
            this.tiffButtonList.TabIndex = 9;
            this.tiffButtonList.SelectedIndexChanged += new System.EventHandler(this.tiffButtonList_SelectedIndexChanged);
            // OnSameItemSelected is attached alongside SelectedIndexChanged; the latter is a
            // standard event that fires only when the index changes, so choosing the already
            // selected item is reported through this separate event.
            this.tiffButtonList.OnSameItemSelected += new System.EventHandler(this.tiffButtonList_OnSameItemSelected);
            // 
            // CounterpartyList
            // 
            this.CounterpartyList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.CounterpartyList.DroppedDown = false;
            this.CounterpartyList.Location = new System.Drawing.Point(73, 106);
            this.CounterpartyList.MaxDisplayedItems = 10;
            this.CounterpartyList.MaxDropDownWidth = 400;
            this.CounterpartyList.MinDropDownWidth = 20;
            this.CounterpartyList.Name = "ADVANCED_OE_ORDER_TIME_IN_FORCE_NAME";
            this.CounterpartyList.SelectedIndex = -1;
            this.CounterpartyList.SelectedItem = null;
            this.CounterpartyList.Size = new System.Drawing.Size(196, 21);
            this.CounterpartyList.TabIndex = 9;
            this.CounterpartyList.SelectedIndexChanged += new System.EventHandler(this.CounterpartyList_SelectedIndexChanged);
            // The counterparty list is created hidden, and CounterpartyLabel below is also hidden
            // and gets no Text here, so neither shows until other code changes them.
            this.CounterpartyList.Visible = false;
            // 
            // productType
            // 
            this.productType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.productType.DroppedDown = false;
            this.productType.Location = new System.Drawing.Point(73, 126);
            this.productType.MaxDisplayedItems = 10;
            this.productType.MaxDropDownWidth = 400;
            this.productType.MinDropDownWidth = 20;
            this.productType.Name = "productTypeComboBox";
            this.productType.SelectedIndex = -1;
            this.productType.SelectedItem = null;
            this.productType.Size = new System.Drawing.Size(196, 21);
            this.productType.TabIndex = 10;
            // Changing the product type selection runs OnProductTypeChanged; like the other
            // handlers, it is attached only after the initial empty selection has been set.
            this.productType.SelectedIndexChanged += new System.EventHandler(this.OnProductTypeChanged);
            // 
            // quantityNumeric
            // 
            this.quantityNumeric.AltIncrement = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // FromArgb with three byte arguments builds an opaque colour with alpha 255 and equal
            // red, green and blue of 204, a light grey.
            this.quantityNumeric.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(204)))), ((int)(((byte)(204)))), ((int)(((byte)(204)))));
            this.quantityNumeric.AccentColor = System.Drawing.Color.Empty;
            // Each decimal(int[]) call passes the four decimal bits words: low, middle and high 32
            // bits of the integer part and a flags word holding sign and scale. {1, 0, 0, 0} is
            // therefore exactly 1 with scale 0, so Increment, AltIncrement and CtrlIncrement all
            // step by one unit.
            this.quantityNumeric.CtrlIncrement = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.quantityNumeric.ValueForeColor = System.Drawing.Color.Empty;
            // Zero decimal places together with RoundToValue 1 keeps the quantity a whole number.
            this.quantityNumeric.DecimalPlaces = 0;
            this.quantityNumeric.Increment = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.quantityNumeric.Location = new System.Drawing.Point(73, 144);
            this.quantityNumeric.Margin = new System.Windows.Forms.Padding(0);
            this.quantityNumeric.MaxDropDownItems = 5;
            // {1000000000, 0, 0, 0} decodes as 1,000,000,000 with scale 0, so together with
            // Minimum 0 the quantity range is 0 to one billion inclusive, and Value starts at 0.
            this.quantityNumeric.Maximum = new decimal(new int[] {
            1000000000,
            0,
            0,
            0});
            this.quantityNumeric.Minimum = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.quantityNumeric.Name = "ADVANCED_OE_QUANTITY_NAME";
            this.quantityNumeric.RoundToValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // Passing the control's own Height keeps whatever height the control already has and
            // changes only the width to 196.
            this.quantityNumeric.Size = new System.Drawing.Size(196, this.quantityNumeric.Height);
            this.quantityNumeric.TabIndex = 7;
            this.quantityNumeric.ThousandsSeparator = true;
            this.quantityNumeric.Value = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.quantityNumeric.ValueDescription = null;
            // AllowAmountEditItem is read once here, so changing it later does not affect this
            // control unless EditMenuEnabled is assigned again.
            this.quantityNumeric.EditMenuEnabled = AllowAmountEditItem;
            // 
            // tifLabel
            // 
            this.tifLabel.BackColor = System.Drawing.Color.Transparent;
            this.tifLabel.CustomBackColor = System.Drawing.Color.Empty;
            this.tifLabel.CustomForeColor = System.Drawing.Color.Empty;
            this.tifLabel.CustomShadowColor = System.Drawing.Color.Empty;
            // The caption labels from here on sit at x = 0, while instrumentLabel and the other
            // labels above sit at x = 6.
            this.tifLabel.Location = new System.Drawing.Point(0, 106);
            this.tifLabel.Name = "tifLabel";
            this.tifLabel.ShowToolTip = false;
            this.tifLabel.Size = new System.Drawing.Size(100, 16);
            this.tifLabel.TabIndex = 100;
            this.tifLabel.Text = "Tif:";
            this.tifLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.tifLabel.TextAlignment = System.Drawing.StringAlignment.Near;
            this.tifLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
            // 
            // CounterpartyLabel
            // 
            this.CounterpartyLabel.BackColor = System.Drawing.Color.Transparent;
            this.CounterpartyLabel.CustomBackColor = System.Drawing.Color.Empty;
            this.CounterpartyLabel.CustomForeColor = System.Drawing.Color.Empty;
            this.CounterpartyLabel.CustomShadowColor = System.Drawing.Color.Empty;
            this.CounterpartyLabel.Location = new System.Drawing.Point(0, 106);
            this.CounterpartyLabel.Name = "CounterpartyLabel";
            this.CounterpartyLabel.ShowToolTip = false;
            this.CounterpartyLabel.Size = new System.Drawing.Size(100, 16);
            this.CounterpartyLabel.TabIndex = 100;
            this.CounterpartyLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.CounterpartyLabel.TextAlignment = System.Drawing.StringAlignment.Near;
            this.CounterpartyLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
            this.CounterpartyLabel.Visible = false;
            // 
            // labelProductType
            // 
            this.labelProductType.BackColor = System.Drawing.Color.Transparent;
            this.labelProductType.CustomBackColor = System.Drawing.Color.Empty;
            this.labelProductType.CustomForeColor = System.Drawing.Color.Empty;
            this.labelProductType.CustomShadowColor = System.Drawing.Color.Empty;
            this.labelProductType.Location = new System.Drawing.Point(0, 126);
            this.labelProductType.Name = "labelProductType";
            this.labelProductType.ShowToolTip = false;
            this.labelProductType.Size = new System.Drawing.Size(100, 16);
            this.labelProductType.TabIndex = 100;
            this.labelProductType.Text = "Product type:";
            this.labelProductType.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelProductType.TextAlignment = System.Drawing.StringAlignment.Near;
            this.labelProductType.TextLineAlignment = System.Drawing.StringAlignment.Center;
            // 
            // amountLabel
            // 
            this.amountLabel.BackColor = System.Drawing.Color.Transparent;
            this.amountLabel.CustomBackColor = System.Drawing.Color.Empty;
            this.amountLabel.CustomForeColor = System.Drawing.Color.Empty;
            this.amountLabel.CustomShadowColor = System.Drawing.Color.Empty;
            this.amountLabel.Location = new System.Drawing.Point(0, 149);
            this.amountLabel.Name = "amountLabel";
            this.amountLabel.ShowToolTip = false;
            this.amountLabel.Size = new System.Drawing.Size(100, 16);
            this.amountLabel.TabIndex = 100;
            this.amountLabel.Text = "Amount:";
            this.amountLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.amountLabel.TextAlignment = System.Drawing.StringAlignment.Near;
            this.amountLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
            // 
            // disclosedQtyNumeric
            // 
            this.disclosedQtyNumeric.SetAltIncrement(new decimal(new int[] { 1, 0, 0, 0 }));
            this.disclosedQtyNumeric.Name = "disclosedQtyNumeric";
            // Bounds checking is switched on, and the limits set below are 0 and 1,000,000,000,
            // the same range as quantityNumeric.
            this.disclosedQtyNumeric.SetCheckBounds(true);
            this.disclosedQtyNumeric.SetDefaultValue(new decimal(new int[] { 1, 0, 0, 0 }));
            this.disclosedQtyNumeric.SetDisabledBackColor(System.Drawing.Color.Empty);
            this.disclosedQtyNumeric.SetEvenOddMode(com.TalnoNor.Trading.controls.AdvancedStyle.EvenOddMode.Floor);
            this.disclosedQtyNumeric.SetIncrement(new decimal(new int[] { 1, 0, 0, 0 }));
            // The disclosed quantity input gets the same Location and TabIndex as quantityNumeric,
            // and disclosedLabel below shares amountLabel's position at (0, 149).
            this.disclosedQtyNumeric.Location = new System.Drawing.Point(73, 144);
            this.disclosedQtyNumeric.SetButtonGroupLocation(com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonGroupLocation.Left);
            this.disclosedQtyNumeric.Margin = new System.Windows.Forms.Padding(0);
            this.disclosedQtyNumeric.SetMaxDigit(new decimal(new int[] { 1000000000, 0, 0, 0 }));
            this.disclosedQtyNumeric.SetMinDigit(new decimal(new int[] { 0, 0, 0, 0 }));
            this.disclosedQtyNumeric.Size = new System.Drawing.Size(196, 25);
            this.disclosedQtyNumeric.TabIndex = 7;
            this.disclosedQtyNumeric.SetUseCustomBorderColor(true);
            this.disclosedQtyNumeric.SetValueDescription(null);
            // 
            // disclosedLabel
            // 
            this.disclosedLabel.BackColor = System.Drawing.Color.Transparent;
            this.disclosedLabel.CustomBackColor = System.Drawing.Color.Empty;
            this.disclosedLabel.CustomForeColor = System.Drawing.Color.Empty;
            this.disclosedLabel.CustomShadowColor = System.Drawing.Color.Empty;
            this.disclosedLabel.Location = new System.Drawing.Point(0, 149);
            this.disclosedLabel.Name = "disclosedLabel";
            this.disclosedLabel.ShowToolTip = false;
            this.disclosedLabel.Size = new System.Drawing.Size(100, 16);
            this.disclosedLabel.TabIndex = 100;
            this.disclosedLabel.Text = "Disclosed qty.:";
            this.disclosedLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.disclosedLabel.TextAlignment = System.Drawing.StringAlignment.Near;
            this.disclosedLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
            // 
            // advancedControlPanel
            // 
            this.advancedControlPanel.SetBackgroundColor(System.Drawing.Color.Transparent);
            this.advancedControlPanel.Location = new System.Drawing.Point(294, 297);
            this.advancedControlPanel.Name = "advancedControlPanel";
            this.advancedControlPanel.Size = new System.Drawing.Size(107, 21);
            this.advancedControlPanel.TabIndex = 105;
            // InnerUpdate and DoNotUpdate are both assigned before InitControl, so the
            // initialisation call runs with these two flags already set.
            this.advancedControlPanel.InnerUpdate = true;
            this.advancedControlPanel.DoNotUpdate = true;
            this.advancedControlPanel.InitControl(false);
            // 
            // NewStyleOrderEntryPanel2
            // 
            this.AutoScroll = false;
        }

        /// <summary>
        /// Second half of the deferred selection started in SelectInstrumentByName. If a name is
        /// pending, it is looked up asynchronously and the field is cleared after the lookup
        /// returns; if no name is pending, newInstrument stays null and SetInstrument still
        /// receives null. As an async void method it returns to its caller at the first await, so
        /// callers cannot wait for it to finish.
        /// </summary>
        private async void ApplyPendingInstrument()
        {
            Instrument2 newInstrument = null;
            if (instrument != null)
            {
                // The service returned by connection.GetService() is cast to IInstrumentService;
                // the lookup can also return null when no instrument matches the name, and that
                // null is passed on unchanged.
                newInstrument = await ((Localization.IInstrumentService)connection.GetService()).GetInstrumentByName(instrument);
                instrument = null;
            }
            // The second argument to SetInstrument is false here, passed as it stands.
            instrumentControl.SetInstrument(newInstrument, false);
        }

        /// <summary>
        /// Selects an instrument by name, or stores the name for later when the control has not
        /// been filled yet. With no control at all nothing happens and the name is discarded.
        /// </summary>
        private async void SelectInstrumentByName(InstrumentDescription newName)
        {
            if (instrumentControl == null)
                return;
            // ItemsProperty is cast to ArrayList; a count of zero means nothing can be selected
            // yet, so the name is kept in the shared instrument field for ApplyPendingInstrument.
            // A later call made while the list is still empty overwrites any earlier pending name.
            if (((ArrayList)instrumentControl.ItemsProperty).Count == 0)
            {
                instrument = newName;
                return;
            }
            // With items present, the name is resolved through the same instrument service as in
            // ApplyPendingInstrument; if the lookup returns null, the current selection is left
            // unchanged.
            var newInstrument = await ((Localization.IInstrumentService)connection.GetService()).GetInstrumentByName(newName);
            if (newInstrument != null)
                instrumentControl.SelectInstrument(newInstrument);
        }

        /// <summary>
        /// Reloads the time-in-force choices using the order type, instrument and account currently
        /// held by initConfStandard, passing null and true as the last two arguments.
        /// </summary>
        private void ReloadTifsOnInstrumentChange()
        {
            PopulateTifs(
                this.initConfStandard.GetOrderType(),
                this.initConfStandard.GetInstrument(),
                this.initConfStandard.GetAccount(),
                null,
                true);
        }

        /// <summary>
        /// Makes exactly the same PopulateTifs call as ReloadTifsOnInstrumentChange, reading all
        /// three values afresh from initConfStandard, so either entry point gives the same result
        /// for the same state.
        /// </summary>
        private void ReloadTifsOnAccountChange()
        {
            PopulateTifs(
                this.initConfStandard.GetOrderType(),
                this.initConfStandard.GetInstrument(),
                this.initConfStandard.GetAccount(),
                null,
                true);
        }

        /// <summary>
        /// Forwards straight to UpdateControls with no extra work.
        /// </summary>
        private void RefreshControls()
        {
            UpdateControls();
        }

        /// <summary>
        /// The signature matches EventHandler so it can be attached to events; sender and e are
        /// ignored and EventArgs.Empty is passed on instead. FindForm returns the containing form,
        /// and the as cast yields null when there is no form or it is not an ApplicationPanel, so
        /// HandleFormChanged may receive null.
        /// </summary>
        private void NotifyParentFormChanged(object sender, EventArgs e)
        {
            App.Panels.AccessControl.Instance.HandleFormChanged(this.FindForm() as ApplicationPanel, EventArgs.Empty);
        }

        /// <summary>
        /// Registers advancedControlPanel with Ui3.ActionDispatcher, with PopulateAdvancedControls
        /// wrapped in an ActionCallback as the method to call for it.
        /// </summary>
        private void SubscribeAdvancedControls()
        {
            Ui3.ActionDispatcher.Register(this.advancedControlPanel, new Localization.ActionCallback(PopulateAdvancedControls));
        }
    }
}
