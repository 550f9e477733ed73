/*
 * Keeps named baskets of orders in the current user's Baskets store and shows them in a list with
 * remove and rename buttons, handling the create, rename, save and delete requests of the base
 * list control. The constructor subscribes to the store's change notification and Dispose
 * unsubscribes, so each change rebuilds the list through Repopulate. Repopulate first creates a
 * default list when there are none. Names for new or saved lists come from GenerateListName or a
 * name dialog and are checked against existing names by ValidateListName. Saved contents come from
 * the OrdersProvider delegate.
 */
using System;
using System.Collections.Generic;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.util;
using NetTrader;
using System.Windows.Forms;
using Calendar;

using Localization;

namespace OrderEntry
{

    public partial class OrderBasketListControl : BasketListControlBase
    {
        public OrderBasketListControl() :
            base("panels.BasketOrder.BasketOrderListCtrl.AddOrder.tooltip")
        {
            AppContext2.AppContext.CurrentUser().Baskets.AddChangedHandler(OnBasketListsChanged);
        }
        protected override void RenameList(string newName, string oldName)
        {
            // The store receives the new name first and the old name second.
            AppContext2.AppContext.CurrentUser().Baskets.Rename(newName, oldName);
        }
        protected override bool ValidateListName(string newName, string oldName)
        {
            // Returns true only for a different name that is free. An unchanged name gives false
            // with no message, and a taken name gives false after an error box. For example,
            // renaming A to A gives false silently, while with a null old name (a new list) any
            // existing name is rejected.
            var equals = newName == oldName;
            if (AppContext2.AppContext.CurrentUser().Baskets.GetLists().ContainsKey(newName))
            {
                if (oldName == null || !equals)
                {
                    AdvancedMessageBox.ShowWithOptions($"Name '{newName}' alredy exists.", "Error",
                        MessageBoxButtons.OK, AdvancedMessageBoxIcon.None, true, null, null, true);
                    return false;
                }
            }
            return !equals;
        }

        protected override void CreateNewList(bool createDefault)
        {
            // The default path skips the dialog and its validator, so the existence check below is
            // the only guard against a duplicate default list.
            string name = createDefault
            ? Localizer.GetString("Panels.BasketOrders.BasketList.Default")
            : GenerateListName();

            if (!createDefault)
            {
                name = ShowListNameDialog(name,
                    Localizer.GetString("panels.BasketOrder.BasketOrderListCtrl.List name"),
                    ValidateNewListName);
            }

            if (!string.IsNullOrEmpty(name))
            {
                // A clash aborts without creating anything; otherwise the new list starts empty
                // and becomes the selection.
                if (AppContext2.AppContext.CurrentUser().Baskets.GetLists().ContainsKey(name))
                {
                    AdvancedMessageBox.ShowWithOptions(
                        string.Format(Localizer.GetString("panels.BasketOrder.BasketOrderListCtrl.alredy exists.."), name),
                        Localizer.GetString("panels.BasketOrder.BasketOrderListCtrl.Create Failed"),
                        MessageBoxButtons.OK, AdvancedMessageBoxIcon.None, true, null, null, true);
                    return;
                }

                AppContext2.AppContext.CurrentUser().Baskets.SaveList(name, new List<BasketEntry>());
                SelectedListName = name;
            }
        }

        /// <summary>
        /// Passing null as the old name treats the proposed name as new, so it is rejected if it
        /// already exists.
        /// </summary>
        private bool ValidateNewListName(string newName, string oldName) => ValidateListName(newName, null);

        public static string GenerateListName()
        {
            try
            {
                if (AppContext2.AppContext.CurrentUser() != null
                    && AppContext2.AppContext.CurrentUser().Baskets.GetListNames() != null)
                {
                    // Counts up from 1 until prefix plus number is unused. With P as the localized
                    // prefix and P1 and P2 taken, the loop stops at 3 and returns P3.
                    var i = 1;
                    var name = Localizer.GetString("Panels.BasketOrders.BasketList.Name");

                    while (AppContext2.AppContext.CurrentUser().Baskets.GetListNames().Contains(name + i)) i++;
                    return name + i;
                }
                else
                {
                    // With no user or no name list, nothing can be checked, so the first number is
                    // used.
                    return $"{Localizer.GetString("Panels.BasketOrders.BasketList.Name")}1";
                }
            }
            catch (Exception ex)
            {
                Utils.LogError(ex, "BasketPanel::getNameForList");
                // A failure is logged and yields an empty name, which callers treat as no name;
                // VirtSaveList then falls back to the dialog.
                return "";
            }
        }

        private static string ShowListNameDialog(string oldName, string caption, NameValidator handler) =>
            Dialogs.ShowNameDialog(oldName, false,
               caption ?? Localizer.GetString("Panels.BasketPanel.Save"),
               Localizer.GetString("Panels.BasketPanel.NameListOfBasketOrders"),
               new[] { '*', '$', ':', ';' }, handler);

        protected override void Dispose(bool disposing)
        {
            // Unsubscribing before base disposal keeps store changes from repopulating a disposed
            // control.
            AppContext2.AppContext.CurrentUser().Baskets.RemoveChangedHandler(OnBasketListsChanged);
            base.Dispose(disposing);
        }

        /// <summary>
        /// The changed list's name is ignored, and every change rebuilds all entries.
        /// </summary>
        private void OnBasketListsChanged(string nameList) => Repopulate();

        public override void Repopulate()
        {
            if (AppContext2.AppContext.CurrentUser().Baskets.GetListNames().Count == 0)
                CreateNewList(true);

            var splitOrderLists = new List<AppContext2.ListEntryItem>();
            foreach (var list in AppContext2.AppContext.CurrentUser().Baskets.GetListNames())
            {
                // Each entry carries the resources for the remove and rename icons in their
                // default and hover states, and its action buttons are enabled.
                AppContext2.ListEntryItem newItem = new AppContext2.ListEntryItem(list, "common_icons.16x16_icon_remove_default.png", "common_icons.16x16_icon_remove_hover.png", "common_icons.16x16_icon_rename_default.png", "common_icons.16x16_icon_rename_hover.png")

                {
                    ShowActionButtons = true
                };
                splitOrderLists.Add(newItem);
            }

            SetItems(splitOrderLists);
        }

        protected override void VirtSaveList()
        {
            try
            {
                // The name is the selected list, then a generated name, then the dialog only if
                // generation failed. If all three are empty, the save is cancelled.
                string oldName = SelectedListName;

                string name = oldName;
                if (string.IsNullOrEmpty(name))
                    name = GenerateListName();

                if (string.IsNullOrEmpty(name))
                    name = ShowListNameDialog(name, Localizer.GetString("Panels.BasketPanel.Save"), ValidateListName);

                if (string.IsNullOrEmpty(name))
                    return;

                // An existing name is accepted only when it is the selected list, which is then
                // overwritten; a generated or typed name that clashes aborts the save.
                if (AppContext2.AppContext.CurrentUser().Baskets.GetLists().ContainsKey(name))
                {
                    if (name != oldName)
                    {
                        AdvancedMessageBox.ShowWithOptions($"Name '{name}' alredy exists.", "Save failed",
                            MessageBoxButtons.OK, AdvancedMessageBoxIcon.None, true, null, null, true);
                        return;
                    }
                }

                // Save orders 
                List<BasketEntry> orders = OrdersProvider?.Invoke();
                // A missing provider or a null result cancels the save without touching the store
                // or the selection.
                if (orders == null)
                    return;

                AppContext2.AppContext.CurrentUser().Baskets.SaveList(name, orders);

                SelectedListName = name;
            }
            catch (Exception ex)
            {
                Utils.LogError(ex, "BasketPanel::basketListCtrl_SaveListEvent");
            }
        }

        protected override void RemoveList(string listName)
        {
            try
            {
                // Removal errors are logged and not rethrown.
                AppContext2.AppContext.CurrentUser().Baskets.RemoveList(listName);
            }
            catch (Exception ex)
            {
                Utils.LogError(ex, "BasketPanel::basketListCtrl_RemoveListEvent");
            }
        }
    }
}
