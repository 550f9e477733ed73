/*
 * Turns a close request from the positions panel into close and cancel calls on the account
 * queries. ClosePositions picks position ids by mode, from explicit ids, cached close requests,
 * positions of the chosen instrument or table rows. It hands that list to ClosePositionsByIds,
 * which closes whole groups through CloseMatchedPositions and rewrites the list in place so that
 * only the rest goes on to the ClosePositions query. When asked, it then cancels pending orders.
 * The rest of the file covers profit lookup, bulk close and cancel helpers, view toggles, theme
 * refresh and teardown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using com.TalnoNor.Trading.util;
using Panels;
using PositionRequests;
using QuickTables;

namespace AccountsUi
{
   [ControlName("PositionsPanel")]
   public partial class PositionsPanel : ApplicationPanel
   {
      #region Events
      /// <summary>
      /// These handlers pass needCancelOrders as false, so All mode also takes the table-driven
      /// branch of ClosePositions and works from the positions visible in the table rather than
      /// from cached close requests.
      /// </summary>
      private void OnCloseMode5Clicked(object sender, EventArgs e)
      {
         ClosePositions(PositionCloseMode.Buys, null, null, false, GetSelectedPositions(), GetPendingPositions());
      }

      private void OnCloseMode6Clicked(object sender, EventArgs e)
      {
         ClosePositions(PositionCloseMode.Sells, null, null, false, GetSelectedPositions(), GetPendingPositions());
      }

      private void OnCloseAllClicked(object sender, EventArgs e)
      {
         ClosePositions(PositionCloseMode.All, null, null, false, GetSelectedPositions(), GetPendingPositions());
      }

      /// <summary>
      /// Uses the first selected row to pick the instrument; positions of that instrument among the
      /// selected positions are then closed by ClosePositions.
      /// </summary>
      private void CloseInstrumentPositions(bool needCancelOrders)
      {
         if (SelectionState != null)
         {
            ArrayList selectedItems = SelectionState.SelectedItems;
            // Only the first selected item is checked, and nothing happens unless it is a position
            // row, so selecting only non-position rows makes this a no-op.
            if (selectedItems.Count > 0 && selectedItems[0] is AccountsPanel.PositionItem)
            {
               // The row's position is cast to Calendar.Order to read its instrument, so a
               // position that is not an order makes this throw here, outside ClosePositions'
               // catch.
               ClosePositions(PositionCloseMode.Instrument, ((Calendar.Order)((AccountsPanel.PositionItem)selectedItems[0]).Position).GetInstrument(), null, needCancelOrders, GetSelectedPositions(), GetPendingPositions());
            }
         }
      }

      #endregion
      #region Methods
      /// <summary>
      /// Builds positionIds by mode, closes them through ClosePositionsByIds and the account
      /// queries, then, if needCancelOrders is set and the mode is All or Instrument, cancels
      /// pending orders. Any exception is logged and swallowed, so calls already sent before the
      /// failure stay sent.
      /// </summary>
      public static void ClosePositions(PositionCloseMode mode, Calendar.Instrument2 instrument, List<string> posIDs, bool needCancelOrders, List<Calendar.IPosition> selectedPositions, List<Calendar.IPosition> visibleInTablePositions, PlacedFrom placedFrom = PlacedFrom.PositionsPanel, AppContext2.AppContext app = null)
      {
         try
         {
            // When no context is given, the current user's context is used; the branches below
            // always read the current user's cache whatever app holds.
            if (app == null)
            {
               app = AppContext2.AppContext.CurrentUser();
            }
            List<string> positionIds = new List<string>();
            List<string[]> instrumentAccounts = new List<string[]>();
            List<ClosePositionsRequest> requests = new List<ClosePositionsRequest>();
            // ByIds with a null posIDs falls through to the table branch, where ByIds matches none
            // of the filters, so positionIds stays empty and nothing is closed.
            if (mode == PositionCloseMode.ByIds && posIDs != null)
            {
               // The caller's list is used as is, so the later in-place rewrite by
               // ClosePositionsByIds changes the list the caller passed in.
               positionIds = posIDs;
            }
            else if (needCancelOrders && mode == PositionCloseMode.All)
            {
               // In All mode with order cancelling, ids come from every close request the order
               // cache returns, not from the table, so positions hidden from the table are
               // included.
               requests = ((OrderCacheSource)(object)AppContext2.AppContext.CurrentUser().Cache.DCache.GetStore()).GetCloseRequests(null, null, -1);
               foreach (ClosePositionsRequest request in requests)
               {
                  if (!string.IsNullOrEmpty(request.GetPositionId()))
                  {
                     positionIds.Add(request.GetPositionId());
                  }
               }
            }
            else if (mode == PositionCloseMode.Instrument)
            {
               foreach (Calendar.IPosition pItPosition in selectedPositions)
               {
                  // Comparing against an object operand makes this reference equality, so the
                  // position must hold the very instrument instance passed in.
                  if (pItPosition != null && pItPosition.GetInstrument() == (object)instrument)
                  {
                     // Records each distinct pair of instrument full name and account login once;
                     // the order-cancel step later matches pending orders against these pairs.
                     if (instrumentAccounts.Find((sss) =>
                        {
                           return sss[0] == pItPosition.InstrumentInfo.FullName && sss[1] == pItPosition.GetAccount().AccountLogin;
                        }) == null)
                     {
                        instrumentAccounts.Add(new string[] { pItPosition.InstrumentInfo.FullName, pItPosition.GetAccount().AccountLogin });
                     }
                     foreach (Calendar.IPosition position in AppContext2.AppContext.CurrentUser().Cache.GetStore().GetPositionsFor(pItPosition.InstrumentInfo, pItPosition.GetAccount()))
                     {
                        ClosePositionsRequest request = ((OrderCacheSource)(object)AppContext2.AppContext.CurrentUser().Cache.DCache.GetStore()).GetCloseRequest(position);
                        // Keeps a request only if its account login and tradable id match the
                        // selected position, it is not already collected and it carries a position
                        // id. Two selected positions on the same instrument and account therefore
                        // add each of their cached positions once.
                        if (request.Account != null && request.GetInstrumentDescription() != null && request.Account.AccountLogin == pItPosition.GetAccount().AccountLogin && request.GetInstrumentDescription().TradableId == pItPosition.InstrumentInfo.TradableId && !requests.Contains(request) && !string.IsNullOrEmpty(request.GetPositionId()))
                        {
                           requests.Add(request);
                           positionIds.Add(request.GetPositionId());
                        }
                     }
                  }
               }
            }
            else
            {
               // Every other mode starts from the table's visible positions and wraps each one in
               // a fresh request carrying its account, instrument and position id.
               foreach (Calendar.IPosition visiblePosition in visibleInTablePositions)
               {
                  var request = new ClosePositionsRequest();
                  request.Account = visiblePosition.GetAccount();
                  request.SetInstrumentInfo(visiblePosition.InstrumentInfo);
                  request.SetInstrumentDescription(visiblePosition.GetInstrument().InstrumentDescription);
                  request.SetPositionId(visiblePosition.GetPositionId());
                  requests.Add(request);
               }
               foreach (ClosePositionsRequest request in requests)
               {
                  if (!string.IsNullOrEmpty(request.GetPositionId()))
                  {
                     // All takes every non-empty id; the other modes look the position up again in
                     // the cache, and ids no longer found there are dropped.
                     if (mode == PositionCloseMode.All)
                     {
                        positionIds.Add(request.GetPositionId());
                     }
                     else
                     {
                        var position = AppContext2.AppContext.CurrentUser().Cache.DCache.GetStore().FindPosition(request.GetPositionId());
                        if (position != null)
                        {
                           // A profit of exactly zero or no value matches neither mode. For
                           // example, profits of 12.5, 0 and -3 give one id under Profitable and
                           // one under Losing.
                           if (mode == PositionCloseMode.Profitable || mode == PositionCloseMode.Losing)
                           {
                              double? profit = GetProfitOrLoss(position);
                              if (profit.HasValue)
                              {
                                 if (profit.Value > 0 && mode == PositionCloseMode.Profitable)
                                 {
                                    positionIds.Add(request.GetPositionId());
                                 }
                                 else if (profit.Value < 0 && mode == PositionCloseMode.Losing)
                                 {
                                    positionIds.Add(request.GetPositionId());
                                 }
                              }
                           }
                           if (mode == PositionCloseMode.Buys || mode == PositionCloseMode.Sells)
                           {
                              // Only the side value paired with each mode here counts; positions
                              // with any other side value are closed by neither Buys nor Sells.
                              if (position.GetSide() == 10000 && mode == PositionCloseMode.Buys)
                              {
                                 positionIds.Add(request.GetPositionId());
                              }
                              else if (position.GetSide() == 10001 && mode == PositionCloseMode.Sells)
                              {
                                 positionIds.Add(request.GetPositionId());
                              }
                           }
                        }
                     }
                  }
               }
            }
            // Only when the user has both functions is the list passed through the dialog filter,
            // and its result replaces positionIds.
            if (AppContext2.AppContext.CurrentUser().Cache.HasFunction("FUNCTION_PHONEDEALER") && AppContext2.AppContext.CurrentUser().Cache.HasAccountFunction("FUNCTION_USERSADMIN", null))
            {
               positionIds = Dialogs.DialogService.FilterPositionIds(positionIds);
            }
            // This call closes complete groups itself and rewrites positionIds in place to the ids
            // it found that were not in a complete group. The query below and the bound-order
            // check therefore see only that reduced list.
            ClosePositionsByIds(positionIds, placedFrom, app);
            // Sends the remaining ids to the server with ReportCallbackResult as the callback, so
            // a failure code is shown to the user.
            app.Cache.DCache.GetAccountQueries().ClosePositions(positionIds, ReportCallbackResult, null, placedFrom, null, null);
            if (needCancelOrders)
            {
               if (mode == PositionCloseMode.All || mode == PositionCloseMode.Instrument)
               {
                  List<Calendar.Order> pendingOrders = AppContext2.AppContext.CurrentUser().Cache.GetStore().GetPendingOrders();
                  List<string> orderIds = new List<string>();
                  List<Calendar.Order> boundOrders = new List<Calendar.Order>();
                  foreach (Calendar.Order order in pendingOrders)
                  {
                     if (mode == PositionCloseMode.All)
                     {
                        // Bound orders are held back until all independent orders are listed, so
                        // the check below can see every id that is already being cancelled.
                        if (!order.IsIndependent() && order.BindTo != "-1")
                        {
                           boundOrders.Add(order);
                        }
                        else
                        {
                           orderIds.Add(order.Id);
                        }
                     }
                     else if (mode == PositionCloseMode.Instrument)
                     {
                        // For Instrument mode, an order is cancelled only when its instrument name
                        // and account login match a pair recorded from the selected positions.
                        var match = instrumentAccounts.Find((sss) =>
                           {
                              return sss[0] == order.InstrumentInfo.FullName && sss[1] == order.GetAccount().AccountLogin;
                           });
                        if (match != null && order.GetInstrument().FullName == match[0] && order.GetAccount().AccountLogin == match[1])
                        {
                           orderIds.Add(order.Id);
                        }
                     }
                  }
                  foreach (Calendar.Order boundOrder in boundOrders)
                  {
                     // A bound order is added only if the id it is bound to is in neither list.
                     // For example, an order bound to position P is skipped while P is in
                     // positionIds, but one bound to an order id found in neither list is added.
                     if (!positionIds.Contains(boundOrder.BindTo) && !orderIds.Contains(boundOrder.BindTo))
                     {
                        orderIds.Add(boundOrder.Id);
                     }
                  }
                  app.Cache.DCache.GetAccountQueries().CancelOrders(orderIds, ReportCallbackResult, null, placedFrom);
               }
            }
         }
         catch (Exception ex)
         {
            // Errors are only logged; the caller gets no signal that closing or cancelling stopped
            // partway.
            Utils.LogException(ex);
         }
      }

      /// <summary>
      /// Commission is included when the user setting says so; otherwise the account setting
      /// decides, so either one being true includes it.
      /// </summary>
      public static double? GetProfitOrLoss(Calendar.IPosition position)
      {
         bool includeCommission = true;
         if (!AppContext2.AppContext.CurrentUser().Cache.GetSettings().IncludeCommission)
         {
            includeCommission = ((ConfigCache)(object)AppContext2.AppContext.CurrentUser().Cache.GetStore()).GetAccountSettings().IncludeCommission;
         }
         return position.GetProfit(includeCommission);
      }

      /// <summary>
      /// Collects the id of every cached position that has one and closes them the same way as
      /// ClosePositions, but with no callback, so server errors are not shown.
      /// </summary>
      public static void CancelAllOrders()
      {
         try
         {
            List<string> positionIds = new List<string>();
            foreach (Calendar.IPosition position in AppContext2.AppContext.CurrentUser().Cache.GetStore().GetPositions())
            {
               if (!string.IsNullOrEmpty(position.GetPositionId()))
               {
                  positionIds.Add(position.GetPositionId());
               }
            }
            ClosePositionsByIds(positionIds);
            AppContext2.AppContext.CurrentUser().Cache.DCache.GetAccountQueries().ClosePositions(positionIds, null, null, PlacedFrom.PositionsPanel, null, null);
         }
         catch (Exception ex)
         {
            Utils.LogException(ex);
         }
      }

      /// <summary>
      /// Cancels every pending order in the cache with no filtering by mode, instrument or binding.
      /// </summary>
      public static void CancelAllOrdersAsync()
      {
         try
         {
            List<Calendar.Order> pendingOrders = AppContext2.AppContext.CurrentUser().Cache.GetStore().GetPendingOrders();
            List<string> orderIds = new List<string>();
            foreach (Calendar.Order order in pendingOrders)
            {
               orderIds.Add(order.Id);
            }
            AppContext2.AppContext.CurrentUser().Cache.DCache.GetAccountQueries().CancelOrders(orderIds, ReportCallbackResult, null, PlacedFrom.PositionsPanel);
         }
         catch (Exception ex)
         {
            Utils.LogException(ex);
         }
      }

      /// <summary>
      /// Shared callback for close and cancel queries; it shows the error code from the callback
      /// arguments.
      /// </summary>
      public static void ReportCallbackResult(Dispatch.CallbackArgs parameter)
      {
         Utils.ShowError(parameter.ErrorCode, "");
      }

      private void CloseByIds(List<string> ids)
      {
         ClosePositionsByIds(ids);
      }

      #endregion
      /// <summary>
      /// Resolves each id against the store, dropping unknown ids, and lets CloseMatchedPositions
      /// close whole groups. Rewriting ids afterwards is how callers learn which positions are left
      /// for an individual close.
      /// </summary>
      public static void ClosePositionsByIds(List<string> ids, PlacedFrom placedFrom = PlacedFrom.Unknown, AppContext2.AppContext app = null)
      {
         try
         {
            DataCache2 cache = (app != null) ? app.Cache : AppContext2.AppContext.CurrentUser().Cache;
            List<Calendar.IPosition> positions = new List<Calendar.IPosition>();
            for (int i = 0; i < ids.Count; i++)
            {
               var position = cache.GetStore().FindPosition(ids[i]);
               if (position != null)
               {
                  positions.Add(position);
               }
            }
            CloseMatchedPositions(positions, placedFrom);
            // Because CloseMatchedPositions removed the members of complete groups from positions,
            // the refilled ids hold only positions not already closed as a group.
            ids.Clear();
            for (int i = 0; i < positions.Count; i++)
            {
               ids.Add(positions[i].Id);
            }
         }
         catch (Exception ex)
         {
            Utils.LogException(ex);
         }
      }

      /// <summary>
      /// Collects grouped positions by group id and, for each group whose members are all present,
      /// removes them from listClosePos and closes the group as one. Ungrouped positions and
      /// positions from partial groups stay in the list for the caller.
      /// </summary>
      public static void CloseMatchedPositions(List<Calendar.IPosition> listClosePos, PlacedFrom placedFrom = PlacedFrom.Unknown)
      {
         DataCache2 cache = AppContext2.AppContext.CurrentUser().Cache;
         try
         {
            Dictionary<long, List<Calendar.IPosition>> positionsByGroup = new Dictionary<long, List<Calendar.IPosition>>();
            for (int i = 0; i < listClosePos.Count; i++)
            {
               var position = listClosePos[i];
               // Null entries and ungrouped positions are left in the list untouched.
               if (position != null && position.IsGrouped())
               {
                  if (!positionsByGroup.ContainsKey(position.GetGroupId()))
                  {
                     positionsByGroup[position.GetGroupId()] = new List<Calendar.IPosition>();
                  }
                  positionsByGroup[position.GetGroupId()].Add(position);
               }
            }
            List<long> completeGroups = new List<long>();
            foreach (long groupId in positionsByGroup.Keys)
            {
               var groupOrders = cache.GetStore().GetGroupOrders(groupId, true);
               // A group counts as complete only when the listed member count equals the store's
               // group order count. For example, two of a three-order group stay in the list for
               // an individual close, while all three are removed and closed via CloseGroup.
               if (positionsByGroup[groupId].Count == groupOrders.Count)
               {
                  completeGroups.Add(groupId);
                  var groupPositions = positionsByGroup[groupId];
                  for (int i = 0; i < groupOrders.Count; i++)
                  {
                     listClosePos.Remove(groupPositions[i]);
                  }
               }
            }
            // Groups are closed only after every complete group has been found and removed from
            // the list.
            for (int i = 0; i < completeGroups.Count; i++)
            {
               CloseGroup(cache, completeGroups[i], placedFrom);
            }
         }
         catch (Exception ex)
         {
            Utils.LogException(ex);
         }
      }

      #region Events
      /// <summary>
      /// The three toggles below each flip one view flag; the property setters apply the change.
      /// </summary>
      private void ToggleGroupedView(object sender, EventArgs e)
      {
         SelectionState.ShowTotals = !SelectionState.ShowTotals;
      }

      private void ToggleToolBar(object sender, EventArgs e)
      {
         ShowToolBar = !ShowToolBar;
      }

      private void ToggleAutoUpdate(object sender, EventArgs e)
      {
         DisplayTrades = !DisplayTrades;
      }

      #endregion
      #region Methods
      /// <summary>
      /// Reloads both the normal and hover images of every row's button in cell 45 from the new
      /// palette, then asks the table to restyle and redraw, before setting the main panel's
      /// background.
      /// </summary>
      public override void ThemeChanged()
      {
         base.ThemeChanged();
         if (SelectionState != null)
         {
            foreach (TreeRow row in SelectionState.Rows)
            {
               row.Cells[45].Button.Image = ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_remove_default.png", false);
               row.Cells[45].Button.HoverImage = ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_remove_hover.png", false);
            }
            SelectionState.ThemeChanged();
            SelectionState.RefreshRows();
         }
         mainPanel.BackColor = ThemeManager.Current2().ThemePalette.Window_BackgroundColor;
      }

      #endregion
      /// <summary>
      /// Detaches every handler the panel subscribed so that table and menu items no longer call
      /// into a destroyed panel, then releases the table and menus before the base teardown.
      /// </summary>
      public override void destroy()
      {
         OrderEntry.MenuBuilder.ViewState.ActivePanel = null;
         if (SelectionState != null)
         {
            SelectionState.CellRenderer = null;
            SelectionState.SelectionChanged -= OnTableSelectionChanged;
            SelectionState.MouseDown -= OnPanelMouseDown;
            SelectionState.RowDoubleClicked -= HandleCloseRowRequest;
            SelectionState.AfterButton -= HandleGridAction;
            // SelectionState is disposed and set to null, so later ThemeChanged or
            // CloseInstrumentPositions calls skip their table work.
            SelectionState.Dispose();
            SelectionState = null;
         }
         if (quickSltpButton != null)
         {
            quickSltpButton.Click -= OnQuickSltpClick;
         }
         if (quickSltpMenuItem != null)
         {
            quickSltpMenuItem.Click -= OnQuickSltpClick;
         }
         if (closeAllPositionsItem != null)
         {
            closeAllPositionsItem.Click -= closeAllPositions;
         }
         if (closeAllItem != null)
         {
            closeAllItem.Click -= OnCloseAllClick;
         }
         if (openPositionsWindowItem != null)
         {
            openPositionsWindowItem.Click -= OnOpenPositionsWindow;
         }
         if (closeInstrumentItem != null)
         {
            closeInstrumentItem.Click -= CloseInstrumentPositions;
         }
         if (closeSelectedItem != null)
         {
            closeSelectedItem.Click -= CloseSelectedPosition;
         }
         if (settingsItem != null)
         {
            settingsItem.Click -= OnSettingsClick;
         }
         if (closeSymbolItem != null)
         {
            closeSymbolItem.Click -= CloseSymbolPositions;
         }
         if (closeInstrumentItem != null)
         {
            closeInstrumentItem.Click -= CloseInstrumentPositions;
         }
         if (closeGroupsItem != null)
         {
            closeGroupsItem.Click -= CloseGroupsFromMenu;
         }
         if (extraActionItem != null)
         {
            extraActionItem.Click -= OnExtraActionClick;
         }
         if (reversePositionItem != null)
         {
            reversePositionItem.Click -= OnReversePositionClick;
         }
         if (secondaryActionItem != null)
         {
            secondaryActionItem.Click -= OnSecondaryActionClick;
         }
         if (extraActionItem != null)
         {
            extraActionItem.Click -= OnExtraActionClick;
         }
         if (optionsItem != null)
         {
            optionsItem.Click -= OnOptionsClick;
         }
         if (productTypeItem != null)
         {
            productTypeItem.Click -= OnToggleProductTypeClick;
         }
         if (closeDropDown != null)
         {
            closeDropDown.DropDownItems.Clear();
            closeDropDown = null;
         }
         if (viewDropDown != null)
         {
            viewDropDown.DropDownItems.Clear();
            viewDropDown = null;
         }
         // Of the drop-downs, only this one is disposed here; the others are just cleared and
         // released.
         if (closeModeDropDown != null)
         {
            closeModeDropDown.DropDownItems.Clear();
            closeModeDropDown.Dispose();
            closeModeDropDown = null;
         }
         if (actionsDropDown != null)
         {
            actionsDropDown.DropDownItems.Clear();
            actionsDropDown = null;
         }
         if (contextMenu != null)
         {
            contextMenu.Closing -= OnMenuClosing;
            contextMenu.Opening -= OnOpening;
            // Each menu item's CheckedChanged and MouseDown handlers are removed; entries that are
            // not ToolStripMenuItem are skipped.
            for (int i = 0; i < contextMenu.Items.Count; i++)
            {
               var menuItem = contextMenu.Items[i] as ToolStripMenuItem;
               if (menuItem != null)
               {
                  menuItem.CheckedChanged -= OnMenuItemCheckedChanged;
                  menuItem.MouseDown -= OnMenuItemMouseDown;
                  menuItem = null;
               }
            }
            contextMenu = null;
         }
         base.destroy();
      }
   }
}
