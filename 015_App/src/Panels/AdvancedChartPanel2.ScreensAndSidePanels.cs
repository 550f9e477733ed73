/*
 * Routes screen, dialog and toggle requests for the chart panel, and manages the two optional
 * panels docked beside the chart. ShowScreen switches on the request kind and reads its arguments
 * from a Hashtable by fixed string keys. It then opens a dialog, flips a panel property or
 * forwards the call, and returns a value only for some kinds. The toggles in the View case lead to
 * UpdateSidePanelVisibility, which builds each docked panel through InitializeSidePanels or
 * InitializeRightPanels the first time its flag is on. It then syncs the visibility and dock side
 * of that panel, its splitter and its chart overlays. BroadcastCrosshair pushes a time and price
 * to every other chart panel in the workspace, including charts held inside grid panels.
 */
using com.TalnoNor.Trading.AdvancedChartNamespace;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LorbeVik.Cache.Instruments;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.util;
using HotKeys;

namespace Panels
{
    [ControlNameAttribute("AdvancedChartPanel")]
    public partial class AdvancedChartPanel2 : ApplicationPanel, Localization.IChartPanelHost, IChartPanelHost, ModelBinding.IPanelDataSource<WidgetKit.__n2559a552279b1f748d904c8f>
    {
        /// <summary>
        /// Cases that return leave at once, and cases that break reach the final return null. Only
        /// PanelSettings, SetFastOrderTicket and ChangeTradingDisabledFlag check the table for
        /// null, while ContractManager, Slider and IsFullScreenSupported never read it. Every other
        /// case indexes it directly. A missing key reads as null, and unboxing that null to a value
        /// type such as bool or long throws.
        /// </summary>
        public object ShowScreen(Localization.__n12c193a0cd96a634a974e60d type, Hashtable parameters)
        {
            switch (type)
            {
                case Localization.__n12c193a0cd96a634a974e60d.PanelSettings:
                    {
                        // When ColumnsEnabled is false the request is dropped and null is
                        // returned.
                        if (ColumnsEnabled)
                        {
                            if (parameters != null && parameters["PanelSettingsDefaultPage"] != null)
                            {
                                // The page entry is unboxed as int and then converted to the ana
                                // value. Without an entry, the settings screen opens on its View
                                // page.
                                NetTrader.PanelSettingsScreen.ShowForPanel(this, (NetTrader.ana)((int)parameters["PanelSettingsDefaultPage"]));
                            }
                            else
                            {
                                NetTrader.PanelSettingsScreen.ShowForPanel(this, NetTrader.ana.View);
                            }
                        }
                        return null;
                    }
                case Localization.__n12c193a0cd96a634a974e60d.ScriptProperties:
                    {
                        // All four keys are required, and allowResetToDefault is unboxed, so a
                        // missing entry throws before any dialog opens.
                        ArrayList properties = (ArrayList)parameters["Properties"];

                        var caller = (IThemeable)parameters["caller"];
                        var refreshHandler = (Localization.ActionCallback)parameters["refreshHandler"];
                        var allowResetToDefault = (bool)parameters["allowResetToDefault"];
                        // The request goes through rpy with this panel passed along, and no result
                        // comes back. The dynamic-change case below uses rpz instead and returns
                        // its bool.
                        Ui3.ActionDispatcher.rpy(new Ui2.ColumnsDialogRequest(properties, caller, Ui2.ColumnsDialogKind.Properties)
                        {
                            fkf = refreshHandler,
                            fkc = allowResetToDefault
                        }, this);

                        return null;
                    }
                case Localization.__n12c193a0cd96a634a974e60d.ScriptPropertiesDynamicChange:
                    {
                        ArrayList properties = (ArrayList)parameters["Properties"];

                        var caller = (IThemeable)parameters["caller"];
                        var allowResetToDefault = (bool)parameters["allowResetToDefault"];
                        bool result = Ui3.ActionDispatcher.rpz(new Ui2.ColumnsDialogRequest(properties, caller, Ui2.ColumnsDialogKind.DynamicChange)
                        {
                            fkc = allowResetToDefault
                        });

                        // Runs on ahcn whatever the dialog returned, before the result goes back
                        // to the caller.
                        ahcn.__n76a77a294e7b5b04f4dcc59c();

                        return result;
                    }
                case Localization.__n12c193a0cd96a634a974e60d.ContractManager:
                    {
                        // The returned list is checked for Count only, so an empty selection leads
                        // to the null return below.
                        List<InstrumentDescription> res = AccountLookup.AdvancedSymbolLookupDropDownForm.SelectInstruments(TitleLabel.apoj, this, false, null, false, true, AccountLookup.agv.None);
                        if (PanelModeState == PanelMode.Floating)
                        {
                            // A floating panel is activated again after the lookup closes, whether
                            // or not anything was chosen.
                            ActivatePanel();
                        }
                        if (res.Count == 0)
                        {
                            return null;
                        }

                        // Only the first selected instrument is resolved and applied to the title.
                        // The whole list is still returned to the caller.
                        Calendar.Instrument2 instrument = ((Localization.__nde1d51a47cc36d5775d33c79)AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853.__n3c0722cb62edbfa459e07457()).__nfd7b26c009fd9c4803a1583d(res[0]);
                        if (instrument != null)
                        {
                            TitleLabel.qvt(instrument);
                        }
                        return res;
                    }
                case Localization.__n12c193a0cd96a634a974e60d.SetFastOrderTicket:
                    {
                        // ahdd stays checked after the manager opens. ResetCheckedState is what
                        // clears it again.
                        ahdd.Checked = true;
                        ahdd.Invalidate();
                        // Because of the type test, an absent entry or one of another type falls
                        // back to the FastOrderTicket mode.
                        if (parameters != null && parameters["objectManagerType"] is Localization.__n55eb82bc8e6e4dda33703b65)
                        {
                            NetTrader.ChartObjectManagerForm.ShowForChart(this, (Localization.__n55eb82bc8e6e4dda33703b65)parameters["objectManagerType"]);
                        }
                        else
                        {
                            NetTrader.ChartObjectManagerForm.ShowForChart(this, Localization.__n55eb82bc8e6e4dda33703b65.FastOrderTicket);
                        }
                        return null;
                    }
                case Localization.__n12c193a0cd96a634a974e60d.Save:
                    {
                        // Fullscreen is left before any other panel is opened.
                        if (IsFullscreen)
                        {
                            IsFullscreen = false;
                        }
                        // The as cast turns a missing or non-string name into null, which matches
                        // no case. Unknown names do the same, so only leaving fullscreen happens.
                        switch (parameters["panelName"] as string)
                        {
                            case "NAME_TERCERACHART_PANEL":
                                this.CreateCopy();
                                break;
                            case "NAME_ORDERCOMPOSIT_PANEL":
                                showOrder(null, EventArgs.Empty);
                                break;
                            case "LEVEL2PANEL":
                                PanelFactory.WindowManager.__n4df3cfb8dd1621ecd1cf5fcd(this, EventArgs.Empty);
                                break;
                            case "NEWTRADESPANEL":
                                PanelFactory.WindowManager.__nf5bf5d3e478fe6136c203935(this, EventArgs.Empty);
                                break;
                            case "MARGININFOPANEL":
                                PanelFactory.WindowManager.__n2912f1d2af473dbeafa65af4(this, EventArgs.Empty);
                                break;
                        }

                        return null;
                    }
                case Localization.__n12c193a0cd96a634a974e60d.ShowScriptsAndLookupMode:
                    {
                        string res = null;
                        // res stays null when the mode entry is missing or of another type.
                        if (parameters["ScriptLookupMode"] is Localization.__n9b483d7dff12dead37249b00)
                        {
                            // ahdc shows as checked only while bcp.aigx runs, and is cleared as
                            // soon as it returns its string.
                            ahdc.Checked = true;
                            ahdc.Invalidate();
                            res = bcp.aigx((Localization.__n9b483d7dff12dead37249b00)parameters["ScriptLookupMode"]);
                            ahdc.Checked = false;
                            ahdc.Invalidate();
                        }
                        return res;
                    }
                case Localization.__n12c193a0cd96a634a974e60d.ApplyOverlay:
                    {
                        cu.kg.frz(ahcn, (WidgetKit.__nb67b5faad807b086d3793bd8)parameters["overlay"]);
                        return null;
                    }
                case Localization.__n12c193a0cd96a634a974e60d.InternalResetData:
                    {
                        bcp.aigz((string)parameters["fileName"],false);
                        return null;
                    }
                case Localization.__n12c193a0cd96a634a974e60d.SetNewChartPosition:
                    {
                        // The values must be boxed exactly as long and double. A boxed int time or
                        // float price throws InvalidCastException on unboxing.
                        BroadcastCrosshair((long)parameters["time"], (double)parameters["price"]);
                        return null;
                    }
                case Localization.__n12c193a0cd96a634a974e60d.View:
                    {
                        // With isSet false the case is a pure query of the current state. With
                        // isSet true it flips the state first and returns the new value, so a
                        // stored false comes back as true.
                        bool isSet = (bool)parameters["isSet"];
                        // A toolBarType not listed here exits through the break below to the final
                        // return null.
                        switch ((WidgetKit.__nfb5ea939d86e4ccf87c247ec)parameters["toolBarType"])
                        {
                            case WidgetKit.__nfb5ea939d86e4ccf87c247ec.ShowMarketWatch:
                                if (isSet)
                                {
                                    ShowToolBar = !ShowToolBar;
                                }
                                return ShowToolBar;
                            case WidgetKit.__nfb5ea939d86e4ccf87c247ec.ShowBidAsk:
                                if (isSet)
                                {
                                    IsLayoutLocked = !IsLayoutLocked;
                                }
                                return IsLayoutLocked;
                            case WidgetKit.__nfb5ea939d86e4ccf87c247ec.ShowTimeAndSalesBars:
                                if (isSet)
                                {
                                    OrderEntryVisible = !OrderEntryVisible;
                                }
                                return OrderEntryVisible;
                            case WidgetKit.__nfb5ea939d86e4ccf87c247ec.ShowVolumeBars:
                                if (isSet)
                                {
                                    ahcd.__nb88905c4c023fcb1bc042620 = !ahcd.__nb88905c4c023fcb1bc042620;
                                    // Toggling the ahcd flag on creates the docked panel the first
                                    // time, through UpdateSidePanelVisibility.
                                    UpdateSidePanelVisibility();
                                }
                                // Returns two items: the flag, and whether the flag is on and ahdh
                                // exists with ahdh.ahmt.apsd above zero. If ahcn is null,
                                // InitializeSidePanels returns early and ahdh stays null, so the
                                // second item is false even with the flag on.
                                return new object[] { ahcd.__nb88905c4c023fcb1bc042620, ahcd.__nb88905c4c023fcb1bc042620 && ahdh != null ? ahdh.ahmt.apsd > 0 : false };
                            case WidgetKit.__nfb5ea939d86e4ccf87c247ec.ShowCumulatedVolumeBars:
                                if (isSet)
                                {
                                    ahcg.__nb88905c4c023fcb1bc042620 = !ahcg.__nb88905c4c023fcb1bc042620;
                                    UpdateSidePanelVisibility();
                                }
                                // Same pair for the ahcg flag, with the second item read from the
                                // right-hand panel ahdu.
                                return new object[] { ahcg.__nb88905c4c023fcb1bc042620, ahcg.__nb88905c4c023fcb1bc042620 && ahdu != null ? ahdu.ahmt.apsd > 0 : false };
                        }
                        break;
                    }
                case Localization.__n12c193a0cd96a634a974e60d.Slider:
                    {
                        // ahcw is drawn checked only for the duration of the call on cu.kg.
                        ahcw.Checked = true;
                        ahcw.Invalidate();
                        cu.kg.fry(ahcn);
                        ahcw.Checked = false;
                        ahcw.Invalidate();
                        return null;
                    }
                case Localization.__n12c193a0cd96a634a974e60d.InternalAntiSpam:
                    {
                        // Skipped without notice when no window manager exists, and the break then
                        // returns null.
                        if (PanelFactory.WindowManager != null)
                        {
                            PanelFactory.WindowManager.__n778a39569db69ded3611586e(this, (Object[])parameters["objectArray"]);
                        }
                    }
                    break;
                case Localization.__n12c193a0cd96a634a974e60d.ShowResearchPanel:
                    {
                        // The chart is assigned to ahcv before it is shown against this panel's
                        // parent form.
                        ahcv.zfu = ahcn;
                        ahcv.zgm(this.FindForm());
                    }
                    break;
                case Localization.__n12c193a0cd96a634a974e60d.ShowMessageBox:
                    {
                        bool check = false;
                        // The yes and no texts label the two buttons. The stored action runs only
                        // on Yes, so No or closing the box does nothing.
                        DialogResult result = OrderEntry.AdvancedMessageBox.ShowWithButtonTexts((string)parameters["message"], (string)parameters["caption"], MessageBoxButtons.YesNo, new List<string>() { (string)parameters["yesText"], (string)parameters["noText"] }, ref check, AdvancedMessageBoxIcon.Asterisk, true, false, null, null);
                        if (result == DialogResult.Yes)
                        {
                            ((Action)parameters["action"])();
                        }
                    }
                    break;
                case Localization.__n12c193a0cd96a634a974e60d.ChangeTradingDisabledFlag:
                    {
                        // An explicit boolean sets the flag directly, and anything else toggles
                        // it. A table holding false clears the flag, while a null table flips true
                        // to false and false to true.
                        if (parameters != null && parameters.ContainsKey("tradingFlag") && parameters["tradingFlag"] is bool)
                        {
                            IsTradesBinded = (bool)parameters["tradingFlag"];
                        }
                        else
                        {
                            IsTradesBinded = !IsTradesBinded;
                        }
                    }
                    break;
                case Localization.__n12c193a0cd96a634a974e60d.IsFullScreenSupported:
                    {
                        // True only when the Utils flag is off, the branding check is false,
                        // AppState.aowo is set, and the current user passes the
                        // FUNCTION_SCRIPT_BUILDER check.
                        return (!Utils.__na1114268e938e041d10061c0 && !AppContext2.BrandingSettings.__n2ae09ab3596a3c2e706aa2a1() && RssManagement.AppState.aowo != null && AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853.__n83c54a18d2cbbdeeab854ca9("FUNCTION_SCRIPT_BUILDER"));
                    }
                case Localization.__n12c193a0cd96a634a974e60d.ShowOrderCompositPanel:
                    {
                        var order = parameters["order"] as Calendar.Order;
                        // The as cast gives null for a missing or non-Rectangle entry. Both the
                        // order and the area are needed, otherwise nothing is shown.
                        var rectArea = parameters["rectArea"] as Rectangle?;
                        if (order != null && rectArea != null)
                        {
                            // The editor is built once and reused. Its KeyDown and LostFocus
                            // handlers are attached only here, so later requests do not subscribe
                            // them again.
                            if (ahdm == null)
                            {
                                ahdm = new AppSettings.NumericInput();
                                ahdm.__n2eb3c8d181e6f12794f224bc(true);
                                ahdm.__n9e3975175b7fc3ad00ed16f9();
                                ahdm.__n69f29530e27a05304e88c2d4.KeyDown += OnEditorKeyUp;
                                ahdm.__n69f29530e27a05304e88c2d4.LostFocus += this.OnEditorClosed;
                            }
                            // Each request moves and resizes the reused editor over the given
                            // rectangle.
                            ahdm.Location = rectArea.Value.Location;
                            ahdm.Size = rectArea.Value.Size;
                            // The order rides on the inner control's Tag so the key and focus
                            // handlers can reach it.
                            ahdm.__n69f29530e27a05304e88c2d4.Tag = order;
                            Ui2.ComboHelper.fjq(ahdm.__n69f29530e27a05304e88c2d4, getInstrument(), CoreApp.__ne4c9b87fb64783130bfcac02(), getAccount());
                            // When the user check is true the amount is shown as stored. Otherwise
                            // it is scaled by the instrument's lot size, so an amount of 2 with a
                            // lot size of 100 shows 200.
                            double quantity = AppContext2.AppContext.CurrentUser().__ne4c9b87fb64783130bfcac02().__n19a550423512f3220f3ffab1() ? order.Amount : order.Amount * order.__n8b559af4437151add79622bb().LotSize;
                            ahdm.__n6cb781e25732e434fc1604ab((decimal)quantity);
                            ahcs.ContentPanel.Controls.Add(ahdm);
                            // Bringing the editor to the front and focusing it means leaving it
                            // raises LostFocus, which reaches OnEditorClosed.
                            ahdm.BringToFront();
                            ahdm.__n69f29530e27a05304e88c2d4.Focus();
                        }
                    }
                    break;
            }
            return null;
        }

        /// <summary>
        /// Any exception during the broadcast is swallowed. A panel that throws therefore also
        /// stops delivery to the panels after it in the registry.
        /// </summary>
        private void BroadcastCrosshair(long time, double price)
        {
            try
            {
                // Nothing is broadcast unless the Utils flag is set.
                if (!Utils.__n37eabd439041ea3a0b6b14cb)
                {
                    return;
                }

                foreach (ApplicationPanel panel in RssManagement.WorkspaceRegistry.Current2.aoyf.aoxs)
                {
                    // Top-level panels are compared with this so the source chart does not receive
                    // its own crosshair.
                    if (panel is AdvancedChartPanel2 && panel != this)
                    {
                        ((AdvancedChartPanel2)panel).ahcn.__n680f6f570d4620547dcc2ac3(time,price);
                    }
                    else if (panel is GridPanel && panel != this)
                    {
                        // Only children of a grid that are of the chart type receive the
                        // crosshair; children of other types are skipped.
                        foreach (ApplicationPanel advancedChartPanel in ((GridPanel)panel).Panels)
                        {
                            if (advancedChartPanel is AdvancedChartPanel2)
                            {
                                ((AdvancedChartPanel2)advancedChartPanel).ahcn.__n680f6f570d4620547dcc2ac3(time, price);
                            }
                        }
                    }
                }
            }
            catch
            {
                //silent
            }
        }

        /// <summary>
        /// Does nothing without ahcn. Each of ahdh, ahdj and ahdi is created only while null, so
        /// repeated calls add no second instance. The settings push at the end still runs on every
        /// call.
        /// </summary>
        private void InitializeSidePanels()
        {
            if (ahcn == null)
            {
                return;
            }

            if (ahdh == null)
            {
                // The splitter is added to ahdo before the panel and starts hidden, and
                // UpdateSidePanelVisibility later shows it.
                ahdq = new AppSettings.Splitter();
                ahdq.Width = 5;
                ahdq.MinExtra = 100;
                ahdq.Visible = false;
                this.ahdo.Controls.Add(ahdq);

                ahdh = new baa(dataProvider, ahcd);
                ahdh.TopLevel = false;
                ahdh.FormBorderStyle = FormBorderStyle.None;
                ahdh.ahni = true;
                // The dock side comes from ahcd here and is applied again on every visibility
                // update.
                ahdh.Dock = ahcd.__n1d384034949ef2286ecef940();
                ahdh.Width = ahcj;
                ahdh.aqxn += this.ahhg;
                ahdh.aqxo += this.ahhh;
                ahdh.aqxq += this.OnPanelSettingsChanged;
                ahdh.aqxp += this.PushPanelState;
                // Pending template and XML settings are handed to the new panel and then cleared,
                // so they reach only the first instance. The template is applied before the XML
                // settings.
                if (ahcf != null)
                {
                    ahdh.SetXmlSettingsTemplate(ahcf);
                    this.ahcf = null;
                }
                if (ahce != null)
                {
                    ahdh.XmlSettings = ahce;
                    this.ahce = null;
                }
                this.ahdo.Controls.Add(ahdh);
            }
            if (ahdj == null)
            {
                // The overlay is added hidden to the chart's collection, and
                // UpdateSidePanelVisibility decides when it shows.
                ahdj = new ChartLib.__nc050d695934924cc5775528a(ahcn,  ahcd.__nee73a380d045189dbbd6ac33);
                ahdj.__n8f0e4004fb101cf8aa6b9aba = true;
                ahdj.__n3ee641a7e3b61d5acb3137ab = 15;
                ahdj.__n9b97ef2ede440b48a65e1505 = Localization.Localizer.__n8d65d341c7c2363f50df522e("panel.AllPrice.Name");
                ahdj.Visible = false;
                ahcn.__nf0d34b7e0d8a0b033d44563e.__n9f20dc477726573b3c675134.Add(ahdj);
                // ahdh is never null here, because it was created above or on an earlier call, so
                // its afnv method can be passed as the callback.
                ahdj.__n30832d168cc8dba5933aafea(new Action<double, double>(ahdh.afnv));
            }
            if (ahdi == null)
            {
                ahdi = new ChartLib.__nfdb5cefc34213f0bcda7eeba(ahcd);
                ahdi.Visible = ahcd.__n9ab0bf347aeed3427fea5a30;
                ahcn.__nf0d34b7e0d8a0b033d44563e.__n9f20dc477726573b3c675134.Add(ahdi);
            }
            WidgetKit.__ndede51cab32e777e6ca6e9b0 settings = ahcn.__n7987b0caf34f3ea62683349b();
            // Settings are pushed into ahdh on every call, together with the current ahcd flag, or
            // false when ahcd is null.
            if (settings != null && settings.__n00dd5868954ea9d4b54caf89() != null)
            {
                ahdh.afng(settings.__n00dd5868954ea9d4b54caf89(), ahcd != null ? ahcd.__nb88905c4c023fcb1bc042620 : false);
            }
        }

        /// <summary>
        /// Reports ahdh.aqxm when ahdh exists, else ahdu.IsLoading when ahdu exists, else false.
        /// While ahdh exists, ahdu's loading state is never reported.
        /// </summary>
        private void PushPanelState()
        {
            if (this.ahcn == null)
            {
                return;
            }
            this.ahcn.__n8725ab775aa4d194a6080d59((this.ahdh != null) ? this.ahdh.aqxm : (this.ahdu != null ? this.ahdu.IsLoading : false));
        }

        private void InitializeRightPanels()
        {
            // Returns early unless ahcn, its __nf0d34b7e0d8a0b033d44563e member and that member's
            // overlay collection all exist, since every overlay below is added there.
            if (this.ahcn == null || this.ahcn.__nf0d34b7e0d8a0b033d44563e == null || this.ahcn.__nf0d34b7e0d8a0b033d44563e.__n9f20dc477726573b3c675134 == null)
            {
                return;
            }
            if (this.ahdu == null)
            {
                // Built the same way as the left side: splitter first, hidden, then the panel
                // docked from the ahcg setting.
                this.ahdr = new AppSettings.Splitter();
                this.ahdr.Width = 5;
                this.ahdr.MinExtra = 100;
                this.ahdr.Visible = false;
                this.ahdo.Controls.Add(ahdr);

                this.ahdu = new AccountsUi.TimeSalesPanel(dataProvider, false, false, false, true, true);
                this.ahdu.TopLevel = false;
                this.ahdu.FormBorderStyle = FormBorderStyle.None;
                this.ahdu.Dock = ahcg.__n1d384034949ef2286ecef940();
                this.ahdu.ahni = true;
                this.ahdu.ahvy(new Padding(0));
                this.ahdu.Width = ahcj;
                this.ahdu.ahlu = false;
                // Both events route back into this panel, so finishing a data load triggers the
                // chart call in OnPanelSettingsChanged and loading changes reach PushPanelState.
                this.ahdu.DataLoadFinished += this.OnPanelSettingsChanged;
                this.ahdu.LoadingStateChanged += this.PushPanelState;
                // Pending template and XML settings are consumed once, in the same order as for
                // ahdh.
                if (this.ahci != null)
                {
                    this.ahdu.SetXmlSettingsTemplate(this.ahci);
                    this.ahci = null;
                }
                if (this.ahch != null)
                {
                    this.ahdu.XmlSettings = this.ahch;
                    this.ahch = null;
                }
                this.ahdo.Controls.Add(this.ahdu);
            }

            if (ahds == null)
            {
                ahds = new ChartLib.__nc050d695934924cc5775528a(ahcn, ahcg.__nee73a380d045189dbbd6ac33);
                ahds.Visible = false;
                ahds.__n9b97ef2ede440b48a65e1505 = Localization.Localizer.__n8d65d341c7c2363f50df522e("chart.timeAndSalesBarAnalysis.Name");
                ahds.__n3ee641a7e3b61d5acb3137ab = 20;
                ahds.__n2d56009bf9b89a20d2a28d23 = 1000;
                ahds.__n609184a93218bcbff20b16a6 = 10000;
                ahcn.__nf0d34b7e0d8a0b033d44563e.__n9f20dc477726573b3c675134.Add(ahds);
                // This overlay reports back through RefreshChartRangeFromBinary, while ahdt below
                // uses RefreshChartRange.
                ahds.__n30832d168cc8dba5933aafea(this.RefreshChartRangeFromBinary);
            }

            if (ahdt == null)
            {
                ahdt = new ChartLib.__n73d0f6c4bfb95b8e0d627ab2(ahcg.__nea9f1bfc7a00a99e178f477b);
                ahdt.__ncf27ca34325b16bae55a5c00 = ahcn.__n7987b0caf34f3ea62683349b();
                // The insert index is one less than the position of
                // ahcn.__neadafa877fe48b5b66a31775, so that element must be in the collection at
                // index 1 or later.
                ahcn.__nf0d34b7e0d8a0b033d44563e.__n9f20dc477726573b3c675134.Insert(ahcn.__nf0d34b7e0d8a0b033d44563e.__n9f20dc477726573b3c675134.IndexOf(ahcn.__neadafa877fe48b5b66a31775) - 1, ahdt);
                ahdt.__n62a0879a6ee75d33489363ad(RefreshChartRange);
            }
        }

        /// <summary>
        /// Shared handler for the settings and load events of both docked panels.
        /// </summary>
        private void OnPanelSettingsChanged(object sender, EventArgs e)
        {
            ahcn.__ncc190afb9e1d740381df0a37.__n36685d6753495a493896e1a7();
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            // Account lookup visibility is recalculated after every layout pass.
            UpdateAccountLookupVisibility();
        }

        protected override void OnResize(EventArgs e)
        {
            // Set before base.OnResize raises Resize. The comparison is strict, so a panel exactly
            // as wide as ahck, for example 300 against 300, hides the chart.
            IsChartShown = this.Width > ahck.Width && this.Height > ahck.Height;
            base.OnResize(e);
        }

        /// <summary>
        /// ahde always mirrors ahcm, and ahdf is refreshed only while ahdv is set. Everything after
        /// the ahcl check is skipped while ahcl is false.
        /// </summary>
        private void RefreshToolBarState()
        {
            if (ahde != null)
            {
                ahde.Checked = ahcm;
                ahde.Refresh();
            }
            if (ahdf != null && ahdv)
            {
                ahdf.Refresh();
            }
            if (ahcl == false)
            {
                return;
            }
            if (ahct != null)
            {
                ahct.ahbv();
            }
            if (aheh != null)
            {
                aheh.Visible = IsLayoutLocked;
            }
            ahcp.Visible = this.ShowToolBar;
            // A shown toolbar is 25 pixels plus vertical padding, for example 25+2+3=30, and a
            // hidden one collapses to height 0.
            ahco.Height = this.ShowToolBar ? 25 + ahco.Padding.Top + ahco.Padding.Bottom : 0;
        }

        private void UpdateSidePanelVisibility()
        {
            // The left panel is built lazily, only once its flag is first on.
            if (ahcd.__nb88905c4c023fcb1bc042620 && ahdh == null)
            {
                InitializeSidePanels();
            }
            if (ahdh != null)
            {
                ahdh.Visible = ahcd.__nb88905c4c023fcb1bc042620;
                // The splitter follows the panel's visibility and dock side so the user cannot
                // drag a splitter beside a hidden panel.
                ahdq.Visible = ahcd.__nb88905c4c023fcb1bc042620;
                ahdh.Dock = ahcd.__n1d384034949ef2286ecef940();
                ahdq.Dock = ahcd.__n1d384034949ef2286ecef940();
                ahdi.Visible = ahcd.__n9ab0bf347aeed3427fea5a30;
            }
            if (ahdj != null && ahdh != null)
            {
                bool old = ahdj.Visible;
                // The overlay shows only when the panel is enabled and positioned Right.
                ahdj.Visible = ahcd.__nb88905c4c023fcb1bc042620 && ahcd.__n9869fa0a3d9f7a38540b653c == WidgetKit.__n3e2f597c53694f8af1ce07ec.Right;
                // Without correct chart data the panel's data calls are skipped, and only
                // visibility changes.
                if (ahcn.HasCorrectData)
                {
                    // Disabling calls afny. When the overlay has just become visible it is
                    // refreshed, and afnw runs if its state flag is set. When the panel is enabled
                    // with the overlay hidden, afnw runs on every update.
                    if (!ahcd.__nb88905c4c023fcb1bc042620)
                    {
                        ahdh.afny();
                    }
                    else if (ahdj.Visible)
                    {
                        if (ahdj.Visible != old)
                        {
                            ahdj.__n861038aaf6336af8b6e1743c();
                            if (ahdj.__nd641b6e25d72bf7fc2681a24.__n64e62455802c1c91fc8b22b3)
                            {
                                ahdh.afnw();
                            }
                        }
                    }
                    else
                    {
                        ahdh.afnw();
                    }
                }
            }

            if (ahcg.__nb88905c4c023fcb1bc042620 && ahdu == null)
            {
                InitializeRightPanels();
            }
            if (ahdu != null)
            {
                // Source mode is synced before visibility changes so the panel shows with the
                // current mode.
                this.SyncSeparatedSourceMode();
                ahdu.Visible = ahcg.__nb88905c4c023fcb1bc042620;
                ahdr.Visible = ahcg.__nb88905c4c023fcb1bc042620;
                ahdu.Dock = ahcg.__n1d384034949ef2286ecef940();
                ahdr.Dock = ahcg.__n1d384034949ef2286ecef940();
                bool old = ahds.Visible;
                bool old2 = ahdt.Visible;
                // ahdt shows only for position Bottom and ahds only for Left, so at most one of
                // them is visible.
                ahdt.Visible = ahcg.__nb88905c4c023fcb1bc042620 && ahcg.__n903ed651698cd16bb04a50d7 == WidgetKit.__n74b29f61912353beed0bcc95.Bottom;
                ahds.Visible = ahcg.__nb88905c4c023fcb1bc042620 && ahcg.__n903ed651698cd16bb04a50d7 == WidgetKit.__n74b29f61912353beed0bcc95.Left;
                // Only a hidden-to-visible change of ahds with correct data triggers a refresh and
                // range update, so repeated updates do not reload it.
                if (ahds.Visible && old != ahds.Visible && ahcn.HasCorrectData)
                {
                    ahds.__n861038aaf6336af8b6e1743c();
                    if (ahds.__nd641b6e25d72bf7fc2681a24.__n64e62455802c1c91fc8b22b3)
                    {
                        RefreshChartRange(ahds.__n444237afd3b3c25efa48da66(), ahds.__n6fbc63612cf609abea2313e7());
                    }
                }
                if (ahdt.Visible && !old2 && ahcn.HasCorrectData)
                {
                    ahdt.__nf3e2fe358a7535749963698d();
                }
                if (ahcg.__nb88905c4c023fcb1bc042620 == false)
                {
                    // Turning the right-hand panel off cancels any load it has running.
                    ahdu.CancelLoading();
                }
            }
        }

        /// <summary>
        /// Clears the ahdd check that SetFastOrderTicket sets.
        /// </summary>
        public void ResetCheckedState()
        {
            this.ahdd.Checked = false;
            this.ahdd.Invalidate();
        }

        /// <summary>
        /// Keeps ahdf's checked state in line with the reported visibility.
        /// </summary>
        private void OnVisibilityChanged(object sender, bool visible)
        {
            if (ahdf != null)
            {
                ahdf.Checked = visible;
                ahdf.Invalidate();
            }
        }

        public override List<PanelAction> GetActions
        {
            get
            {
                // Returns the stored list itself, so callers share one instance.
                return this.ahel;
            }
        }
        public void CycleDrawingType()
        {
            List<AdvancedChartDrawingType> drawingType = ahcn.__n56a897bf74f0363fcce3cdfe.__n667c300cf966e3cf89787893(ahcn.__ne86fe2440834db1b31aaace3());
            // Moves to the next drawing type and wraps around: with three types and the current at
            // index 2, the index becomes 3 and resets to 0. A current type missing from the list
            // gives -1+1, which also selects the first.
            int index = drawingType.IndexOf(ahcn.__neadafa877fe48b5b66a31775.__nbf536ddf1e939b2116777881) + 1;
            if (index >= drawingType.Count)
            {
                index = 0;
            }
            ahcn.__ncc190afb9e1d740381df0a37.ProcessAdvancedChartAction(WidgetKit.ChartAction.__n2b556f842dd784d15915e97c(WidgetKit.ChartActionKind.DrawingTypeChanged, drawingType[index], true), false);
        }
    }
}
