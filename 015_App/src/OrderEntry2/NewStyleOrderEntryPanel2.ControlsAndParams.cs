/*
 * Builds and refreshes the advanced order-entry panel: it fills the order-type combo from the
 * user's profile, lays out the label and editor rows from top to bottom with a running vertical
 * cursor, and applies incoming parameter tables and per-control settings. RefreshOrderState moves
 * itself onto the UI thread and repopulates the order types. When the combo comes back empty, or
 * when order types have disappeared, it rebuilds the advanced controls before recomputing
 * dependent properties. UpdateControls computes a left offset and an editor-column width, stacks
 * the rows whose visibility depends on feature flags and the selected order type, then sets the
 * panel height and raises a height-changed notification. The OrderParams setter and
 * ApplyControlsParamsTable push values from hashtables and ControlParam dictionaries into the
 * controls, the order model and the SL/TP panel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using LorbeVik.Cache.Instruments;
using Utils = com.TalnoNor.Trading.util.Utils;

namespace OrderEntry2
{
    #region Advanced Order Entry - AdvancedOE

    [ControlName("AdvancedOE")]
    public partial class NewStyleOrderEntryPanel2 : Panels.OrderEntryBase, IQuoteListener
    {
        #region Order State
        /// <summary>
        /// Can be called from a worker thread: it reposts itself through BeginInvoke on a UI
        /// control and returns, so the rest of the body runs only on the thread that owns the
        /// controls.
        /// </summary>
        public void RefreshOrderState()
        {
            // The order-type combo is the marshalling target only once its handle exists; before
            // that, ComboHelper's main control is used. If neither is available, nothing is
            // refreshed.
            Control invoker = orderTypeCombo.Created ? orderTypeCombo : ComboHelper.MainControl;
            if (invoker == null)
                return;

            if (invoker.InvokeRequired)
            {
                // BeginInvoke queues the call asynchronously, so the calling thread does not wait
                // for the refresh to finish.
                invoker.BeginInvoke(new Localization.ActionCallback(RefreshOrderState));
                return;
            }

            // Without order types in the profile there is nothing to populate, and the combo and
            // dependent properties are left as they are.
            if (AppContext2.AppContext.CurrentUser().Profile.OrderTypes == null)
                return;

            // Records whether order types were available before repopulating, so the check below
            // can detect the change from having order types to having none.
            bool vlab = hasOrderTypes;

            // Passes the current account and symbol, the forbidden types and the default type. The
            // two type checks tell the shared populator which panel variant is asking.
            Panels.OrderEntryBase.PopulateOrderTypes(SelectedAccount, SelectedSymbol, orderTypeCombo, GetForbiddenOrderTypes(), defaultOrderType, this is NewStyleOrderPanel, IsAutoFill, this is NewStyleOrderEntryPanel);

            // The advanced controls are rebuilt when the combo ended up with no items, or when
            // order types were present before and are gone now. Otherwise only the dependent
            // properties are refreshed.
            if ((orderTypeCombo.Items != null && orderTypeCombo.Items.Count == 0) || (vlab == true && hasOrderTypes == false))
            {
                // The selected and default order types are cleared only when there were no order
                // types before this call either. After a change from some to none, both are kept.
                if (vlab == false)
                {
                    selectedOrderType = null;
                    defaultOrderType = null;
                }

                PopulateAdvancedControls();
                UpdateAllControls();
            }
            // Reached on every path past the profile check, whether or not anything was rebuilt.
            RefreshDependentProperties(null);
        }
        #endregion

        #region Populate Controls UI
        /// <summary>
        /// Each visible row is placed at curY, with its label in a fixed 100-pixel column at
        /// leftOffset and its editor in a column rightBorder wide at SLRightX. curY advances by
        /// controlHeight + VSeparator, 33 pixels, per row. This must run again after anything
        /// changes row visibility, such as the account list, the order type or the combo selection.
        /// </summary>
        public virtual void UpdateControls()
        {
            // leftOffset is a field, so it is reset on every pass before it may be widened below
            // to centre the block. The place and cancel buttons later read the widened value.
            leftOffset = 12;
            int SLLabelWidth = 100;
            int curY = 15;
            // The value returned by ResizeForParent is subtracted from the panel width below, so
            // it acts as horizontal space reserved for the margin info control. It is zero when
            // there is no such control.
            int marginControlsHeight = marginInfoControl != null ? marginInfoControl.ResizeForParent(Width, IsPanelActive) : 0;
            int VSeparator = 8;
            int controlHeight = 25;
            int innerWidth = Width - 3 - marginControlsHeight;
            int fullWidth = Width - marginControlsHeight;

            // An active panel uses fixed widths whatever its actual Width is.
            if (IsPanelActive)
            {
                innerWidth = 332;
                fullWidth = 335;
            }

            // For an active panel, 332 − 12 − 12 − 100 leaves 208 pixels for the editor column
            // before the float panel adjustment.
            innerWidth = innerWidth - leftOffset - leftOffset;
            innerWidth = innerWidth - SLLabelWidth;
            // Only an inactive panel with a visible host also gives up the float panel's width
            // from the editor column.
            int rightBorder = innerWidth - (!IsPanelActive && IsHostVisible && this.floatPanel != null ? this.floatPanel.Width : 0);
            // The editor column is clamped to the range 100 to 200 pixels. Half of any surplus
            // above 200 is added to leftOffset to centre the block; for example, 208 gives
            // leftOffset 12 + 4 = 16 and rightBorder 200.
            if (rightBorder < 100)
                rightBorder = 100;

            else
            if (rightBorder > 200)
            {
                leftOffset += (rightBorder - 200) / 2;
                rightBorder = 200;
            }

            int HSeparator = 8;
            int SLRightX = leftOffset + SLLabelWidth;

            // Because SLRightX − leftOffset is the label width, controlsWidth is the label column
            // plus the editor column.
            controlsWidth = SLRightX - leftOffset + rightBorder;

            // The account row appears only when accounts are not hidden and there is more than one
            // account to choose from.
            if (hideAccounts == false && this.accountCombo.Items.Count > 1)
            {
                accountLabel.Bounds = new Rectangle(leftOffset, curY, SLLabelWidth, 21);
                accountCombo.Bounds = new Rectangle(SLRightX, curY, rightBorder, 21);
                curY += controlHeight + VSeparator;
                this.accountLabel.Visible = this.accountCombo.Visible = true;
            }
            else
            {
                this.accountLabel.Visible = this.accountCombo.Visible = false;
            }

            // The channel row exists only while the channel feature is enabled; otherwise it takes
            // no vertical space.
            if (Calendar.ChannelFeatures.IsEnabled())
            {
                this.channelLabel.Bounds = new Rectangle(leftOffset, curY, SLLabelWidth, 21);
                channelCombo.Bounds = new Rectangle(SLRightX, curY, rightBorder, 21);
                curY += controlHeight + VSeparator;
                this.channelLabel.Visible = this.channelCombo.Visible = true;
            }
            else
            {
                this.channelLabel.Visible = this.channelCombo.Visible = false;
            }

            this.instrumentLabel.Bounds = new Rectangle(leftOffset, curY, SLLabelWidth, 21);
            this.instrumentSelector.Bounds = new Rectangle(SLRightX, curY, rightBorder, 21);

            curY += controlHeight + VSeparator;
            this.instrumentLabel.Visible = this.instrumentSelector.Visible = true;
            // The instrument row is always visible; a locked instrument only disables the
            // selector.
            if (instrumentLocked == true)
            {
                this.instrumentSelector.Enabled = false;
            }

            this.sideLabel.Bounds = new Rectangle(leftOffset, curY, SLLabelWidth, 21);
            // Buy and sell each get half of the editor column. In right-to-left layouts their
            // positions swap, so buy sits on the right.
            if (Utils.IsRightToLeft == false)
            {
                this.buyRadio.Bounds = new Rectangle(SLRightX - 3, curY, (rightBorder / 2), 21);
                this.sellRadio.Bounds = new Rectangle(SLRightX + (rightBorder / 2) - 5, curY, (rightBorder / 2), 21);
            }
            else
            {
                this.buyRadio.Bounds = new Rectangle(SLRightX + (rightBorder / 2) - 5, curY, (rightBorder / 2), 21);
                this.sellRadio.Bounds = new Rectangle(SLRightX - 3, curY, (rightBorder / 2), 21);
            }

            curY += controlHeight + VSeparator;

            this.quantityLabel.Bounds = new Rectangle(leftOffset, curY, SLLabelWidth, 21);
            // Unlike most rows, the quantity editor keeps its own height instead of 21 pixels,
            // while the cursor still advances by the standard step.
            quantityControl.Bounds = new Rectangle(SLRightX, curY, rightBorder, quantityControl.Height);

            curY += controlHeight + VSeparator;


            // extraLabel is hidden on every layout pass.
            this.extraLabel.Visible = false;

            // The disclosed-quantity row appears only when three conditions hold: the localizer
            // does not report its label text as empty, the control has been enabled through
            // ApplyControlsParamsTable, and at least one order type is loaded.
            if ((!Localization.Localizer.IsEmpty("panel.newOrderEntry.disclosedLabel")) && this.disclosedQtyControl.Enabled == true && orderTypeCombo.Items.Count > 0)
            {
                this.disclosedQtyLabel.Visible = this.disclosedQtyControl.Visible = true;
                this.disclosedQtyLabel.Bounds = new Rectangle(leftOffset, curY, SLLabelWidth, disclosedQtyLabel.Height);
                this.disclosedQtyControl.Bounds = new Rectangle(SLRightX, curY, rightBorder, disclosedQtyControl.Height);
                curY += controlHeight + VSeparator;
            }
            else
                this.disclosedQtyLabel.Visible = this.disclosedQtyControl.Visible = false;

            this.orderTypeLabel.Bounds = new Rectangle(leftOffset, curY, SLLabelWidth, 21);
            this.orderTypeCombo.Bounds = new Rectangle(SLRightX, curY, rightBorder, 21);
            curY += controlHeight + VSeparator;

            this.orderTypeLabel.Visible = this.orderTypeCombo.Visible = true;
            // showTIF is always true, so the TIF row is laid out on every pass.
            bool showTIF = true;
            this.tifCombo.Visible = showTIF;
            this.tifLabel.Visible = showTIF;
            if (showTIF == true)
            {
                this.tifLabel.Bounds = new Rectangle(leftOffset, curY, SLLabelWidth, 21);
                this.tifCombo.Bounds = new Rectangle(SLRightX, curY, rightBorder, 21);
                curY += controlHeight + VSeparator;
            }

            // Counterparty selection
            if (orderTypeCombo.Items.Count > 0 && orderModel.OrderType == 10070)
            {
                // This row is shown only when the order model's type is 10070 and order types are
                // loaded. The combo is enabled only when it has entries to pick.
                this.counterpartyLabel.Bounds = new Rectangle(leftOffset, curY, SLLabelWidth, 21);
                this.counterpartyCombo.Bounds = new Rectangle(SLRightX, curY, rightBorder, 21);
                curY += controlHeight + VSeparator;
                this.counterpartyCombo.Visible = this.counterpartyLabel.Visible = true;
                this.counterpartyCombo.Enabled = this.counterpartyCombo.Items.Count > 0;
            }
            else
                this.counterpartyCombo.Enabled = this.counterpartyCombo.Visible = this.counterpartyLabel.Visible = false;

            // Received-by selection
            if (Calendar.ReceivedByFeatures.IsEnabled() && IsComboSelected)
            {
                // The received-by row needs both the feature flag and IsComboSelected.
                this.receivedByLabel.Bounds = new Rectangle(leftOffset, curY, SLLabelWidth, 21);
                this.receivedByCombo.Bounds = new Rectangle(SLRightX, curY, rightBorder, 21);
                curY += controlHeight + VSeparator;
                this.receivedByLabel.Visible = this.receivedByCombo.Visible = true;
            }
            else
                this.receivedByLabel.Visible = this.receivedByCombo.Visible = false;

            // Product type selection
            if (IsProductAllowed)
            {
                // The product type row depends only on IsProductAllowed.
                this.productTypeLabel.Visible = this.productTypeCombo.Visible = true;
                this.productTypeLabel.Bounds = new Rectangle(leftOffset, curY, SLLabelWidth, 21);
                this.productTypeCombo.Bounds = new Rectangle(SLRightX, curY, rightBorder, 21);
                curY += controlHeight + VSeparator;
            }
            else
                this.productTypeLabel.Visible = this.productTypeCombo.Visible = false;

            // Order-type parameter rows are laid out only when an order type is selected.
            // Otherwise the parameters panel is moved to hiddenLocation instead of being made
            // invisible.
            if (this.orderTypeCombo.SelectedItem != null)
            {
                LayoutExtraControls(SLLabelWidth, rightBorder, controlHeight, HSeparator, leftOffset, ref curY);
            }
            else
            {
                this.orderTypeParamsPanel.Location = hiddenLocation;
            }

            // SL/TP section
            if (sltpPanel != null)
            {
                // The SL/TP panel starts at x = 0 with zero height. Its width is the full panel
                // width, less the margin info control when that is visible. It receives the same
                // column geometry, and the cursor then advances by whatever Height the panel has
                // after its own layout.
                sltpPanel.Bounds = new Rectangle(0, curY, marginInfoControl != null && marginInfoControl.IsVisible ? this.Width - marginInfoControl.Width : this.Width, 0);
                sltpPanel.UpdateControls(sltpMode, OrderEntryEnabled, showStopLoss, showTakeProfit, leftOffset, SLLabelWidth, SLRightX, rightBorder, controlHeight, VSeparator);
                curY += sltpPanel.Height;
            }

            // extra section
            if (extraSection != null)
            {
                // The extra section is told the label-plus-editor width. Its x position is capped
                // at 16, and its width is at least label plus editor. For an active panel with
                // rightBorder 200, this gives Math.Max(335 − 35, 300) = 300.
                int leftSpace = SLLabelWidth + rightBorder;
                // The extra section is always asked to hide its product type, since this panel has
                // its own product type row.
                bool hideProductType = true;
                int leftControlPosition = 0;
                int rightCorrectWidth = 0;

                leftControlPosition = Math.Min(leftOffset + 1, 16);
                rightCorrectWidth = Math.Max(fullWidth - 35, rightBorder + SLLabelWidth);
                extraSection.LayoutControls(leftControlPosition, ref curY, rightCorrectWidth, leftSpace, leftOffset, hideProductType);
            }

            this.UpdateBackground();
            curY += 2;

            // place buttons 

            int layout_margin_width = (IsHostVisible == true && (marginInfoControl == null || !marginInfoControl.IsVisible) ? 6 : 0);
            // The buttons row loses 6 pixels when the host is visible and no margin info control
            // is showing. It also loses the float panel's width when a float panel exists.
            int layout_float_width = (this.floatPanel?.Width ?? 0);
            placeButtonsPanel.Bounds = new Rectangle(0, curY, fullWidth - layout_margin_width - layout_float_width, 26);
            // The host is notified on every layout pass, through OnHidden or OnShown, matching the
            // buttons panel's visibility.
            if (hidePlaceButtons == true)
            {
                placeButtonsPanel.Visible = false;
                if (this.placeButtonsHost != null) this.placeButtonsHost.OnHidden();
            }
            else
            {
                // With ControlsActive, the place button takes half the label-plus-editor width
                // minus 4, which is (100 + 200) / 2 − 4 = 146 pixels, leaving room beside it.
                // Otherwise it spans the full label-plus-editor width.
                if (ControlsActive == true)
                {
                    this.placeOrderButton.Bounds = new Rectangle(leftOffset + 1, 0, ((SLLabelWidth + rightBorder) / 2) - 4, 26);
                }
                else
                    this.placeOrderButton.Bounds = new Rectangle(leftOffset + 1, 0, rightBorder + SLLabelWidth, 26);


                placeButtonsPanel.Visible = true;
                if (this.placeButtonsHost != null) this.placeButtonsHost.OnShown();
            }

            // The cursor moves past the buttons row even when that row is hidden.
            curY += controlHeight + VSeparator;

            // Shown in cancel-only mode, or when a cancel request exists that is unhandled and can
            // still be cancelled. In cancel-only mode the label text is not set, the cancel panel
            // stays invisible and no height is added, though the cancel button is still positioned
            // and made visible.
            if (cancelOnly == true || (this.CancelRequestObject != null && this.CancelRequestObject.IsHandled == false && this.CancelRequestObject.CanCancel() == true))
            {
                if (!cancelOnly)
                {
                    this.cancelRequestLabel.Text = Localization.Localizer.GetText("Panels.NewStyleOE.CanCancelRequest");
                }
                this.cancelRequestLabel.Bounds = new Rectangle(leftOffset, 0, SLLabelWidth + rightBorder, 25);

                // The cancel button sits in the right half of the row. With a 300-pixel block,
                // halfWidth is 150, so the button starts at leftOffset + 152 and is 146 pixels
                // wide.
                int halfWidth = (rightBorder + SLLabelWidth) / 2;
                this.cancelRequestButton.Bounds = new Rectangle(leftOffset + halfWidth + 2, 0, halfWidth - 4, 26);
                this.cancelRequestButton.Visible = true;
                // Copying the buttons panel's bounds makes the cancel panel cover the same row as
                // the place buttons.
                this.cancelRequestPanel.Bounds = this.placeButtonsPanel.Bounds;
                this.cancelRequestPanel.Visible = !cancelOnly;
                curY += !cancelOnly ? controlHeight + VSeparator : 0;
            }
            else
            {
                this.cancelRequestPanel.Visible = false;
                this.cancelRequestButton.Visible = false;
            }

            // The height is the cursor plus an 8-pixel bottom margin. The reported size adds back
            // the margin control width plus 2 pixels, so the host can resize to fit.
            this.Height = curY + 8;
            RaiseHeightChanged(new Size(fullWidth + 2 + marginControlsHeight, this.Height));
        }

        /// <summary>
        /// Places the order-type parameter panel at curY with one row per visible parameter, then
        /// advances curY by the panel height. The two width arguments are the label and editor
        /// column widths. The row spacing comes from HSeparator, so three visible parameters give 3
        /// × (25 + 8) = 99 pixels.
        /// </summary>
        protected void LayoutExtraControls(int leftControlWidth, int rightControlWidth, int controlHeight, int HSeparator, int leftBorder, ref int curY)
        {
            this.orderTypeParamsPanel.Location = hiddenLocation;
            // Resets the panel's width to the two columns and its height to zero before checking
            // whether any parameter is visible.
            this.orderTypeParamsPanel.Bounds = new Rectangle(0, 0, leftControlWidth + rightControlWidth, 0);
            if (this.orderTypeParamControls != null && this.orderTypeParamControls.Count > 0 && OrderType2.CountVisibleProperties(this.orderTypeParamControls) > 0)
            {
                int films_visible = OrderType2.CountVisibleProperties(this.orderTypeParamControls);
                int panel_height = films_visible * (controlHeight + HSeparator);
                this.orderTypeParamsPanel.Bounds = new Rectangle(leftBorder, curY, leftControlWidth + rightControlWidth, panel_height);
                // Each child that is an AdvancedLabel gets the label column width, and every other
                // child gets the editor column width. Child positions are not changed here.
                for (int li = 0; li < this.orderTypeParamsPanel.GetControls().Count; li++)
                {
                    Control currentLabel = this.orderTypeParamsPanel.GetControls()[li];
                    currentLabel.Width = currentLabel is AdvancedLabel ? leftControlWidth : rightControlWidth;
                }
                curY += panel_height;
            }
            else
            {
                this.orderTypeParamsPanel.Location = hiddenLocation;
            }
        }

        #endregion

        #region General Events

        /// <summary>
        /// Copies the new quantity into the order model, the quantity field, the SL/TP panel and
        /// the extra section. It then recomputes dependent properties, panel values and
        /// extra-section values before pushing parameters back into the controls.
        /// </summary>
        private void OnVolumeChanged(object sender, System.EventArgs e)
        {
            orderModel.Quantity = this.quantityControl.Value;
            quantity = quantityControl.Value;
            if (sltpPanel != null)
            {
                sltpPanel.Quantity = quantity;
            }
            if (extraSection != null)
            {
                extraSection.Values.Quantity = quantity;
            }
            // Every quantity change overwrites the disclosed quantity with the full quantity.
            AdvancedNumeric.SetNumericValue(this.disclosedQtyControl.Numeric, quantity);
            this.RefreshDependentProperties(null);
            var instr = SelectedSymbol;
            // The SL/TP panel gets a quote twice: the instrument's last quote before the panel
            // values are refreshed, and lastQuote, or previousQuote when lastQuote is null, after
            // PushParamsToControl.
            if (instr != null && sltpPanel != null)
            {
                sltpPanel.NotifyQuoteChanged(instr.LastQuote);
            }
            this.RefreshPanelValues();
            if (extraSection != null)
            {
                extraSection.RefreshValues();
            }
            this.PushParamsToControl();

            if (sltpPanel != null)
                sltpPanel.NotifyQuoteChanged(lastQuote ?? previousQuote);

        }



        /// <summary>
        /// The disclosed quantity is stored in the model as a nullable int and in the field. No
        /// other control is refreshed.
        /// </summary>
        private void OnDisclosedQtyChanged(object sender, System.EventArgs e)
        {
            orderModel.DisplayQuantity = (int?)(this.disclosedQtyControl.GetValue());
            disclosedQuantity = disclosedQtyControl.GetValue();
        }
        #endregion

        /// <summary>
        /// The setter applies a table in a fixed key order: account, instrument, side, comment,
        /// order type, stop price, limit price, counterparty, TIF and expiry, product type, volume,
        /// disclosed quantity, trailing stop, advanced parameters, OCO, SL/TP, and finally place.
        /// An exception on any key is logged, and the remaining keys are skipped.
        /// </summary>
        public System.Collections.Hashtable OrderParams
        {
            get
            {
                return orderParams;
            }
            set
            {
                try
                {
                    Hashtable table = value;
                    // A null table is ignored.
                    if (table == null) return;

                    // A table whose only key is an instrument description equal to the current
                    // symbol's is ignored, so the same instrument is not selected again.
                    if (table.Count == 1 && table.ContainsKey("InstrumentDescription"))
                    {
                        // we are handling this message so no need to continue handling
                        var selSmb = SelectedSymbol;
                        if (selSmb != null && selSmb.InstrumentDescription.Equals(table["InstrumentDescription"]))
                            return;
                    }

                    if (table.ContainsKey("pAcc") == true)
                    {
                        string Account = table["pAcc"].ToString();
                        this.accountCombo.SelectedItems = Account;

                    }

                    if (value.ContainsKey("InstrumentDescription") == true)
                    {
                        InstrumentDescription desc = (InstrumentDescription)value["InstrumentDescription"];

                        // The instrument is selected by its index in the profile's instrument
                        // collection, so the description is looked up there and not in the
                        // selector.
                        this.instrumentSelector.SelectByIndex(((Localization.InstrumentCollection)AppContext2.AppContext.CurrentUser().Profile.GetInstruments()).IndexOf(desc));
                    }

                    if (table.ContainsKey("lBuySell") == true && table["lBuySell"] is int)
                    {
                        // A side value of 10000 selects buy, and any other integer selects sell. A
                        // value that is not an int leaves the side unchanged. The matching side
                        // handler is called directly after the radio is checked.
                        if ((int)table["lBuySell"] == 10000)
                        {
                            this.buyRadio.Checked = true;
                            OnBuySideChanged(buyRadio, System.EventArgs.Empty);
                        }
                        else
                        {
                            this.sellRadio.Checked = true;
                            OnSellSideChanged(sellRadio, System.EventArgs.Empty);

                        }

                    }

                    if (table.ContainsKey("comment") == true)
                    {

                        if (table["comment"] is string)
                        {
                            orderModel.Note = (string)table["comment"];
                        }
                    }

                    try
                    {
                        // The order type is first looked up by its formatted name in the profile's
                        // map. If the name is missing, the whole map is scanned for an entry with
                        // the same number, and the last match wins. With no match at all,
                        // SelectValue receives null.
                        if (table.ContainsKey("lOrdType"))
                        {
                            int ordType = (int)table["lOrdType"];
                            string symbolFilterOrder = Calendar.OrderFormatter.GetOrderTypeName(ordType, null);
                            OrderType2 selected = null;
                            if (!AppContext2.AppContext.CurrentUser().Profile.OrderTypes.GetMap().TryGetValue(symbolFilterOrder, out selected))
                            {
                                //if not found, using inefficient solution
                                foreach (var item in AppContext2.AppContext.CurrentUser().Profile.OrderTypes.GetMap())
                                {
                                    if (item.Value.GetNumber() == ordType)
                                    {
                                        selected = item.Value;
                                    }
                                }
                            }
                            ComboHelper.SelectValue(orderTypeCombo, (object)selected);
                        }
                        // The model's order type comes from selectedOrderType as it stands after
                        // the combo selection, not from the raw lOrdType value.
                        if (selectedOrderType != null)
                        {
                            orderModel.OrderType = selectedOrderType.GetNumber();
                        }
                    }
                    catch
                    {
                        throw;
                    }
                    // Both prices default to zero when absent. The stop price is applied only when
                    // it is stored as a double.
                    double StopPrice = 0;
                    if (table.ContainsKey("dStopPrice") && table["dStopPrice"] is double)
                    {
                        StopPrice = (double)table["dStopPrice"];
                        SetStopPriceProperty((decimal)StopPrice);
                    }

                    double limitPrice = 0;
                    if (table.ContainsKey("dPrice"))
                    {
                        limitPrice = (double)table["dPrice"];
                        SetPriceProperty((decimal)limitPrice);
                    }

                    if (table.ContainsKey("counterparty"))
                    {
                        string counterparty = (string)table["counterparty"];

                        // An empty counterparty selects the first entry and clears the route.
                        // Otherwise an item is chosen only if it is a ComboItem whose text matches
                        // exactly. With no match, the selection and route stay as they were.
                        if (string.IsNullOrEmpty(counterparty) && this.counterpartyCombo.Items.Count > 0)
                        {
                            this.counterpartyCombo.SelectedIndex = 0;
                            this.SelectedRoute = null;
                        }
                        else
                        {
                            object first = this.counterpartyCombo.Items.ToArray()
                                .Where(i => i is Utils.ComboItem && ((Utils.ComboItem)i).Text == counterparty)
                                .FirstOrDefault();
                            if (first != null)
                            {
                                this.counterpartyCombo.SelectedItem = first;
                                this.SelectedRoute = counterparty;
                            }
                        }
                    }


                    // The price given to the SL/TP panel depends on the model's order type. For
                    // 10031 it comes from merged depth at depthQuantity, or 0 when there is no
                    // value. For 10073 it is the stop price, and for any other type the limit
                    // price.
                    decimal price = 0;
                    if (orderModel.OrderType == 10031)
                    {
                        price = (decimal)Utils.ValueOrDefault(IOrderProcessor.PriceByMergedDepth(orderModel.Instrument, this.Operation, depthQuantity, QuoteValid.ForMarketOrders), 0d);
                    }
                    else if (orderModel.OrderType == 10073)
                    {
                        price = (decimal)StopPrice;
                    }
                    else
                        price = (decimal)limitPrice;

                    if (value.ContainsKey("lTif") == true)
                    {
                        int tifOrderType = (int)value["lTif"];
                        Localization.TifState.Set(tifOrderType);

                        // updatingTif is true only while the TIF combo is being selected
                        // programmatically, so code that reads the flag can tell this apart from a
                        // user choice.
                        updatingTif = true;
                        ComboHelper.SelectValue(tifCombo, (object)(int)value["lTif"]);
                        updatingTif = false;

                        if (value.ContainsKey("expireTime"))
                        {
                            // expireTime is applied only for TIF values 11003 and 11005. Any other
                            // TIF ignores it, even when the key is present.
                            if (tifOrderType == 11003 || tifOrderType == 11005)
                            {
                                this.ExpireTime = (DateTime)value["expireTime"];
                                ApplyTifDateText(this.ExpireTime, tifCombo);
                                tifCombo.Refresh();
                            }
                        }

                    }

                    if (table.ContainsKey("productType"))
                    {
                        ComboHelper.SelectValue(productTypeCombo, table["productType"]);
                    }

                    if (table.ContainsKey("lVolume") && table["lVolume"] is double)
                    {
                        // The volume is converted with the symbol selected at this point, which
                        // the instrument key earlier in the table may already have changed.
                        quantityControl.Value = IOrderProcessor.ToQuantity((double)table["lVolume"], SelectedSymbol);
                    }

                    if (table.ContainsKey("disClosedQty") && table["disClosedQty"] is double)
                    {
                        disclosedQtyControl.SetValue(IOrderProcessor.ToQuantity((double)table["disClosedQty"], SelectedSymbol));
                    }

                    if (table.ContainsKey("trailingStop"))
                    {
                        sltpPanel.TrailingStopEnabled = (bool)value["trailingStop"];
                    }

                    if (table.ContainsKey("orderTypeParameters"))
                    {
                        // New advanced order parameters replace the stored ones, and the advanced
                        // controls are rebuilt from them immediately.
                        advancedOrderParams = (Calendar.AdvancedOrderParams)value["orderTypeParameters"];
                        PopulateAdvancedControls();
                    }

                    // OCO parameters are taken only when the table also carries fromChart. If the
                    // cast fails, the model's existing OCO parameters stay in place.
                    if (table.ContainsKey("fromChart") && table.ContainsKey("OCOParams"))
                    {
                        try
                        {
                            Calendar.OcoParams params1 = (Calendar.OcoParams)table["OCOParams"];
                            orderModel.OcoParameters = params1;
                        }
                        catch { }
                    }

                    // The SL/TP panel reads its own keys from the whole table, relative to the
                    // price chosen above.
                    if (sltpPanel != null)
                        sltpPanel.LoadParams(table, price);

                    // When place is true and the application is not read-only, the order is placed
                    // through the same handler as the place button, after the model's source is
                    // set.
                    if (value.ContainsKey("place") == true && value["place"] is bool)
                    {
                        if ((bool)value["place"] == true)
                        {
                            if (Utils.IsReadOnlyMode == false)
                            {

                                orderModel.SetSource(orderSource);

                                placeOrderButton_Click(placeOrderButton, System.EventArgs.Empty);

                            }
                        }
                    }

                }
                catch (Exception ex)
                {
                    Utils.Log(ex);
                }

            }
        }

        /// <summary>
        /// Applies the controls parameters to the TIF, disclosed quantity, quantity and SL/TP controls of this panel.
        /// </summary>
        /// <param name="controlsParams">A dictionary containing the controls parameters, keyed by control name.</param>
        /// <param name="updateToDefaultValue">The method behavior: for what controls to apply the default values.</param>
        public override void ApplyControlsParamsTable(Dictionary<string, Panels.ControlParam> controlsParams, Panels.InterfaceUpdateKind updateToDefaultValue)
        {
            // The TiffCombo, DisclosedQty, Quantity and Price entries are read without checks, so
            // the dictionary must contain them. The SL/TP offset keys are optional.
            Instrument2 selectedInstrument = this.SelectedSymbol;

            this.tifCombo.Enabled = controlsParams["TiffCombo"].Enabled;
            this.disclosedQtyControl.Enabled = controlsParams["DisclosedQty"].Enabled;

            // The disclosed quantity control shares the quantity's format, factor, increment,
            // minimum and maximum.
            this.quantityControl.Format = this.quantityFormat = controlsParams["Quantity"].Format;
            this.disclosedQtyControl.SetFormat(controlsParams["Quantity"].Format);

            this.priceFactor = controlsParams["Price"].Factor;
            this.quantityControl.Factor = controlsParams["Quantity"].Factor;
            this.disclosedQtyControl.SetFactor(controlsParams["Quantity"].Factor);

            if (dataSource != null && dataSource.DCache != null && this.orderModel != null)
            {
                // The increment is the instrument's LotStep, defaulting to 1, multiplied by
                // LotSize when quantities are not shown in lots. For example, LotStep 1 and
                // LotSize 100 give 100 in units or 1 in lots.
                int lotSize = this.orderModel.Instrument != null ? this.orderModel.Instrument.LotSize : 1;
                decimal lotStep = this.orderModel.Instrument != null ? this.orderModel.Instrument.LotStep : decimal.One;


                if (!AppContext2.AppContext.CurrentUser().GetSettings().IsQuantityInLots)
                {
                    lotStep *= (decimal)lotSize;
                }
                this.quantityControl.Increment = lotStep;
                this.disclosedQtyControl.SetIncrement(lotStep);

                AppContext2.AppContext.CurrentUser().GetSettings().IsQuantityInLots;
                double sum = 0d;
                // The quantity default from the Quantity entry is passed to the control together
                // with the instrument and the current factor.
                if (controlsParams.ContainsKey("Quantity"))
                {
                    sum = (double)controlsParams["Quantity"].DefaultValue;
                }
                this.quantityControl.SetDefault(selectedInstrument, (decimal)sum, quantityControl.Factor);
            }

            // Minimum and maximum are applied only when an instrument is selected.
            if (selectedInstrument != null)
            {
                this.quantityControl.Minimum = controlsParams["Quantity"].Minimum;
                this.quantityControl.Maximum = controlsParams["Quantity"].Maximum;
                this.disclosedQtyControl.SetMinimum(controlsParams["Quantity"].Minimum);
                this.disclosedQtyControl.SetMaximum(controlsParams["Quantity"].Maximum);
            }

            // Only when the caller's flags include Quantity are both the quantity and the
            // disclosed quantity reset to the Quantity default.
            if ((updateToDefaultValue & Panels.InterfaceUpdateKind.Quantity) == Panels.InterfaceUpdateKind.Quantity)
            {
                AdvancedNumeric.SetNumericValue(this.quantityControl.GetNumeric(), (double)controlsParams["Quantity"].DefaultValue);
                AdvancedNumeric.SetNumericValue(this.disclosedQtyControl.Numeric, (double)controlsParams["Quantity"].DefaultValue);
            }

            // For order type 10034 with a selected instrument, ticks are recalculated from the
            // instrument's MinDelta.
            if (orderModel != null && orderModel.OrderType == 10034 && selectedInstrument != null)
            {
                selectedInstrument.CaclulateTicks(0, (decimal)selectedInstrument.MinDelta, false);
            }

            // SL/TP defaults are applied only when the profile grants FUNCTION_SLTP and an SL/TP
            // panel exists. Either way, PushParamsToControl runs last.
            if (AppContext2.AppContext.CurrentUser().Profile.HasFunction("FUNCTION_SLTP", null) && sltpPanel != null)
            {
                ApplySltpDefaults(controlsParams, selectedInstrument, updateToDefaultValue, sltpPanel.CreateValueHolder());
            }

            this.PushParamsToControl();
        }

        /// <summary>
        /// Obtains the default offsets for the SL and TP controls and calls the method to apply these values.
        /// </summary>
        /// <param name="controlsParams">A dictionary containing the controls parameters, keyed by control name.</param>
        /// <param name="selectedInstrument">The selected instrument.</param>
        /// <param name="updateToDefaultValue">The method behavior: for what controls to apply the default values.</param>
        /// <param name="holder">The SL/TP values holder.</param>
        protected void ApplySltpDefaults(Dictionary<string, Panels.ControlParam> controlsParams, Instrument2 selectedInstrument, Panels.InterfaceUpdateKind updateToDefaultValue, PriceTargetValues holder)
        {
            // Without an instrument, the SL and TP offsets stay at −1. With one, they are 1 unless
            // default offsets are enabled. In that case they come from the controls parameters
            // when both the SL and TP keys exist, or otherwise from the instrument type settings.
            // offsetSLL stays null unless its key is present.
            decimal offsetSL = decimal.MinusOne;
            decimal? offsetSLL = null;
            decimal offsetTP = decimal.MinusOne;

            if (selectedInstrument != null)
            {
                offsetSL = decimal.One;
                offsetTP = decimal.One;

                if (Utils.UseDefaultSltpOffsets)
                {

                    if (controlsParams.ContainsKey("SL_DEFAULT_OFFSET_TICKS") && controlsParams.ContainsKey("TP_DEFAULT_OFFSET_TICKS"))
                    {
                        offsetSL = (decimal)controlsParams["SL_DEFAULT_OFFSET_TICKS"].DefaultValue;
                        offsetTP = (decimal)controlsParams["TP_DEFAULT_OFFSET_TICKS"].DefaultValue;
                        if (controlsParams.ContainsKey("SLL_DEFAULT_OFFSET_TICKS"))
                        {
                            offsetSLL = (decimal)controlsParams["SLL_DEFAULT_OFFSET_TICKS"].DefaultValue;
                        }
                    }
                    else
                    {
                        // When the instrument has no type settings, the offsets remain 1.
                        InstrumentTypeSettings instType = selectedInstrument.getInstrumentTypeSettings();
                        if (instType != null)
                        {
                            offsetSL = (decimal)instType.DefaultValueSL;
                            offsetTP = (decimal)instType.DefaultValueTP;
                        }
                    }
                }
            }

            applyControlParamsForSLTP(controlsParams, offsetSL, offsetSLL, offsetTP, updateToDefaultValue, holder);
        }

        /// <summary>
        /// Applies the default values provided by its parameters. This is a facilitator method to allow override the default for other classes that shows these controls.
        /// </summary>
        /// <param name="controlsParams">A dictionary containing the controls parameters, keyed by control name.</param>
        /// <param name="offsetSL">The offset for the SL control.</param>
        /// <param name="offsetSLL">The offset for the SLL control.</param>
        /// <param name="offsetTP">The offset for the TP control.</param>
        /// <param name="updateToDefaultValue">The method behavior: for what controls to apply the default values.</param>
        /// <param name="holder">The SL/TP values holder.</param>
        protected virtual void applyControlParamsForSLTP(Dictionary<string, Panels.ControlParam> controlsParams, decimal offsetSL, decimal? offsetSLL, decimal offsetTP, Panels.InterfaceUpdateKind updateToDefaultValue, PriceTargetValues holder)
        {
            // Subclasses can override this to apply the offsets differently. This version forwards
            // to the SL/TP panel with the current price factor.
            if (sltpPanel != null)
            {
                sltpPanel.ApplyControlsParams(controlsParams, false, offsetSL, offsetSLL, offsetTP, priceFactor, updateToDefaultValue, holder);
            }
        }


        /// <summary>
        /// Gets all the output controls parameters for a specific account, instrument, order type, TIF and product type.
        /// </summary>
        /// <param name="Account">The account name.</param>
        /// <param name="Instrument">The instrument</param>
        /// <param name="OrderType">The order type.</param>
        /// <param name="TIF">The TIF.</param>
        /// <param name="productType">The product type.</param>
        /// <param name="rulesSet">The rules set.</param>
        /// <returns></returns>
        public override Dictionary<string, Panels.ControlParam> GetControlsParamsTable(string Account, Instrument2 Instrument, int OrderType, int TIF, ProductType productType, Hashtable rulesSet)
        {
            // Starts from the base table, then overwrites each SL, SLL and TP default offset whose
            // key exists with the panel's current value, unless that value is NaN. A current stop
            // loss of 5, for example, becomes the SL_DEFAULT_OFFSET_TICKS default.
            Dictionary<string, Panels.ControlParam> controlParams = base.GetControlsParamsTable(Account, Instrument, OrderType, TIF, productType, rulesSet);

            if (sltpPanel != null)
            {
                var sltpHolder = sltpPanel.CreateValueHolder();
                if (sltpHolder != null)
                {
                    if (!(double.IsNaN(sltpHolder.StopLoss)) && controlParams.ContainsKey("SL_DEFAULT_OFFSET_TICKS"))
                        controlParams["SL_DEFAULT_OFFSET_TICKS"].DefaultValue = (decimal)sltpHolder.StopLoss;

                    if (!(double.IsNaN(sltpHolder.StopLossLimit)) && controlParams.ContainsKey("SLL_DEFAULT_OFFSET_TICKS"))
                        controlParams["SLL_DEFAULT_OFFSET_TICKS"].DefaultValue = (decimal)sltpHolder.StopLossLimit;

                    if (!(double.IsNaN(sltpHolder.TakeProfit)) && controlParams.ContainsKey("TP_DEFAULT_OFFSET_TICKS"))
                        controlParams["TP_DEFAULT_OFFSET_TICKS"].DefaultValue = (decimal)sltpHolder.TakeProfit;

                }
            }

            return controlParams;
        }

        #region Virtual methods
        /// <summary>
        /// Creates the margin info control over the order model with UpdateLastQuote as its
        /// callback and adds it to the panel. Subclasses can override this to supply a different
        /// control.
        /// </summary>
        protected virtual void InitializeMarginInfoControl()
        {
            this.marginInfoControl = new OrderEntry.MarginInfoControl(marginSource, this.orderModel, UpdateLastQuote);
            this.Controls.Add(marginInfoControl);
        }
        #endregion
    }

    #endregion
}
