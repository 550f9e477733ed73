namespace OrderEntry2
{
	/// <summary>
	/// What each kind of list control (symbol lists of the watchlist, order baskets) does with its stored
	/// lists; the control's menu calls these when the user creates, renames, removes or saves a list.
	/// </summary>
	public abstract partial class BasketOrderListCtrl
	{
		/// <summary>Refills the control from the stored lists.</summary>
		public abstract void Repopulate();

		protected abstract void CreateNewList(bool createDefault);

		protected abstract void RenameList(string newName, string oldName);

		protected abstract void RemoveList(string listName);

		/// <summary>True when newName may be used for the list now named oldName.</summary>
		protected abstract bool ValidateListName(string newName, string oldName);

		/// <summary>Stores the items of the selected list.</summary>
		protected abstract void VirtSaveList();
	}
}
