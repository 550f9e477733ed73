/*
 * Shows the client settings' favorites lists as a drop-down of symbol lists and lets the user
 * create, rename, save, append to and delete them, writing each change through the settings Client
 * or the settings object. From construction until Dispose the control listens to the Client's
 * FavoritesChanged and ListRenamed events. FavoritesChanged rebuilds the menu through Repopulate
 * and BuildListItems, which creates a default list when none exist. Each menu item carries a
 * FavoriteListTag with the list's name, type and instrument descriptions, and Repopulate and
 * SelectedListName2 read these back. PopulateFavoritesMenu is a separate static helper that fills
 * any given menu item with the sorted list names.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using LorbeVik;
using LorbeVik.Cache.Instruments;
using LorbeVik.Cache.Positions;
using LorbeVik.Enums;
using com.TalnoNor.Services;
using com.TalnoNor.Services.GridService;
using com.TalnoNor.TradeLogic.Models.Helpers;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.cache.ContentDescription;
using com.TalnoNor.Trading.cache.Expiration;
using com.TalnoNor.Trading.cache.instruments;
using com.TalnoNor.Trading.cache.instruments.InstrumentDescriptions;
using com.TalnoNor.Trading.cache.instruments.LanguageAliases;
using com.TalnoNor.Trading.cache.orders;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.controls.element.baseTradeControl.grid;
using com.TalnoNor.Trading.controls.order;
using com.TalnoNor.Trading.util;
using ChartActionMenuItem = App.Panels.ChartActionMenuItem;

namespace OrderEntry2
{
    public partial class SymbolBasketOrderList : BasketOrderListCtrl
    {
        /// <summary>
        /// Returns the awmg value that BuildListItems set from the favorite's Name, which can
        /// differ from the menu text when a language alias is shown.
        /// </summary>
        public string SelectedListName2
        {
            get
            {
                // The selected list's item is the one SelectCurrentList checks (Selected is only the
                // highlight under the mouse, none when the list is selected by the program).
                App.Panels.FavoriteListTag api = DropDownItems.FirstOrDefault((ToolStripItem it) => it is ToolStripMenuItem item && item.Checked).Tag as App.Panels.FavoriteListTag;
                return api.awmg;
            }
        }

        public SymbolBasketOrderList()
            : base("panels.BasketOrder.BasketOrderListCtrl.AddSymbol.tooltip")
        {
            PlaceAllVisible = false;
            Dock = DockStyle.Top;
            // The handlers are added as new delegate instances; Dispose can still remove them
            // because delegates with the same target and method compare equal.
            Charting.AppContext.Instance.GetSettings().Client.FavoritesChanged += new Charting.SettingsChangedHandler(Repopulate);
            Charting.AppContext.Instance.GetSettings().Client.ListRenamed += OnListRenamed;
        }

        protected override void RenameList(string newName, string oldName)
        {
            Charting.AppContext.Instance.GetSettings().Client.RenameFavoritesList(oldName, newName);
        }

        protected override void CreateNewList(bool createDefault)
        {
            var newListName = createDefault ? Charting.Localization2.Translate("Panels.BasketOrders.BasketList.Default") : Charting.AppContext.Instance.GetSettings().Client.CreateUniqueListName();
            if (!createDefault)
            {
                // The dialog starts from a name given by CreateUniqueListName and checks input
                // through ValidateNewName; its result replaces the name computed above.
                newListName = App.ConnectionSetup.RenameDialog.ShowRenameDialog(Charting.AppContext.Instance.GetSettings().Client.CreateUniqueListName(), false, Charting.Localization2.Translate("panels.BasketOrder.BasketOrderListCtrl.List name"), Charting.Localization2.Translate("Panels.BasketPanel.NameListOfBasketOrders"), new[] { '*', '$', ':', ';' }, ValidateNewName, null);
            }
            if (string.IsNullOrEmpty(newListName))
            {
                return;
            }
            // The default path skipped validation, so every name is checked against the favorites
            // here before an empty list of type None is saved and selected.
            if (Charting.AppContext.Instance.GetSettings().GetFavorites().ContainsName(newListName))
            {
                AdvancedMessageBox.ShowWithFocus(string.Format(Charting.Localization2.Translate("panels.BasketOrder.BasketOrderListCtrl.alredy exists.."), newListName), Charting.Localization2.Translate("panels.BasketOrder.BasketOrderListCtrl.Create Failed"), MessageBoxButtons.OK, AdvancedMessageBoxIcon.None, true, null, null, true, "", MessageBoxOptions.None);
                return;
            }
            Charting.AppContext.Instance.GetSettings().SaveFavoritesList(newListName, new List<InstrumentItem>(), ugsB.FavoriteListType.None, null, true);
            SelectedListName = newListName;
        }

        private bool ValidateNewName(string newName, string oldName)
        {
            return ValidateListName(newName, null);
        }

        /// <summary>
        /// Same rule as the order basket list: true only for a changed name not already among the
        /// favorites. With a null oldName, as ValidateNewName passes, flag is false for any
        /// non-null name, so only whether the name exists decides.
        /// </summary>
        protected override bool ValidateListName(string newName, string oldName)
        {
            bool flag = newName == oldName;
            if (Charting.AppContext.Instance.GetSettings().GetFavorites().ContainsName(newName) && !flag)
            {
                AdvancedMessageBox.ShowWithFocus(string.Format(Charting.Localization2.Translate("panels.BasketOrder.BasketOrderListCtrl.alredy exists.."), newName), Charting.Localization2.Translate("panels.BasketOrder.BasketOrderListCtrl.Caption.Error"), MessageBoxButtons.OK, AdvancedMessageBoxIcon.None, true, null, null, true, "", MessageBoxOptions.None);
                return false;
            }
            return !flag;
        }

        protected override void Dispose(bool disposing)
        {
            Charting.AppContext.Instance.GetSettings().Client.FavoritesChanged -= new Charting.SettingsChangedHandler(Repopulate);
            Charting.AppContext.Instance.GetSettings().Client.ListRenamed -= OnListRenamed;
            base.Dispose(disposing);
        }

        public override void Repopulate()
        {
            try
            {
                List<ChartActionMenuItem> _ = BuildListItems();
                Populate(_);
                // Leaves the selection alone when any item's tag type is neither crxsB nor crwsB;
                // this includes items without a FavoriteListTag, whose null type matches neither.
                // Only when every list has one of those two types, or there are no lists, is the
                // first crxsB list selected.
                if (_.Any((ChartActionMenuItem l) => (l.Tag as App.Panels.FavoriteListTag)?.awmi != ugsB.FavoriteListType.crxsB && (l.Tag as App.Panels.FavoriteListTag)?.awmi != ugsB.FavoriteListType.crwsB))
                {
                    return;
                }
                ChartActionMenuItem api = _.FirstOrDefault((ChartActionMenuItem l) => (l.Tag as App.Panels.FavoriteListTag)?.awmi == ugsB.FavoriteListType.crxsB);
                if (!(api is null))
                {
                    // Repopulate also runs from the FavoritesChanged event, so when the caller is
                    // on another thread the selection change is posted to the control's thread
                    // with BeginInvoke.
                    if (InvokeRequired)
                        BeginInvoke((Func<string>)delegate ()
                        {
                            return SelectedListName = api.ToString();
                        });
                    else
                        SelectedListName = api.ToString();
                }
            }
            catch (Exception ex)
            {
                // Errors during the rebuild are logged here and do not reach the event that called
                // Repopulate.
                com.TalnoNor.Trading.util.Utils.LogException(ex, "SymbolBasketOrderList::Repopulate");
            }
        }

        public void OnListRenamed(string oldName, string newName)
        {
            // Only a rename of the selected list matters. Setting SelectedListName before
            // Repopulate keeps the selection on that list under its new name.
            if (SelectedListName == oldName)
            {
                SelectedListName = newName;
                Repopulate();
            }
        }

        private List<ChartActionMenuItem> BuildListItems()
        {
            // The favorites are read again after the default list is created, so the new list
            // appears in this build.
            if (Charting.AppContext.Instance.GetSettings().GetFavorites().Count == 0)
            {
                CreateNewList(true);
            }
            FavoritesList fobj = Charting.AppContext.Instance.GetSettings().GetFavorites();
            var res = new List<ChartActionMenuItem>();
            for (int i = 0; i < fobj.Count; i++)
            {
                Favorite item = fobj[i];
                App.Panels.FavoriteListTag api = new App.Panels.FavoriteListTag();
                api.awmh = item.Instruments.Select((InstrumentItem x) => x.InstrumentDescription).ToList();
                api.awmg = item.Name;
                api.awmi = item.ListType;
                App.Panels.FavoriteListTag api2 = api;
                InstrumentTypeLanguageAliases instrumentTypeLanguageAliases = (InstrumentTypeLanguageAliases)item.LanguageAliases;
                App.Panels.FavoriteListTag tag = api2;
                // The visible text is the current language alias when the list has aliases,
                // otherwise its name; the name stays in the tag for lookups.
                ChartActionMenuItem _ = new ChartActionMenuItem(instrumentTypeLanguageAliases?.GetCurrentAlias() ?? api2.awmg, "common_icons.16x16_icon_remove_default.png", "common_icons.16x16_icon_remove_hover.png", "common_icons.16x16_icon_rename_default.png", "common_icons.16x16_icon_rename_hover.png")
                {
                    KeepCloseButtonVisibility = true,
                    Tag = tag
                };
                res.Add(_);
            }
            return res;
        }

        protected override void VirtSaveList()
        {
            // Nothing is saved when aiax is null or returns null. With no selection, a unique name
            // from the Client is used and becomes the selection before the list is added.
            List<InstrumentItem> listBasketItems = aiax?.Invoke();
            if (listBasketItems == null)
            {
                return;
            }
            string text = SelectedListName;
            if (string.IsNullOrEmpty(text))
            {
                text = Charting.AppContext.Instance.GetSettings().Client.CreateUniqueListName();
            }
            SelectedListName = text;
            Charting.AppContext.Instance.GetSettings().Client.AddFavoritesList(text, listBasketItems);
        }

        protected override void RemoveList(string listName)
        {
            Charting.AppContext.Instance.GetSettings().Client.RemoveFavoritesList(listName);
        }

        /// <summary>
        /// Adds the symbols to the selected list instead of replacing its contents, and does
        /// nothing when no list is selected.
        /// </summary>
        public void SaveSymbols(List<InstrumentItem> savedSymbols)
        {
            string text = SelectedListName;
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            Charting.AppContext.Instance.GetSettings().Client.AppendFavoritesList(text, savedSymbols);
        }

        public static void PopulateFavoritesMenu(ToolStripMenuItem item, EventHandler onClick)
        {
            // Handlers are detached before the items are cleared so the old items no longer
            // reference onClick; removal only matches if the caller passes the same delegate each
            // time.
            foreach (object dropDownItem in item.DropDownItems)
            {
                if (dropDownItem is ToolStripMenuItem toolStripMenuItem)
                {
                    toolStripMenuItem.Click -= onClick;
                }
            }
            item.DropDownItems.Clear();
            // A menu item that is not available is left with an empty drop-down.
            if (!item.Available)
            {
                return;
            }
            List<string> list = Charting.AppContext.Instance.GetSettings().GetFavorites().Select((Favorite x) => x.Name).ToList();
            // The names are sorted with the default string comparison, not in favorites order, and
            // each item's Tag holds its name for onClick to read.
            list.Sort();
            foreach (string item2 in list)
            {
                ToolStripMenuItem toolStripMenuItem2 = new ToolStripMenuItem(item2);
                toolStripMenuItem2.Tag = item2;
                ToolStripMenuItem toolStripMenuItem3 = toolStripMenuItem2;
                toolStripMenuItem3.Click += onClick;
                item.DropDownItems.Add(toolStripMenuItem3);
            }
        }
    }
}
