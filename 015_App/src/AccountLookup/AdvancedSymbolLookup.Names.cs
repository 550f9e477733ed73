using Resources;

namespace AccountLookup
{
    /// <summary>
    /// The lookup's members under the names the instrument details panel and the order entries call them by.
    /// </summary>
    public partial class AdvancedSymbolLookup
    {
        /// <summary>
        /// Raised when the user opens the lookup's list (the drop-down strip is clicked), before the list shows, so
        /// the owner can put the lookup's selection in step first (the option trader selects its current entry).
        /// </summary>
        public event ScreenEventHandler FilterRequested;

        /// <summary>
        /// Loads the instrument whose name the text holds, as picking it in the drop-down does (SelectInstrument);
        /// a name the instrument cache does not know selects nothing.
        /// </summary>
        public void loadInstrument()
        {
            SelectInstrument((object)global::Charting.UserSession.Current.GetInstrumentCache().GetInstrumentByName(Text));
        }

        /// <summary>A search of the lookup's data provider is running (the chart panel keeps only the latest linked symbol meanwhile).</summary>
        public bool IsBusy
        {
            get { return DataProvider != null && DataProvider.IsBusy; }
        }

        /// <summary>The typed text is looked up as the user types (after a short pause); on by default.</summary>
        public bool SearchOnType { get; set; } = true;

        /// <summary>An instrument picked from the list is looked up again by its description (off: it is taken as picked); on by default.</summary>
        public bool SearchOnItem { get; set; } = true;

        /// <summary>How the lookup lists its instruments: by symbol (BySymbol, Alphabetical), else as the instrument cache gives them.</summary>
        public void SetSortType(Data2.InstrumentSortType sortType)
        {
            if (DataProvider != null)
                DataProvider.SortBySymbol = sortType == Data2.InstrumentSortType.BySymbol || sortType == Data2.InstrumentSortType.Alphabetical;
        }

        /// <summary>Raised when the lookup's drop-down list closes (the depth panel hides its toolbar again then).</summary>
        public event ScreenEventHandler Closed;

        internal void RaiseClosed()
        {
            Closed?.Invoke(this);
        }

        /// <summary>The selected instrument's description; null when none is selected.</summary>
        public LorbeVik.Cache.Instruments.InstrumentDescription Description
        {
            get { return SelectedInstrument?.InstrumentDescription; }
        }

        /// <summary>
        /// The add-instruments popup's small box (the older add form shows descriptions there instead). Not the list mode
        /// (IsListModeEnabled): the popup takes the one instrument selected (InstrumentAddScreen.SelectedInstruments).
        /// </summary>
        public bool CompactMode { get; set; }

        /// <summary>
        /// Selects the entry at that position of the lookup's list (the option trader takes the first one); a position
        /// outside the list leaves the selection as it is.
        /// </summary>
        public void SelectIndex(int index)
        {
            var instruments = DataProvider?.LookupInstruments;
            if (instruments == null || index < 0 || index >= instruments.Count)
            {
                return;
            }
            SelectedInstrument = instruments[index];
        }


        /// <summary>
        /// Text typed into the lookup is still waiting for its search (the timer runs it shortly): an edit the
        /// instrument details panel cancels before it selects an instrument of its own.
        /// </summary>
        public bool IsEditing
        {
            get { return hasPendingSearch; }
        }
    }
}
