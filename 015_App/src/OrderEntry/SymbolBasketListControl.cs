/*
 * Shows the current user's favorite symbol lists with remove and rename buttons and handles
 * create, rename, save and delete requests against the Favorites store. The constructor hides the
 * save button, docks the control at the top and subscribes to the store's change and rename
 * notifications, which Dispose removes again. Repopulate turns each list into a WatchlistGroup
 * stored as its entry's Tag, and creates a default list when none exist. Saves take their contents
 * from SymbolsProvider or from a list the caller passes in.
 */
using LorbeVik.Cache.Instruments;
using Panels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using com.TalnoNor.Trading.cache.instruments;
using com.TalnoNor.Trading.controls.element;
using NetTrader;
using Localization;

namespace OrderEntry
{

    public partial class SymbolBasketListControl : BasketListControlBase
	{
		public SymbolBasketListControl():
			base("panels.BasketOrder.BasketOrderListCtrl.AddSymbol.tooltip")
		{
			ShowSaveButton = false;
			Dock = DockStyle.Top;
			
			AppContext2.AppContext.CurrentUser().Favorites().AddChangedHandler(Repopulate);
		    AppContext2.AppContext.CurrentUser().Favorites().AddRenamedHandler(OnListRenamed);
        }

		protected override void RenameList(string newName, string oldName)
		{
			// Unlike the order basket store, Favorites takes the old name first.
			AppContext2.AppContext.CurrentUser().Favorites().Rename(oldName, newName);
        }

		protected override void CreateNewList(bool createDefault)
		{
			string name = createDefault
				? Localizer.GetString("Panels.BasketOrders.BasketList.Default")
				: AppContext2.AppContext.CurrentUser().Favorites().GetNewListName();
		    if (!createDefault)
		    {
		        // The dialog proposes a freshly requested name, so the name computed above is kept
		        // only on the default path.
		        name = Dialogs.ShowNameDialog(AppContext2.AppContext.CurrentUser().Favorites().GetNewListName(), false,
		            Localizer.GetString("panels.BasketOrder.BasketOrderListCtrl.List name"),
		            Localizer.GetString("Panels.BasketPanel.NameListOfBasketOrders"),
		            new[] { '*', '$', ':', ';' }, ValidateNewListName);
		    }


            if (!string.IsNullOrEmpty(name))
			{
				// This check is needed because the default name bypasses the dialog's validator.
				if (AppContext2.AppContext.CurrentUser().Favorites().Exists(name))
				{
                    AdvancedMessageBox.ShowWithOptions(
                        string.Format(Localizer.GetString("panels.BasketOrder.BasketOrderListCtrl.alredy exists.."),name),
                        Localizer.GetString("panels.BasketOrder.BasketOrderListCtrl.Create Failed"),
                        MessageBoxButtons.OK, AdvancedMessageBoxIcon.None, true, null, null, true);
					return;
				}

                AppContext2.AppContext.CurrentUser().Favorites().CreateList(name, new List<InstrumentItem>());
				SelectedListName = name;
			}
		}

		/// <summary>
		/// A null old name makes any existing name fail validation.
		/// </summary>
		private bool ValidateNewListName(string newName, string oldName) => ValidateListName(newName, null);

		protected override bool ValidateListName(string newName, string oldName)
        {
            // An unchanged name returns false with no message, and a taken name returns false
            // after an error box. Only a free, different name returns true.
            var equals = newName == oldName;
            if(AppContext2.AppContext.CurrentUser().Favorites().Exists(newName) && !equals)
            {
                AdvancedMessageBox.ShowWithOptions($"Name '{newName}' alredy exists.", "Error",
                    MessageBoxButtons.OK, AdvancedMessageBoxIcon.None, true, null, null, true);
                return false;
            }

            return !equals;
		}

		protected override void Dispose(bool disposing)
		{
            // Both handlers are removed before disposal so store events stop reaching this
            // control.
            AppContext2.AppContext.CurrentUser().Favorites().RemoveChangedHandler(Repopulate);
            AppContext2.AppContext.CurrentUser().Favorites().RemoveRenamedHandler(OnListRenamed);
            base.Dispose(disposing);
		}

		public override void Repopulate()
		{
            try
            {
                var items = BuildListItems();
                SetItems(items);
            }
            catch (Exception ex)
            {
                // When building fails, SetItems is skipped, so the previous items stay shown.
                com.TalnoNor.Trading.util.Utils.LogException(ex, "SymbolBasketListControl::Repopulate");
            }
		}

        public void OnListRenamed(string oldName, string newName)
        {
            // Only a rename of the selected list matters here: the selection follows the new name
            // and the entries are rebuilt.
            if (SelectedListName == oldName)
            {
                SelectedListName = newName;
                Repopulate();
            }
        }

        private List<AppContext2.ListEntryItem> BuildListItems()
		{
		    // The lists are read again below, after any default list has been created.
		    if (AppContext2.AppContext.CurrentUser().Favorites().GetLists().Count == 0)
		        CreateNewList(true);

            FavoritesList favorites = AppContext2.AppContext.CurrentUser().Favorites().GetLists();
		    var fav = new List<WatchlistGroup>();
		    for (int i = 0; i < favorites.Count; i++)
		    {
		        Favorite favorite = favorites[i];
		        // Each favorite is copied into a group that holds its instruments' descriptions.
		        // The group becomes the entry's Tag, so a selected entry carries its symbols.
		        WatchlistGroup favoriteDescription = new WatchlistGroup
		        {
		            Instruments = favorite.Instruments.Select(x => x.InstrumentDescription).ToList(),
		            Name = favorite.Name
		        };
                fav.Add(favoriteDescription);
            }

		    return fav.Select(x => new AppContext2.ListEntryItem(
				x.Name,
				"common_icons.16x16_icon_remove_default.png",
				"common_icons.16x16_icon_remove_hover.png",
				"common_icons.16x16_icon_rename_default.png",
                "common_icons.16x16_icon_rename_hover.png")
            {
            	ShowActionButtons = true,
            	Tag = x
            }).ToList();
		}

		protected override void VirtSaveList()
		{
            // список инструментов
            var symbols = SymbolsProvider?.Invoke();

            // Without a provider or symbols, nothing is saved and the selection stays unchanged.
            if(symbols == null)
                return;

            // имя списка
            var name = SelectedListName;
            // An empty selection gets a name generated by the store, and unlike the order version,
            // no duplicate check or dialog follows.
            if (string.IsNullOrEmpty(name))
                name = AppContext2.AppContext.CurrentUser().Favorites().GetNewListName();

            SelectedListName = name;

            AppContext2.AppContext.CurrentUser().Favorites().SaveList(name, symbols);
        }

		protected override void RemoveList(string listName)
		{
            AppContext2.AppContext.CurrentUser().Favorites().RemoveList(listName);
		}

        public void SaveSymbolsToList(List<InstrumentItem> savedSymbols)
        {
            var name = SelectedListName;
            // Does nothing when no list is selected and never generates a name. It writes through
            // StoreList rather than SaveList.
            if (string.IsNullOrEmpty(name))
                return;

            AppContext2.AppContext.CurrentUser().Favorites().StoreList(name, savedSymbols);
        }
    }
}
