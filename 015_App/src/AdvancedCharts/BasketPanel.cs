/*
 * Keeps a grid of basket orders, one dx.BasketItem row per BasketOrder (its awwx), and lets the
 * user add, load, import, copy, paste, edit, remove and submit them. list2_AfterEditItem writes
 * each edit into the order, then UpdateCellEditors rebuilds the affected columns' editors and
 * locked flags (aupb). SubmitAllBaskets collects the orders that pass their checks and sends them
 * to BasketOrderManager on a worker thread. The row's place button goes through OnTableCellAction
 * and editingItem, which the manager's status callbacks update. UpdateErrors maps each order's
 * awww text onto cells and the action bar, and XmlSettings saves and restores the list.
 */
namespace AdvancedCharts
{
    using com.TalnoNor.Trading.cache;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Windows.Forms;
    using System.Xml;
    using LorbeVik.Cache.Instruments;
    using AppContext = __nf920d086f3f0288a0e5a62be.AppContext;
    using AppContext2 = __nf920d086f3f0288a0e5a62be.AppContext2;
    using BasketOrder = __na69090d0ad68153963f07a9b.__n1db97c06ecaa227de28024e5;
    using Constants = Resources.__n94bdddab7c72a99f8a2f5ccd;
    using Instrument = __na69090d0ad68153963f07a9b.Instrument;
    using OrderRules = __na69090d0ad68153963f07a9b.__n42c1a03ab7d29deb85630439;
    using Texts = Resources.__nae19562219acea11b145b822;

    [__n51efacc570613adad23852d8.__ndaa25c70db6c04a1d589429c("SavedOrdersPanel")]
    public partial class BasketPanel : PanelBase
    {
        public override bool ShowToolBar
        {
            get
            {
                return base.ShowToolBar;
            }
            set
            {
                // The search control's visibility follows the toolbar flag. SetUpSearchControl
                // then receives the control only while the toolbar is shown and null otherwise, so
                // hiding the toolbar stops the base setup from getting this control.
                this.searchControl.Visible = base.ShowToolBar = value;
                base.SetUpSearchControl(null, base.ShowToolBar ? this.searchControl : null, false);
            }
        }

        /// <summary>
        /// Re-applies translated text after a language change: child controls first, then the four
        /// menu captions, then the panel name, and finally each row's symbol hint, which is text
        /// too and would otherwise keep the old language.
        /// </summary>
        public override void Localize()
        {
            base.Localize();
            if (this.searchControl != null)
            {
                this.searchControl.Localize();
            }
            if (this.actionBar != null)
            {
                this.actionBar.huq();
            }
            // Only two of the four items are tested because jbInit creates all four in one pass
            // and destroy sets all four to null, so these two stand for the whole set.
            if ((this.editOrderMenuItem != null) && (this.removeBasketMenuItem != null))
            {
                this.editOrderMenuItem.Text = Texts.__nc01d234140e9757b31c598f1("panel.BasketOrder.menu.EditOrder");
                this.removeBasketMenuItem.Text = Texts.__nc01d234140e9757b31c598f1("panel.BasketOrder.menu.RemoveBasket");
                this.removeAllBasketMenuItem.Text = Texts.__nc01d234140e9757b31c598f1("panel.BasketOrder.menu.RemoveAllBasket");
                this.addBasketMenuItem.Text = Texts.__nc01d234140e9757b31c598f1("panel.BasketOrder.menu.AddBasket");
            }
            this.UpdatePanelName();
            // ypj is the order grid, and its aumh collection holds one dh.GridRow per order. Each
            // row's reg carries the dx.BasketItem, and rows whose reg is some other type are
            // skipped.
            if (this.ypj != null)
            {
                // Any exception raised while walking the rows is caught and dropped, so the menu
                // and panel-name updates above stay applied even when a row cannot be refreshed.
                try
                {
                    foreach (dh.GridRow row in this.ypj.aumh)
                    {
                        dx.BasketItem reg = row.reg as dx.BasketItem;
                        if (reg != null)
                        {
                            BasketPanel.UpdateSymbolHint(reg);
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Writes the symbol hint into qsk of column 2 on the item's own row (anck). The
        /// null-conditional passes null to the Utils call when the item has no order. SetCellError
        /// uses the same qsk slot for error text, and ClearCellErrors leaves it alone for column 2,
        /// so this hint survives error clearing.
        /// </summary>
        private static void UpdateSymbolHint(dx.BasketItem savedOrderItem)
        {
            if (savedOrderItem != null)
            {
                savedOrderItem.anck.rdz[2, true].qsk = com.TalnoNor.Trading.util.Utils.__n0bb350b5fcd77593ea8131a9(savedOrderItem.awwx?.__nc990b6ff1c95df9ed628c634());
            }
        }

        /// <summary>
        /// Reloads everything drawn from the theme: the action bar, the search control, and for
        /// each row the default and hover icons of the place button (column 13) and the remove
        /// button (column 25). Each row's column 3 colour is then recomputed, because
        /// UpdateSideColor also reads its colours from the current theme.
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();
            if (this.actionBar != null)
            {
                this.actionBar.ThemeChanged();
            }
            if (this.searchControl != null)
            {
                this.searchControl.ThemeChanged();
            }
            if (this.ypj != null)
            {
                com.TalnoNor.Trading.Theme theme = AppContext2.__n1726a305706235c2965a0b20().__n127a2d25a9afd65c9755b69b;
                foreach (dh.GridRow row in this.ypj.aumh)
                {
                    row.rdz[13, true].qsj.rcc = theme.GetBitmap("common_icons.16x16_icon_place_default.png", __nf920d086f3f0288a0e5a62be.__n1b72e624a3fe6df329e9ab0e.__n7b3c2a9de67e99f4e7f87ef0);
                    row.rdz[13, true].qsj.rcd = theme.GetBitmap("common_icons.16x16_icon_place_hover.png", __nf920d086f3f0288a0e5a62be.__n1b72e624a3fe6df329e9ab0e.__n7b3c2a9de67e99f4e7f87ef0);
                    row.rdz[25, true].qsj.rcc = theme.GetBitmap("common_icons.16x16_icon_remove_default.png", __nf920d086f3f0288a0e5a62be.__n1b72e624a3fe6df329e9ab0e.__n7b3c2a9de67e99f4e7f87ef0);
                    row.rdz[25, true].qsj.rcd = theme.GetBitmap("common_icons.16x16_icon_remove_hover.png", __nf920d086f3f0288a0e5a62be.__n1b72e624a3fe6df329e9ab0e.__n7b3c2a9de67e99f4e7f87ef0);
                    this.UpdateSideColor(row);
                }
                // The grid is told about the theme only after the per-row icons and colours have
                // been replaced, and qhw is then called on it.
                this.ypj.ThemeChanged();
                this.ypj.qhw();
            }
        }

        /// <summary>
        /// Construction order matters. Fields and app subscriptions come first, then the action
        /// bar, then jbInit, which builds ypj. The search control is created afterwards, so jbInit
        /// must not touch searchControl, and the search control's order-list lambda allows for a
        /// null grid. BasketOrderManager is created near the end, and AddBasket, EditSelectedOrder
        /// and OnTableCellAction all call into it.
        /// </summary>
        public BasketPanel(AppContext app) : base(app)
        {
            // allSubmitted starts true, so UpdateTotal keeps the action bar's huf control and the
            // search control's awdt off until RecalculateTotal finds a row whose order has
            // __n429ebb9f3cee801f5b462f15 set.
            this.allSubmitted = true;
            // Snapshot of the flag returned by Utils.__nfadb1f71c9f78ee457c5964c().
            // RecalculateTotal compares it with the live value and rebuilds the columns that
            // UpdateSlTpEditable controls (30 to 33, 38 and 39) only when the flag has flipped
            // since the last rebuild.
            this.lastSettingsStamp = com.TalnoNor.Trading.util.Utils.__nfadb1f71c9f78ee457c5964c();
            // Holds the orders taken by Ctrl+C. They are fresh BasketOrder objects, not the rows'
            // own orders, and they stay until the next copy.
            this.copiedOrders = new List<BasketOrder>();
            this.yup = app;
            this.avfa = true;
            this.ytm = PanelBase.cfa.__n1cd77f5e7af5a0bb2b5f93a9;
            // Order-placed and position events feed UpdateOpenedStatus, which marks the row whose
            // order carries the matching tag. OnPositionOpened is attached to two different
            // position events, and destroy removes each of these four subscriptions.
            this.yup.FunctionAccess.__nd52709778a7771ce6b76fe72().__nd2782d68ef9412c36b51dded(new Action<__nf920d086f3f0288a0e5a62be.__nc01a6b2ac922b28afffad184, __na69090d0ad68153963f07a9b.Order>(this.OnOrderPlaced));
            this.yup.FunctionAccess.__nd52709778a7771ce6b76fe72().__nc8cfa3b2e6f19a662ee23c0a(new __nf920d086f3f0288a0e5a62be.__n80a51729f9925d037e4d4efc(this.OnPositionOpened));
            this.yup.FunctionAccess.__nd52709778a7771ce6b76fe72().__nf9017bc0f259ae84c62c86e8(new __nf920d086f3f0288a0e5a62be.__n80a51729f9925d037e4d4efc(this.OnPositionOpened));
            this.yup.FunctionAccess.__n173511b3169458709de90f01(new Resources.__n95c97b52cd69214ea0e1ceeb(this.OnNameListsChanged));
            // The action bar raises atii for ApplyAmount, atij for SubmitAllBaskets and atik for
            // ShowNextError.
            this.actionBar = new j.OrderActionBar();
            this.actionBar.Dock = DockStyle.Bottom;
            this.actionBar.atii += new EventHandler(this.ApplyAmount);
            this.actionBar.atij += new Resources.VoidHandler(this.SubmitAllBaskets);
            this.actionBar.atik += new EventHandler(this.ShowNextError);
            this.avep = Texts.__ncba34405cb8d4589c33b8d85("resources.Panels.basketPanel.ico");
            this.aveq = Texts.__n743d6ae28cd3d97097bb3275("resources.Panels.basketPanel.ico");
            this.aver = Texts.__n743d6ae28cd3d97097bb3275("resources.Panels.Inverse.basketPanel.png");
            this.ynb = true;
            this.yol = true;
            // jbInit builds the menus and ypj here, so every later line of the constructor may use
            // the grid.
            this.jbInit();
            base.Name = Texts.__nc01d234140e9757b31c598f1("panel.basket");
            this.searchControl = new OptionTrader.Ui.BasketSearchControl();
            this.searchControl.awdu = true;
            // Supplies the search control with the current orders on demand, in row order. It
            // returns null before the grid exists and skips rows without a dx.BasketItem or
            // without an order. GetBasketOrders builds the same list.
            this.searchControl.ahbg = (Func<List<BasketOrder>>) (() => {
                if (this.ypj == null)
                {
                    return null;
                }
                List<BasketOrder> list = new List<BasketOrder>();
                for (int i = 0; i < this.ypj.aumh.Count; i++)
                {
                    dx.BasketItem reg = this.ypj.aumh[i].reg as dx.BasketItem;
                    if ((reg != null) && (reg.awwx != null))
                    {
                        list.Add(reg.awwx);
                    }
                }
                return list;
            });
            // The search control can trigger the same submit as the action bar, and it also
            // triggers AddBasket and LoadOrdersFromNameList.
            this.searchControl.awdy += new Resources.VoidHandler(this.SubmitAllBaskets);
            this.searchControl.Dock = DockStyle.Top;
            this.Controls.Add(this.searchControl);
            this.searchControl.awdx += new Resources.VoidHandler(this.AddBasket);
            this.searchControl.awdw += new Resources.VoidHandler(this.LoadOrdersFromNameList);
            base.InitializeSearchControl(null, this.searchControl);
            // The manager reports back through five events: avfr with a bool (OnBlockChanged),
            // avfs with a string (OnStatusMessage), avft with no value (OnPreparingParams), avfu
            // with an updated order and avfv with a new one. The row-level effects of the first
            // three go to editingItem, the row last sent by its place button.
            this.orderManager = new BasketOrderManager(app);
            this.orderManager.avfr += new Action<bool>(this.OnBlockChanged);
            this.orderManager.avfs += new Action<string>(this.OnStatusMessage);
            this.orderManager.avft += new Action(this.OnPreparingParams);
            this.orderManager.avfu += new Action<BasketOrder>(this.OnBasketOrderUpdated);
            this.orderManager.avfv += new Action<BasketOrder>(this.OnBasketOrderCreated);
            this.UpdatePanelName();
            // Columns 13 and 25 hold the place and remove buttons handled by OnTableCellAction,
            // and both get the same quv and qvv settings.
            if (this.ypj != null)
            {
                this.ypj.tableColumns[13].quv = false;
                this.ypj.tableColumns[25].quv = false;
                this.ypj.tableColumns[13].qvv = true;
                this.ypj.tableColumns[25].qvv = true;
            }
        }

        /// <summary>
        /// Order-history events are subscribed only while connected. OnDisconnectFromCore passes
        /// the same handler to yQMB, and each of the two calls runs before the base method.
        /// </summary>
        protected override void OnConnectToCore()
        {
            AppContext.__ncd62758df94e5f052056185f().FunctionAccess.__nbcc3834aad242f44dff8188e().yAMB(new __nf920d086f3f0288a0e5a62be.__nff579b8ee32bcc2cbb3848a8(this.OnOrderHistory));
            base.OnConnectToCore();
        }

        protected override void OnDisconnectFromCore()
        {
            AppContext.__ncd62758df94e5f052056185f().FunctionAccess.__nbcc3834aad242f44dff8188e().yQMB(new __nf920d086f3f0288a0e5a62be.__nff579b8ee32bcc2cbb3848a8(this.OnOrderHistory));
            base.OnDisconnectFromCore();
        }

        /// <summary>
        /// Reacts only to OrderChange history events. Every row whose order's
        /// __n4844083d6531f5e9d6f8b9d7() collection contains the event's order number gets the
        /// translated 'Error' prefix and the event comment. That text goes through
        /// __n9ad291814eb45c2d2407e3ae, the setter this panel uses for every status text it writes
        /// onto a row.
        /// </summary>
        private void OnOrderHistory(__nf920d086f3f0288a0e5a62be.__nc01a6b2ac922b28afffad184 sender, OrderHistory orderHistory)
        {
            if (LorbeVik.Cache.Orders.OrderExecutionType.OrderChange != orderHistory.Event)
            {
                return;
            }
            // Rows whose reg is not a dx.BasketItem are skipped, and more than one row can match
            // the same order number.
            foreach (dh.GridRow row in this.ypj.aumh)
            {
                dx.BasketItem reg = row.reg as dx.BasketItem;
                if ((reg != null) && reg.awwx.__n4844083d6531f5e9d6f8b9d7().Contains(orderHistory.OrderNumber))
                {
                    reg.awwx.__n9ad291814eb45c2d2407e3ae(Texts.__nc01d234140e9757b31c598f1("Error") + ": " + orderHistory.Comment);
                }
            }
        }

        public override string PanelHeader
        {
            get
            {
                return Texts.__nc01d234140e9757b31c598f1("panel.basket");
            }
        }

        /// <summary>
        /// Both handlers pass their argument to UpdateOpenedStatus, which takes the common
        /// BaseOrderPosition type.
        /// </summary>
        private void OnPositionOpened(__nf920d086f3f0288a0e5a62be.__nc01a6b2ac922b28afffad184 sender, __na69090d0ad68153963f07a9b.IPosition position)
        {
            this.UpdateOpenedStatus(position);
        }

        private void OnOrderPlaced(__nf920d086f3f0288a0e5a62be.__nc01a6b2ac922b28afffad184 sender, __na69090d0ad68153963f07a9b.Order order)
        {
            this.UpdateOpenedStatus(order);
        }

        /// <summary>
        /// Called when the name lists change. The grid is emptied with qki and the search control
        /// repopulates its lists; the string argument is not used.
        /// </summary>
        private void OnNameListsChanged(string s)
        {
            this.ypj?.qki();
            this.searchControl?.Repopulate();
        }

        /// <summary>
        /// Does nothing for a null or empty name. Otherwise it populates the panel and switches the
        /// search control to the name, assigning awds only when it differs from the current value.
        /// </summary>
        private void SelectNameList(string nameList)
        {
            if (!string.IsNullOrEmpty(nameList))
            {
                this.populate();
                if ((this.searchControl != null) && (this.searchControl.awds != nameList))
                {
                    this.searchControl.awds = nameList;
                }
            }
        }

        /// <summary>
        /// Replaces the grid's contents with the orders stored under the name in
        /// searchControl.awds. Each stored order is handed a new BasketOrder through
        /// __n4b108633ae4a30427f927ee9, the same call the copy and paste keys use, and only that
        /// new object goes into a row. Edits in the grid therefore do not reach the stored list's
        /// objects, and RecalculateTotal later compares the two sets. Any exception is logged and
        /// leaves the rows already added.
        /// </summary>
        public void LoadOrdersFromNameList()
        {
            try
            {
                if ((this.ypj != null) && (this.searchControl != null))
                {
                    // The grid is cleared before the name is checked, so an empty name leaves an
                    // empty grid.
                    this.ypj.qki();
                    string awds = this.searchControl.awds;
                    if (!string.IsNullOrEmpty(awds))
                    {
                        List<BasketOrder> list = this.yup.FunctionAccess.__naed9ceed23983f2361a0f735(awds);
                        // The returned list is copied into list2 first, so the loop works on its
                        // own list. A null result simply gives no rows.
                        List<BasketOrder> list2 = new List<BasketOrder>();
                        if (list != null)
                        {
                            list2.AddRange(list.ToArray());
                        }
                        if (list2 != null)
                        {
                            for (int i = 0; i < list2.Count; i++)
                            {
                                BasketOrder item = new BasketOrder(list2[i].__nc990b6ff1c95df9ed628c634(), list2[i].__n67ab2e174eac3a3e4e04be67());
                                // Applies only to orders that resolved an instrument: the
                                // instrument's description is set, __nd8d0565ca844eaa2ebbc6892
                                // gets null and __n61d2fd0b377372bbd6aef0d2 is called. The same
                                // null-then-__n61d2fd0b377372bbd6aef0d2 pair follows edits of
                                // columns 19, 20 and 21 and every paste.
                                if (item.__nc990b6ff1c95df9ed628c634() != null)
                                {
                                    item.__na9307e1fcdd3fc205078a8e9(item.__nc990b6ff1c95df9ed628c634()?.InstrumentDescription);
                                    item.__nd8d0565ca844eaa2ebbc6892((InstrumentDescription) null);
                                    item.__n61d2fd0b377372bbd6aef0d2();
                                }
                                list2[i].__n4b108633ae4a30427f927ee9(item);
                                dx.BasketItem basketItem = new dx.BasketItem(item, this.yup, this.yup.__n309185ca18f90c522b701b25());
                                this.AddItemToTable(basketItem);
                                // Must come after AddItemToTable. SetCellEditable does nothing
                                // while the item's anck is null, and the grid row for the item is
                                // created only inside AddItemToTable.
                                this.UpdateLinkedEditable(basketItem);
                            }
                        }
                        // qhh is called once after the whole batch of rows, as jbInit also does
                        // after configuring the columns.
                        this.ypj.qhh();
                    }
                }
            }
            catch (Exception exception)
            {
                com.TalnoNor.Trading.util.Utils.LogException(exception, "BasketPanel::basketListCtrl_SelectedNameListChangedEvent");
            }
        }

        /// <summary>
        /// Marks the row whose order produced the placed order or opened position. Only texts from
        /// __n9763daac31f6db59feccc6e6() that start with 'Basket' are considered. SubmitAllBaskets
        /// stores 'Basket ' plus the row index in each submitted order's
        /// __n42a36aca00aa33f0bb8f8087, and the trimmed text must equal that tag. Only the first
        /// matching row gets the translated 'position' or 'order' label,
        /// __nc3c55c6ffc1498f39cd3700e() and the success text. Exceptions are dropped silently.
        /// </summary>
        private void UpdateOpenedStatus(__na69090d0ad68153963f07a9b.BaseOrderPosition baseOrderPositions)
        {
            try
            {
                if (baseOrderPositions.__n9763daac31f6db59feccc6e6().StartsWith("Basket"))
                {
                    foreach (dh.GridRow row in this.ypj.aumh)
                    {
                        dx.BasketItem reg = row.reg as dx.BasketItem;
                        // The match uses the tag stored on the order, so later row moves do not
                        // matter. For example, an order tagged 'Basket 3' at submit time matches
                        // an incoming 'Basket 3 ' after Trim, while an order whose tag was cleared
                        // to null matches nothing.
                        if ((reg != null) && (reg.awwx.__n42a36aca00aa33f0bb8f8087 == baseOrderPositions.__n9763daac31f6db59feccc6e6().Trim()))
                        {
                            reg.awwx.__n9ad291814eb45c2d2407e3ae((((baseOrderPositions is __na69090d0ad68153963f07a9b.IPosition) ? Texts.__nc01d234140e9757b31c598f1("panel.BasketOrder.position") : Texts.__nc01d234140e9757b31c598f1("panel.BasketOrder.order")) + " ") + baseOrderPositions.__nc3c55c6ffc1498f39cd3700e() + " " + Texts.__nc01d234140e9757b31c598f1("panel.BasketOrder.openedSucessfully"));
                            reg.fireUpdate();
                            return;
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Runs on the thread started at the end of SubmitAllBaskets, with the list of orders
        /// collected there, and passes that list to orderManager.zgw with true. A false result or
        /// an exception calls actionBar.hvi, the same call OnBlockChanged makes once blocking ends.
        /// ThreadAbortException is excluded because it comes from the Abort that SubmitAllBaskets
        /// offers.
        /// </summary>
        private void SubmitOrdersWorker(object obj)
        {
            try
            {
                if (!this.orderManager.zgw((List<BasketOrder>) obj, true, com.TalnoNor.Trading.util.PlacedFrom.__n8e8e827fce02424259d98b44))
                {
                    this.actionBar.hvi();
                }
            }
            catch (Exception exception)
            {
                if (!(exception is ThreadAbortException))
                {
                    com.TalnoNor.Trading.util.Utils.LogException(exception);
                    // The null-conditional covers destroy, which sets actionBar to null and may
                    // run while this thread is still working.
                    this.actionBar?.hvi();
                }
            }
            finally
            {
                // submitThread is cleared in finally, on every exit. A finished request therefore
                // does not trigger the cancel prompt in the next SubmitAllBaskets.
                this.submitThread = null;
            }
        }

        /// <summary>
        /// Cycles through rows that have text in awww. The search starts just after the row in
        /// auni[0] when that row has an order and text, and otherwise at the top; a FindIndex
        /// result of -1 also gives a start of 0. If no later row qualifies, a second pass from the
        /// top wraps around. Example with text on rows 1 and 3 and auni[0] at row 3: the forward
        /// scan checks row 4, finds nothing, and the wrap selects row 1. With no qualifying rows,
        /// nothing changes.
        /// </summary>
        private void ShowNextError(object sender, EventArgs e)
        {
            int index = 0;
            if (((this.ypj.auni.Count > 0) && (this.ypj.auni[0].reg is dx.BasketItem)) && ((((dx.BasketItem) this.ypj.auni[0].reg).awwx != null) && !string.IsNullOrEmpty(((dx.BasketItem) this.ypj.auni[0].reg).awww)))
            {
                index = this.ypj.aumh.FindIndex(m => m == this.ypj.auni[0]) + 1;
            }
            while (index < this.ypj.aumh.Count)
            {
                if ((this.ypj.aumh[index].reg is dx.BasketItem) && !string.IsNullOrEmpty(((dx.BasketItem) this.ypj.aumh[index].reg).awww))
                {
                    // The found row is passed to qkk after qkj, and the wrap-around pass below
                    // uses the same pair.
                    this.ypj.qkj();
                    this.ypj.qkk(this.ypj.aumh[index]);
                    return;
                }
                index++;
            }
            foreach (dh.GridRow current in this.ypj.aumh)
            {
                if (((current.reg is dx.BasketItem) && (((dx.BasketItem) current.reg).awwx != null)) && !string.IsNullOrEmpty(((dx.BasketItem) current.reg).awww))
                {
                    this.ypj.qkj();
                    this.ypj.qkk(current);
                    return;
                }
            }
        }

        /// <summary>
        /// Submits, in one batch, every order that passes both checks. It needs the grid, the
        /// action bar and at least one row. It may ask for confirmation and offers to abort a
        /// still-running worker. It then locks column 13, collects the orders, unlocks column 13
        /// and starts SubmitOrdersWorker on a new thread. If nothing is collected, it shows the
        /// 'NoSelected' message instead. Exceptions are logged.
        /// </summary>
        protected void SubmitAllBaskets()
        {
            try
            {
                if (((this.ypj != null) && (this.actionBar != null)) && (this.ypj.aumh.Count != 0))
                {
                    // The confirmation box is shown only when Utils.__n851577a5b0f5c2ee1c72d879()
                    // is true; otherwise the submit goes ahead at once.
                    if (!com.TalnoNor.Trading.util.Utils.__n851577a5b0f5c2ee1c72d879() || (OptionTrader.Ui.MessageBoxes.afen(Texts.__nc01d234140e9757b31c598f1("panel.BasketOrder.submitall"), Constants.__n3bb9ceb111d5f766d3320d37(), MessageBoxButtons.YesNo, com.TalnoNor.Trading.controls.element.AdvancedMessageBoxIcon.None, true, (IWin32Window) null, (string) null, true, "", OptionTrader.Ui.MessageBoxOptions.None) == DialogResult.Yes))
                    {
                        // The cancel prompt appears only while a previous worker's submitThread is
                        // still set. Answering No does not stop this submit.
                        if ((this.submitThread != null) && (OptionTrader.Ui.MessageBoxes.afen("Previous request did not finished yet. Cancel it?", Constants.__n3bb9ceb111d5f766d3320d37(), MessageBoxButtons.YesNo, com.TalnoNor.Trading.controls.element.AdvancedMessageBoxIcon.None, true, (IWin32Window) null, (string) null, true, "", OptionTrader.Ui.MessageBoxOptions.None) == DialogResult.Yes))
                        {
                            try
                            {
                                this.submitThread.Abort();
                                this.submitThread = null;
                            }
                            catch
                            {
                            }
                        }
                        // aupb is the locked flag, which SetCellEditable writes as the inverse of
                        // editable. Every place button is locked while orders are collected and
                        // unlocked again below, whatever column 13's state was before. The next
                        // UpdateCellEditors(13) from RecalculateTotal recomputes it.
                        for (int i = 0; i < this.ypj.aumh.Count; i++)
                        {
                            this.ypj.aumh[i].rdz[13, true].aupb = true;
                        }
                        List<BasketOrder> obj2 = new List<BasketOrder>();
                        for (int j = 0; j < this.ypj.aumh.Count; j++)
                        {
                            try
                            {
                                dx.BasketItem reg = this.ypj.aumh[j].reg as dx.BasketItem;
                                // A row is a candidate only if it has a row object (anck) and its
                                // order has __n429ebb9f3cee801f5b462f15 true. UpdateCellEditors
                                // sets that flag when it builds column 13's editor.
                                if (((reg != null) && (reg.awwx != null)) && ((reg.anck != null) && reg.awwx.__n429ebb9f3cee801f5b462f15))
                                {
                                    // The tag is cleared for every candidate. A candidate that
                                    // then fails __nd23e4c72cfc5125426db96d9() has no tag, so
                                    // UpdateOpenedStatus cannot match it to a placement.
                                    reg.awwx.__n42a36aca00aa33f0bb8f8087 = null;
                                    if (reg.awwx.__nd23e4c72cfc5125426db96d9())
                                    {
                                        reg.awwx.__n9ad291814eb45c2d2407e3ae("");
                                        reg.fireUpdate();
                                        // For example, the order on row 2 is tagged 'Basket 2',
                                        // and UpdateOpenedStatus later finds the row by this tag.
                                        // The status text is emptied and the row redrawn before
                                        // the tag is set.
                                        reg.awwx.__n42a36aca00aa33f0bb8f8087 = "Basket " + j;
                                        // editingItem is cleared so that the manager's status and
                                        // block callbacks, which write only to editingItem, leave
                                        // all rows alone during a batch. OnBlockChanged still
                                        // calls hvi when blocking ends.
                                        this.editingItem = null;
                                        obj2.Add(reg.awwx);
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }
                        for (int k = 0; k < this.ypj.aumh.Count; k++)
                        {
                            this.ypj.aumh[k].rdz[13, true].aupb = false;
                        }
                        this.ypj.qpr();
                        // hvh(1) is called before the thread starts, so the hvi from
                        // SubmitOrdersWorker can never come first.
                        if (obj2.Count > 0)
                        {
                            this.actionBar.hvh(1);
                            // The returned thread is kept in submitThread so the next submit can
                            // offer to abort it. SubmitOrdersWorker clears it when it ends.
                            this.submitThread = __nf920d086f3f0288a0e5a62be.__nd54b8b275e9adbfa5f78503a.__nd90993c2ccf56b898ae2596d(new WaitCallback(this.SubmitOrdersWorker), obj2);
                        }
                        else
                        {
                            // Shown when no candidate passed both checks; no thread is started and
                            // submitThread keeps its previous value.
                            OptionTrader.Ui.MessageBoxes.afen(Texts.__nc01d234140e9757b31c598f1("panel.BasketOrder.NoSelected"), Constants.__n3bb9ceb111d5f766d3320d37());
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                com.TalnoNor.Trading.util.Utils.LogException(exception);
            }
        }

        /// <summary>
        /// Sets order amounts from the action bar's atid value, in one of two modes chosen by atih.
        /// Only rows whose order passes __nd23e4c72cfc5125426db96d9() change. Each change writes
        /// the same value through both __nbe21a32c78ff9de0520bd26e and __n501d809e6876f1df5010cabf.
        /// Without an action bar the value defaults to 1 and the second mode is used.
        /// </summary>
        private void ApplyAmount(object sender, EventArgs e)
        {
            decimal one = decimal.One;
            if (this.actionBar != null)
            {
                one = this.actionBar.atid;
            }
            j.OrderActionBar bar = this.actionBar;
            // First mode: every order's __nba98517a50538773d28fd06a() is multiplied by atid, with
            // no limits applied; for example, atid 2 turns 3 into 6 and 5 into 10. Any exception
            // ends the loop quietly and keeps the rows already changed.
            if ((bar != null) && (bar.atih == j.OrderActionBar.qbf.__n03203f0b6461e294f0dfe7a7))
            {
                try
                {
                    foreach (dh.GridRow row in this.ypj.aumh)
                    {
                        dx.BasketItem reg = row.reg as dx.BasketItem;
                        if ((reg != null) && reg.awwx.__nd23e4c72cfc5125426db96d9())
                        {
                            reg.awwx.__nbe21a32c78ff9de0520bd26e(((double) one) * reg.awwx.__nba98517a50538773d28fd06a());
                            reg.awwx.__n501d809e6876f1df5010cabf(((double) one) * reg.awwx.__nba98517a50538773d28fd06a());
                            reg.fireUpdate();
                        }
                    }
                }
                catch
                {
                }
            }
            else
            {
                // Second mode spreads atid over the rows in proportion to
                // __nba98517a50538773d28fd06a(). num3 first holds the sum of those values and then
                // the factor, atid divided by that sum.
                decimal num3;
                num3 = 0.0M;
                foreach (dh.GridRow row3 in this.ypj.aumh)
                {
                    dx.BasketItem reg2 = row3.reg as dx.BasketItem;
                    if ((reg2 != null) && reg2.awwx.__nd23e4c72cfc5125426db96d9())
                    {
                        num3 += (decimal) reg2.awwx.__nba98517a50538773d28fd06a();
                    }
                }
                // A sum of zero is replaced by 1 so the division cannot fail; the factor then
                // equals atid.
                if (num3 == 0.0M)
                {
                    num3 = 1.0M;
                }
                // Example: atid 100 and rows with 2 and 3 give a sum of 5 and a factor of 20, so
                // the rows become 40 and 60 before limits and rounding.
                num3 = one / num3;
                foreach (dh.GridRow row4 in this.ypj.aumh)
                {
                    dx.BasketItem reg3 = row4.reg as dx.BasketItem;
                    if ((reg3 != null) && reg3.awwx.__nd23e4c72cfc5125426db96d9())
                    {
                        Account account = AppContext.__ncd62758df94e5f052056185f().FunctionAccess.__n61a2aa76e306952fa1a9b569().__n32fd6bf937f78e697b9e62fa(reg3.awwx.__nce2cb26a3464ccc708e0e063());
                        // num4 and num5 are the lower and upper limits for the order's instrument,
                        // account and product type (__n1d66f1f45cbdbcadc927bfd4). Column 10's
                        // editor uses the same two calls for rbn and rbo.
                        decimal num4 = (decimal) OrderRules.__nd91cc60c26b5d2b2a26c6592(reg3.awwx.__nc990b6ff1c95df9ed628c634(), account, reg3.awwx.__n1d66f1f45cbdbcadc927bfd4);
                        decimal num5 = (decimal) OrderRules.__n4349062287033b9ce988ce4d(reg3.awwx.__nc990b6ff1c95df9ed628c634(), account, reg3.awwx.__n1d66f1f45cbdbcadc927bfd4);
                        decimal d = ((decimal) reg3.awwx.__nba98517a50538773d28fd06a()) * num3;
                        // The lower limit is applied before the upper one, so if num4 were above
                        // num5 the value would end at num5. Example: with limits 50 and 1000, the
                        // 40 above becomes 50 and the 60 stays.
                        if (d < num4)
                        {
                            d = num4;
                        }
                        if (d > num5)
                        {
                            d = num5;
                        }
                        // The value is then passed to RoundTo with num4 as the second argument, or
                        // with the instrument's __n50626ca9549b2e22ffd144b3 result when num4 is
                        // zero.
                        if (num4 != 0.0M)
                        {
                            d = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedNumeric.RoundTo(d, num4);
                        }
                        else
                        {
                            decimal amount = (decimal) OrderRules.__n50626ca9549b2e22ffd144b3(reg3.awwx.__nc990b6ff1c95df9ed628c634());
                            d = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedNumeric.RoundTo(d, amount);
                        }
                        reg3.awwx.__nbe21a32c78ff9de0520bd26e((double) d);
                        reg3.awwx.__n501d809e6876f1df5010cabf((double) d);
                        reg3.fireUpdate();
                    }
                }
            }
            // After either mode, the search control's ahas and the grid's qpr run, as they do
            // after most edits in this panel.
            this.searchControl.ahas();
            this.ypj.qpr();
        }

        /// <summary>
        /// Across all rows with an instrument, finds the smallest of each of two per-instrument
        /// amounts, multiplied by LotSize, and passes both to actionBar.hvf. The first amount comes
        /// from the call ApplyAmount uses as its lower limit. The second comes from
        /// __n50626ca9549b2e22ffd144b3, which ApplyAmount uses as its rounding fallback. Exceptions
        /// are logged.
        /// </summary>
        private void UpdateAmountLimits()
        {
            try
            {
                if (this.ypj != null)
                {
                    decimal amount = 0M;
                    decimal num2 = 0M;
                    bool first = true;
                    for (int i = 0; i < this.ypj.aumh.Count; i++)
                    {
                        dx.BasketItem reg = this.ypj.aumh[i].reg as dx.BasketItem;
                        if (((reg != null) && (reg.awwx != null)) && (reg.awwx.__nc990b6ff1c95df9ed628c634() != null))
                        {
                            Instrument instrument = reg.awwx.__nc990b6ff1c95df9ed628c634();
                            Account account = AppContext.__ncd62758df94e5f052056185f().FunctionAccess.__n61a2aa76e306952fa1a9b569().__n32fd6bf937f78e697b9e62fa(reg.awwx.__nce2cb26a3464ccc708e0e063());
                            decimal num4 = (decimal) OrderRules.__nd91cc60c26b5d2b2a26c6592(instrument, account, reg.awwx.__n1d66f1f45cbdbcadc927bfd4);
                            decimal num5 = (decimal) OrderRules.__n50626ca9549b2e22ffd144b3(instrument);
                            // Example: a row with 0.01 and 50 and LotSize 100 yields 1 and 5000. A
                            // second row with 1 and 1000 at LotSize 1 keeps 1 and lowers the
                            // second value to 1000.
                            num4 *= (decimal) instrument.LotSize;
                            num5 *= (decimal) instrument.LotSize;
                            // Both running values start from the first row that passes the check
                            // above.
                            if (first)
                            {
                                first = false;
                                amount = num4;
                                num2 = num5;
                            }
                            else
                            {
                                if (num4 < amount)
                                {
                                    amount = num4;
                                }
                                if (num5 < num2)
                                {
                                    num2 = num5;
                                }
                            }
                        }
                    }
                    // With no qualifying rows, or a zero in either result, hvf is not called and
                    // the action bar keeps its previous limits.
                    if ((amount != 0.0M) && (num2 != 0.0M))
                    {
                        // The lower value is raised to 1 before being passed on, so values below 1
                        // never reach hvf.
                        if (amount < 1.0M)
                        {
                            amount = 1.0M;
                        }
                        this.actionBar.hvf(amount, num2);
                    }
                }
            }
            catch (Exception exception)
            {
                com.TalnoNor.Trading.util.Utils.LogException(exception);
            }
        }

        /// <summary>
        /// Manager callback for a changed order. Every row holding that order, compared with ==, is
        /// refreshed with updateItem and gets all its editors rebuilt, because index -1 makes
        /// UpdateCellEditors cover every column.
        /// </summary>
        private void OnBasketOrderUpdated(BasketOrder basketOrder)
        {
            try
            {
                if (this.ypj != null)
                {
                    for (int i = 0; i < this.ypj.aumh.Count; i++)
                    {
                        dx.BasketItem reg = this.ypj.aumh[i].reg as dx.BasketItem;
                        if (((reg != null) && (reg.anck != null)) && (reg.awwx == basketOrder))
                        {
                            reg.anck.updateItem(reg);
                            this.UpdateCellEditors(-1, this.ypj.aumh[i]);
                        }
                    }
                    this.ypj.qpr();
                }
            }
            catch (Exception exception)
            {
                com.TalnoNor.Trading.util.Utils.LogException(exception);
            }
        }

        /// <summary>
        /// Shows the 'preparingParams' text on the row last sent by its place button. It does
        /// nothing during a batch submit, because SubmitAllBaskets clears editingItem.
        /// </summary>
        private void OnPreparingParams()
        {
            if (((this.editingItem != null) && (this.editingItem.awwx != null)) && (this.editingItem.anck != null))
            {
                this.editingItem.awwx.__n9ad291814eb45c2d2407e3ae(Texts.__nc01d234140e9757b31c598f1("panel.BasketOrder.preparingParams"));
                this.editingItem.anck.updateItem(this.editingItem);
            }
        }

        /// <summary>
        /// Writes the manager's status text onto editingItem's order and redraws that row. Messages
        /// are dropped while editingItem is null.
        /// </summary>
        private void OnStatusMessage(string s)
        {
            if (this.editingItem != null)
            {
                this.editingItem.awwx.__n9ad291814eb45c2d2407e3ae(s);
                this.editingItem.fireUpdate();
            }
        }

        /// <summary>
        /// When called off the action bar's thread, it re-posts itself there, so the row and the
        /// action bar are touched only on that thread. When blocking starts, the editing row shows
        /// 'placingOrder'. Every time blocking ends, editingItem is released and hvi is called,
        /// including after a batch when there was no editing row.
        /// </summary>
        private void OnBlockChanged(bool block)
        {
            if (this.actionBar.InvokeRequired)
            {
                this.actionBar.BeginInvoke(new Action<bool>(this.OnBlockChanged), new object[] { block });
            }
            else
            {
                if (this.editingItem != null)
                {
                    if (block)
                    {
                        this.editingItem.awwx.__n9ad291814eb45c2d2407e3ae(Texts.__nc01d234140e9757b31c598f1("panel.BasketOrder.placingOrder"));
                        this.editingItem.fireUpdate();
                    }
                    else
                    {
                        this.editingItem = null;
                    }
                }
                if (!block && (this.editingItem == null))
                {
                    this.actionBar.hvi();
                }
            }
        }

        /// <summary>
        /// Manager callback for a new order, also reached through OnItemAdded. It adds a row for
        /// the order and calls the search control's ahas; a null order is ignored.
        /// </summary>
        private void OnBasketOrderCreated(BasketOrder basketOrder)
        {
            try
            {
                if (basketOrder != null)
                {
                    this.AddBasketOrderToTable(basketOrder);
                    this.searchControl.ahas();
                }
            }
            catch (Exception exception)
            {
                com.TalnoNor.Trading.util.Utils.LogException(exception, "BasketPanel::OnCrateBasketOrder");
            }
        }

        /// <summary>
        /// Builds the context menu and the grid. Each menu item's Tag is its text key, the same
        /// string preparePopup passes to GetMenuCommandById, so a changed Tag stops preparePopup
        /// from enabling that item. The list-manager item has no Tag; preparePopup fills its
        /// dropdown instead.
        /// </summary>
        public override void jbInit()
        {
            this.addBasketMenuItem = new ToolStripMenuItem(Texts.__nc01d234140e9757b31c598f1("panel.BasketOrder.menu.AddBasket"));
            this.addBasketMenuItem.Tag = "panel.BasketOrder.menu.AddBasket";
            this.addBasketMenuItem.Click += new EventHandler(this.AddBasket);
            this.ypl.Items.Add(this.addBasketMenuItem);
            this.editOrderMenuItem = new ToolStripMenuItem(Texts.__nc01d234140e9757b31c598f1("panel.BasketOrder.menu.EditOrder"));
            this.editOrderMenuItem.Tag = "panel.BasketOrder.menu.EditOrder";
            this.editOrderMenuItem.Click += new EventHandler(this.EditSelectedOrder);
            this.ypl.Items.Add(this.editOrderMenuItem);
            this.importOrdersMenuItem = new ToolStripMenuItem(Texts.__nc01d234140e9757b31c598f1("panel.BasketOrder.menu.ImportOrdersItem"));
            this.importOrdersMenuItem.Tag = "panel.BasketOrder.menu.ImportOrdersItem";
            this.importOrdersMenuItem.Click += new EventHandler(this.ImportOrders);
            this.ypl.Items.Add(this.importOrdersMenuItem);
            this.removeBasketMenuItem = new ToolStripMenuItem(Texts.__nc01d234140e9757b31c598f1("panel.BasketOrder.menu.RemoveBasket"));
            this.removeBasketMenuItem.Tag = "panel.BasketOrder.menu.RemoveBasket";
            this.removeBasketMenuItem.Click += new EventHandler(this.removeSymbol);
            this.ypl.Items.Add(this.removeBasketMenuItem);
            this.removeAllBasketMenuItem = new ToolStripMenuItem(Texts.__nc01d234140e9757b31c598f1("panel.BasketOrder.menu.RemoveAllBasket"));
            this.removeAllBasketMenuItem.Tag = "panel.BasketOrder.menu.RemoveAllBasket";
            this.removeAllBasketMenuItem.Click += new EventHandler(this.removeAllSymbol);
            this.ypl.Items.Add(this.removeAllBasketMenuItem);
            this.ypl.Items.Add(new ToolStripSeparator());
            this.listManagerMenuItem = new ToolStripMenuItem(Texts.__nc01d234140e9757b31c598f1("panel.BasketOrder.menu.ListManager"));
            this.ypl.Items.Add(this.listManagerMenuItem);
            this.ypl.Items.Add(new ToolStripSeparator());
            // yza(true) runs after the menu items are added to ypl and before the grid is created.
            // ypl then becomes the grid's menu through qae.
            this.yza(true);
            this.ypj = new dh.OrderGridView();
            // qjz receives an empty dx.BasketItem, with all three arguments null, together with
            // this panel; no order is attached to it.
            this.ypj.qjz(new dx.BasketItem(null, null, null), this);
            this.ypj.qae = this.ypl;
            this.ypj.qdj = true;
            this.ypj.qdy = true;
            this.ypj.pzl = false;
            this.ypj.KeyDown += new KeyEventHandler(this.OnGridKeyDown);
            // Column-level settings: column 2 gets a ColumnFilterSetting(false), column 29 (0x1d)
            // is hidden according to Texts.__ncde9318d4ebfee1753fc77cf of its quc, and columns 30
            // and 32 (0x20) get a ColumnEditorSetting.
            this.ypj.tableColumns[2].qvw = new dh.ColumnFilterSetting(false);
            this.ypj.tableColumns[0x1d].Hidden = Texts.__ncde9318d4ebfee1753fc77cf(this.ypj.tableColumns[0x1d].quc);
            this.ypj.tableColumns[30].qvw = new dh.ColumnEditorSetting();
            this.ypj.tableColumns[0x20].qvw = new dh.ColumnEditorSetting();
            base.Controls.Add(this.ypj);
            this.yxb(0x31a, 350);
            this.yyy();
            this.ypj.Dock = DockStyle.Fill;
            this.ypj.BringToFront();
            this.ProcessHotkeysMenu();
            // Reorders the visible columns. Column 17 moves to position 7, and columns 7, 8, 22,
            // 9, 23, 10, 11, 14, 15, 26, 16, 27, 19, 24, 20, 21, 12 and 18 fill positions 8 to 25
            // in that order. The remove column 25 (0x19) gets 100 and the place column 13 gets
            // 101, so those two sort after the columns placed here.
            this.ypj.tableColumns[0x11].DisplayIndex = 7;
            this.ypj.tableColumns[7].DisplayIndex = 8;
            this.ypj.tableColumns[8].DisplayIndex = 9;
            this.ypj.tableColumns[0x16].DisplayIndex = 10;
            this.ypj.tableColumns[9].DisplayIndex = 11;
            this.ypj.tableColumns[0x17].DisplayIndex = 12;
            this.ypj.tableColumns[10].DisplayIndex = 13;
            this.ypj.tableColumns[11].DisplayIndex = 14;
            this.ypj.tableColumns[14].DisplayIndex = 15;
            this.ypj.tableColumns[15].DisplayIndex = 0x10;
            this.ypj.tableColumns[0x1a].DisplayIndex = 0x11;
            this.ypj.tableColumns[0x10].DisplayIndex = 0x12;
            this.ypj.tableColumns[0x1b].DisplayIndex = 0x13;
            this.ypj.tableColumns[0x13].DisplayIndex = 20;
            this.ypj.tableColumns[0x18].DisplayIndex = 0x15;
            this.ypj.tableColumns[20].DisplayIndex = 0x16;
            this.ypj.tableColumns[0x15].DisplayIndex = 0x17;
            this.ypj.tableColumns[12].DisplayIndex = 0x18;
            this.ypj.tableColumns[0x12].DisplayIndex = 0x19;
            this.ypj.tableColumns[0x19].DisplayIndex = 100;
            this.ypj.tableColumns[13].DisplayIndex = 0x65;
            this.ypj.qhh();
            // Grid events: auop delivers finished edits to list2_AfterEditItem, auor delivers cell
            // actions to OnTableCellAction, and PreviewKeyDown delivers the Ctrl+C and Ctrl+V
            // keys. destroy removes all of these and clears pyv.
            this.ypj.auop += new dh.OrderGridView.bwj(this.list2_AfterEditItem);
            this.ypj.auor += new dh.OrderGridView.TableCellActionHandler(this.OnTableCellAction);
            this.ypj.pyv = new dh.OrderGridView.AmountTextHandler(base.SetAmountText);
            this.ypj.PreviewKeyDown += new PreviewKeyDownEventHandler(this.OnPreviewCopyPaste);
            this.HelpTopic = "basketPanel.helpIndex";
        }

        private void OnPreviewDeleteKey(object sender, PreviewKeyDownEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                this.removeSymbol(null, EventArgs.Empty);
            }
        }

        public override XmlElement XmlSettings
        {
            get
            {
                try
                {
                    // Saves each row's order as the element returned by its
                    // __n7b02e23f469a42e1b5dd9fa8(), skipping null results, under one
                    // 'basketListElement' named 'BasketOrders'. That element is appended to the
                    // base panel settings, and the setter reads the same element name back.
                    XmlElement newChild = Resources.__n5e5fc1a4fdc59a192f86de86.__n2a13533a8a0d54ba02b39b64.CreateElement("basketListElement");
                    newChild.SetAttribute("Name", "BasketOrders");
                    for (int i = 0; i < this.ypj.aumh.Count; i++)
                    {
                        dx.BasketItem reg = this.ypj.aumh[i].reg as dx.BasketItem;
                        if (reg != null)
                        {
                            XmlElement element2 = reg.awwx.__n7b02e23f469a42e1b5dd9fa8();
                            if (element2 != null)
                            {
                                newChild.AppendChild(element2);
                            }
                        }
                    }
                    XmlElement xmlSettings = base.XmlSettings;
                    xmlSettings.AppendChild(newChild);
                    return xmlSettings;
                }
                catch (Exception exception)
                {
                    com.TalnoNor.Trading.util.Utils.LogException(exception, "BasketPanel::XmlSettings(get)");
                }
                // If anything fails while building the list, the base settings are returned
                // without the basket element, so the save succeeds but carries no orders.
                return base.XmlSettings;
            }
            // Restores settings. The base settings are applied first, then all current rows are
            // removed and each 'basketListElement' child is read back. Each of its child elements
            // is parsed with BasketOrder.__ne04fc3e233e960c009e4cfc7; null results are skipped and
            // the rest are added as rows. Errors are logged and leave the rows restored so far.
            set
            {
                try
                {
                    if (value != null)
                    {
                        base.XmlSettings = value;
                        this.RemoveAllRows();
                        foreach (XmlNode node in value.ChildNodes)
                        {
                            if (node.Name == "basketListElement")
                            {
                                XmlNodeList childNodes = node.ChildNodes;
                                // cy.aah.mmg is called with this panel's ToString() key, and -1 is
                                // treated as no limit. When the stored count exceeds the limit,
                                // only the throttling message is shown and none of the orders are
                                // loaded. Example: a limit of 50 with 60 stored gives the message
                                // and no rows, while a limit of 60 loads all 60. AddItemToTable
                                // checks cy.aah.mme again for each row.
                                int num = cy.aah.mmg(this.ToString(), com.TalnoNor.Trading.util.Utils.owgB.__d7cc45ef22b891db83440914);
                                if ((num != -1) && (childNodes.Count > num))
                                {
                                    OptionTrader.Ui.MessageBoxes.afep(Texts.__nc01d234140e9757b31c598f1("error.Throtling.Rows", new string[] { com.TalnoNor.Trading.util.Utils.__ne59f4086d8f048c620ced284("BASKETPANEL") }, (string) null), "Info");
                                }
                                else
                                {
                                    foreach (XmlNode node2 in childNodes)
                                    {
                                        BasketOrder item = BasketOrder.__ne04fc3e233e960c009e4cfc7((XmlElement) node2);
                                        if (item != null)
                                        {
                                            this.AddBasketOrderToTable(item);
                                        }
                                    }
                                    continue;
                                }
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    com.TalnoNor.Trading.util.Utils.LogException(exception, "BasketPanel::XmlSettings(set)");
                }
            }
        }

        /// <summary>
        /// Tears down what the constructor and jbInit wired: app subscriptions, grid handlers, the
        /// search control, the action bar and the manager (each disposed and set to null), the
        /// list-manager dropdown, the four menu item handlers, editingItem and the row items.
        /// base.destroy runs last.
        /// </summary>
        public override void destroy()
        {
            // Removes the same four app handlers the constructor added.
            if (this.yup != null)
            {
                this.yup.FunctionAccess.__nd52709778a7771ce6b76fe72().__n5604b9096ac4d4d278b56ba4(new Action<__nf920d086f3f0288a0e5a62be.__nc01a6b2ac922b28afffad184, __na69090d0ad68153963f07a9b.Order>(this.OnOrderPlaced));
                this.yup.FunctionAccess.__nd52709778a7771ce6b76fe72().__nb393621c08f436a20e208853(new __nf920d086f3f0288a0e5a62be.__n80a51729f9925d037e4d4efc(this.OnPositionOpened));
                this.yup.FunctionAccess.__nd52709778a7771ce6b76fe72().__n084df50ce05586069b3a1f49(new __nf920d086f3f0288a0e5a62be.__n80a51729f9925d037e4d4efc(this.OnPositionOpened));
                this.yup.FunctionAccess.__n2e6244fe3d6f10356cd5185c(new Resources.__n95c97b52cd69214ea0e1ceeb(this.OnNameListsChanged));
            }
            if (this.ypj != null)
            {
                this.ypj.KeyDown -= new KeyEventHandler(this.OnGridKeyDown);
                this.ypj.auop -= new dh.OrderGridView.bwj(this.list2_AfterEditItem);
                this.ypj.auor -= new dh.OrderGridView.TableCellActionHandler(this.OnTableCellAction);
                this.ypj.PreviewKeyDown -= new PreviewKeyDownEventHandler(this.OnPreviewCopyPaste);
                this.ypj.pyv = null;
            }
            if (this.searchControl != null)
            {
                this.searchControl.awdw -= new Resources.VoidHandler(this.LoadOrdersFromNameList);
                this.searchControl.awdx -= new Resources.VoidHandler(this.AddBasket);
                this.searchControl.Dispose();
                this.searchControl = null;
            }
            if (this.actionBar != null)
            {
                this.actionBar.atii -= new EventHandler(this.ApplyAmount);
                this.actionBar.atij -= new Resources.VoidHandler(this.SubmitAllBaskets);
                this.actionBar.atik -= new EventHandler(this.ShowNextError);
                this.actionBar.Dispose();
                this.actionBar = null;
            }
            if (this.orderManager != null)
            {
                this.orderManager.avfr -= new Action<bool>(this.OnBlockChanged);
                this.orderManager.avfs -= new Action<string>(this.OnStatusMessage);
                this.orderManager.avft -= new Action(this.OnPreparingParams);
                this.orderManager.avfu -= new Action<BasketOrder>(this.OnBasketOrderUpdated);
                this.orderManager.avfv -= new Action<BasketOrder>(this.OnBasketOrderCreated);
                this.orderManager.Dispose();
                this.orderManager = null;
            }
            // The dropdown holds the items preparePopup copied from searchControl.awdv, and
            // clearing it detaches them from this menu.
            if (this.listManagerMenuItem != null)
            {
                this.listManagerMenuItem.DropDownItems?.Clear();
            }
            if (this.addBasketMenuItem != null)
            {
                this.addBasketMenuItem.Click -= new EventHandler(this.AddBasket);
                this.addBasketMenuItem = null;
            }
            if (this.editOrderMenuItem != null)
            {
                this.editOrderMenuItem.Click -= new EventHandler(this.EditSelectedOrder);
                this.editOrderMenuItem = null;
            }
            if (this.removeBasketMenuItem != null)
            {
                this.removeBasketMenuItem.Click -= new EventHandler(this.removeSymbol);
                this.removeBasketMenuItem = null;
            }
            if (this.removeAllBasketMenuItem != null)
            {
                this.removeAllBasketMenuItem.Click -= new EventHandler(this.removeAllSymbol);
                this.removeAllBasketMenuItem = null;
            }
            this.editingItem = null;
            // removeAllSymbols disposes each row's item but removes no rows from the grid.
            this.removeAllSymbols();
            base.destroy();
        }

        /// <summary>
        /// isPopulated is false while this runs. It becomes true, in finally, only when yny passes
        /// the check below, even if Repopulate or zgr threw; otherwise it stays false.
        /// RecalculateTotal calls the search control's ahas for a changed list only while
        /// isPopulated is true.
        /// </summary>
        public override void populate()
        {
            base.populate();
            this.isPopulated = false;
            if (this.yny == bz.ob.__n0eb3a78efacdc941bbd34552)
            {
                try
                {
                    this.searchControl.Repopulate();
                    this.orderManager?.zgr();
                }
                catch (Exception exception)
                {
                    com.TalnoNor.Trading.util.Utils.LogException(exception, "BasketPanel::populate");
                }
                finally
                {
                    this.isPopulated = true;
                }
            }
        }

        /// <summary>
        /// Sets the editability of columns 6, 17 (0x11), 22 (0x16) and 23 (0x17) from the code
        /// returned by __nee4e1779e75b31da722be358(). Codes not listed leave the four cells as they
        /// were. Where a choice depends on __n6b375ec7bf77fb6eb12db92b(), it is compared with entry
        /// 0 of __nd4815de7ff59aab485383a4b, the list column 22 offers; an empty list throws and is
        /// logged. UpdateCellEditors' case 6 and UpdateLinkedPriceEditable apply matching rules, so
        /// a change must be made in all three.
        /// </summary>
        protected virtual void UpdateLinkedEditable(dx.BasketItem item)
        {
            try
            {
                if ((item != null) && (item.awwx != null))
                {
                    // 10031 locks all four columns.
                    if (item.awwx.__nee4e1779e75b31da722be358() == 10031)
                    {
                        this.SetCellEditable(item, 6, false);
                        this.SetCellEditable(item, 0x11, false);
                        this.SetCellEditable(item, 0x16, false);
                        this.SetCellEditable(item, 0x17, false);
                    }
                    else if (item.awwx.__nee4e1779e75b31da722be358() == 10030)
                    {
                        // 10030 opens column 22. Column 6 opens only while entry 0 is chosen and
                        // column 23 only while another entry is, so exactly one of the two is
                        // open. Column 17 stays locked.
                        this.SetCellEditable(item, 6, item.awwx.__n6b375ec7bf77fb6eb12db92b() == item.awwx.__nd4815de7ff59aab485383a4b[0]);
                        this.SetCellEditable(item, 0x11, false);
                        this.SetCellEditable(item, 0x16, true);
                        this.SetCellEditable(item, 0x17, item.awwx.__n6b375ec7bf77fb6eb12db92b() != item.awwx.__nd4815de7ff59aab485383a4b[0]);
                    }
                    else if (item.awwx.__nee4e1779e75b31da722be358() == 10073)
                    {
                        // 10073 follows the same pattern as 10030, with column 17 in place of
                        // column 6.
                        this.SetCellEditable(item, 6, false);
                        this.SetCellEditable(item, 0x11, item.awwx.__n6b375ec7bf77fb6eb12db92b() == item.awwx.__nd4815de7ff59aab485383a4b[0]);
                        this.SetCellEditable(item, 0x16, true);
                        this.SetCellEditable(item, 0x17, item.awwx.__n6b375ec7bf77fb6eb12db92b() != item.awwx.__nd4815de7ff59aab485383a4b[0]);
                    }
                    else if ((item.awwx.__nee4e1779e75b31da722be358() == 10033) || ((item.awwx.__nee4e1779e75b31da722be358() == 10076) || (item.awwx.__nee4e1779e75b31da722be358() == 10060)))
                    {
                        // 10033, 10076 and 10060 open columns 6 and 17 and lock columns 22 and 23.
                        this.SetCellEditable(item, 6, true);
                        this.SetCellEditable(item, 0x11, true);
                        this.SetCellEditable(item, 0x16, false);
                        this.SetCellEditable(item, 0x17, false);
                    }
                    else if (item.awwx.__nee4e1779e75b31da722be358() == 10034)
                    {
                        // 10034 leaves only column 17 open.
                        this.SetCellEditable(item, 6, false);
                        this.SetCellEditable(item, 0x11, true);
                        this.SetCellEditable(item, 0x16, false);
                        this.SetCellEditable(item, 0x17, false);
                    }
                }
            }
            catch (Exception exception)
            {
                com.TalnoNor.Trading.util.Utils.LogException(exception);
            }
        }

        /// <summary>
        /// orderManager?.zgt runs first. huf and awdt are then enabled only while some order still
        /// has __n429ebb9f3cee801f5b462f15 set (allSubmitted false) and atig is false. Finally,
        /// UpdateErrors refreshes the error cells.
        /// </summary>
        public override void UpdateTotal()
        {
            base.UpdateTotal();
            this.orderManager?.zgt();
            if (this.actionBar != null)
            {
                this.actionBar.huf.Enabled = !this.allSubmitted && !this.actionBar.atig;
            }
            if ((this.searchControl != null) && (this.actionBar != null))
            {
                this.searchControl.awdt = !this.allSubmitted && !this.actionBar.atig;
            }
            this.UpdateErrors();
        }

        public override void UpdateGraphics()
        {
            base.UpdateGraphics();
            this.orderManager.zgu();
        }

        /// <summary>
        /// Maps each order's awww text onto highlighted cells and sets the action bar's atie text
        /// and atif caption. Matching uses Contains or equality against translated strings from
        /// Texts, so the text must be in the language the panel currently uses. Rows are counted in
        /// num only with non-empty text and __nd23e4c72cfc5125426db96d9() true. All other rows with
        /// an order have their nine error columns cleared.
        /// </summary>
        private void UpdateErrors()
        {
            if (this.ypj.aumh.Count == 0)
            {
                this.actionBar.atie = null;
            }
            // str takes the text of the first row in auni that has an order, even if that text is
            // empty; only that one row is examined.
            string str = null;
            foreach (dh.GridRow row in this.ypj.auni)
            {
                if ((row.reg is dx.BasketItem) && (((dx.BasketItem) row.reg).awwx != null))
                {
                    str = ((dx.BasketItem) row.reg).awww;
                    break;
                }
            }
            int num = 0;
            foreach (dh.GridRow row3 in this.ypj.aumh)
            {
                if ((row3.reg is dx.BasketItem) && (((dx.BasketItem) row3.reg).awwx != null))
                {
                    string s = ((dx.BasketItem) row3.reg).awww;
                    // Columns 1, 2 and 6 are cleared first because at most one of them is set
                    // again below. The quantity, 'sl' and 'tp' groups each set or clear their own
                    // columns.
                    if (!string.IsNullOrEmpty(s) && ((dx.BasketItem) row3.reg).awwx.__nd23e4c72cfc5125426db96d9())
                    {
                        this.ClearCellErrors(row3, new int[] { 1, 2, 6 });
                        // The 'qty' keys mark column 10, the 'sl' keys column 30, the
                        // 'Stop.NotAllowed' key columns 30 and 32, the 'tp' keys column 31 and the
                        // 'Limit.NotAllowed' key columns 31 and 33. A group with no match clears
                        // its columns.
                        if ((s.Contains(Texts.__nc01d234140e9757b31c598f1("general.trading.qtyMoreMaxQty")) || s.Contains(Texts.__nc01d234140e9757b31c598f1("general.trading.qtyLessMinQty"))))
                        {
                            this.SetCellError(row3, 10, s);
                        }
                        else
                        {
                            this.ClearCellErrors(row3, new int[] { 10 });
                        }
                        if ((s.Contains(Texts.__nc01d234140e9757b31c598f1("general.trading.slMoreOpenPrice")) || s.Contains(Texts.__nc01d234140e9757b31c598f1("general.trading.slLessOpenPrice"))))
                        {
                            this.SetCellError(row3, 30, s);
                        }
                        else if (s.Contains(Texts.__nc01d234140e9757b31c598f1("general.trading.Stop.NotAllowed.ByTradingSession")))
                        {
                            this.SetCellError(row3, 30, s);
                            this.SetCellError(row3, 0x20, s);
                        }
                        else
                        {
                            this.ClearCellErrors(row3, new int[] { 30 });
                            this.ClearCellErrors(row3, new int[] { 0x20 });
                        }
                        if ((s.Contains(Texts.__nc01d234140e9757b31c598f1("general.trading.tpLessOpenPrice")) || s.Contains(Texts.__nc01d234140e9757b31c598f1("general.trading.tpMoreOpenPrice"))))
                        {
                            this.SetCellError(row3, 0x1f, s);
                        }
                        else if (s.Contains(Texts.__nc01d234140e9757b31c598f1("general.trading.Limit.NotAllowed.ByTradingSession")))
                        {
                            this.SetCellError(row3, 0x1f, s);
                            this.SetCellError(row3, 0x21, s);
                        }
                        else
                        {
                            this.ClearCellErrors(row3, new int[] { 0x1f });
                            this.ClearCellErrors(row3, new int[] { 0x21 });
                        }
                        // The unknown-symbol and unknown-account messages must equal the text
                        // exactly. Otherwise the column follows the code from
                        // __nee4e1779e75b31da722be358(): column 17 for 10033, 10073 and 10034,
                        // column 6 or 17 by message for 10076, and column 6 for anything else.
                        if (s == Texts.__nc01d234140e9757b31c598f1("general.trading.Symbol is unknown."))
                        {
                            this.SetCellError(row3, 2, s);
                        }
                        else if (s == Texts.__nc01d234140e9757b31c598f1("general.trading.Account is unknown."))
                        {
                            this.SetCellError(row3, 1, s);
                        }
                        else if (((dx.BasketItem) row3.reg).awwx.__nee4e1779e75b31da722be358() == 10033)
                        {
                            this.SetCellError(row3, 0x11, s);
                        }
                        else if ((((dx.BasketItem) row3.reg).awwx.__nee4e1779e75b31da722be358() == 10073) || (((dx.BasketItem) row3.reg).awwx.__nee4e1779e75b31da722be358() == 10034))
                        {
                            this.SetCellError(row3, 0x11, s);
                        }
                        else if (((dx.BasketItem) row3.reg).awwx.__nee4e1779e75b31da722be358() == 10076)
                        {
                            // For 10076 the 'limit' keys mark column 6 and the 'stop' keys column
                            // 17, each cleared when absent, so a row can end up with no
                            // highlighted cell here.
                            if (s.Contains(Texts.__nc01d234140e9757b31c598f1("general.trading.limitSellMoreBid")) || s.Contains(Texts.__nc01d234140e9757b31c598f1("general.trading.limitBuyLessAsk")))
                            {
                                this.SetCellError(row3, 6, s);
                            }
                            else
                            {
                                this.ClearCellErrors(row3, new int[] { 6 });
                            }
                            if (s.Contains(Texts.__nc01d234140e9757b31c598f1("general.trading.stopBuyMoreAsk")) || s.Contains(Texts.__nc01d234140e9757b31c598f1("general.trading.stopSellLessBid")))
                            {
                                this.SetCellError(row3, 0x11, s);
                            }
                            else
                            {
                                this.ClearCellErrors(row3, new int[] { 0x11 });
                            }
                        }
                        else
                        {
                            this.SetCellError(row3, 6, s);
                        }
                        // num counts rows with text, whether or not one of the keys above matched.
                        num++;
                    }
                    else
                    {
                        // Rows with no text, or whose order fails __nd23e4c72cfc5125426db96d9(),
                        // have all nine error columns cleared, which removes highlights left by
                        // earlier passes.
                        this.ClearCellErrors(row3, new int[] { 1, 2, 6, 0x11, 10, 30, 0x1f, 0x20, 0x21 });
                    }
                }
            }
            // The selected row's text takes priority: atie shows it, and atif reads 'Next' when
            // more than one row carries text, so ShowNextError can step through them, or 'View'
            // otherwise. Without selected text, a non-zero count gives the formatted
            // 'SavedOrders.Errors' message. Example: two rows with text and a selected row without
            // text give the count 2 with 'View'.
            if (!string.IsNullOrEmpty(str))
            {
                this.actionBar.atie = str;
                if (num > 1)
                {
                    this.actionBar.atif = Texts.__nc01d234140e9757b31c598f1("panel.basketPanel.Next");
                    return;
                }
                this.actionBar.atif = Texts.__nc01d234140e9757b31c598f1("panel.basketPanel.View");
                return;
            }
            if (num > 0)
            {
                this.actionBar.atie = string.Format(Texts.__nc01d234140e9757b31c598f1("SavedOrders.Errors", new string[] { num.ToString() }, (string) null), new object[0]);
            }
            else
            {
                this.actionBar.atie = null;
            }
            this.actionBar.atif = Texts.__nc01d234140e9757b31c598f1("panel.basketPanel.View");
            this.ypj.qhw();
        }

        /// <summary>
        /// Marks a cell: qsg gets the theme brush from Brushes.__n7cd9514c422d58477f53737d() and
        /// qsk gets the message. UpdateSlTpEditable keeps a cell in columns 30 to 33 unlocked while
        /// its qsk is non-null.
        /// </summary>
        private void SetCellError(dh.GridRow row, int columnIndex, string errorText)
        {
            row.rdz[columnIndex, true].qsg = AppContext2.__n1726a305706235c2965a0b20().__n127a2d25a9afd65c9755b69b.Brushes.__n7cd9514c422d58477f53737d();
            row.rdz[columnIndex, true].qsk = errorText;
        }

        /// <summary>
        /// Clears qsg and qsk for each listed column.
        /// </summary>
        private void ClearCellErrors(dh.GridRow row, params int[] columnIndexes)
        {
            for (int i = 0; i < columnIndexes.Length; i++)
            {
                int index = columnIndexes[i];
                row.rdz[index, true].qsg = null;
                // Column 2's qsk also carries the symbol hint written by UpdateSymbolHint, so only
                // its brush is cleared and the hint survives.
                if (index != 2)
                {
                    row.rdz[index, true].qsk = null;
                }
            }
        }

        /// <summary>
        /// Re-resolves every row's instrument after reinitialising, unless the row count is over
        /// the limit from cy.aah.mmg (with -1 treated as no limit). In that case the grid is
        /// emptied with qki and the throttling message shown. Either way, the manager's zgs and
        /// RecalculateTotal follow, column 34 (0x22) is hidden unless
        /// Utils.__n38c4d9af0d88db6c57c04636 is true, and qmp and qhw run on the grid.
        /// </summary>
        public override void ReInitialize()
        {
            base.ReInitialize();
            int num2 = cy.aah.mmg(this.ToString(), com.TalnoNor.Trading.util.Utils.owgB.__d7cc45ef22b891db83440914);
            // Example: a limit of 100 with aumd at 100 refreshes the rows, while aumd at 101
            // empties the grid.
            if ((num2 == -1) || (this.ypj.aumd <= num2))
            {
                foreach (dh.GridRow row in this.ypj.aumh)
                {
                    dx.BasketItem reg = row.reg as dx.BasketItem;
                    if ((reg != null) && (reg.awwx != null))
                    {
                        // Each order gets __n29f4154cca65ddfa806b1c2c(). When it has an
                        // instrument, it then gets the instrument looked up afresh by its
                        // description, so rows pick up the cache's current object for that
                        // description.
                        reg.awwx.__n29f4154cca65ddfa806b1c2c();
                        if (reg.awwx.__nc990b6ff1c95df9ed628c634() != null)
                        {
                            reg.awwx.__nad3cafb284caf2b6822ae96a(((Resources.IInstrumentCache) AppContext.__ncd62758df94e5f052056185f().FunctionAccess.__n7db9a5a2fd19ce3aaacca810()).GetByDescription(reg.awwx.__nc990b6ff1c95df9ed628c634()?.InstrumentDescription));
                        }
                    }
                }
            }
            else
            {
                this.ypj.qki();
                OptionTrader.Ui.MessageBoxes.afep(Texts.__nc01d234140e9757b31c598f1("error.Throtling.Rows", new string[] { com.TalnoNor.Trading.util.Utils.__ne59f4086d8f048c620ced284("BASKETPANEL") }, (string) null), "Info");
            }
            this.orderManager?.zgs();
            this.RecalculateTotal();
            if (this.ypj != null)
            {
                this.ypj.tableColumns[0x22].Hidden = !com.TalnoNor.Trading.util.Utils.__n38c4d9af0d88db6c57c04636;
                this.ypj.qmp();
                this.ypj.qhw();
            }
        }

        /// <summary>
        /// Recomputes panel state after changes. Apart from orderManager?.zgv, it is skipped
        /// entirely while yuk or yul is set. It decides whether the grid differs from the list
        /// saved under searchControl.awds, recomputes allSubmitted, and rebuilds the editors for
        /// columns 13 and 5 on every row. When the settings flag has changed, it also rebuilds the
        /// UpdateSlTpEditable columns. Errors are logged.
        /// </summary>
        public override void RecalculateTotal()
        {
            try
            {
                this.orderManager?.zgv();
                if (((this.ypj != null) && (this.ypj.aumh != null)) && !this.yuk && !this.yul)
                {
                    this.ypj.qqw();
                    bool flag = false;
                    // With a name selected, the grid differs when the counts differ or when any
                    // saved order has no grid order for which __n0ee77b713a2ee15315510be1 returns
                    // true. Example: three saved and three in the grid, with one edited so that
                    // nothing matches it, gives a difference. With no name selected, any row
                    // counts as a difference, and a null saved list gives none.
                    string awds = this.searchControl.awds;
                    if (!string.IsNullOrEmpty(awds))
                    {
                        List<BasketOrder> list = this.yup.FunctionAccess.__naed9ceed23983f2361a0f735(awds);
                        if (list != null)
                        {
                            List<BasketOrder> list2 = new List<BasketOrder>();
                            for (int i = 0; i < this.ypj.aumh.Count; i++)
                            {
                                dx.BasketItem reg = this.ypj.aumh[i].reg as dx.BasketItem;
                                if ((reg != null) && (reg.awwx != null))
                                {
                                    list2.Add(reg.awwx);
                                }
                            }
                            if (list.Count == list2.Count)
                            {
                                for (int j = 0; j < list.Count; j++)
                                {
                                    bool flag2 = false;
                                    for (int k = 0; k < list2.Count; k++)
                                    {
                                        if (list[j].__n0ee77b713a2ee15315510be1(list2[k]))
                                        {
                                            flag2 = true;
                                        }
                                    }
                                    if (!flag2)
                                    {
                                        flag = true;
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                flag = true;
                            }
                        }
                    }
                    else
                    {
                        flag = this.ypj.aumh.Count > 0;
                    }
                    // The search control's ahas is called for a difference only after populate has
                    // finished (isPopulated).
                    if (flag && this.isPopulated)
                    {
                        this.searchControl?.ahas();
                    }
                    // allSubmitted becomes false as soon as any row's order has
                    // __n429ebb9f3cee801f5b462f15 set. That flag is read after
                    // UpdateCellEditors(13) rebuilds it, so the value comes from this pass, not
                    // the previous one.
                    this.allSubmitted = true;
                    // flag3 is true when Utils.__nfadb1f71c9f78ee457c5964c() has flipped since the
                    // last rebuild. The new stamp is stored only after all rows are rebuilt.
                    bool flag3 = this.lastSettingsStamp != com.TalnoNor.Trading.util.Utils.__nfadb1f71c9f78ee457c5964c();
                    for (int m = 0; m < this.ypj.aumh.Count; m++)
                    {
                        dx.BasketItem reg2 = this.ypj.aumh[m].reg as dx.BasketItem;
                        if ((reg2 != null) && (reg2.awwx != null))
                        {
                            this.UpdateCellEditors(13, reg2.anck);
                            this.UpdateCellEditors(5, reg2.anck);
                            if (flag3)
                            {
                                this.UpdateCellEditors(30, reg2.anck);
                                this.UpdateCellEditors(0x26, reg2.anck);
                                this.UpdateCellEditors(0x1f, reg2.anck);
                                this.UpdateCellEditors(0x20, reg2.anck);
                                this.UpdateCellEditors(0x27, reg2.anck);
                                this.UpdateCellEditors(0x21, reg2.anck);
                            }
                            if (reg2.awwx.__n429ebb9f3cee801f5b462f15)
                            {
                                this.allSubmitted = false;
                            }
                        }
                    }
                    if (flag3)
                    {
                        this.lastSettingsStamp = com.TalnoNor.Trading.util.Utils.__nfadb1f71c9f78ee457c5964c();
                    }
                }
            }
            catch (Exception exception)
            {
                com.TalnoNor.Trading.util.Utils.LogException(exception, "BasketPanel::UpdateGraphics");
            }
        }

        /// <summary>
        /// Switches every row that has an order to the linked instrument, which is also stored for
        /// GetLinkingSymbol. The rows' regs are copied into a snapshot first. If the description
        /// does not resolve, rows keep their instrument but are still redrawn and get
        /// __n0acc078ac18a98574735cf7a(). Limits are recomputed afterwards, and the search
        /// control's ahas runs only when some row was touched.
        /// </summary>
        public override void SymbolLinking_In(InstrumentDescription newName, PanelBase app = null)
        {
            base.SymbolLinking_In(newName, app);
            this.linkingSymbol = ((Resources.IInstrumentCache) this.yup.FunctionAccess.__n7db9a5a2fd19ce3aaacca810()).GetByDescription(newName);
            if (this.ypj != null)
            {
                object[] objArray = new object[this.ypj.aumh.Count];
                for (int i = 0; i < this.ypj.aumh.Count; i++)
                {
                    objArray[i] = this.ypj.aumh[i].reg;
                }
                List<dx.BasketItem> list = new List<dx.BasketItem>();
                for (int j = 0; j < objArray.Length; j++)
                {
                    dx.BasketItem item = (dx.BasketItem) objArray[j];
                    if (item.awwx != null)
                    {
                        list.Add(item);
                    }
                }
                for (int k = 0; k < list.Count; k++)
                {
                    Instrument instrument = ((Resources.IInstrumentCache) this.yup.FunctionAccess.__n7db9a5a2fd19ce3aaacca810()).GetByDescription(newName);
                    if (instrument != null)
                    {
                        list[k].awwx.__na9307e1fcdd3fc205078a8e9(instrument.InstrumentDescription);
                    }
                    list[k].fireUpdate();
                    list[k].awwx.__n0acc078ac18a98574735cf7a();
                }
                this.UpdateAmountLimits();
                if (list.Count > 0)
                {
                    this.searchControl.ahas();
                }
            }
        }

        public override Instrument GetLinkingSymbol()
        {
            return this.linkingSymbol;
        }

        /// <summary>
        /// yvy(accounts, 1) produces the list given to qkx. qkx runs when that list is null or
        /// non-empty and is skipped for an empty list. Exceptions are logged.
        /// </summary>
        public override void AccountLinking_In(List<Account> accounts, PanelBase app = null)
        {
            base.AccountLinking_In(accounts, app);
            try
            {
                List<__na69090d0ad68153963f07a9b.__ne08d35bb85ebdb1e0fac8079> list = this.yvy(accounts, 1);
                if ((list == null) || (list.Count > 0))
                {
                    this.ypj.qkx(list, false, true);
                }
            }
            catch (Exception exception)
            {
                com.TalnoNor.Trading.util.Utils.LogException(exception);
            }
        }

        /// <summary>
        /// Delete on the grid removes the selected rows; removeSymbol does not use its arguments.
        /// </summary>
        private void OnGridKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                this.removeSymbol(null, null);
            }
        }

        /// <summary>
        /// This string is also the key passed to cy.aah.mmg and cy.aah.mme for the row limits, so
        /// changing it changes which limit applies.
        /// </summary>
        public override string ToString()
        {
            return "BASKETPANEL";
        }

        /// <summary>
        /// Removes the selected rows; aunh holds their items. Each item is disposed and its row
        /// removed by ItemId. The amount limits are then recomputed, because the lowest values may
        /// have come from a removed row. The search control's ahas is called before the removal.
        /// </summary>
        public virtual void removeSymbol(object sender, EventArgs e)
        {
            if (this.ypj != null)
            {
                this.searchControl.ahas();
                ArrayList aunh = this.ypj.aunh;
                for (int i = 0; i < aunh.Count; i++)
                {
                    dx.BasketItem basketItem = (dx.BasketItem) aunh[i];
                    basketItem.Dispose();
                    this.ypj.qku(basketItem.ItemId);
                }
                this.UpdateAmountLimits();
            }
        }

        /// <summary>
        /// Enables Remove only with a selection, Remove All only when there are rows, and Edit only
        /// with exactly one selected row, since EditSelectedOrder uses only the first selected
        /// order. The list-manager submenu is rebuilt from searchControl.awdv on every popup.
        /// </summary>
        public override void preparePopup()
        {
            base.preparePopup();
            ToolStripMenuItem menuCommandById = this.GetMenuCommandById("panel.BasketOrder.menu.RemoveBasket");
            if (menuCommandById != null)
            {
                menuCommandById.Enabled = this.ypj.aunh.Count > 0;
            }
            menuCommandById = this.GetMenuCommandById("panel.BasketOrder.menu.RemoveAllBasket");
            if (menuCommandById != null)
            {
                menuCommandById.Enabled = this.ypj.aumh.Count > 0;
            }
            menuCommandById = this.GetMenuCommandById("panel.BasketOrder.menu.EditOrder");
            if (menuCommandById != null)
            {
                menuCommandById.Enabled = this.ypj.aunh.Count == 1;
            }
            if ((this.listManagerMenuItem != null) && (this.searchControl != null))
            {
                this.listManagerMenuItem.DropDownItems.Clear();
                this.listManagerMenuItem.DropDownItems.AddRange(this.searchControl.awdv.ToArray());
            }
        }

        /// <summary>
        /// Removes every row and recomputes the limits, calling the search control's ahas first.
        /// Exceptions are dropped.
        /// </summary>
        public virtual void removeAllSymbol(object sender, EventArgs e)
        {
            try
            {
                if (this.ypj != null)
                {
                    this.searchControl.ahas();
                    this.RemoveAllRows();
                    this.UpdateAmountLimits();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Rows are read into a snapshot before any removal, so removing by ItemId does not change
        /// the collection being walked. Each dx.BasketItem is disposed before its row is removed.
        /// </summary>
        private void RemoveAllRows()
        {
            object[] objArray = new object[this.ypj.aumh.Count];
            for (int i = 0; i < this.ypj.aumh.Count; i++)
            {
                objArray[i] = this.ypj.aumh[i].reg;
            }
            for (int k = 0; k < objArray.Length; k++)
            {
                dx.BasketItem basketItem = (dx.BasketItem) objArray[k];
                if (basketItem != null)
                {
                    basketItem.Dispose();
                    this.ypj.qku(basketItem.ItemId);
                    continue;
                }
                this.ypj.qku(((GridItem) objArray[k]).ItemId);
            }
        }

        /// <summary>
        /// Takes the descriptions returned by Menus.aya.aefz for the Tradable instrument set and
        /// adds one row per description; an empty result adds nothing.
        /// </summary>
        public virtual void AddSymbol(object sender, EventArgs e)
        {
            List<InstrumentDescription> list = Menus.aya.aefz(Menus.ayd.aeip(__n408f0352e67402e27ae40a7f.__n8f97cfce087df8b4a40905cc.Tradable, (Predicate<Instrument>) null), this, true, null, false, true, Menus.ayb.__n76b3b948315402faab6f2a66);
            if (list.Count != 0)
            {
                foreach (InstrumentDescription description in list)
                {
                    this.addSymbol(description);
                }
            }
        }

        /// <summary>
        /// Adds one row for a description, ignoring descriptions the instrument cache does not
        /// resolve. The new order is created with avfh and gets GetAccount().ToString() through
        /// __nceaba4a10c96553714755cab, the same call column 1 edits use.
        /// </summary>
        public virtual void addSymbol(InstrumentDescription symbol)
        {
            Instrument instrument = ((Resources.IInstrumentCache) this.yup.FunctionAccess.__n7db9a5a2fd19ce3aaacca810()).GetByDescription(symbol);
            if (instrument != null)
            {
                BasketOrder basketOrder = new BasketOrder(instrument, this.avfh);
                basketOrder.__nceaba4a10c96553714755cab(this.GetAccount().ToString());
                dx.BasketItem item = new dx.BasketItem(basketOrder, this.yup, this.yup.__n309185ca18f90c522b701b25());
                this.AddItemToTable(item);
                this.UpdateAmountLimits();
            }
        }

        /// <summary>
        /// Shared entry for orders that arrive whole: restored settings, imports, pastes and
        /// manager-created orders. It wraps the order in a new dx.BasketItem, adds the row and
        /// recomputes the limits. A null order is ignored and errors are logged.
        /// </summary>
        protected virtual void AddBasketOrderToTable(BasketOrder basketOrder)
        {
            try
            {
                if (basketOrder != null)
                {
                    dx.BasketItem item = new dx.BasketItem(basketOrder, this.yup, this.yup.__n309185ca18f90c522b701b25());
                    this.AddItemToTable(item);
                    this.UpdateAmountLimits();
                }
            }
            catch (Exception exception)
            {
                com.TalnoNor.Trading.util.Utils.LogException(exception);
            }
        }

        private void AddBasket()
        {
            this.AddBasket(this, EventArgs.Empty);
        }

        /// <summary>
        /// Asks the manager through zgx and adds no row itself. Rows for manager-made orders arrive
        /// through avfv and OnBasketOrderCreated.
        /// </summary>
        private void AddBasket(object sender, EventArgs e)
        {
            this.orderManager.zgx(null, false, null);
        }

        /// <summary>
        /// Sends only the first selected order that has an order object to the manager's zgy, and
        /// recomputes the limits right after the call.
        /// </summary>
        public void EditSelectedOrder(object sender, EventArgs e)
        {
            if (this.ypj != null)
            {
                ArrayList aunh = this.ypj.aunh;
                List<BasketOrder> list = new List<BasketOrder>();
                for (int i = 0; i < aunh.Count; i++)
                {
                    dx.BasketItem basketItem = (dx.BasketItem) aunh[i];
                    if (basketItem.awwx != null)
                    {
                        list.Add(basketItem.awwx);
                    }
                }
                if (list.Count > 0)
                {
                    BasketOrder basketOrder = list[0];
                    this.orderManager.zgy(basketOrder, null, false, null);
                    this.UpdateAmountLimits();
                }
            }
        }

        /// <summary>
        /// Each item returned by dd.DataLoader&lt;dx.BasketItem&gt;.rri is not added itself; only
        /// its order is wrapped in a new row through AddBasketOrderToTable. An exception is logged
        /// and keeps the rows added before it.
        /// </summary>
        public void ImportOrders(object sender, EventArgs e)
        {
            try
            {
                foreach (dx.BasketItem basketItem in dd.DataLoader<dx.BasketItem>.rri(new eh.LocalDataSource()))
                {
                    this.AddBasketOrderToTable(basketItem.awwx);
                }
            }
            catch (Exception exception)
            {
                com.TalnoNor.Trading.util.Utils.LogException(exception);
            }
        }

        private void UpdateCellEditors(dh.GridRow row)
        {
            this.UpdateCellEditors(-1, row);
        }

        /// <summary>
        /// Builds the editor descriptor (agm) and the locked flag for one column, or for every
        /// column when indexColumn is negative or past the last column. Each case fills agm's
        /// fields from the order. Columns without a case get no descriptor and are locked by the
        /// shared line after the switch. The three Editable calls after the loop then overwrite the
        /// locks of their own columns, so their switch flags are only provisional. UpdateSideColor
        /// runs at the end, even after an exception.
        /// </summary>
        private void UpdateCellEditors(int indexColumn, dh.GridRow row)
        {
            try
            {
                if (((this.ypj != null) && (row != null)) && (row.reg is dx.BasketItem))
                {
                    BasketOrder order = ((dx.BasketItem) row.reg).awwx;
                    if (order != null)
                    {
                        Account account = null;
                        int startColumn = 0;
                        int endColumn = this.ypj.tableColumns.Count - 1;
                        // Example: indexColumn 13 rebuilds only column 13, while -1 or any value
                        // not below the column count rebuilds columns 0 to Count-1.
                        if ((indexColumn >= 0) && (indexColumn < this.ypj.tableColumns.Count))
                        {
                            startColumn = indexColumn;
                            endColumn = indexColumn;
                        }
                        // range is shared across cases and not reset between columns; each case
                        // that uses it assigns it first.
                        string[] range = null;
                        for (int i = startColumn; i <= endColumn; i++)
                        {
                            dh.GridCellDescriptor agm = null;
                            bool flag = true;
                            switch (i)
                            {
                                case 0:
                                {
                                    agm = new dh.GridCellDescriptor();
                                    agm.rbj = 4;
                                    break;
                                }
                                // Column 1 offers every account from the account-list call as its
                                // ToString() text, and list2_AfterEditItem stores the chosen text
                                // as the account. The cell is locked when
                                // uAUB.EgYB.__nf45d5b25f9fa32077d3e0c08() is true.
                                case 1:
                                {
                                    List<Account> list = AppContext.__ncd62758df94e5f052056185f().FunctionAccess.__n61a2aa76e306952fa1a9b569().__nee69a14e150a9d9f8542b1bb(true, true, false);
                                    range = new string[list.Count];
                                    for (int n = 0; n < list.Count; n++)
                                    {
                                        range[n] = list[n].ToString();
                                    }
                                    agm = new dh.GridCellDescriptor();
                                    agm.rbj = 0x39;
                                    agm.rbv = false;
                                    agm.rbx = false;
                                    agm.auqk = false;
                                    agm.rbl = new List<string>(range);
                                    flag = !uAUB.EgYB.__nf45d5b25f9fa32077d3e0c08();
                                    break;
                                }
                                // Column 2 also refreshes the symbol hint, because its qsk is
                                // where the hint lives.
                                case 2:
                                {
                                    agm = new dh.GridCellDescriptor();
                                    agm.rbj = 0x37;
                                    BasketPanel.UpdateSymbolHint(row.reg as dx.BasketItem);
                                    break;
                                }
                                // Column 3 lists the translated names for 10000 and 10001.
                                // list2_AfterEditItem maps the chosen text back by building the
                                // same translated names.
                                case 3:
                                {
                                    agm = new dh.GridCellDescriptor();
                                    agm.rbj = 0x1b;
                                    range = new string[] { Texts.__nc01d234140e9757b31c598f1("general.trading." + Constants.__n1142e025026fefefc39056b6(10000)), Texts.__nc01d234140e9757b31c598f1("general.trading." + Constants.__n1142e025026fefefc39056b6(10001)) };
                                    agm.rbl = new List<string>(range);
                                    break;
                                }
                                // Column 4 accepts 0 to 1e9, with rbq 2 and rbp 0.01.
                                case 4:
                                {
                                    agm = new dh.GridCellDescriptor();
                                    agm.rbj = 1;
                                    agm.rbo = 1000000000.0M;
                                    agm.rbn = 0.0M;
                                    agm.rbq = 2;
                                    agm.rbp = 0.01M;
                                    break;
                                }
                                // Column 5 lists the translated names of the codes
                                // __n9ee55e00024994eb9372e8b4 allows for the order's account and
                                // instrument; instruments of type __n61e669aff02b9ad702ea77ae get
                                // only 10031. list2_AfterEditItem turns the chosen text back into
                                // a code with the same __na1fb451ebcedcbf7c06cb4d2 call, so both
                                // places must name codes the same way.
                                case 5:
                                {
                                    try
                                    {
                                        agm = new dh.GridCellDescriptor();
                                        agm.rbj = 0x1b;
                                        if (order.__nc990b6ff1c95df9ed628c634() is __na69090d0ad68153963f07a9b.__n61e669aff02b9ad702ea77ae)
                                        {
                                            range = __na69090d0ad68153963f07a9b.__nb20b4ea3d51a4f064419cd18.__n302b9dade608f06241e22c65(new int[] { 10031 });
                                        }
                                        else
                                        {
                                            if ((order != null) && ((order.__nc990b6ff1c95df9ed628c634() != null) && (((__na69090d0ad68153963f07a9b.__nf05088e899adc5112ffc21fc) order.__nc990b6ff1c95df9ed628c634()).DataCache != null)))
                                            {
                                                ((__na69090d0ad68153963f07a9b.__nf05088e899adc5112ffc21fc) order.__nc990b6ff1c95df9ed628c634()).DataCache.__n850422f16204c4368cb8a56d().jAMB(order.__nc990b6ff1c95df9ed628c634().RouteName);
                                            }
                                            List<int> list2 = __nf920d086f3f0288a0e5a62be.__n66857d6d9dbab284c4139bb4.__n9ee55e00024994eb9372e8b4(order.__n060a653c5ab7fc48ec5a0c6b(), order.__nc990b6ff1c95df9ed628c634(), false, true, __na69090d0ad68153963f07a9b.__nea68d9fe0872fa49dd36cc87.__n97a93a89229757302907fb24);
                                            List<string> list3 = new List<string>();
                                            for (int num7 = 0; num7 < list2.Count; num7++)
                                            {
                                                list3.Add(__na69090d0ad68153963f07a9b.__nb20b4ea3d51a4f064419cd18.__na1fb451ebcedcbf7c06cb4d2(list2[num7], (string) null));
                                            }
                                            range = list3.ToArray();
                                            __na69090d0ad68153963f07a9b.__nb20b4ea3d51a4f064419cd18.__na1fb451ebcedcbf7c06cb4d2(order.__nee4e1779e75b31da722be358(), (string) null);
                                            if (range != null)
                                            {
                                                agm.rbl = new List<string>(range);
                                            }
                                            else
                                            {
                                                agm.rbl = new List<string>();
                                            }
                                        }
                                    }
                                    catch (Exception exception)
                                    {
                                        com.TalnoNor.Trading.util.Utils.LogException(exception);
                                    }
                                    break;
                                }
                                // Column 6 takes decimals and step from
                                // Utils.__n5cd51abbe4d68aff395135a4, called with true when the
                                // code is 10034. rbr gets ComboHelper.gcl except for 10034.
                                // Without an instrument, or for code 10070, fixed fallback values
                                // are used. The lock rule below matches UpdateLinkedEditable,
                                // which runs after the loop and has the final say.
                                case 6:
                                {
                                    agm = new dh.GridCellDescriptor();
                                    agm.rbj = 1;
                                    agm.rbo = 1000000000.0M;
                                    agm.rbn = 0.0M;
                                    if ((order.__nc990b6ff1c95df9ed628c634() != null) && (order.__nee4e1779e75b31da722be358() != 10070))
                                    {
                                        int decimals;
                                        decimal step;
                                        com.TalnoNor.Trading.util.Utils.__n5cd51abbe4d68aff395135a4(order.__nc990b6ff1c95df9ed628c634(), out decimals, out step, order.__nee4e1779e75b31da722be358() == 10034, order.__n1b376f6c257ac2be69cefb09(), order.__nc990b6ff1c95df9ed628c634().ExpDate.Month, order.__nc990b6ff1c95df9ed628c634().ExpDate.Year, order.__nc990b6ff1c95df9ed628c634().ExpDate.Day, (double) order.__n8e39c7e42fc07030b37ee50a(), order.__n5f4e2e07395da265804ba57a(), null);
                                        agm.rbq = decimals;
                                        agm.rbp = step;
                                        agm.rbr = (order.__nee4e1779e75b31da722be358() != 10034) ? aq.ComboHelper.gcl(order.__nc990b6ff1c95df9ed628c634(), agm.rbo) : null;
                                    }
                                    else
                                    {
                                        agm.rbq = __na69090d0ad68153963f07a9b.__nd47ffafe7827ab5a175f73c7.__n0923cda3ac5a907beb14ff7c;
                                        agm.rbp = 0.0000001M;
                                        agm.rbr = null;
                                    }
                                    flag = true;
                                    if (order != null)
                                    {
                                        if (order.__nee4e1779e75b31da722be358() == 10031)
                                        {
                                            flag = false;
                                        }
                                        else if ((order.__nee4e1779e75b31da722be358() == 10030) || (order.__nee4e1779e75b31da722be358() == 10073))
                                        {
                                            flag = order.__n6b375ec7bf77fb6eb12db92b() == order.__nd4815de7ff59aab485383a4b[0];
                                        }
                                        else if ((order.__nee4e1779e75b31da722be358() == 10033) || (order.__nee4e1779e75b31da722be358() == 10076) || (order.__nee4e1779e75b31da722be358() == 10060))
                                        {
                                            flag = true;
                                        }
                                    }
                                    break;
                                }
                                // Column 10 takes its bounds from the same limit calls ApplyAmount
                                // clamps with, its decimals from
                                // OrderRules.__ndea4705c8f66a55741e4def7 and its step from
                                // __n50626ca9549b2e22ffd144b3. When __n80e98d44e5619961c9de6fe3()
                                // is false, bounds and step are multiplied by LotSize, and
                                // list2_AfterEditItem divides typed values by LotSize under the
                                // same setting. Example: LotSize 100, limits 0.01 and 50, and step
                                // 0.01 give an editor from 1 to 5000 in steps of 1, and a typed
                                // 300 is stored as 3.
                                case 10:
                                {
                                    agm = new dh.GridCellDescriptor();
                                    agm.rbj = 1;
                                    agm.rbo = 1000000000.0M;
                                    agm.rbn = 0M;
                                    if (order.__nc990b6ff1c95df9ed628c634() != null)
                                    {
                                        agm.rbq = OrderRules.__ndea4705c8f66a55741e4def7(order.__nc990b6ff1c95df9ed628c634(), AppContext.__ncd62758df94e5f052056185f().__n309185ca18f90c522b701b25().__n80e98d44e5619961c9de6fe3(), order.__n1d66f1f45cbdbcadc927bfd4);
                                        agm.rbp = (decimal) OrderRules.__n50626ca9549b2e22ffd144b3(order.__nc990b6ff1c95df9ed628c634());
                                        Account account2 = AppContext.__ncd62758df94e5f052056185f().FunctionAccess.__n61a2aa76e306952fa1a9b569().__n32fd6bf937f78e697b9e62fa(order.__nce2cb26a3464ccc708e0e063());
                                        decimal num9 = (decimal) OrderRules.__nd91cc60c26b5d2b2a26c6592(order.__nc990b6ff1c95df9ed628c634(), account2, order.__n1d66f1f45cbdbcadc927bfd4);
                                        decimal maximum = (decimal) OrderRules.__n4349062287033b9ce988ce4d(order.__nc990b6ff1c95df9ed628c634(), account2, order.__n1d66f1f45cbdbcadc927bfd4);
                                        if (!AppContext.__ncd62758df94e5f052056185f().__n309185ca18f90c522b701b25().__n80e98d44e5619961c9de6fe3())
                                        {
                                            num9 *= (decimal) order.__nc990b6ff1c95df9ed628c634().LotSize;
                                            maximum *= (decimal) order.__nc990b6ff1c95df9ed628c634().LotSize;
                                            agm.rbp *= (decimal) order.__nc990b6ff1c95df9ed628c634().LotSize;
                                        }
                                        agm.rbn = num9;
                                        agm.rbo = maximum;
                                    }
                                    break;
                                }
                                // Column 11 lists the translated names of the values
                                // dx.BasketItem.anec returns for the order. If the order's current
                                // __n370f81d906116034e1c52678() value is not among them, building
                                // this editor sets it to the first one, so this call can change
                                // the order. An empty list changes nothing.
                                case 11:
                                {
                                    agm = new dh.GridCellDescriptor();
                                    agm.rbj = 0x1b;
                                    if (order != null)
                                    {
                                        List<int> list4 = dx.BasketItem.anec(order);
                                        bool flag2 = false;
                                        int num10 = order.__n370f81d906116034e1c52678();
                                        string[] textArray2 = new string[list4.Count];
                                        for (int num11 = 0; num11 < list4.Count; num11++)
                                        {
                                            textArray2[num11] = Texts.__nc01d234140e9757b31c598f1("property." + Constants.__nd9ee4328b9700a9c7ca0a1f4(list4[num11]));
                                            if (num10 == list4[num11])
                                            {
                                                flag2 = true;
                                            }
                                        }
                                        range = textArray2;
                                        agm.rbl = new List<string>(range);
                                        if (!flag2 && (list4.Count > 0))
                                        {
                                            order.__n8fbed052f73253c85f4f2ba0(list4[0]);
                                        }
                                    }
                                    else
                                    {
                                        agm.rbl = new List<string>();
                                    }
                                    break;
                                }
                                // Column 13 is the place button. The order's account, instrument,
                                // code, product type and __n370f81d906116034e1c52678() value go
                                // into an AccountsRequest. The check's __n2058dfb7dedbf976bea0190f
                                // result both unlocks the button and is stored in the order's
                                // __n429ebb9f3cee801f5b462f15, which SubmitAllBaskets and
                                // RecalculateTotal read. An unknown account gives false.
                                case 13:
                                {
                                    agm = new dh.GridCellDescriptor();
                                    agm.rbj = 0xae;
                                    agm.rcc = AppContext2.__n1726a305706235c2965a0b20().__n127a2d25a9afd65c9755b69b.GetBitmap("common_icons.16x16_icon_place_default.png", __nf920d086f3f0288a0e5a62be.__n1b72e624a3fe6df329e9ab0e.__n7b3c2a9de67e99f4e7f87ef0);
                                    agm.rcd = AppContext2.__n1726a305706235c2965a0b20().__n127a2d25a9afd65c9755b69b.GetBitmap("common_icons.16x16_icon_place_hover.png", __nf920d086f3f0288a0e5a62be.__n1b72e624a3fe6df329e9ab0e.__n7b3c2a9de67e99f4e7f87ef0);
                                    bool flag3 = false;
                                    account = this.yup.FunctionAccess.__n61a2aa76e306952fa1a9b569().__n32fd6bf937f78e697b9e62fa(order.__nce2cb26a3464ccc708e0e063());
                                    if (account != null)
                                    {
                                        __nf920d086f3f0288a0e5a62be.AccountsRequest arg = new __nf920d086f3f0288a0e5a62be.AccountsRequest(new List<Account> { account }, order.__nc990b6ff1c95df9ed628c634(), order.__nee4e1779e75b31da722be358(), order.__n1d66f1f45cbdbcadc927bfd4);
                                        arg.__n8a86f4d5be2fa4647ddcb5ae(order.__n370f81d906116034e1c52678());
                                        flag3 = __nf920d086f3f0288a0e5a62be.__n66857d6d9dbab284c4139bb4.__n717f5319c999448efa7f6b46(arg).__n2058dfb7dedbf976bea0190f;
                                    }
                                    order.__n429ebb9f3cee801f5b462f15 = flag3;
                                    flag = flag3;
                                    break;
                                }
                                // Columns 14 and 15 take decimals and step from the Utils call
                                // with true, or use 5 decimals and 0.0001 when there is no
                                // instrument.
                                case 14:
                                case 15:
                                {
                                    agm = new dh.GridCellDescriptor();
                                    agm.rbj = 1;
                                    agm.rbn = 0.0M;
                                    agm.rbo = 1000000000.0M;
                                    if (order.__nc990b6ff1c95df9ed628c634() != null)
                                    {
                                        int decimals;
                                        decimal step;
                                        com.TalnoNor.Trading.util.Utils.__n5cd51abbe4d68aff395135a4(order.__nc990b6ff1c95df9ed628c634(), out decimals, out step, true, order.__n1b376f6c257ac2be69cefb09(), order.__nc990b6ff1c95df9ed628c634().ExpDate.Month, order.__nc990b6ff1c95df9ed628c634().ExpDate.Year, order.__nc990b6ff1c95df9ed628c634().ExpDate.Day, (double) order.__n8e39c7e42fc07030b37ee50a(), order.__n5f4e2e07395da265804ba57a(), null);
                                        agm.rbq = decimals;
                                        agm.rbp = step;
                                    }
                                    else
                                    {
                                        agm.rbq = 5;
                                        agm.rbp = 0.0001M;
                                    }
                                    break;
                                }
                                // Column 16 follows the order's __n19aa1ce2a939bad5b222b6cf(), and
                                // UpdateTrailingEditable then decides its final lock.
                                case 0x10:
                                {
                                    agm = new dh.GridCellDescriptor();
                                    agm.rbj = 4;
                                    flag = order.__n19aa1ce2a939bad5b222b6cf();
                                    break;
                                }
                                // Column 17 uses the same decimals, step and rbr rules as column
                                // 6, with 5 decimals and 0.0001 when there is no instrument.
                                case 0x11:
                                {
                                    agm = new dh.GridCellDescriptor();
                                    agm.rbj = 1;
                                    agm.rbn = 0.0M;
                                    agm.rbo = 1000000000.0M;
                                    if (order.__nc990b6ff1c95df9ed628c634() != null)
                                    {
                                        int decimals;
                                        decimal step;
                                        com.TalnoNor.Trading.util.Utils.__n5cd51abbe4d68aff395135a4(order.__nc990b6ff1c95df9ed628c634(), out decimals, out step, order.__nee4e1779e75b31da722be358() == 10034, order.__n1b376f6c257ac2be69cefb09(), order.__nc990b6ff1c95df9ed628c634().ExpDate.Month, order.__nc990b6ff1c95df9ed628c634().ExpDate.Year, order.__nc990b6ff1c95df9ed628c634().ExpDate.Day, (double) order.__n8e39c7e42fc07030b37ee50a(), order.__n5f4e2e07395da265804ba57a(), null);
                                        agm.rbq = decimals;
                                        agm.rbp = step;
                                        agm.rbr = (order.__nee4e1779e75b31da722be358() != 10034) ? aq.ComboHelper.gcl(order.__nc990b6ff1c95df9ed628c634(), agm.rbo) : null;
                                    }
                                    else
                                    {
                                        agm.rbq = 5;
                                        agm.rbp = 0.0001M;
                                        agm.rbr = null;
                                    }
                                    break;
                                }
                                // Column 18 depends on the OffsetModeView setting. In Price mode
                                // it steps by the instrument step and starts at one step;
                                // otherwise it is rbj 0 with whole steps from 0. UpdateSettings
                                // rebuilds it when settings change.
                                case 0x12:
                                {
                                    agm = new dh.GridCellDescriptor();
                                    if (com.TalnoNor.Trading.util.Utils.__n1e9ce03797eeb0744132558c == com.TalnoNor.Trading.util.OffsetModeView.Price)
                                    {
                                        agm.rbj = 1;
                                        int decimals;
                                        decimal step;
                                        com.TalnoNor.Trading.util.Utils.__n5cd51abbe4d68aff395135a4(order.__nc990b6ff1c95df9ed628c634(), out decimals, out step, true, -1d, -1, -1, -1, -1d, -1, null);
                                        agm.rbp = step;
                                        agm.rbn = step;
                                        agm.rbo = 9999999M;
                                        agm.rbq = decimals;
                                    }
                                    else
                                    {
                                        agm.rbj = 0;
                                        agm.rbp = decimal.One;
                                        agm.rbn = 0M;
                                        agm.rbo = 9999999M;
                                    }
                                    break;
                                }
                                // Columns 19, 20 and 21 always get a single empty entry and stay
                                // locked, though list2_AfterEditItem still handles edits for them.
                                case 0x13:
                                {
                                    agm = new dh.GridCellDescriptor();
                                    agm.rbj = 0x1b;
                                    range = new string[] { "" };
                                    flag = false;
                                    agm.rbl = new List<string>(range);
                                    break;
                                }
                                case 20:
                                {
                                    agm = new dh.GridCellDescriptor();
                                    agm.rbj = 0x1b;
                                    range = new string[] { "" };
                                    flag = false;
                                    agm.rbl = new List<string>(range);
                                    break;
                                }
                                case 0x15:
                                {
                                    agm = new dh.GridCellDescriptor();
                                    agm.rbj = 0x1b;
                                    range = new string[] { "" };
                                    flag = false;
                                    agm.rbl = new List<string>(range);
                                    break;
                                }
                                // Column 22 lists the translated names of the
                                // __nd4815de7ff59aab485383a4b entries whose 'property.' key gives
                                // false from Texts.__ncde9318d4ebfee1753fc77cf. Other entries are
                                // left out, so the list can be shorter than the array.
                                // list2_AfterEditItem rebuilds the same filtered list to map the
                                // choice back.
                                case 0x16:
                                {
                                    agm = new dh.GridCellDescriptor();
                                    agm.rbj = 0x1b;
                                    if (order.__nc990b6ff1c95df9ed628c634() != null)
                                    {
                                        List<string> list5 = new List<string>();
                                        for (int num12 = 0; num12 < order.__nd4815de7ff59aab485383a4b.Length; num12++)
                                        {
                                            string key = "property." + order.__nd4815de7ff59aab485383a4b[num12];
                                            if (!Texts.__ncde9318d4ebfee1753fc77cf(key))
                                            {
                                                list5.Add(Texts.__nc01d234140e9757b31c598f1(key));
                                            }
                                        }
                                        range = list5.ToArray();
                                        // The same five codes lock column 22 here, in
                                        // UpdateLinkedEditable and in column 23 below: 10031,
                                        // 10033, 10076, 10060 and 10034.
                                        if ((order.__nee4e1779e75b31da722be358() == 10031) || (order.__nee4e1779e75b31da722be358() == 10033) || (order.__nee4e1779e75b31da722be358() == 10076) || (order.__nee4e1779e75b31da722be358() == 10060) || (order.__nee4e1779e75b31da722be358() == 10034))
                                        {
                                            flag = false;
                                        }
                                    }
                                    else
                                    {
                                        // Without an instrument, the list is one empty entry and
                                        // the cell is locked.
                                        range = new string[] { string.Empty };
                                        flag = false;
                                    }
                                    agm.rbl = new List<string>(range);
                                    break;
                                }
                                // For the five codes above, column 23 breaks out before agm is
                                // created, so the shared line locks it with no descriptor.
                                // Otherwise it accepts negative values, from -1e9 to 1e9.
                                case 0x17:
                                {
                                    if ((order.__nee4e1779e75b31da722be358() == 10031) || (order.__nee4e1779e75b31da722be358() == 10033) || (order.__nee4e1779e75b31da722be358() == 10076) || (order.__nee4e1779e75b31da722be358() == 10060) || (order.__nee4e1779e75b31da722be358() == 10034))
                                    {
                                        flag = false;
                                        break;
                                    }
                                    int decimals;
                                    decimal step;
                                    com.TalnoNor.Trading.util.Utils.__n5cd51abbe4d68aff395135a4(order.__nc990b6ff1c95df9ed628c634(), out decimals, out step, true, -1d, -1, -1, -1, -1d, -1, null);
                                    agm = new dh.GridCellDescriptor();
                                    agm.rbj = 1;
                                    agm.rbn = -1000000000.0M;
                                    agm.rbo = 1000000000.0M;
                                    agm.rbp = step;
                                    agm.rbq = decimals;
                                    break;
                                }
                                // Column 24 is a locked combo with no entries.
                                case 0x18:
                                {
                                    agm = new dh.GridCellDescriptor();
                                    agm.rbj = 0x1b;
                                    flag = false;
                                    break;
                                }
                                // Column 25, the remove button, is always unlocked; ThemeChanged
                                // replaces its icons.
                                case 0x19:
                                {
                                    agm = new dh.GridCellDescriptor();
                                    agm.rbj = 0xae;
                                    agm.rcc = AppContext2.__n1726a305706235c2965a0b20().__n127a2d25a9afd65c9755b69b.GetBitmap("common_icons.16x16_icon_remove_default.png", false);
                                    agm.rcd = AppContext2.__n1726a305706235c2965a0b20().__n127a2d25a9afd65c9755b69b.GetBitmap("common_icons.16x16_icon_remove_hover.png", false);
                                    flag = true;
                                    break;
                                }
                                // Column 29's range runs from a tenth of
                                // __n4dd7c95aa9ceebb6eab75884(), rounded up to a multiple of the
                                // step, to the full value. Example: value 50 and step 1 give 5 to
                                // 50, and value 3 and step 1 give 1 to 3. When
                                // __n80e98d44e5619961c9de6fe3() is false, all three values are
                                // scaled by LotSize. A column 10 edit rewrites these bounds
                                // directly.
                                case 0x1d:
                                {
                                    agm = new dh.GridCellDescriptor();
                                    agm.rbj = 1;
                                    agm.rbo = 1000000000.0M;
                                    agm.rbn = 0M;
                                    if (order.__nc990b6ff1c95df9ed628c634() != null)
                                    {
                                        agm.rbq = OrderRules.__ndea4705c8f66a55741e4def7(order.__nc990b6ff1c95df9ed628c634(), AppContext.__ncd62758df94e5f052056185f().__n309185ca18f90c522b701b25().__n80e98d44e5619961c9de6fe3(), order.__n1d66f1f45cbdbcadc927bfd4);
                                        agm.rbp = (decimal) OrderRules.__n50626ca9549b2e22ffd144b3(order.__nc990b6ff1c95df9ed628c634());
                                        decimal num13 = Math.Ceiling((decimal) order.__n4dd7c95aa9ceebb6eab75884() * 0.1M / agm.rbp) * agm.rbp;
                                        decimal d = (decimal) order.__n4dd7c95aa9ceebb6eab75884();
                                        if (!AppContext.__ncd62758df94e5f052056185f().__n309185ca18f90c522b701b25().__n80e98d44e5619961c9de6fe3())
                                        {
                                            num13 *= (decimal) order.__nc990b6ff1c95df9ed628c634().LotSize;
                                            d *= (decimal) order.__nc990b6ff1c95df9ed628c634().LotSize;
                                            agm.rbp *= (decimal) order.__nc990b6ff1c95df9ed628c634().LotSize;
                                        }
                                        agm.rbn = num13;
                                        agm.rbo = d;
                                    }
                                    break;
                                }
                                // Columns 30, 31 and 38 start unlocked only when
                                // Utils.__nfadb1f71c9f78ee457c5964c() is false, while columns 32,
                                // 33 and 39 need it to be true. RecalculateTotal rebuilds this
                                // group when the flag flips, and UpdateSlTpEditable sets the final
                                // lock afterwards.
                                case 30:
                                case 0x26:
                                {
                                    agm = new dh.GridCellDescriptor();
                                    agm.rbj = 1;
                                    agm.rbn = 0.0M;
                                    agm.rbo = 1000000000.0M;
                                    if (order.__nc990b6ff1c95df9ed628c634() != null)
                                    {
                                        int decimals;
                                        decimal step;
                                        com.TalnoNor.Trading.util.Utils.__n5cd51abbe4d68aff395135a4(order.__nc990b6ff1c95df9ed628c634(), out decimals, out step, false, order.__n1b376f6c257ac2be69cefb09(), order.__nc990b6ff1c95df9ed628c634().ExpDate.Month, order.__nc990b6ff1c95df9ed628c634().ExpDate.Year, order.__nc990b6ff1c95df9ed628c634().ExpDate.Day, (double) order.__n8e39c7e42fc07030b37ee50a(), order.__n5f4e2e07395da265804ba57a(), null);
                                        agm.rbq = decimals;
                                        agm.rbp = step;
                                    }
                                    else
                                    {
                                        agm.rbq = 5;
                                        agm.rbp = 0.0001M;
                                    }
                                    flag = !com.TalnoNor.Trading.util.Utils.__nfadb1f71c9f78ee457c5964c();
                                    break;
                                }
                                // Column 31 uses the same decimals, step and unlock rule as column
                                // 30.
                                case 0x1f:
                                {
                                    agm = new dh.GridCellDescriptor();
                                    agm.rbj = 1;
                                    agm.rbn = 0.0M;
                                    agm.rbo = 1000000000.0M;
                                    if (order.__nc990b6ff1c95df9ed628c634() != null)
                                    {
                                        int decimals;
                                        decimal step;
                                        com.TalnoNor.Trading.util.Utils.__n5cd51abbe4d68aff395135a4(order.__nc990b6ff1c95df9ed628c634(), out decimals, out step, false, order.__n1b376f6c257ac2be69cefb09(), order.__nc990b6ff1c95df9ed628c634().ExpDate.Month, order.__nc990b6ff1c95df9ed628c634().ExpDate.Year, order.__nc990b6ff1c95df9ed628c634().ExpDate.Day, (double) order.__n8e39c7e42fc07030b37ee50a(), order.__n5f4e2e07395da265804ba57a(), null);
                                        agm.rbq = decimals;
                                        agm.rbp = step;
                                    }
                                    else
                                    {
                                        agm.rbq = 5;
                                        agm.rbp = 0.0001M;
                                    }
                                    flag = !com.TalnoNor.Trading.util.Utils.__nfadb1f71c9f78ee457c5964c();
                                    break;
                                }
                                // Columns 32 and 39 get their stepping from the Utils call with -1
                                // for the order-specific arguments. Only column 39 has no lower
                                // bound (decimal.MinValue), so it accepts negative numbers, while
                                // column 32 starts at zero.
                                case 0x20:
                                case 0x27:
                                {
                                    agm = new dh.GridCellDescriptor();
                                    agm.rbj = 1;
                                    int decimals;
                                    decimal step;
                                    com.TalnoNor.Trading.util.Utils.__n5cd51abbe4d68aff395135a4(order.__nc990b6ff1c95df9ed628c634(), out decimals, out step, true, -1d, -1, -1, -1, -1d, -1, null);
                                    agm.rbp = step;
                                    agm.rbn = (i == 0x27) ? decimal.MinValue : decimal.Zero;
                                    agm.rbo = 9999999M;
                                    agm.rbq = decimals;
                                    flag = com.TalnoNor.Trading.util.Utils.__nfadb1f71c9f78ee457c5964c();
                                    break;
                                }
                                // Column 33 matches column 32: zero to 9999999, unlocked only when
                                // the flag is true.
                                case 0x21:
                                {
                                    agm = new dh.GridCellDescriptor();
                                    agm.rbj = 1;
                                    int decimals;
                                    decimal step;
                                    com.TalnoNor.Trading.util.Utils.__n5cd51abbe4d68aff395135a4(order.__nc990b6ff1c95df9ed628c634(), out decimals, out step, true, -1d, -1, -1, -1, -1d, -1, null);
                                    agm.rbp = step;
                                    agm.rbn = 0M;
                                    agm.rbo = 9999999M;
                                    agm.rbq = decimals;
                                    flag = com.TalnoNor.Trading.util.Utils.__nfadb1f71c9f78ee457c5964c();
                                    break;
                                }
                                // Column 34 lists the order's product types as ComboItems labelled
                                // by __na81423f7476a09f18f6dcd3d, and list2_AfterEditItem casts
                                // the chosen value back to ProductType. Its descriptor is stored
                                // here and again by the shared line after the switch.
                                case 0x22:
                                {
                                    agm = new dh.GridCellDescriptor();
                                    agm.rbj = 0x1b;
                                    agm.rbm = new List<object>();
                                    foreach (ProductType type in order.__n7945a223ce8cdcdb0324fd92())
                                    {
                                        agm.rbm.Add(new com.TalnoNor.Trading.util.Utils.ComboItem(__na69090d0ad68153963f07a9b.__nd47ffafe7827ab5a175f73c7.__na81423f7476a09f18f6dcd3d(order.__nc990b6ff1c95df9ed628c634(), type), type));
                                    }
                                    row.rdz[0x22, true].qsj = agm;
                                    row.rdz[0x22, true].aupb = false;
                                    break;
                                }
                                // Column 40 lists the leverages from RiskPlan.GetLeverages,
                                // formatted with the LeverageListControl text. With no leverages,
                                // agm stays null and the shared line locks the cell.
                                case 40:
                                {
                                    List<short> leverages = RiskPlan.GetLeverages(order.__n060a653c5ab7fc48ec5a0c6b(), order.__nc990b6ff1c95df9ed628c634(), order.__n1d66f1f45cbdbcadc927bfd4, true);
                                    if (leverages.Any<short>())
                                    {
                                        agm = new dh.GridCellDescriptor();
                                        agm.rbj = 0x1b;
                                        agm.rbm = new List<object>();
                                        foreach (short num20 in leverages)
                                        {
                                            agm.rbm.Add(new com.TalnoNor.Trading.util.Utils.ComboItem(string.Format(Texts.__nc01d234140e9757b31c598f1("controls.LeverageListControl.LeverageFormat"), num20), num20));
                                        }
                                        row.rdz[0x28, true].qsj = agm;
                                        row.rdz[0x28, true].aupb = false;
                                    }
                                    break;
                                }
                            }
                            // Shared step: a cell is locked when its case set flag to false or
                            // built no descriptor, and the new descriptor, possibly null, replaces
                            // the cell's old one.
                            row.rdz[i, true].aupb = !flag || (agm == null);
                            row.rdz[i, true].qsj = agm;
                        }
                        // These run after every rebuild, including single-column ones, and may
                        // overwrite the locks of columns 6, 16, 17, 22, 23, 30 to 33, 38 and 39.
                        this.UpdateLinkedEditable((dx.BasketItem) row.reg);
                        this.UpdateSlTpEditable((dx.BasketItem) row.reg);
                        this.UpdateTrailingEditable((dx.BasketItem) row.reg, false);
                    }
                }
            }
            catch (Exception exception)
            {
                com.TalnoNor.Trading.util.Utils.LogException(exception);
            }
            this.UpdateSideColor(row);
        }

        /// <summary>
        /// Colours column 3's text by __n4dcbe88f407d6d7feec6c182(): 10000 gets the theme's up
        /// colour, 10001 and 10002 get the down colour, and any other value gets no colour. Colours
        /// are read from the current theme on each call, so ThemeChanged re-runs this for each row.
        /// </summary>
        private void UpdateSideColor(dh.GridRow row)
        {
            if ((row != null) && (row.reg is dx.BasketItem))
            {
                int num = (row.reg as dx.BasketItem).awwx.__n4dcbe88f407d6d7feec6c182();
                if (num != 10000)
                {
                    if ((num != 10001) && (num != 10002))
                    {
                        row.rdz[3, true].aupd = System.Drawing.Color.Empty;
                    }
                    else
                    {
                        row.rdz[3, true].aupd = AppContext2.__n1726a305706235c2965a0b20().__n127a2d25a9afd65c9755b69b.Colors.TableValueDownForeColor;
                    }
                }
                else
                {
                    row.rdz[3, true].aupd = AppContext2.__n1726a305706235c2965a0b20().__n127a2d25a9afd65c9755b69b.Colors.TableValueUpForeColor;
                }
            }
        }

        /// <summary>
        /// Locks or unlocks one cell of the item's row by writing aupb as the inverse of
        /// isEditable. Indexes at or past the row's aulz count are ignored, and items without a row
        /// do nothing. Every call for an item with a row also refreshes column 3's colour.
        /// </summary>
        protected void SetCellEditable(GridItem item, int index, bool isEditable)
        {
            try
            {
                dx.BasketItem basketItem = item as dx.BasketItem;
                if (((this.ypj != null) && (basketItem != null)) && (basketItem.anck != null))
                {
                    dh.GridRow anck = basketItem.anck;
                    if ((anck != null) && (anck.rdz.aulz > index))
                    {
                        anck.rdz[index, true].aupb = !isEditable;
                    }
                    this.UpdateSideColor(anck);
                }
            }
            catch (Exception exception)
            {
                com.TalnoNor.Trading.util.Utils.LogException(exception);
            }
        }

        /// <summary>
        /// Disposes the items of all rows after first collecting them into a list. Unlike
        /// RemoveAllRows, it removes no rows from the grid.
        /// </summary>
        public virtual void removeAllSymbols()
        {
            ArrayList list = new ArrayList();
            if (this.ypj != null)
            {
                foreach (dh.GridRow row in this.ypj.aumh)
                {
                    if (row.reg is dx.BasketItem)
                    {
                        list.Add(row.reg);
                    }
                }
                foreach (object obj2 in list)
                {
                    ((dx.BasketItem) obj2).Dispose();
                }
            }
        }

        /// <summary>
        /// Returns the instrument of the first selected item's order, or null when nothing is
        /// selected or anything fails.
        /// </summary>
        public override Instrument getInstrument()
        {
            try
            {
                if (this.ypj.aunh.Count > 0)
                {
                    return ((dx.BasketItem) this.ypj.aunh[0]).awwx.__nc990b6ff1c95df9ed628c634();
                }
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Sets the locks of columns 30 to 33, 38 and 39. Two permissions combine the account's
        /// FUNCTION_SLTP right with two Utils checks on the item's current instrument: flag for
        /// columns 30, 32 and 38, and flag2 for columns 31 and 33. A cell whose qsk holds text from
        /// SetCellError stays unlocked so the user can correct it. Columns 38 and 39 ignore that
        /// text and also need Utils.__n84949274737d59ffb50b0e75. With no account or no cache, both
        /// permissions stay false.
        /// </summary>
        private void UpdateSlTpEditable(dx.BasketItem item)
        {
            try
            {
                if (((this.ypj != null) && (item != null)) && (item.awwx != null))
                {
                    bool flag = false;
                    bool flag2 = false;
                    bool flag3 = item.anck.rdz[30, true].qsk != null;
                    bool flag4 = item.anck.rdz[0x1f, true].qsk != null;
                    bool flag5 = item.anck.rdz[0x20, true].qsk != null;
                    bool flag6 = item.anck.rdz[0x21, true].qsk != null;
                    Account account = this.yup.FunctionAccess.__n61a2aa76e306952fa1a9b569().__n32fd6bf937f78e697b9e62fa(item.awwx.__nce2cb26a3464ccc708e0e063());
                    if ((((account != null) && (((DataCacheBusinessObject) account).DataCache != null)) && (((DataCacheBusinessObject) account).DataCache.__nc9c88cbf811d2d0d4c4c0d31() != null)))
                    {
                        bool flag7 = ((DataCacheBusinessObject) account).DataCache.__nc9c88cbf811d2d0d4c4c0d31().IsAllowed("FUNCTION_SLTP", account);
                        flag = com.TalnoNor.Trading.util.Utils.__nd532f32ec2446c730c431d47(item.GetCurrentInstrument(), account) & flag7;
                        flag2 = com.TalnoNor.Trading.util.Utils.__n6b93a15f73324322439ae0bd(item.GetCurrentInstrument(), account) & flag7;
                    }
                    this.SetCellEditable(item, 30, flag | flag3);
                    this.SetCellEditable(item, 0x26, flag && com.TalnoNor.Trading.util.Utils.__n84949274737d59ffb50b0e75);
                    this.SetCellEditable(item, 0x1f, flag2 | flag4);
                    this.SetCellEditable(item, 0x20, flag | flag5);
                    this.SetCellEditable(item, 0x27, flag && com.TalnoNor.Trading.util.Utils.__n84949274737d59ffb50b0e75);
                    this.SetCellEditable(item, 0x21, flag2 | flag6);
                }
            }
            catch (Exception exception)
            {
                com.TalnoNor.Trading.util.Utils.LogException(exception);
            }
        }

        /// <summary>
        /// Sets column 16's lock and returns the permission used. Nothing happens, and false is
        /// returned, unless the DCache check __nec4919fa1cbbfe64aab4c3fd() passes. Two permissions
        /// are computed: flag, meaning the route allows both 10034 and 10073, and flag2, the
        /// FUNCTION_TRAILING_STOP right of the order's account or, without one, the app-wide check.
        /// isForOrderType picks which one counts; every call in this panel passes false, so flag2
        /// decides.
        /// </summary>
        private bool UpdateTrailingEditable(dx.BasketItem item, bool isForOrderType)
        {
            try
            {
                if (((AppContext.__ncd62758df94e5f052056185f().FunctionAccess != null) && (AppContext.__ncd62758df94e5f052056185f().FunctionAccess.DCache != null)) && AppContext.__ncd62758df94e5f052056185f().FunctionAccess.DCache.__nec4919fa1cbbfe64aab4c3fd())
                {
                    if ((item == null) || (item.awwx == null))
                    {
                        return false;
                    }
                    bool flag = false;
                    Instrument instrument = ((Resources.IInstrumentCache) AppContext.__ncd62758df94e5f052056185f().FunctionAccess.__n7db9a5a2fd19ce3aaacca810()).GetByDescription(item.awwx.__n24e8cf2df53176100dc813fc());
                    if ((instrument != null) && (((__na69090d0ad68153963f07a9b.__nf05088e899adc5112ffc21fc) instrument).DataCache != null))
                    {
                        string routeName = __na69090d0ad68153963f07a9b.__nd47ffafe7827ab5a175f73c7.__nc510ca86942027571c8110a3(item.awwx.__n24e8cf2df53176100dc813fc().RouteName);
                        Route route = ((__na69090d0ad68153963f07a9b.__nf05088e899adc5112ffc21fc) instrument).DataCache.__n850422f16204c4368cb8a56d().jAMB(routeName);
                        if (route != null)
                        {
                            flag = route.IsAllowableOrderType(10034) && route.IsAllowableOrderType(10073);
                        }
                    }
                    bool flag2 = false;
                    Account account = AppContext.__ncd62758df94e5f052056185f().FunctionAccess.__n61a2aa76e306952fa1a9b569().__n32fd6bf937f78e697b9e62fa(item.awwx.__nce2cb26a3464ccc708e0e063());
                    if (((account != null) && (((DataCacheBusinessObject) account).DataCache != null)) && (((DataCacheBusinessObject) account).DataCache.__nc9c88cbf811d2d0d4c4c0d31() != null))
                    {
                        flag2 = ((DataCacheBusinessObject) account).DataCache.__nc9c88cbf811d2d0d4c4c0d31().IsAllowed("FUNCTION_TRAILING_STOP", account);
                    }
                    else
                    {
                        flag2 = AppContext.__ncd62758df94e5f052056185f().FunctionAccess.__n7b18f472c684d4f95b580e37("FUNCTION_TRAILING_STOP", (Account) null);
                    }
                    bool flag3 = (isForOrderType & flag) || (!isForOrderType & flag2);
                    // Column 16 opens only when the order has a __nf2d1f00446ca04de93c590ce object
                    // whose __n8d6d10fb5b472efd0179c8f9 is not -1 and the chosen permission holds.
                    bool e = ((item.awwx.__nf2d1f00446ca04de93c590ce != null) && (item.awwx.__nf2d1f00446ca04de93c590ce.__n8d6d10fb5b472efd0179c8f9 != -1)) & flag3;
                    this.SetCellEditable(item, 0x10, e);
                    // When the cell is locked this way, __nb8aa9a19dda20bc2c528561b(false) resets
                    // the value a column 16 edit sets, so the order does not keep a value the user
                    // can no longer change.
                    if (!isForOrderType && !e)
                    {
                        item.awwx.__nb8aa9a19dda20bc2c528561b(false);
                    }
                    return flag3;
                }
            }
            catch (Exception exception)
            {
                com.TalnoNor.Trading.util.Utils.LogException(exception);
            }
            return false;
        }

        /// <summary>
        /// Applies a finished cell edit. The value arrives typed for its column and is written into
        /// the order, then the editors that depend on it are rebuilt. Edits of columns 1 and 2 also
        /// recompute the amount limits, and every edit calls the search control's ahas. The finally
        /// block refreshes the row (rfc) and the grid (qno, qhw), even after an error or an early
        /// return.
        /// </summary>
        protected virtual void list2_AfterEditItem(object sender, GridItem item, int index, object value, int comboIndex)
        {
            dx.BasketItem infor = item as dx.BasketItem;
            if (infor != null)
            {
                try
                {
                    // For option instruments, Utils.__na110a45c5c6b66f1b1bfd807 is called before
                    // any column is handled. It receives the instrument, the order's
                    // __n1b376f6c257ac2be69cefb09(), the expiry month, year and day, and two more
                    // order values.
                    if ((infor.awwx.__nc990b6ff1c95df9ed628c634() != null) && infor.awwx.__nc990b6ff1c95df9ed628c634().isOptionSymbol())
                    {
                        com.TalnoNor.Trading.util.Utils.__na110a45c5c6b66f1b1bfd807(infor.awwx.__nc990b6ff1c95df9ed628c634(), infor.awwx.__n1b376f6c257ac2be69cefb09(), infor.awwx.__nc990b6ff1c95df9ed628c634().ExpDate.Month, infor.awwx.__nc990b6ff1c95df9ed628c634().ExpDate.Year, infor.awwx.__nc990b6ff1c95df9ed628c634().ExpDate.Day, (double) infor.awwx.__n8e39c7e42fc07030b37ee50a(), infor.awwx.__n5f4e2e07395da265804ba57a());
                    }
                    switch (index)
                    {
                        case 0:
                            if (infor != null)
                            {
                                infor.awwx.__n7a5a4dbfea1abf7fc90bbd4e((bool) value);
                            }
                            break;

                        // Column 1 accepts either a List<Account>, joined with GetAccountsNames,
                        // or a string, and null becomes an empty string. A blank account removes
                        // the row. Otherwise the account string is stored. The instrument is then
                        // cleared when that account resolves, the item's awwy description does
                        // not, and the account cache's iAMB() result is not empty. Columns 34 and
                        // 40 and the UpdateSlTpEditable locks depend on the account, so they are
                        // rebuilt.
                        case 1:
                        {
                            if (value == null)
                            {
                                value = "";
                            }
                            List<Account> accounts = value as List<Account>;
                            string str = (accounts != null) ? Account.GetAccountsNames(accounts) : ((string) value);
                            if (str.Trim().Length == 0)
                            {
                                infor.Dispose();
                                this.ypj.qku(infor.ItemId);
                                return;
                            }
                            infor.awwx.__nceaba4a10c96553714755cab(str);
                            try
                            {
                                Account account = this.yup.FunctionAccess.__n61a2aa76e306952fa1a9b569().__n32fd6bf937f78e697b9e62fa(str);
                                if ((account != null) && ((((Resources.IInstrumentCache) AppContext.__ncd62758df94e5f052056185f().FunctionAccess.__n7db9a5a2fd19ce3aaacca810()).GetByDescription(infor.awwy) == null) && (((DataCacheBusinessObject) account).DataCache.__n850422f16204c4368cb8a56d().iAMB().Length != 0)))
                                {
                                    infor.awwx.__na9307e1fcdd3fc205078a8e9((InstrumentDescription) null);
                                }
                                this.UpdateCellEditors(0x22, infor.anck);
                                this.UpdateCellEditors(40, infor.anck);
                                this.UpdateSlTpEditable(infor);
                            }
                            catch
                            {
                            }
                            break;
                        }
                        // Column 2 needs an InstrumentDescription; anything else, including a
                        // cleared cell, removes the row. After the instrument is set, a
                        // __n370f81d906116034e1c52678() value of -1 takes the first value from
                        // dx.BasketItem.anec, and a value with no available choices goes back to
                        // -1. The whole row's editors are then rebuilt, because most of them
                        // depend on the instrument.
                        case 2:
                        {
                            if (value == null)
                            {
                                value = "";
                            }
                            InstrumentDescription description = value as InstrumentDescription;
                            if (description == null)
                            {
                                infor.Dispose();
                                this.ypj.qku(infor.ItemId);
                                return;
                            }
                            infor.awwx.__na9307e1fcdd3fc205078a8e9(description);
                            if (infor.awwx.__n370f81d906116034e1c52678() == -1)
                            {
                                List<int> list = dx.BasketItem.anec(infor.awwx);
                                if (list.Count > 0)
                                {
                                    infor.awwx.__n8fbed052f73253c85f4f2ba0(list[0]);
                                }
                            }
                            else if (dx.BasketItem.anec(infor.awwx).Count == 0)
                            {
                                infor.awwx.__n8fbed052f73253c85f4f2ba0(-1);
                            }
                            this.UpdateCellEditors(infor.anck);
                            this.UpdateLinkedEditable(infor);
                            this.UpdateSlTpEditable(infor);
                            break;
                        }
                        // Column 3 maps the chosen text back to 10000, 10001 or 10002 by comparing
                        // it with the same translated names; text that matches none leaves the
                        // order unchanged.
                        case 3:
                        {
                            List<com.TalnoNor.Trading.util.Utils.ComboItem> list2 = new List<com.TalnoNor.Trading.util.Utils.ComboItem>();
                            list2.Add(new com.TalnoNor.Trading.util.Utils.ComboItem(Texts.__nc01d234140e9757b31c598f1("general.trading." + Constants.__n1142e025026fefefc39056b6(10000)), 10000));
                            list2.Add(new com.TalnoNor.Trading.util.Utils.ComboItem(Texts.__nc01d234140e9757b31c598f1("general.trading." + Constants.__n1142e025026fefefc39056b6(10001)), 10001));
                            list2.Add(new com.TalnoNor.Trading.util.Utils.ComboItem(Texts.__nc01d234140e9757b31c598f1("general.trading." + Constants.__n1142e025026fefefc39056b6(10002)), 10002));
                            if ((value is string) && (value != null))
                            {
                                for (int k = 0; k < list2.Count; k++)
                                {
                                    if (list2[k].ToString() == ((string) value))
                                    {
                                        infor.awwx.__n7002f85bf24270d9c558f8bf((int) list2[k].value);
                                        infor.fireUpdate();
                                    }
                                }
                            }
                            break;
                        }
                        case 4:
                            infor.awwx.__nd3427260ac15967d89b8a01b((double) value);
                            infor.fireUpdate();
                            break;

                        // Column 5 maps the chosen text back to a code using the same list the
                        // editor was built from. It then seeds the order's
                        // __n8338ddce0b5e979b36bc5356 value, which column 6 also sets, for the new
                        // code.
                        case 5:
                        {
                            List<com.TalnoNor.Trading.util.Utils.ComboItem> list3 = new List<com.TalnoNor.Trading.util.Utils.ComboItem>();
                            List<int> list4 = __nf920d086f3f0288a0e5a62be.__n66857d6d9dbab284c4139bb4.__n9ee55e00024994eb9372e8b4(infor.awwx.__n060a653c5ab7fc48ec5a0c6b(), infor.awwx.__nc990b6ff1c95df9ed628c634(), false, true, __na69090d0ad68153963f07a9b.__nea68d9fe0872fa49dd36cc87.__n97a93a89229757302907fb24);
                            for (int l = 0; l < list4.Count; l++)
                            {
                                list3.Add(new com.TalnoNor.Trading.util.Utils.ComboItem(__na69090d0ad68153963f07a9b.__nb20b4ea3d51a4f064419cd18.__na1fb451ebcedcbf7c06cb4d2(list4[l], (string) null), list4[l]));
                            }
                            for (int m = 0; m < list3.Count; m++)
                            {
                                if (list3[m].ToString() == ((string) value))
                                {
                                    infor.awwx.__n2409dbda0b031fc308cffc49((int) list3[m].value);
                                    break;
                                }
                            }
                            // With a quote, 10030 and 10033 take BidSpread when
                            // __n4dcbe88f407d6d7feec6c182() is 10001 and AskSpread otherwise.
                            // 10034 takes 0.1 in Pips mode when AllowUseFractinalTicksForForex is
                            // set, and 1.0 otherwise. Other codes keep the old value. Without an
                            // instrument or a quote, the value becomes 0.
                            if ((infor.awwx.__nc990b6ff1c95df9ed628c634() != null) && (infor.awwx.__nc990b6ff1c95df9ed628c634().LastQuote != null))
                            {
                                if ((infor.awwx.__nee4e1779e75b31da722be358() == 10030) || (infor.awwx.__nee4e1779e75b31da722be358() == 10033))
                                {
                                    infor.awwx.__n8338ddce0b5e979b36bc5356((infor.awwx.__n4dcbe88f407d6d7feec6c182() == 10001) ? infor.awwx.__nc990b6ff1c95df9ed628c634().LastQuote.BidSpread(infor.awwx.__n060a653c5ab7fc48ec5a0c6b(), infor.awwx.__nc990b6ff1c95df9ed628c634(), true) : infor.awwx.__nc990b6ff1c95df9ed628c634().LastQuote.AskSpread(infor.awwx.__n060a653c5ab7fc48ec5a0c6b(), infor.awwx.__nc990b6ff1c95df9ed628c634(), true));
                                }
                                else if (infor.awwx.__nee4e1779e75b31da722be358() == 10034)
                                {
                                    infor.awwx.__n8338ddce0b5e979b36bc5356(((com.TalnoNor.Trading.util.Utils.__n1e9ce03797eeb0744132558c == com.TalnoNor.Trading.util.OffsetModeView.Pips) && infor.awwx.__nc990b6ff1c95df9ed628c634().AllowUseFractinalTicksForForex) ? 0.1 : 1.0);
                                }
                            }
                            else
                            {
                                infor.awwx.__n8338ddce0b5e979b36bc5356(0.0);
                            }
                            // Editability, the full editor set and the column 16 lock all depend
                            // on the code, so all three are refreshed.
                            this.UpdateLinkedEditable(infor);
                            infor.fireUpdate();
                            this.UpdateCellEditors(infor.anck);
                            try
                            {
                                this.UpdateTrailingEditable(infor, false);
                            }
                            catch (Exception exception)
                            {
                                com.TalnoNor.Trading.util.Utils.LogException(exception);
                            }
                            break;
                        }
                        case 6:
                            infor.awwx.__n8338ddce0b5e979b36bc5356((double) value);
                            infor.fireUpdate();
                            break;

                        // Column 10 stores the typed amount, divided by LotSize when
                        // __n80e98d44e5619961c9de6fe3() is false, and copies
                        // __n4dd7c95aa9ceebb6eab75884() into __n501d809e6876f1df5010cabf. It then
                        // rewrites column 29's bounds: the maximum becomes that value and the
                        // minimum a tenth of it, rounded up to column 29's step. Example: 200 with
                        // step 5 gives 20 to 200. Column 29's descriptor must already exist.
                        case 10:
                            if (infor.awwx.__nc990b6ff1c95df9ed628c634() != null)
                            {
                                infor.awwx.__nbe21a32c78ff9de0520bd26e(this.yup.__n309185ca18f90c522b701b25().__n80e98d44e5619961c9de6fe3() ? ((double) value) : (((double) value) / infor.awwx.__nc990b6ff1c95df9ed628c634().LotSize));
                                infor.awwx.__n501d809e6876f1df5010cabf(infor.awwx.__n4dd7c95aa9ceebb6eab75884());
                                infor.anck.rdz[0x1d, true].qsj.rbo = (decimal) infor.awwx.__n4dd7c95aa9ceebb6eab75884();
                                infor.anck.rdz[0x1d, true].qsj.rbn = Math.Ceiling((decimal) ((((decimal) infor.awwx.__n4dd7c95aa9ceebb6eab75884()) * 0.1M) / infor.anck.rdz[0x1d, true].qsj.rbp)) * infor.anck.rdz[0x1d, true].qsj.rbp;
                            }
                            break;

                        // Column 11 applies only when its descriptor's rbf is set. The chosen text
                        // is mapped back through Constants.__n206cbd4a322199b63ecf90f7. The list
                        // texts are then rebuilt so that a chosen 11003 or 11005 entry shows its
                        // date.
                        case 11:
                        {
                            if (infor.anck.rdz[11, true].qsj.rbf)
                            {
                                List<com.TalnoNor.Trading.util.Utils.ComboItem> list5 = new List<com.TalnoNor.Trading.util.Utils.ComboItem>();
                                for (int n = 0; n < Constants.__n206cbd4a322199b63ecf90f7.Length; n++)
                                {
                                    list5.Add(new com.TalnoNor.Trading.util.Utils.ComboItem(Texts.__nc01d234140e9757b31c598f1("property." + Constants.__nd9ee4328b9700a9c7ca0a1f4(Constants.__n206cbd4a322199b63ecf90f7[n])), Constants.__n206cbd4a322199b63ecf90f7[n]));
                                }
                                for (int num6 = 0; num6 < list5.Count; num6++)
                                {
                                    if (list5[num6].ToString() == ((string) value))
                                    {
                                        infor.awwx.__n8fbed052f73253c85f4f2ba0((int) list5[num6].value);
                                    }
                                }
                                // For 11003 and 11005, cj.mg.gpe is called with the order's stored
                                // date (or Utils.__n32bf929d3836e2a8b6b5ab03() when none is set)
                                // and the DaySelector title keys. It also gets a time flag that is
                                // true with the FUNCTION_SHOW_TIME_FOR_GTD right or for 11005. The
                                // Value of its result is stored with __n1429cd4090cc16e180fb7da0.
                                if ((infor.awwx.__n370f81d906116034e1c52678() == 11003) || (infor.awwx.__n370f81d906116034e1c52678() == 11005))
                                {
                                    bool flag16 = AppContext.__ncd62758df94e5f052056185f().FunctionAccess.__n7b18f472c684d4f95b580e37("FUNCTION_SHOW_TIME_FOR_GTD", (Account) null) || (infor.awwx.__n370f81d906116034e1c52678() == 11005);
                                    DateTime time = (infor.awwx.__ne8503b53432e68f59668510c() != DateTime.MinValue) ? infor.awwx.__ne8503b53432e68f59668510c() : com.TalnoNor.Trading.util.Utils.__n32bf929d3836e2a8b6b5ab03();
                                    bool showDate = true;
                                    string title = Texts.__nc01d234140e9757b31c598f1("screen.DaySelector.SpecifyDate");
                                    string subTitle = Texts.__nc01d234140e9757b31c598f1("screen.DaySelector.GTDDate");
                                    bool showTime = true;
                                    bool canSpecialOrderDateTime = flag16;
                                    DateTime? minDateTime = null;
                                    DateTime time3 = cj.mg.gpe(time, showDate, title, subTitle, (IWin32Window) null, showTime, minDateTime, canSpecialOrderDateTime).Value;
                                    infor.awwx.__n1429cd4090cc16e180fb7da0(time3);
                                }
                                List<int> list6 = dx.BasketItem.anec(infor.awwx);
                                string[] textArray2 = new string[list6.Count];
                                for (int num8 = 0; num8 < list6.Count; num8++)
                                {
                                    string str2 = string.Empty;
                                    // Only the chosen entry gets a suffix: the short date for
                                    // 11003 and the full ToString() for 11005.
                                    if ((list6[num8] == 11003) && (infor.awwx.__n370f81d906116034e1c52678() == 11003))
                                    {
                                        str2 = " " + infor.awwx.__ne8503b53432e68f59668510c().ToShortDateString();
                                    }
                                    else if ((list6[num8] == 11005) && (infor.awwx.__n370f81d906116034e1c52678() == 11005))
                                    {
                                        str2 = " " + infor.awwx.__ne8503b53432e68f59668510c().ToString();
                                    }
                                    textArray2[num8] = Texts.__nc01d234140e9757b31c598f1("property." + Constants.__nd9ee4328b9700a9c7ca0a1f4(list6[num8])) + str2;
                                }
                                infor.anck.rdz[11, true].qsj.rbl = new List<string>(textArray2);
                                infor.fireUpdate();
                            }
                            break;
                        }
                        // For columns 14 and 15 in Price mode, the typed price is snapped with
                        // RoundPriceToNearestPointSize and divided by PointSize, so the order
                        // stores points. Example: PointSize 0.01 and a typed 0.26 store about 26.
                        // In other modes, or with a zero PointSize, the number is stored as typed.
                        // Column 14 also refreshes the column 16 lock.
                        case 14:
                            try
                            {
                                if (infor.awwx.__nc990b6ff1c95df9ed628c634() != null)
                                {
                                    double num3 = (double) value;
                                    Instrument instrument = infor.awwx.__nc990b6ff1c95df9ed628c634();
                                    if (((com.TalnoNor.Trading.util.Utils.__n1e9ce03797eeb0744132558c == com.TalnoNor.Trading.util.OffsetModeView.Price) && (instrument != null)) && (instrument.PointSize != 0.0))
                                    {
                                        num3 = (double) instrument.RoundPriceToNearestPointSize(num3);
                                        num3 /= instrument.PointSize;
                                    }
                                    infor.awwx.__n8f5d5d54eebb3451c33c4a77 = num3;
                                    infor.fireUpdate();
                                    this.UpdateTrailingEditable(infor, false);
                                }
                            }
                            catch (Exception exception2)
                            {
                                com.TalnoNor.Trading.util.Utils.LogException(exception2);
                            }
                            break;

                        case 15:
                            if (infor.awwx.__nc990b6ff1c95df9ed628c634() != null)
                            {
                                double num4 = (double) value;
                                Instrument limitInstrument = infor.awwx.__nc990b6ff1c95df9ed628c634();
                                if (((com.TalnoNor.Trading.util.Utils.__n1e9ce03797eeb0744132558c == com.TalnoNor.Trading.util.OffsetModeView.Price) && (limitInstrument != null)) && (limitInstrument.PointSize != 0.0))
                                {
                                    num4 = (double) limitInstrument.RoundPriceToNearestPointSize(num4);
                                    num4 /= limitInstrument.PointSize;
                                }
                                infor.awwx.__nb7446ba03953fa931d0425bc = num4;
                                infor.fireUpdate();
                            }
                            break;

                        // Column 16 stores the checkbox value. If the order has its
                        // __nf2d1f00446ca04de93c590ce object, __n8d6d10fb5b472efd0179c8f9 is then
                        // set in offset form (__n18bd5b39a6ae58366354a1a9(), mode TrailingOffset
                        // or Offset) or in price form (__n6bc3b73893062d6091d64dcc(), mode Price).
                        // Columns 30, 38, 32 and 39 are then rebuilt to match.
                        case 0x10:
                            infor.awwx.__nb8aa9a19dda20bc2c528561b((bool) value);
                            if (infor.awwx.__nf2d1f00446ca04de93c590ce != null)
                            {
                                bool flag2;
                                // Offset form is chosen when __n19aa1ce2a939bad5b222b6cf() is
                                // true. Otherwise, when __n31bf3a6edda686cf15f36304() is true, the
                                // choice follows Utils.__nfadb1f71c9f78ee457c5964c(). When it is
                                // false, __n6de3bf9fec167921c3c7b148() true gives offset form and
                                // false gives price form.
                                if (infor.awwx.__n19aa1ce2a939bad5b222b6cf())
                                {
                                    flag2 = true;
                                }
                                else if (infor.awwx.__nf2d1f00446ca04de93c590ce.__n31bf3a6edda686cf15f36304() || !infor.awwx.__nf2d1f00446ca04de93c590ce.__n6de3bf9fec167921c3c7b148())
                                {
                                    flag2 = infor.awwx.__nf2d1f00446ca04de93c590ce.__n31bf3a6edda686cf15f36304() ? com.TalnoNor.Trading.util.Utils.__nfadb1f71c9f78ee457c5964c() : false;
                                }
                                else
                                {
                                    flag2 = true;
                                }
                                if (flag2)
                                {
                                    infor.awwx.__nf2d1f00446ca04de93c590ce.__n8d6d10fb5b472efd0179c8f9 = infor.awwx.__n18bd5b39a6ae58366354a1a9();
                                    infor.awwx.__nf2d1f00446ca04de93c590ce.__nbaae002d624844b80cd544d7 = infor.awwx.__n19aa1ce2a939bad5b222b6cf() ? StopLevelMode.__n869460eef3ad53620f1f60a5.TrailingOffset : StopLevelMode.__n869460eef3ad53620f1f60a5.Offset;
                                }
                                else
                                {
                                    infor.awwx.__nf2d1f00446ca04de93c590ce.__n8d6d10fb5b472efd0179c8f9 = infor.awwx.__n6bc3b73893062d6091d64dcc();
                                    infor.awwx.__nf2d1f00446ca04de93c590ce.__nbaae002d624844b80cd544d7 = StopLevelMode.__n869460eef3ad53620f1f60a5.Price;
                                }
                                this.UpdateCellEditors(30, infor.anck);
                                this.UpdateCellEditors(0x26, infor.anck);
                                this.UpdateCellEditors(0x20, infor.anck);
                                this.UpdateCellEditors(0x27, infor.anck);
                                infor.fireUpdate();
                            }
                            break;

                        // Column 17: for 10034 the value goes to __n8338ddce0b5e979b36bc5356, the
                        // setter column 6 uses, divided by PointSize in Price mode. Every other
                        // code stores it with __na34cb50edfee18b59ddf9067.
                        case 0x11:
                            if ((infor.awwx.__nc990b6ff1c95df9ed628c634() != null) && (infor.awwx.__nee4e1779e75b31da722be358() == 10034))
                            {
                                double num5 = (double) value;
                                infor.awwx.__n8338ddce0b5e979b36bc5356((com.TalnoNor.Trading.util.Utils.__n1e9ce03797eeb0744132558c == com.TalnoNor.Trading.util.OffsetModeView.Price) ? (num5 / infor.awwx.__nc990b6ff1c95df9ed628c634().PointSize) : num5);
                            }
                            else
                            {
                                infor.awwx.__na34cb50edfee18b59ddf9067((double) value);
                            }
                            infor.fireUpdate();
                            break;

                        // Column 19 stores 1 or 0 when the text equals
                        // Constants.__ne3a82bd006b39f166045c843 of 1 or 0; other text only clears
                        // the description. Columns 19, 20 and 21 each clear the description with
                        // __nd8d0565ca844eaa2ebbc6892(null) and finish with
                        // __n61d2fd0b377372bbd6aef0d2().
                        case 0x13:
                            infor.awwx.__nd8d0565ca844eaa2ebbc6892((InstrumentDescription) null);
                            if (value.ToString() == Constants.__ne3a82bd006b39f166045c843(1))
                            {
                                infor.awwx.__n18a6289892d314429cfc34d6(1);
                            }
                            else if (value.ToString() == Constants.__ne3a82bd006b39f166045c843(0))
                            {
                                infor.awwx.__n18a6289892d314429cfc34d6(0);
                            }
                            infor.awwx.__n61d2fd0b377372bbd6aef0d2();
                            infor.fireUpdate();
                            break;

                        // Columns 20 and 21 apply only when the text parses as a decimal or a
                        // DateTime respectively; unparsable text leaves the order untouched.
                        case 20:
                        {
                            decimal num;
                            if (decimal.TryParse(value.ToString(), out num))
                            {
                                infor.awwx.__nd8d0565ca844eaa2ebbc6892((InstrumentDescription) null);
                                infor.awwx.__n13923045a3c7a5cf170b8f6a(num);
                                infor.awwx.__n61d2fd0b377372bbd6aef0d2();
                                infor.fireUpdate();
                            }
                            break;
                        }
                        case 0x15:
                        {
                            DateTime time4;
                            if (DateTime.TryParse(value.ToString(), out time4))
                            {
                                infor.awwx.__nd8d0565ca844eaa2ebbc6892((InstrumentDescription) null);
                                infor.awwx.__n1429cd4090cc16e180fb7da0(time4);
                                infor.awwx.__n61d2fd0b377372bbd6aef0d2();
                                infor.fireUpdate();
                            }
                            break;
                        }
                        // Column 22 maps the chosen text through the same filtered list the editor
                        // used. On a match, columns 6 and 17 are re-evaluated and column 23 opens
                        // for any entry except entry 0.
                        case 0x16:
                            if ((value != null) && !string.IsNullOrEmpty(value as string))
                            {
                                List<com.TalnoNor.Trading.util.Utils.ComboItem> list8 = new List<com.TalnoNor.Trading.util.Utils.ComboItem>();
                                for (int num9 = 0; num9 < infor.awwx.__nd4815de7ff59aab485383a4b.Length; num9++)
                                {
                                    string str3 = "property." + infor.awwx.__nd4815de7ff59aab485383a4b[num9];
                                    if (!Texts.__ncde9318d4ebfee1753fc77cf(str3))
                                    {
                                        list8.Add(new com.TalnoNor.Trading.util.Utils.ComboItem(Texts.__nc01d234140e9757b31c598f1(str3), infor.awwx.__nd4815de7ff59aab485383a4b[num9]));
                                    }
                                }
                                for (int num10 = 0; num10 < list8.Count; num10++)
                                {
                                    if (list8[num10].ToString() == ((string) value))
                                    {
                                        infor.awwx.__n4ec6ea31aca955d3b177e7d4((string) list8[num10].value);
                                        this.UpdateLinkedPriceEditable(infor, this.ypj, item);
                                        this.SetCellEditable(item, 0x17, infor.awwx.__n6b375ec7bf77fb6eb12db92b() != infor.awwx.__nd4815de7ff59aab485383a4b[0]);
                                        infor.fireUpdate();
                                    }
                                }
                            }
                            break;

                        // Column 23 parses the text as a double and stores it, divided by
                        // PointSize in Price mode when an instrument is set; unparsable text is
                        // ignored.
                        case 0x17:
                        {
                            double num11;
                            if (double.TryParse(value.ToString(), out num11))
                            {
                                infor.awwx.__ne81b9e9fe6023298787df04a(((infor.awwx.__nc990b6ff1c95df9ed628c634() != null) && (com.TalnoNor.Trading.util.Utils.__n1e9ce03797eeb0744132558c == com.TalnoNor.Trading.util.OffsetModeView.Price)) ? (num11 / infor.awwx.__nc990b6ff1c95df9ed628c634().PointSize) : num11);
                                this.UpdateLinkedPriceEditable(infor, this.ypj, item);
                                infor.fireUpdate();
                            }
                            break;
                        }
                        // Column 24 stores the text only when it is non-empty.
                        case 0x18:
                            if ((value != null) && !string.IsNullOrEmpty(value as string))
                            {
                                infor.awwx.__n4ee5c673730312ff104f28f3((string) value);
                                infor.fireUpdate();
                            }
                            break;

                        // Column 29 stores the typed value, divided by LotSize when
                        // __n80e98d44e5619961c9de6fe3() is false, in the same way its editor was
                        // scaled.
                        case 0x1d:
                            if (infor.awwx.__nc990b6ff1c95df9ed628c634() != null)
                            {
                                infor.awwx.__n501d809e6876f1df5010cabf(this.yup.__n309185ca18f90c522b701b25().__n80e98d44e5619961c9de6fe3() ? ((double) value) : (((double) value) / infor.awwx.__nc990b6ff1c95df9ed628c634().LotSize));
                            }
                            break;

                        // Columns 30, 38, 32 and 39 all edit the order's
                        // __nf2d1f00446ca04de93c590ce object, which is created on first use.
                        // Column 30 stores a price in __n8d6d10fb5b472efd0179c8f9 with mode Price,
                        // and 0 stores NaN, which clears it. If __n217ade5291928322b4cb5c2f was
                        // already set, it is reset to __n6bc3b73893062d6091d64dcc() and column 30
                        // is rebuilt too. The sibling columns are rebuilt because they show the
                        // same object.
                        case 30:
                            if (infor.awwx.__nf2d1f00446ca04de93c590ce == null)
                            {
                                infor.awwx.__nf2d1f00446ca04de93c590ce = new __n08531d8cac6ef1ef594f4af1.__nef9f7bec24f5b0f9de90879b();
                            }
                            else if (!double.IsNaN(infor.awwx.__nf2d1f00446ca04de93c590ce.__n217ade5291928322b4cb5c2f))
                            {
                                infor.awwx.__nf2d1f00446ca04de93c590ce.__n217ade5291928322b4cb5c2f = infor.awwx.__n6bc3b73893062d6091d64dcc();
                            }
                            infor.awwx.__nf2d1f00446ca04de93c590ce.__n8d6d10fb5b472efd0179c8f9 = (((double) value) == 0.0) ? double.NaN : ((double) value);
                            infor.awwx.__nf2d1f00446ca04de93c590ce.__nbaae002d624844b80cd544d7 = StopLevelMode.__n869460eef3ad53620f1f60a5.Price;
                            if (!double.IsNaN(infor.awwx.__nf2d1f00446ca04de93c590ce.__n217ade5291928322b4cb5c2f))
                            {
                                this.UpdateCellEditors(30, infor.anck);
                            }
                            this.UpdateCellEditors(0x20, infor.anck);
                            this.UpdateCellEditors(0x26, infor.anck);
                            this.UpdateCellEditors(0x27, infor.anck);
                            infor.fireUpdate();
                            break;

                        // Column 38: a non-zero value outside trailing mode
                        // (__n19aa1ce2a939bad5b222b6cf() false) goes into
                        // __n217ade5291928322b4cb5c2f, with __n8d6d10fb5b472efd0179c8f9 taken from
                        // __n6bc3b73893062d6091d64dcc() and mode Price. Zero, or trailing mode,
                        // sets __n217ade5291928322b4cb5c2f to NaN.
                        case 0x26:
                            if (infor.awwx.__nf2d1f00446ca04de93c590ce == null)
                            {
                                infor.awwx.__nf2d1f00446ca04de93c590ce = new __n08531d8cac6ef1ef594f4af1.__nef9f7bec24f5b0f9de90879b();
                            }
                            if ((((double) value) != 0.0) && !infor.awwx.__n19aa1ce2a939bad5b222b6cf())
                            {
                                infor.awwx.__nf2d1f00446ca04de93c590ce.__n217ade5291928322b4cb5c2f = (double) value;
                                infor.awwx.__nf2d1f00446ca04de93c590ce.__n8d6d10fb5b472efd0179c8f9 = infor.awwx.__n6bc3b73893062d6091d64dcc();
                                infor.awwx.__nf2d1f00446ca04de93c590ce.__nbaae002d624844b80cd544d7 = StopLevelMode.__n869460eef3ad53620f1f60a5.Price;
                            }
                            else
                            {
                                infor.awwx.__nf2d1f00446ca04de93c590ce.__n217ade5291928322b4cb5c2f = double.NaN;
                            }
                            this.UpdateCellEditors(30, infor.anck);
                            this.UpdateCellEditors(0x20, infor.anck);
                            this.UpdateCellEditors(0x26, infor.anck);
                            this.UpdateCellEditors(0x27, infor.anck);
                            infor.fireUpdate();
                            break;

                        // Column 31 stores its price in __na655b9b4bf8164c8d913b0cd, with 0
                        // meaning NaN, and sets mode Price in __nd51acbd7e4a327642f4dc658. It then
                        // rebuilds columns 31 and 33, which share those two fields.
                        case 0x1f:
                            if (infor.awwx.__nf2d1f00446ca04de93c590ce == null)
                            {
                                infor.awwx.__nf2d1f00446ca04de93c590ce = new __n08531d8cac6ef1ef594f4af1.__nef9f7bec24f5b0f9de90879b();
                            }
                            infor.awwx.__nf2d1f00446ca04de93c590ce.__na655b9b4bf8164c8d913b0cd = (((double) value) == 0.0) ? double.NaN : ((double) value);
                            infor.awwx.__nf2d1f00446ca04de93c590ce.__nd51acbd7e4a327642f4dc658 = StopLevelMode.__n869460eef3ad53620f1f60a5.Price;
                            this.UpdateCellEditors(0x1f, infor.anck);
                            this.UpdateCellEditors(0x21, infor.anck);
                            infor.fireUpdate();
                            break;

                        // Column 32 converts a typed price to points in Price mode, as columns 14
                        // and 15 do, and stores it in __n8d6d10fb5b472efd0179c8f9 with 0 meaning
                        // NaN. The mode becomes TrailingOffset or Offset according to
                        // __n19aa1ce2a939bad5b222b6cf(). If __n217ade5291928322b4cb5c2f is set, it
                        // is replaced by __n6baf19d9e42c1aa7b4224769().
                        case 0x20:
                        {
                            double num12 = (double) value;
                            Instrument stopInstrument = infor.awwx.__nc990b6ff1c95df9ed628c634();
                            if (((com.TalnoNor.Trading.util.Utils.__n1e9ce03797eeb0744132558c == com.TalnoNor.Trading.util.OffsetModeView.Price) && (stopInstrument != null)) && (stopInstrument.PointSize != 0.0))
                            {
                                num12 = (double) stopInstrument.RoundPriceToNearestPointSize(num12);
                                num12 /= stopInstrument.PointSize;
                            }
                            if (infor.awwx.__nf2d1f00446ca04de93c590ce == null)
                            {
                                infor.awwx.__nf2d1f00446ca04de93c590ce = new __n08531d8cac6ef1ef594f4af1.__nef9f7bec24f5b0f9de90879b();
                            }
                            else if (!double.IsNaN(infor.awwx.__nf2d1f00446ca04de93c590ce.__n217ade5291928322b4cb5c2f))
                            {
                                infor.awwx.__nf2d1f00446ca04de93c590ce.__n217ade5291928322b4cb5c2f = infor.awwx.__n6baf19d9e42c1aa7b4224769();
                            }
                            infor.awwx.__nf2d1f00446ca04de93c590ce.__n8d6d10fb5b472efd0179c8f9 = (num12 == 0.0) ? double.NaN : num12;
                            infor.awwx.__nf2d1f00446ca04de93c590ce.__nbaae002d624844b80cd544d7 = infor.awwx.__n19aa1ce2a939bad5b222b6cf() ? StopLevelMode.__n869460eef3ad53620f1f60a5.TrailingOffset : StopLevelMode.__n869460eef3ad53620f1f60a5.Offset;
                            this.UpdateCellEditors(30, infor.anck);
                            this.UpdateCellEditors(0x20, infor.anck);
                            this.UpdateCellEditors(0x26, infor.anck);
                            this.UpdateCellEditors(0x27, infor.anck);
                            infor.fireUpdate();
                            break;
                        }
                        // Column 39 converts its value the same way. In trailing mode it only
                        // clears __n217ade5291928322b4cb5c2f. Otherwise it stores the offset
                        // there, takes __n8d6d10fb5b472efd0179c8f9 from
                        // __n18bd5b39a6ae58366354a1a9() and sets mode Offset. Zero is stored as
                        // given, not as NaN.
                        case 0x27:
                        {
                            double offset = (double) value;
                            Instrument offsetInstrument = infor.awwx.__nc990b6ff1c95df9ed628c634();
                            if (((com.TalnoNor.Trading.util.Utils.__n1e9ce03797eeb0744132558c == com.TalnoNor.Trading.util.OffsetModeView.Price) && (offsetInstrument != null)) && (offsetInstrument.PointSize != 0.0))
                            {
                                offset = (double) offsetInstrument.RoundPriceToNearestPointSize(offset);
                                offset /= offsetInstrument.PointSize;
                            }
                            if (infor.awwx.__nf2d1f00446ca04de93c590ce == null)
                            {
                                infor.awwx.__nf2d1f00446ca04de93c590ce = new __n08531d8cac6ef1ef594f4af1.__nef9f7bec24f5b0f9de90879b();
                            }
                            if (infor.awwx.__n19aa1ce2a939bad5b222b6cf())
                            {
                                infor.awwx.__nf2d1f00446ca04de93c590ce.__n217ade5291928322b4cb5c2f = double.NaN;
                            }
                            else
                            {
                                infor.awwx.__nf2d1f00446ca04de93c590ce.__n217ade5291928322b4cb5c2f = offset;
                                infor.awwx.__nf2d1f00446ca04de93c590ce.__n8d6d10fb5b472efd0179c8f9 = infor.awwx.__n18bd5b39a6ae58366354a1a9();
                                infor.awwx.__nf2d1f00446ca04de93c590ce.__nbaae002d624844b80cd544d7 = StopLevelMode.__n869460eef3ad53620f1f60a5.Offset;
                            }
                            this.UpdateCellEditors(30, infor.anck);
                            this.UpdateCellEditors(0x20, infor.anck);
                            this.UpdateCellEditors(0x26, infor.anck);
                            this.UpdateCellEditors(0x27, infor.anck);
                            infor.fireUpdate();
                            break;
                        }
                        // Column 33 converts like column 32, stores __na655b9b4bf8164c8d913b0cd
                        // with 0 meaning NaN and mode Offset, then rebuilds columns 31 and 33.
                        case 0x21:
                        {
                            double num13 = (double) value;
                            Instrument takeProfitInstrument = infor.awwx.__nc990b6ff1c95df9ed628c634();
                            if (((com.TalnoNor.Trading.util.Utils.__n1e9ce03797eeb0744132558c == com.TalnoNor.Trading.util.OffsetModeView.Price) && (takeProfitInstrument != null)) && (takeProfitInstrument.PointSize != 0.0))
                            {
                                num13 = (double) takeProfitInstrument.RoundPriceToNearestPointSize(num13);
                                num13 /= takeProfitInstrument.PointSize;
                            }
                            if (infor.awwx.__nf2d1f00446ca04de93c590ce == null)
                            {
                                infor.awwx.__nf2d1f00446ca04de93c590ce = new __n08531d8cac6ef1ef594f4af1.__nef9f7bec24f5b0f9de90879b();
                            }
                            infor.awwx.__nf2d1f00446ca04de93c590ce.__na655b9b4bf8164c8d913b0cd = (num13 == 0.0) ? double.NaN : num13;
                            infor.awwx.__nf2d1f00446ca04de93c590ce.__nd51acbd7e4a327642f4dc658 = StopLevelMode.__n869460eef3ad53620f1f60a5.Offset;
                            this.UpdateCellEditors(0x1f, infor.anck);
                            this.UpdateCellEditors(0x21, infor.anck);
                            infor.fireUpdate();
                            break;
                        }
                        // Columns 34 and 40 take the ComboItem values built in UpdateCellEditors:
                        // a ProductType and a short.
                        case 0x22:
                            infor.awwx.__n1d66f1f45cbdbcadc927bfd4 = (ProductType) value;
                            break;

                        case 0x28:
                            infor.awwx.__n2ee2332c8986539f41836b73(new short?((short) value));
                            break;
                    }
                    // Account and symbol determine the per-instrument amount limits, so only those
                    // edits recompute them.
                    if ((index == 1) || (index == 2))
                    {
                        this.UpdateAmountLimits();
                    }
                    this.searchControl.ahas();
                }
                catch (Exception exception3)
                {
                    com.TalnoNor.Trading.util.Utils.LogException(exception3);
                }
                finally
                {
                    // The finally block needs the grid and a row object. It also runs after the
                    // row-removing returns for columns 1 and 2.
                    if ((this.ypj != null) && (infor.anck != null))
                    {
                        infor.anck.rfc(infor);
                        this.ypj.qno();
                        this.ypj.qhw();
                    }
                }
            }
        }

        /// <summary>
        /// Calls __n0acc078ac18a98574735cf7a() on the order. It then opens column 6 only for 10030
        /// and column 17 only for 10073, in both cases only while entry 0 of
        /// __nd4815de7ff59aab485383a4b is chosen, matching the UpdateLinkedEditable rules.
        /// quickTable is only checked for null.
        /// </summary>
        private void UpdateLinkedPriceEditable(dx.BasketItem infor, dh.OrderGridView quickTable, GridItem item)
        {
            if (((infor != null) && (quickTable != null)) && (item != null))
            {
                infor.awwx.__n0acc078ac18a98574735cf7a();
                this.SetCellEditable(item, 6, (infor.awwx.__n6b375ec7bf77fb6eb12db92b() == infor.awwx.__nd4815de7ff59aab485383a4b[0]) && (infor.awwx.__nee4e1779e75b31da722be358() == 10030));
                this.SetCellEditable(item, 0x11, (infor.awwx.__n6b375ec7bf77fb6eb12db92b() == infor.awwx.__nd4815de7ff59aab485383a4b[0]) && (infor.awwx.__nee4e1779e75b31da722be358() == 10073));
            }
        }

        /// <summary>
        /// Columns 14, 15, 17, 18 and 23 are rebuilt on every row after a settings change. Column
        /// 18 reads OffsetModeView directly, and the others take their stepping from
        /// Utils.__n5cd51abbe4d68aff395135a4.
        /// </summary>
        public override void UpdateSettings(bool showLots)
        {
            base.UpdateSettings(showLots);
            if (this.ypj != null)
            {
                foreach (dh.GridRow row in this.ypj.aumh)
                {
                    this.UpdateCellEditors(14, row);
                    this.UpdateCellEditors(15, row);
                    this.UpdateCellEditors(0x11, row);
                    this.UpdateCellEditors(0x12, row);
                    this.UpdateCellEditors(0x17, row);
                }
                this.ypj.qoy(false);
                this.ypj.qpr();
            }
        }

        /// <summary>
        /// Adds a row only when cy.aah.mme allows it for this panel and grid; otherwise the item is
        /// not added and nothing reports it here. A new row gets all its editors built at once.
        /// </summary>
        private void AddItemToTable(dx.BasketItem item)
        {
            try
            {
                if ((this.ypj != null) && cy.aah.mme(this.ToString(), this.ypj))
                {
                    dh.GridRow row = this.ypj.qkq(item);
                    this.UpdateCellEditors(row);
                }
            }
            catch (Exception exception)
            {
                com.TalnoNor.Trading.util.Utils.LogException(exception);
            }
        }

        private void OnTableCellAction(GridItem item, int index)
        {
            // Column 13 (place) first sets editingItem, so the manager's status and block
            // callbacks land on this row. It then sends only this row's order to the manager,
            // passing null where SubmitOrdersWorker passes true. No worker thread is used here.
            if ((index == 13) && (item is dx.BasketItem))
            {
                this.editingItem = (dx.BasketItem) item;
                this.orderManager.zgw(new List<BasketOrder> { ((dx.BasketItem) item).awwx }, null, com.TalnoNor.Trading.util.PlacedFrom.__n8e8e827fce02424259d98b44);
            }
            else if (index == 0x19)
            {
                // Column 25 (remove) disposes the item, removes its row by ItemId and recomputes
                // the limits; the item is cast to dx.BasketItem.
                dx.BasketItem basketItem = (dx.BasketItem) item;
                basketItem.Dispose();
                this.ypj.qku(basketItem.ItemId);
                this.UpdateAmountLimits();
                this.searchControl.ahas();
            }
            if (this.ypj != null)
            {
                this.ypj.qpr();
            }
        }

        /// <summary>
        /// Ctrl+C replaces copiedOrders with new BasketOrder objects, one per selected row that has
        /// an order, each filled from the row's order through __n4b108633ae4a30427f927ee9. Ctrl+V,
        /// when something has been copied, creates another fresh order per copy. Pasting twice
        /// therefore gives independent rows, and the copies remain available for the next paste.
        /// </summary>
        public void OnPreviewCopyPaste(object sender, PreviewKeyDownEventArgs e)
        {
            if (e.Control)
            {
                if (e.KeyCode == Keys.C)
                {
                    this.copiedOrders.Clear();
                    for (int i = 0; i < this.ypj.aunh.Count; i++)
                    {
                        dx.BasketItem selected = (dx.BasketItem) this.ypj.aunh[i];
                        if (selected.awwx != null)
                        {
                            BasketOrder item = new BasketOrder(selected.awwx.__nc990b6ff1c95df9ed628c634(), AppContext.__ncd62758df94e5f052056185f());
                            selected.awwx.__n4b108633ae4a30427f927ee9(item);
                            this.copiedOrders.Add(item);
                        }
                    }
                    return;
                }
                if ((e.KeyCode == Keys.V) && (this.copiedOrders.Count > 0))
                {
                    for (int j = 0; j < this.copiedOrders.Count; j++)
                    {
                        // The pasted order starts with no instrument and the panel's avfh. It is
                        // added as a row before its description is cleared and
                        // __n61d2fd0b377372bbd6aef0d2() is called, and the search control's ahas
                        // runs once after all pastes.
                        BasketOrder basketOrder = new BasketOrder((Instrument) null, this.avfh);
                        this.copiedOrders[j].__n4b108633ae4a30427f927ee9(basketOrder);
                        this.AddBasketOrderToTable(basketOrder);
                        basketOrder.__nd8d0565ca844eaa2ebbc6892((InstrumentDescription) null);
                        basketOrder.__n61d2fd0b377372bbd6aef0d2();
                    }
                    this.searchControl.ahas();
                }
            }
        }

        /// <summary>
        /// Entry point for added objects: only BasketOrder instances go on to OnBasketOrderCreated,
        /// and anything else is ignored.
        /// </summary>
        public void OnItemAdded(object item)
        {
            BasketOrder basketOrder = item as BasketOrder;
            if (basketOrder != null)
            {
                this.OnBasketOrderCreated(basketOrder);
            }
        }

        /// <summary>
        /// Builds the same list as the search control's lambda in the constructor: the orders of
        /// rows that have one, in row order, or null before the grid exists.
        /// </summary>
        private List<BasketOrder> GetBasketOrders()
        {
            if (this.ypj == null)
            {
                return null;
            }
            List<BasketOrder> list = new List<BasketOrder>();
            for (int i = 0; i < this.ypj.aumh.Count; i++)
            {
                dx.BasketItem reg = this.ypj.aumh[i].reg as dx.BasketItem;
                if ((reg != null) && (reg.awwx != null))
                {
                    list.Add(reg.awwx);
                }
            }
            return list;
        }

        private bool IsFirstSelected(dh.GridRow m)
        {
            return (m == this.ypj.auni[0]);
        }
    }
}
