/*
 * Places one order from a stored table of parameters when a hot key fires. The table can be set
 * through OrderParams, rebuilt from a UserAction XML element, or filled from a modal order-entry
 * dialog in EditProperties. Each of these paths drops the quote subscription for the old
 * instrument before subscribing for the new one. Action copies the table's entries into a single
 * shared order processor and sends the order, reporting each outcome through LogMessage.
 * Connection changes resubscribe, and Dispose detaches the connection handler and unsubscribes.
 */
namespace HotKeys
{
    using System;
    using System.Collections;
    using System.Drawing;
    using System.Text;
    using System.Windows.Forms;
    using System.Xml;
    using com.TalnoNor.Trading.cache;
    using com.TalnoNor.Trading.message;
    using com.TalnoNor.Trading.util;
    using LorbeVik.Cache.Instruments;
    using Calendar;
    using Dispatch;
    using Localization;
    using Panels;
    using Ui2;
    using AppContext = AppContext2.AppContext;

    /// <summary>
    /// Implements both quote listener interfaces so the action itself can be registered as a
    /// listener on an instrument; newQuote does nothing, so registration is its only effect.
    /// </summary>
    public class CreateOrderAction : OrderActionBase, global::IQuoteListener, IQuoteListener, IDisposable
    {
        /// <summary>
        /// The processor and the event handler are tied to whichever user is current at
        /// construction; the handler stays attached to that cache manager until Dispose runs.
        /// </summary>
        public CreateOrderAction()
        {
            orderSender = new IOrderProcessor(AppContext.CurrentUser().CacheManager, new OrderConfirmation());
            isEnabled = true;
            AppContext.CurrentUser().CacheManager.ConnectionChanged += ConnectionChanged;
        }

        /// <summary>
        /// Re-registers the listener for the current instrument after a connection change; with no
        /// parameter table this does nothing.
        /// </summary>
        private void ConnectionChanged(object sender, EventArgs e)
        {
            UpdateInstrumentSubscription(true);
        }

        public Hashtable OrderParams
        {
            get => orderParams;
            // Order matters: UnsubscribeInstrument reads the instrument from the old table, so it
            // must run before the assignment. Assigning null unsubscribes and leaves no
            // subscription.
            set
            {
                UnsubscribeInstrument();
                orderParams = value;
                UpdateInstrumentSubscription(true);
            }
        }
        /// <summary>
        /// Reused by every Action call. SlTpHolder and ProductType are only assigned when their
        /// keys exist, so otherwise they keep whatever an earlier call set.
        /// </summary>
        private IOrderProcessor orderSender;

        private bool isEnabled;

        /// <summary>
        /// Checks run in order: the trading lock first, then a missing table; either one only logs
        /// a message and sends nothing.
        /// </summary>
        public override void Action(ApplicationPanel panel)
        {
            LogMessage("Place order...");

            if (Utils.IsTradingLockedOnScreen())
            {
                LogMessage("Trading is locked. Order placing canceled!");
                return;
            }

            if (orderParams == null)
            {
                LogMessage("Theren't order params. Order placing canceled!");
                return;
            }

            // Each required key is unboxed directly. A missing key or a value of another boxed
            // type throws, which the catch turns into a log line with no order sent. dStopPrice is
            // required here even though the XML setter only adds it when the StopPrice attribute
            // exists.
            try
            {
                orderSender.BuySell = (int)orderParams["lBuySell"];
                orderSender.InstrumentDescription = (InstrumentDescription)orderParams["InstrumentDescription"];
                orderSender.OrderType = (int)orderParams["lOrdType"];
                orderSender.Duration = (int)orderParams["lTif"];
                orderSender.OrderPrice = (double)orderParams["dPrice"];
                orderSender.Account = (string)orderParams["pAcc"];
                orderSender.ParentPermId = (string)orderParams["bstrBoundTo"];
                orderSender.OrderStopPrice = (double)orderParams["dStopPrice"];
                // Without the FUNCTION_SLTP right all three prices become NaN regardless of the
                // table; NaN also stands in for any absent key.
                if (AppContext.CurrentUser().CacheManager.DCache.GetAccess().isAllowedForMyUser("FUNCTION_SLTP"))
                {
                    orderSender.StopLossPrice = orderParams.ContainsKey("slPrice") ? (double)orderParams["slPrice"] : double.NaN;
                    orderSender.StopLossLimitPrice = orderParams.ContainsKey("slLimitPrice") ? (double)orderParams["slLimitPrice"] : double.NaN;
                    orderSender.TakeProfitPrice = orderParams.ContainsKey("tpPrice") ? (double)orderParams["tpPrice"] : double.NaN;
                }
                else
                {
                    orderSender.StopLossPrice = double.NaN;
                    orderSender.StopLossLimitPrice = double.NaN;
                    orderSender.TakeProfitPrice = double.NaN;
                }
                if (orderParams.ContainsKey("SlTpHolder"))
                {
                    orderSender.SlTpHolder = orderParams["SlTpHolder"] as Targets.PriceTargetValues;
                }
                orderSender.Volume = (double)orderParams["lVolume"];
                if (orderParams.ContainsKey("productType"))
                {
                    orderSender.ProductType = (ProductType)orderParams["productType"];
                }
                // AskForWaitingForActivation runs only when SendOrder reports true.
                if (orderSender.SendOrder(AppContext.CurrentUser().CurrentTheme(), false, (OrderType2)null, true))
                {
                    orderSender.AskForWaitingForActivation(null, true, null);
                }
            }
            catch (Exception)
            {
                LogMessage("Error occured during placing order. Order is not placed!");
            }
        }


        public override string GetName()
        {
            return "CreateOrder";
        }

        /// <summary>
        /// This ID is written as the Action attribute in XmlSettings, so stored settings depend on
        /// it staying the same.
        /// </summary>
        public override int GetID()
        {
            return 100;
        }

        public override string GetDescription()
        {
            return "Create order";
        }

        /// <summary>
        /// Also serves as the log entry name built in LogMessage. For example, a sell of 500
        /// becomes the localized sell text, a space, the serialized instrument, ": 500".
        /// </summary>
        public override string ToString()
        {
            if (orderParams == null)
            {
                return Localizer.Tr("property.hotkeyManager.emptyParams");
            }

            // A stored confirmation message replaces the generated text entirely.
            if (orderParams.ContainsKey("confirmMessage"))
            {
                return orderParams["confirmMessage"].ToString();
            }

            StringBuilder sb = new StringBuilder();

            sb.Append(BuySellText.GetText((int)orderParams["lBuySell"]));
            sb.Append(" ");
            sb.Append(((InstrumentDescription)orderParams["InstrumentDescription"]).Serialize());
            sb.Append(": ");
            sb.Append((double)orderParams["lVolume"]);
            return sb.ToString();
        }

        public XmlNode XmlSettings
        {
            get
            {
                // Doubles are written with the current culture, and the setter parses them with
                // the current culture, so the values round-trip only under the same culture.
                XmlElement xml = XmlDocumentFactory.Document.CreateElement("UserAction");
                xml.SetAttribute("Action", this.GetID().ToString());
                if (HotKeyCode != null)
                {
                    xml.SetAttribute("Code", HotKeyCode);
                }
                if (orderParams != null)
                {
                    // These keys are cast without a presence check. slLimitPrice, SlTpHolder and
                    // productType are never written, so they are not restored on reload.
                    xml.SetAttribute("Account", (string)orderParams["pAcc"]);
                    xml.SetAttribute("Symbol", ((InstrumentDescription)orderParams["InstrumentDescription"]).Serialize());
                    xml.SetAttribute("Operation", ((int)orderParams["lBuySell"]).ToString());
                    xml.SetAttribute("Duration", ((int)orderParams["lTif"]).ToString());
                    xml.SetAttribute("OrderType", ((int)orderParams["lOrdType"]).ToString());
                    xml.SetAttribute("Amount", ((double)orderParams["lVolume"]).ToString());
                    xml.SetAttribute("Price", ((double)orderParams["dPrice"]).ToString());
                    xml.SetAttribute("BoundOrder", (string)orderParams["bstrBoundTo"]);

                    if (orderParams.ContainsKey("dStopPrice"))
                    {
                        xml.SetAttribute("StopPrice", ((double)orderParams["dStopPrice"]).ToString());
                    }

                    if (orderParams.ContainsKey("confirmMessage"))
                    {
                        xml.SetAttribute("ConfirmMessage", orderParams["confirmMessage"].ToString());
                    }

                    if (orderParams.ContainsKey("slPrice"))
                    {
                        xml.SetAttribute("StopLoss", ((double)orderParams["slPrice"]).ToString());
                    }

                    if (orderParams.ContainsKey("tpPrice"))
                    {
                        xml.SetAttribute("TakeProfit", ((double)orderParams["tpPrice"]).ToString());
                    }
                }

                return xml;
            }

            // The Code attribute is always applied, but the parameters are rebuilt only when
            // Symbol is present; otherwise the existing table and subscription stay as they are. A
            // node that is not an XmlElement makes the cast throw.
            set
            {
                if (value != null)
                {
                    if (((XmlElement)value).HasAttribute("Code"))
                    {
                        this.HotKeyCode = value.Attributes["Code"].Value;
                    }
                    else
                    {
                        this.HotKeyCode = null;
                    }

                    if (((XmlElement)value).HasAttribute("Symbol"))
                    {
                        // The instrument description is read before UpdateInstrumentSubscription
                        // first awaits, so clearing the table right afterwards does not affect the
                        // unsubscribe.
                        UnsubscribeInstrument();
                        if (orderParams == null)
                        {
                            orderParams = new Hashtable();
                        }
                        else
                        {
                            // Clears the same Hashtable instance instead of replacing it, so any
                            // other holder of this reference sees the new contents.
                            orderParams.Clear();
                        }
                        // A missing required attribute makes Attributes return null and throws out
                        // of the setter, leaving the table partly filled and no new subscription
                        // made.
                        orderParams["pAcc"] = value.Attributes["Account"].Value;
                        orderParams["InstrumentDescription"] = NumberFormat.DeserializeInstrumentDescription(value.Attributes["Symbol"].Value);
                        orderParams["lBuySell"] = int.Parse(value.Attributes["Operation"].Value);
                        orderParams["lTif"] = int.Parse(value.Attributes["Duration"].Value);
                        orderParams["lOrdType"] = int.Parse(value.Attributes["OrderType"].Value);
                        orderParams["lVolume"] = double.Parse(value.Attributes["Amount"].Value);
                        orderParams["dPrice"] = double.Parse(value.Attributes["Price"].Value);
                        orderParams["bstrBoundTo"] = value.Attributes["BoundOrder"].Value;
                        if (value is XmlElement elem)
                        {
                            if (elem.HasAttribute("StopPrice"))
                            {
                                orderParams["dStopPrice"] = double.Parse(value.Attributes["StopPrice"].Value);
                            }

                            if (elem.HasAttribute("ConfirmMessage"))
                            {
                                orderParams["confirmMessage"] = value.Attributes["ConfirmMessage"].Value;
                            }

                            if (elem.HasAttribute("StopLoss"))
                            {
                                orderParams["slPrice"] = double.Parse(value.Attributes["StopLoss"].Value);
                            }

                            if (elem.HasAttribute("TakeProfit"))
                            {
                                orderParams["tpPrice"] = double.Parse(value.Attributes["TakeProfit"].Value);
                            }
                        }

                        // Subscribes only after every key has been filled in, so the lookup uses
                        // the new instrument.
                        UpdateInstrumentSubscription(true);
                    }
                }
            }
        }

        private void UpdateParameters(CallbackArgs parameter)
        {
            // Called off the UI thread, it posts itself to InvokeTarget and returns; the posted
            // call then runs the logging on that thread.
            if (ComboHelper.InvokeTarget != null && ComboHelper.InvokeTarget.InvokeRequired)
            {
                ComboHelper.InvokeTarget.BeginInvoke(new ResultCallback(UpdateParameters), parameter);
                return;
            }
            if (parameter != null && parameter.Message != null)
            {
                // Any message containing "<error code" is logged with its error text; any other
                // non-null message counts as success, and a null message logs nothing.
                if (parameter.Message.IndexOf("<error code") > -1)
                {
                    string err = Utils.getAttribute(parameter.Message, "error");
                    int errorCode = int.Parse(Utils.getAttribute(parameter.Message, "error", "code"));
                    LogMessage("Sending order: " + err);
                }
                else
                {
                    LogMessage("Sending order completed successfully");
                }
            }
        }

        protected void LogMessage(string text)
        {
            // Builds a one-row, one-column update; the name includes ToString so each log line
            // identifies which hot key produced it.
            LogMessages.Update update = new LogMessages.Update();
            update.Name = "HotKey Action: " + this.ToString();
            update.Time = Utils.CurrentTimeString();
            update.Subscribe = 0;
            update.Data = new string[1][];
            update.Data[0] = new string[] { text };
            // Broadcast to all cache listeners with no sender.
            AppContext.CurrentUser().CacheManager.NotifyAll(null, update);
        }

        public bool EditProperties()
        {
            try
            {
                // The dialog is seeded with the current table, and its result is kept only on OK;
                // any exception is logged and reported as false.
                AdvancedOrderEntryPanel fp = new AdvancedOrderEntryPanel(AppContext.CurrentUser(), null, true, true);
                fp.populate();
                fp.StartPosition = FormStartPosition.CenterScreen;
                IPriceEditable editor = fp.PanelContent as IPriceEditable;
                if (editor != null)
                {
                    editor.OrderParams = orderParams;
                }
                fp.AddCancelBar("");
                PanelDialog form = new PanelDialog(fp, null);
                form.FormBorderStyle = FormBorderStyle.FixedSingle;
                fp.OrderEntryHeightChanged += new System.Action<Size>(form.applySize);
                bool result = false;
                if (form.ShowModal(null, null) == DialogResult.OK)
                {
                    IPriceEditable edited = fp.PanelContent as IPriceEditable;
                    if (edited != null)
                    {
                        // Goes through the property rather than the field so the quote
                        // subscription moves to the edited instrument.
                        OrderParams = edited.OrderParams;
                    }
                    result = true;
                }
                // Delegates compare by target and method, so this new delegate removes the one
                // added earlier before the panel is destroyed.
                fp.OrderEntryHeightChanged -= new System.Action<Size>(form.applySize);
                fp.destroy();
                return result;
            }
            catch (Exception e)
            {
                Utils.exception(e, "HotKeyAction_CreateOrder::EditProperties");
                return false;
            }
        }

        private Hashtable orderParams;

        public void newQuote(QuoteMessage message)
        {
        }

        /// <summary>
        /// Callers do not wait for it; the listener change happens only after DescribeAsync
        /// completes. A table without an InstrumentDescription key passes null to DescribeAsync.
        /// </summary>
        public async void UpdateInstrumentSubscription(bool subscribe = true)
        {
            if (orderParams != null)
            {
                var desc = (orderParams.Contains("InstrumentDescription")) ? (InstrumentDescription)orderParams["InstrumentDescription"] : null; 
                    
                Instrument2 instrument = await ((IInstrumentDescriber)AppContext.CurrentUser().CacheManager.GetInformationCenter()).DescribeAsync(desc);
                // Listener changes happen only for a described instrument that has a data cache;
                // otherwise nothing is changed.
                if (instrument != null && ((IInstrumentInfo)instrument).DataCache != null)
                {
                    if (subscribe)
                    {
                        instrument?.SubscribeListener(this, QuoteEvent.STATE_OSTIILIST);
                    }
                    else
                    {
                        instrument?.UnsubscribeListener(this, QuoteEvent.STATE_OSTIILIST);
                    }
                }
            }
        }

        public void UnsubscribeInstrument()
        {
            UpdateInstrumentSubscription(false);
        }

        /// <summary>
        /// The handler is detached first so a connection change cannot re-register the listener
        /// after the unsubscribe.
        /// </summary>
        public void Dispose()
        {
            AppContext.CurrentUser().CacheManager.ConnectionChanged -= ConnectionChanged;
            UnsubscribeInstrument();
        }
    }
}
