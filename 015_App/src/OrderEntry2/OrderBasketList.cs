/*
 * Lets the user create, rename, save, delete and pick named basket order lists, all stored through
 * the current user session's Manager. The control subscribes to the Manager's BasketUpdated event
 * at construction and removes the handler in Dispose; each notification rebuilds the drop-down
 * from BasketNames, first creating a default list when there are none. GenerateDefaultListName
 * proposes a numbered name, ShowNameDialog lets the user edit it with ValidateListName as the
 * check, and the create and save paths check again for duplicates before writing. The orders to
 * save come from the GetBasketOrders delegate, which the owner must set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows.Forms;
using LorbeVik.Cache.Instruments;
using LorbeVik.Cache.Positions;
using LorbeVik.Enums;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.controls.element.baseTradeControl.grid;
using com.TalnoNor.Trading.controls.order;
using com.TalnoNor.Trading.util;
using ChartActionMenuItem = App.Panels.ChartActionMenuItem;
using NameValidator = App.ConnectionSetup.NameCheckHandler;

namespace OrderEntry2
{
    public class OrderBasketList : BasketOrderListCtrl
    {
        /// <summary>Supplies the orders to store when a list is saved; null when there is nothing to save.</summary>
        public Func<List<OrderTypes.BasketOrder>> GetBasketOrders;

        public OrderBasketList() : base("panels.BasketOrder.BasketOrderListCtrl.AddOrder.tooltip")
        {
            // The Manager holds this handler until Dispose removes it; without that removal the
            // Manager would keep a reference to a disposed control and go on calling Repopulate on
            // it.
            global::Charting.UserSession.Current.Manager.BasketUpdated += OnListsChanged;
        }

        protected override void RenameList(string newName, string oldName)
        {
            global::Charting.UserSession.Current.Manager.RenameBasket(newName, oldName);
        }

        /// <summary>
        /// Returns true only for a changed name that no list already uses. Example: oldName "A" and
        /// newName "A" returns false with no message; newName "B" while a list "B" exists shows the
        /// error and returns false; any other new name returns true. A null oldName, as
        /// ValidateNewName passes, makes any existing name a conflict.
        /// </summary>
        protected override bool ValidateListName(string newName, string oldName)
        {
            var equals = newName == oldName;

            if (global::Charting.UserSession.Current.Manager.BasketLists.ContainsKey(newName) && (oldName == null || !equals))
            {
                AdvancedMessageBox.ShowWithFocus(string.Format(Charting.Localization2.Translate("panels.BasketOrder.BasketOrderListCtrl.alredy exists.."), newName),
                    Charting.Localization2.Translate("panels.BasketOrder.BasketOrderListCtrl.Caption.Error"), MessageBoxButtons.OK, AdvancedMessageBoxIcon.None, true, null, null, true, "", MessageBoxOptions.None);
                return false;
            }

            return !equals;
        }

        protected override void CreateNewList(bool createDefault)
        {
            // The default path uses a fixed translated name and skips the dialog, so that name is
            // only checked against existing lists further down; the other path offers a numbered
            // name that the user may edit.
            var newListName = createDefault ? Charting.Localization2.Translate("Panels.BasketOrders.BasketList.Default") : GenerateDefaultListName();
            if (!createDefault)
            {
                newListName = ShowNameDialog(newListName, Charting.Localization2.Translate("panels.BasketOrder.BasketOrderListCtrl.List name"), ValidateNewName);
            }

            // A null or empty name, such as one the dialog or a failed GenerateDefaultListName
            // yields, creates nothing.
            if (string.IsNullOrEmpty(newListName))
            {
                return;
            }

            // This second duplicate check is needed because the default path never ran the
            // validator.
            if (global::Charting.UserSession.Current.Manager.BasketLists.ContainsKey(newListName))
            {
                AdvancedMessageBox.ShowWithFocus(string.Format(Charting.Localization2.Translate("panels.BasketOrder.BasketOrderListCtrl.alredy exists.."), newListName),
                    Charting.Localization2.Translate("panels.BasketOrder.BasketOrderListCtrl.Create Failed"), MessageBoxButtons.OK, AdvancedMessageBoxIcon.None, true, null, null, true, "", MessageBoxOptions.None);
                return;
            }

            global::Charting.UserSession.Current.Manager.SetBasket(newListName, new List<OrderTypes.BasketOrder>());
            SelectedListName = newListName;
        }

        /// <summary>
        /// Passes null as the old name, so the new name is never treated as unchanged and any name
        /// already in use is refused.
        /// </summary>
        private bool ValidateNewName(string newName, string oldName)
        {
            return ValidateListName(newName, null);
        }

        /// <summary>
        /// Appends the smallest counter from 1 upward that gives a name not in BasketNames. For
        /// example, with prefix P and names P1 and P2 taken, the loop tries P1 and P2 and then
        /// returns P3. With no app context or name collection it returns P1 without checking. On
        /// any exception it logs and returns an empty string, which callers treat as no name.
        /// </summary>
        public static string GenerateDefaultListName()
        {
            try
            {
                if (Charting.AppContext.Instance != null && global::Charting.UserSession.Current.Manager.BasketNames != null)
                {
                    int num = 1;
                    string text = Charting.Localization2.Translate("Panels.BasketOrders.BasketList.Name");
                    while (global::Charting.UserSession.Current.Manager.BasketNames.Contains(text + num.ToString()))
                    {
                        num++;
                    }
                    return text + num;
                }
                return Charting.Localization2.Translate("Panels.BasketOrders.BasketList.Name") + "1";
            }
            catch (Exception ex)
            {
                Utils.LogException(ex, "BasketPanel::getNameForList");
                return "";
            }
        }

        private static string ShowNameDialog(string oldName, string caption, NameValidator handler)
        {
            // A null caption falls back to the translated Save text; the characters '*', '$', ':'
            // and ';' and the validator are passed to the rename dialog. Callers treat a null or
            // empty result as no name.
            return App.ConnectionSetup.RenameDialog.ShowRenameDialog(oldName, false, caption ?? Charting.Localization2.Translate("Panels.BasketPanel.Save"), Charting.Localization2.Translate("Panels.BasketPanel.NameListOfBasketOrders"), new[] { '*', '$', ':', ';' }, handler, null);
        }

        protected override void Dispose(bool disposing)
        {
            global::Charting.UserSession.Current.Manager.BasketUpdated -= OnListsChanged;
            base.Dispose(disposing);
        }

        private void OnListsChanged(string nameList)
        {
            Repopulate();
        }

        /// <summary>
        /// Guarantees at least one list by creating the default one when the Manager has none, then
        /// builds one menu item per name with remove and rename icons and the close button kept
        /// visible.
        /// </summary>
        public override void Repopulate()
        {
            if (global::Charting.UserSession.Current.Manager.BasketNames.Count == 0)
            {
                CreateNewList(createDefault: true);
            }
            List<ChartActionMenuItem> list = new List<ChartActionMenuItem>();
            foreach (string item2 in global::Charting.UserSession.Current.Manager.BasketNames)
            {
                ChartActionMenuItem menuItem = new ChartActionMenuItem(item2, "common_icons.16x16_icon_remove_default.png", "common_icons.16x16_icon_remove_hover.png", "common_icons.16x16_icon_rename_default.png", "common_icons.16x16_icon_rename_hover.png");
                menuItem.KeepCloseButtonVisibility = true;

                list.Add(menuItem);
            }
            Populate(list);
        }

        protected override void VirtSaveList()
        {
            try
            {
                // The name comes from the selection, else from GenerateDefaultListName, and only
                // when both are empty from the dialog. The generated name is empty only after that
                // method has logged an exception.
                string text = SelectedListName;
                if (string.IsNullOrEmpty(text))
                {
                    text = GenerateDefaultListName();
                }
                if (string.IsNullOrEmpty(text))
                {
                    text = ShowNameDialog(text, Charting.Localization2.Translate("Panels.BasketPanel.Save"), new NameValidator(ValidateListName));
                }
                if (string.IsNullOrEmpty(text))
                {
                    return;
                }
                // Saving over the selected list is allowed, but a different existing name is
                // refused so that another list is not overwritten.
                if (global::Charting.UserSession.Current.Manager.BasketLists.ContainsKey(text) && text != SelectedListName)
                {
                    AdvancedMessageBox.ShowWithFocus(string.Format(Charting.Localization2.Translate("panels.BasketOrder.BasketOrderListCtrl.alredy exists.."), text), Charting.Localization2.Translate("panels.BasketOrder.BasketOrderListCtrl.Save Failed"), MessageBoxButtons.OK, AdvancedMessageBoxIcon.None, true, null, null, true, "", MessageBoxOptions.None);
                    return;
                }
                // An unset delegate or a null result stops the save without changing the Manager
                // or the selection.
                var basketItems = GetBasketOrders?.Invoke();
                if (basketItems == null)
                {
                    return;
                }
                global::Charting.UserSession.Current.Manager.SetBasket(text, basketItems);
                SelectedListName = text;
            }
            catch (Exception ex)
            {
                Utils.LogException(ex, "BasketPanel::basketListCtrl_SaveListEvent");
            }
        }

        protected override void RemoveList(string listName)
        {
            try
            {
                // Failures are logged and not rethrown, so a failed delete leaves the control
                // usable.
                global::Charting.UserSession.Current.Manager.DeleteBasket(listName);
            }
            catch (Exception ex)
            {
                Utils.LogException(ex, "BasketPanel::basketListCtrl_RemoveListEvent");
            }
        }
    }
}
