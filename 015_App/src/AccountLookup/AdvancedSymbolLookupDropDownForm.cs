/*
 * Shows a pop-up tree for picking trading instruments, grouped by exchange, instrument type and
 * group header, with futures contracts, option expiries and strikes loaded only when their nodes
 * are expanded. ShowForm (or the static SelectInstruments dialog) resets state through
 * PrepareForm, sets the data provider and starts ReloadDataAsync. That runs PopulateSymbolSearch,
 * which runs Populate; Populate rebuilds the tree and passes counts to UpdateUICallback, which
 * refreshes the exchange and type selectors on the main form's thread. Filter edits and selector
 * changes only set isWasChanged, and OnRefreshTick later runs the search and refreshes the OK
 * button. Node Name strings mark nodes that still need lazy loading, and quickTree_BeforeExpanding
 * reads them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using App.Trees;
using Bindings2;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using Controls2;
using Core2;
using Instruments2;
using Resources;
using Screens;
using LorbeVik.Cache.Instruments;

using SmartInputMode = AccountLookup.LookupInstrumentType;
using SelectionMode = App.Trees.SelectionMode;
using AdvancedLinkLabel = AdvancedControls.BrandingLinkLabel;
using InstrumentRequest = Charting.MarketDataSource;
using NodeEventArgs = App.Trees.QuickTreeNodeEventArgs;
using CustomPanel = AccountSelection.AdvancedMainBorderedPanel;

namespace AccountLookup
{
	using InstrumentCache = App.DataSource.InstrumentCache;
	[ScreenName("AdvancedSymbolLookupDropDownForm")]
	public partial class AdvancedSymbolLookupDropDownForm : AdvancedControls.AdvancedPopupForm, ISmartThemeFormable, ISmartDropDownForm
	{
		/// <summary>
		/// Built on first read and then reused. DisposeStatic nulls the backing field when a
		/// non-modal instance is disposed, so the next read builds a new form. There is no locking,
		/// so the first read is expected to happen on the UI thread.
		/// </summary>
		public static AdvancedSymbolLookupDropDownForm Instance
		{
			get
			{
				if (AdvancedSymbolLookupDropDownForm.advancedLookupDropDownForm == null)
				{
					AdvancedSymbolLookupDropDownForm.advancedLookupDropDownForm = new AdvancedSymbolLookupDropDownForm();
				}
				return AdvancedSymbolLookupDropDownForm.advancedLookupDropDownForm;
			}
		}

		/// <summary>
		/// PrepareForm sets this and HideForm clears it. While it is set, its option-master flag,
		/// type filter and cached lookup result change how the tree is built and searched.
		/// </summary>
		public virtual AdvancedSymbolLookup ActiveLookup { get; set; }

		/// <summary>
		/// Stored nowhere else: it reads and writes the tree's selection mode, with Multiple
		/// meaning list (modal) mode. Before the tree exists the getter returns false and the
		/// setter does nothing.
		/// </summary>
		private bool IsModalMode
		{
			get
			{
				if (this.quickTree == null)
				{
					return false;
				}
				return this.quickTree.SelectionMode == App.Trees.SelectionMode.Multiple;
			}
			set
			{
				if (this.quickTree != null)
				{
					this.quickTree.SelectionMode = (value ? App.Trees.SelectionMode.Multiple : App.Trees.SelectionMode.Single);
				}
			}
		}

		/// <summary>
		/// Same set as filterInstrumentTypes. Populate drops every instrument whose InstrType is in
		/// it, and null means nothing is dropped. PrepareForm resets it to null on each show.
		/// </summary>
		public HashSet<InstrumentTypeEnum> InstrumentTypesToIgnore
		{
			get
			{
				return this.filterInstrumentTypes;
			}
			set
			{
				this.filterInstrumentTypes = value;
			}
		}

		/// <summary>
		/// True when lookups go to a remote source. The provider's own data store wins over the
		/// session-wide instrument cache. When true, OnRefreshTick waits longer before searching,
		/// the selectors are always shown, and the exchange list comes from the provider rather
		/// than from the tree.
		/// </summary>
		private bool HasNonFixedInstruments
		{
			get
			{
				if (this.provider != null && this.provider.DataStore != null)
				{
					return this.provider.DataStore.UseRemoteLookup;
				}
				return global::Charting.UserSession.Current.GetInstrumentCache().UseRemoteLookup;
			}
		}

		private bool Use360Filters
		{
			get
			{
				return global::Charting.UserSession.Current.DCache.Rules.isAllowedForMyUser("FUNCTION_INSTRUMENT_LOOKUP_INSTRUMENT_TYPE_SEARCH_MODE");
			}
		}

		/// <summary>
		/// Re-read from the session setting on every access, so a changed setting takes effect on
		/// the next refresh. Any integer is cast to SearchMode without checking it is a defined
		/// member. A missing or non-numeric value falls back to MultiMenu.
		/// </summary>
		private SearchMode ExchangeAsMenuSelectionMode
		{
			get
			{
				int exchangeSelectionMode;
				if (int.TryParse(global::Charting.UserSession.Current.GetSetting("FUNCTION_INSTRUMENT_LOOKUP_EXCHANGE_SEARCH_MODE", (com.TalnoNor.Trading.cache.Account)null), out exchangeSelectionMode))
				{
					return (SearchMode)exchangeSelectionMode;
				}
				return SearchMode.MultiMenu;
			}
		}

		/// <summary>
		/// Same parsing and MultiMenu fallback as the exchange mode, but read from the
		/// instrument-type setting.
		/// </summary>
		private SearchMode InstrumentTypesAsMenuSelectionMode
		{
			get
			{
				int instrTypeSelectionMode;
				if (int.TryParse(global::Charting.UserSession.Current.GetSetting("FUNCTION_INSTRUMENT_LOOKUP_INSTRUMENT_TYPE_SEARCH_MODE", (com.TalnoNor.Trading.cache.Account)null), out instrTypeSelectionMode))
				{
					return (SearchMode)instrTypeSelectionMode;
				}
				return SearchMode.MultiMenu;
			}
		}

		/// <summary>
		/// Nodes copy the showCheckBoxes field when they are created, so changing this after
		/// Populate affects only nodes built later. The setter also shows or hides the select-all
		/// box.
		/// </summary>
		public bool ShowCheckBoxes
		{
			get
			{
				return this.showCheckBoxes;
			}
			set
			{
				this.showCheckBoxes = value;
				this.selectAllCheckBox.Visible = value;
			}
		}

		/// <summary>
		/// Places the form's top-left corner 5 pixels above and left of the lookup control's screen
		/// position, then lets CorrectPopupLocation adjust that point for the form's current size.
		/// For example, a lookup at screen (100, 200) proposes (95, 195) before correction. Without
		/// an active lookup the location is left alone.
		/// </summary>
		protected virtual void UpdateLocation()
		{
			if (this.ActiveLookup != null)
			{
				Point point = this.ActiveLookup.Parent.PointToScreen(this.ActiveLookup.Location);
				point.X -= 5;
				point.Y -= 5;
				Rectangle rectangle = new Rectangle(point.X, point.Y, base.Width, base.Height);
				point = AdvancedComboBox.CorrectPopupLocation(this.ActiveLookup, rectangle, false);
				base.Location = point;
			}
		}

		private void HideToolTip_Click(object sender, EventArgs e)
		{
			TooltipTypes.ToolTipR.Instance().HideTooltip(this);
		}

		/// <summary>
		/// Handles a pick in the single-menu exchange combo. The chosen item's value replaces the
		/// whole exchange selection, and isWasChanged makes the next refresh tick search again. It
		/// is ignored while ShowForm or SelectInstruments is filling controls, so those
		/// programmatic changes schedule no reload.
		/// </summary>
		private void viewModeButton_Click(object sender, EventArgs e)
		{
			if (this.isGroupHeadersChangingNow)
			{
				return;
			}
			object advancedComboBoxItem = ((ArrayList)this.exchangeMenuForViewModeComboBox.Items)[this.exchangeMenuForViewModeComboBox.SelectedIndex];
			if (advancedComboBoxItem == null || !(advancedComboBoxItem is Utils.ComboItem))
			{
				return;
			}
			Utils.ComboItem storedExchItem = advancedComboBoxItem as Utils.ComboItem;
			this.selectedExchange.Clear();
			this.selectedExchange.Add(storedExchItem.value.ToString());
			this.isWasChanged = true;
		}

		/// <summary>
		/// Single-menu type picks replace the type selection with one value. With no exchange
		/// control at all (mode None), the exchange selection is forced to "All Exchanges" because
		/// nothing else could set it.
		/// </summary>
		private void instrTypesMenuForViewModeComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (this.isGroupHeadersChangingNow)
			{
				return;
			}
			if (this.ExchangeAsMenuSelectionMode == SearchMode.None)
			{
				this.selectedExchange.Clear();
				this.selectedExchange.Add("All Exchanges");
			}
			object advancedComboBoxItem = ((ArrayList)this.instrTypesMenuForViewModeComboBox.Items)[this.instrTypesMenuForViewModeComboBox.SelectedIndex];
			if (advancedComboBoxItem == null || !(advancedComboBoxItem is Utils.ComboItem))
			{
				return;
			}
			Utils.ComboItem selectedInstrTypeItem = advancedComboBoxItem as Utils.ComboItem;
			this.selectedInstrTypes.Clear();
			this.selectedInstrTypes.Add((InstrumentTypeEnum)selectedInstrTypeItem.value);
			this.isWasChanged = true;
		}

		/// <summary>
		/// Routes an expand to a lazy loader based on the Name marker that Populate or an earlier
		/// load left on the node. IsBusy is checked before each load. The load methods are started
		/// without being awaited, so the expand goes on at once and the children appear when
		/// loading ends.
		/// </summary>
		private void quickTree_BeforeExpanding(object sender, NodeEventArgs ev)
		{
			string quickTreeNodeName = ev.Node.Name;
			if (quickTreeNodeName == "LazyLoadOptionOnExpand" && !ev.Node.IsBusy)
			{
				this.LazyLoadOptionOnExpand(ev.Node, ev.Node.Tag as Trading.Orders.IInstrument);
				return;
			}
			if (quickTreeNodeName == "LazyLoadStrikeOnExpand" && !ev.Node.IsBusy)
			{
				// The first child of a strike-marked expiry node holds the placeholder instrument.
				// It is read before the children are cleared, and the strike search then rebuilds
				// the children from it.
				Trading.Orders.IInstrument forwardInstrument = ((ev.Node.Childs.Count > 0) ? (ev.Node.Childs[0].Tag as Trading.Orders.IInstrument) : null);
				ev.Node.Childs.Clear();
				if (forwardInstrument != null)
				{
					this.LazyLoadStrikeOnExpand(ev.Node, forwardInstrument);
				}
			}
			// Root and contract nodes keep a child node in Tag, not an instrument. The instrument
			// that decides which loader to use is read through that child.
			Trading.Orders.IInstrument savedInstrument = null;
			InstrumentTreeNode quickTreeNode = ev.Node.Tag as InstrumentTreeNode;
			if (quickTreeNode != null)
			{
				savedInstrument = quickTreeNode.Tag as Trading.Orders.IInstrument;
			}
			// An expiry-marked node keeps its instrument two levels down (expiry child, then
			// instrument leaf), so that grandchild overrides what was read from Tag.
			if (quickTreeNodeName == "LazyLoadExpDateOnExpand")
			{
				savedInstrument = ((ev.Node.Childs.Count > 0 && ev.Node.Childs[0].Childs.Count > 0) ? (ev.Node.Childs[0].Childs[0].Tag as Trading.Orders.IInstrument) : null);
			}
			// Options load contracts first and expiries only once all contracts are loaded. Each
			// branch returns after starting one loader, so one expand triggers at most one load.
			if (savedInstrument != null && savedInstrument.InstrType == InstrumentTypeEnum.OPTIONS && !ev.Node.IsBusy)
			{
				if (!savedInstrument.AllContractsLoaded)
				{
					this.LazyLoadForwardOnExpand(ev.Node, savedInstrument);
					return;
				}
				if (!savedInstrument.AllExpDateLoaded)
				{
					this.LazyLoadOptionsOnExpand(ev.Node, savedInstrument);
					return;
				}
			}
			else if (savedInstrument != null && savedInstrument.InstrType == InstrumentTypeEnum.FUTURES && !ev.Node.IsBusy)
			{
				// Futures load only when the node's marker names the matching stage: contracts for
				// the contract marker, expiries for the expiry marker.
				if (!savedInstrument.AllContractsLoaded && quickTreeNodeName == "LazyLoadContractOnExpand")
				{
					this.LazyLoadForwardOnExpand(ev.Node, savedInstrument);
					return;
				}
				if (!savedInstrument.AllExpDateLoaded && quickTreeNodeName == "LazyLoadExpDateOnExpand")
				{
					this.LazyLoadOptionsOnExpand(ev.Node, savedInstrument);
				}
			}
		}

		/// <summary>
		/// Replaces a node's children with expiry groups, each holding one child per strike. The
		/// fetch runs on a worker task. Option-master mode and a missing provider skip this, and
		/// existing children are only marked busy during the wait.
		/// </summary>
		private async Task LazyLoadOptionsOnExpand(InstrumentTreeNode quickTreeNode, Trading.Orders.IInstrument instrument)
		{
			if (this.ActiveLookup != null && this.ActiveLookup.IsOptionMasterMode)
			{
				return;
			}
			if (this.provider == null)
			{
				return;
			}
			this.quickTree.InvalidateLayout();
			this.quickTree.RequestRedraw();
			MainForm.Instance.BeginInvoke(new Action(() => this.IsLoading = true));
			foreach (InstrumentTreeNode childNode in quickTreeNode.Childs)
			{
				if (!childNode.IsBusy)
				{
					childNode.IsBusy = true;
				}
			}
			// Expiries are requested for the forward base of an option, but for a future they are
			// requested for the future itself.
			Trading.Orders.IInstrument baseInstr = (instrument.InstrType == InstrumentTypeEnum.OPTIONS) ? instrument.ForwardBaseInstrument : instrument;
			List<Trading.Orders.IInstrument> expirations = await Task<List<Trading.Orders.IInstrument>>.Factory.StartNew(() => this.provider.GetExpirations(new InstrumentRequest(baseInstr, instrument.TradingExchange)));
			// A null result hides the loading indicator and leaves the marker in Name, so a later
			// expand can retry.
			if (expirations == null)
			{
				MainForm.Instance.BeginInvoke(new Action(() => this.IsLoading = false));
				return;
			}
			// Cleared only after a non-null result arrives, so a failed fetch keeps the old
			// children.
			quickTreeNode.Childs.Clear();
			foreach (Trading.Orders.IInstrument instr in expirations)
			{
				// The title is "<series group> (<short date>)" when a series group name exists,
				// otherwise just the short date. Instruments whose titles match share one expiry
				// node.
				string expDateText = (!string.IsNullOrEmpty(instr.SeriesGroupName)) ? (instr.SeriesGroupName + " (" + instr.ExpDate.ToShortDateString() + ")") : instr.ExpDate.ToShortDateString();
				InstrumentTreeNode expDateNode = quickTreeNode.Childs.Find((InstrumentTreeNode a) => a.Title == expDateText);
				if (expDateNode == null)
				{
					expDateNode = new InstrumentTreeNode(expDateText);
					expDateNode.HasCheckbox = this.showCheckBoxes;
					expDateNode.IsBusy = true;
					quickTreeNode.Childs.Add(expDateNode);
				}
				// The title is the strike price plus "Call" when PutCall is 0, else "Put"; for
				// example 105 with PutCall 0 gives "105 Call". A second instrument with the same
				// title under the same expiry is skipped, so the first one wins.
				string strike = instr.StrikePrice.ToString() + " " + ((instr.PutCall == 0) ? "Call" : "Put");
				InstrumentTreeNode strikeNode = expDateNode.Childs.Find((InstrumentTreeNode a) => a.Title == strike);
				if (strikeNode == null)
				{
					strikeNode = new InstrumentTreeNode(strike)
					{
						Tag = instr
					};
					strikeNode.HasCheckbox = true;
					expDateNode.Childs.Add(strikeNode);
				}
				// A placeholder strike (price -1 or 0 plus the Exp2 marker text) marks its expiry
				// node so that expanding it runs the strike search.
				if ((instr.StrikePrice == -1.0 || instr.StrikePrice == 0.0) && instr.Exp2 == "fakeNonFixedInstrument")
				{
					expDateNode.Name = "LazyLoadStrikeOnExpand";
				}
			}
			MainForm.Instance.BeginInvoke(new Action(() => this.IsLoading = false));
			// Removing the marker stops later expands from loading this node again.
			quickTreeNode.Name = null;
			this.quickTree.InvalidateLayout();
			this.quickTree.RequestRedraw();
		}

		/// <summary>
		/// Expands an option root shown in option-master mode. It fetches the real option by the
		/// placeholder's id and route and builds a future/expiry/strike hierarchy beneath it.
		/// </summary>
		private async Task LazyLoadOptionOnExpand(InstrumentTreeNode quickTreeNode, Trading.Orders.IInstrument fakeInstr)
		{
			// The fetch and sort run on a worker task. Sorting with InstrumentComparer fixes the
			// order in which future, expiry and strike nodes are created below.
			MainForm.Instance.BeginInvoke(new Action(() => this.IsLoading = true));
			List<Trading.Orders.IInstrument> strikes = await Task.Run<List<Trading.Orders.IInstrument>>(() =>
			{
				Trading.Orders.IInstrument optionInstrument = this.provider.DataStore.GetOptionInstrument(fakeInstr.InstrumentId, fakeInstr.RouteId);
				if (optionInstrument == null)
				{
					return new List<Trading.Orders.IInstrument>();
				}
				List<Trading.Orders.IInstrument> result = this.provider.DataStore.GetStrikes(optionInstrument.InstrumentId, optionInstrument.RouteId, null);
				result.Sort(new InstrumentComparer());
				return result;
			});
			quickTreeNode.Childs.Clear();
			// The placeholder was counted once under OPTIONS in both totals. It is subtracted
			// here, and each real strike adds one back. For example, 5 with one placeholder
			// expanding into 3 strikes becomes 5 - 1 + 3 = 7.
			this.mergedDicCounts[InstrumentTypeEnum.OPTIONS] -= 1;
			this.mergedDicFilterCounts[InstrumentTypeEnum.OPTIONS] -= 1;
			if (strikes.Count != 0)
			{
				foreach (Trading.Orders.IInstrument instr in strikes)
				{
					InstrumentTreeNode parentNode = quickTreeNode;
					// When the placeholder's base is a future, strikes are grouped under one node
					// per forward base instrument. The match compares the instrument by reference,
					// not by name.
					if (fakeInstr.ForwardBaseInstrument.isFutureSymbol())
					{
						parentNode = quickTreeNode.Childs.Find((InstrumentTreeNode a) => a.Tag == (object)instr.ForwardBaseInstrument);
						if (parentNode == null)
						{
							parentNode = new InstrumentTreeNode(instr.ForwardBaseInstrument.DisplayName, instr.ForwardBaseInstrument.Description, fakeInstr.TradingExchange)
							{
								Tag = instr.ForwardBaseInstrument
							};
							parentNode.auxiliaryItemImage = quickTreeNode.auxiliaryItemImage;
							parentNode.FlagImage = App.Rendering.InstrumentImageCache.GetCountryFlag(instr.ForwardBaseInstrument.CountryId, App.Runtime.ScaleMode.UI);
							parentNode.HasCheckbox = this.showCheckBoxes;
							parentNode.IsBusy = true;
							quickTreeNode.Childs.Add(parentNode);
						}
					}
					// Expiry nodes are matched by short-date title within their parent, so strikes
					// sharing a date land under one node.
					InstrumentTreeNode expDateNode = parentNode.Childs.Find((InstrumentTreeNode a) => a.Title == instr.ExpDate.ToShortDateString());
					if (expDateNode == null)
					{
						expDateNode = new InstrumentTreeNode(instr.ExpDate.ToShortDateString(), instr.SeriesDescription);
						expDateNode.auxiliaryItemImage = parentNode.auxiliaryItemImage;
						expDateNode.HasCheckbox = this.showCheckBoxes;
						expDateNode.IsBusy = true;
						parentNode.Childs.Add(expDateNode);
					}
					InstrumentTreeNode strikeNode = new InstrumentTreeNode(instr.DisplayName, instr.Description, instr.TradingExchange)
					{
						Tag = instr
					};
					strikeNode.auxiliaryItemImage = parentNode.auxiliaryItemImage;
					strikeNode.FlagImage = App.Rendering.InstrumentImageCache.GetCountryFlag(instr.CountryId, App.Runtime.ScaleMode.UI);
					strikeNode.HasCheckbox = this.showCheckBoxes;
					expDateNode.Childs.Add(strikeNode);
					this.mergedDicCounts[InstrumentTypeEnum.OPTIONS] += 1;
					this.mergedDicFilterCounts[InstrumentTypeEnum.OPTIONS] += 1;
				}
			}
			else
			{
				// With no strikes returned, the placeholder node and any ancestors left without
				// children are removed from the tree.
				this.quickTree.RemoveNodeAndEmptyParents(quickTreeNode);
			}
			MainForm.Instance.BeginInvoke(new Action(() => this.IsLoading = false));
			quickTreeNode.Name = null;
			this.quickTree.InvalidateLayout();
			// Item counts on every root are recomputed because nodes were added or removed under
			// one branch.
			foreach (InstrumentTreeNode rootNode in this.quickTree.RootNodes)
			{
				this.CountNodeItems(rootNode);
			}
			this.quickTree.RequestRedraw();
			// Copies are handed to the stored callback because UpdateUICallback inserts "All
			// Exchanges" into the list it receives, and that must not change the saved snapshot.
			List<string> exchanges = new List<string>(this.mergedExchanges);
			Dictionary<InstrumentTypeEnum, int> dicCounts = new Dictionary<InstrumentTypeEnum, int>(this.mergedDicCounts);
			Dictionary<InstrumentTypeEnum, int> dicFiltersCounts = new Dictionary<InstrumentTypeEnum, int>(this.mergedDicFilterCounts);
			if (this.updateCallback != null)
			{
				this.updateCallback(exchanges, dicCounts, dicFiltersCounts, this.topExchanges, this.topInstrTypes);
			}
		}

		/// <summary>
		/// Runs the strike search on a pool thread and appends one checkable leaf per option found,
		/// using the current filter text. Unlike the async loaders, it adds to the node's existing
		/// children instead of clearing them.
		/// </summary>
		private void LazyLoadStrikeOnExpand(InstrumentTreeNode quickTreeNode, Trading.Orders.IInstrument fakeInstr)
		{
			ThreadPool2.QueueUserWorkItem(new WaitCallback(delegate(object empty)
			{
				this.quickTree.InvalidateLayout();
				this.quickTree.RequestRedraw();
				MainForm.Instance.BeginInvoke(new Action(() => this.IsLoading = true));
				if (this.provider == null)
				{
					return;
				}
				// FindOptionInstruments takes the placeholder and the filter text, so a filtered
				// lookup shows only matching strikes.
				foreach (Trading.Orders.IInstrument instrument in this.provider.FindOptionInstruments(fakeInstr, this.currentFilter))
				{
					InstrumentTreeNode instrumentNode = new InstrumentTreeNode(instrument.DisplayName, instrument.Description, instrument.TradingExchange)
					{
						Tag = instrument
					};
					instrumentNode.FlagImage = App.Rendering.InstrumentImageCache.GetCountryFlag(instrument.CountryId, App.Runtime.ScaleMode.UI);
					instrumentNode.HasCheckbox = this.showCheckBoxes;
					quickTreeNode.Childs.Add(instrumentNode);
				}
				MainForm.Instance.BeginInvoke(new Action(() => this.IsLoading = false));
				quickTreeNode.Name = null;
				this.quickTree.InvalidateLayout();
				this.quickTree.RequestRedraw();
			}));
		}

		/// <summary>
		/// Fills a root with its contracts. For option roots, each contract gets an expiry-level
		/// child holding one instrument leaf, the same shape Populate builds, so later expands find
		/// the instrument the same way.
		/// </summary>
		private async Task LazyLoadForwardOnExpand(InstrumentTreeNode quickTreeNode, Trading.Orders.IInstrument instrument)
		{
			if (this.ActiveLookup != null && this.ActiveLookup.IsOptionMasterMode)
			{
				return;
			}
			if (this.provider == null)
			{
				return;
			}
			// Children are cleared before the fetch, so the node shows empty while loading.
			quickTreeNode.Childs.Clear();
			MainForm.Instance.BeginInvoke(new Action(() => this.IsLoading = true));
			this.quickTree.InvalidateLayout();
			this.quickTree.RequestRedraw();
			List<Trading.Orders.IInstrument> contracts = await Task<List<Trading.Orders.IInstrument>>.Factory.StartNew(() => this.provider.GetContracts(new InstrumentRequest(instrument, instrument.TradingExchange)));
			if (contracts == null)
			{
				return;
			}
			// One options icon is fetched once and shared by every node built in the loop.
			Image optionsImage = App.Rendering.InstrumentImageCache.GetInstrumentTypeImage(InstrumentTypeEnum.OPTIONS, false, App.Runtime.ScaleMode.UI);
			foreach (Trading.Orders.IInstrument instr in contracts)
			{
				string displayName = instr.DisplayName;
				// Contracts whose display name already exists among the children are not added
				// again.
				InstrumentTreeNode contractNode = quickTreeNode.Childs.Find((InstrumentTreeNode a) => a.Title == instr.DisplayName);
				Trading.Orders.IInstrument savedInstrument = null;
				InstrumentTreeNode tagNode = quickTreeNode.Tag as InstrumentTreeNode;
				if (tagNode != null)
				{
					savedInstrument = tagNode.Tag as Trading.Orders.IInstrument;
				}
				// Option roots are recognised through the child node kept in Tag, as in
				// quickTree_BeforeExpanding. A lookup limited to instrument lists turns this off.
				bool isOptionContract = savedInstrument != null && savedInstrument.InstrType == InstrumentTypeEnum.OPTIONS && (this.ActiveLookup == null || this.ActiveLookup.InstrumentTypeFilter != SmartInputMode.InstrumentListOnly);
				// The name filter applies only to non-option contracts. Matching is a
				// case-insensitive substring test, so filter "AB" keeps "xab1".
				bool useNameFilter = !string.IsNullOrEmpty(this.currentFilter) && !isOptionContract;
				if (contractNode == null && (!useNameFilter || displayName.IndexOf(this.currentFilter, StringComparison.InvariantCultureIgnoreCase) >= 0))
				{
					contractNode = new InstrumentTreeNode(displayName)
					{
						Tag = instr
					};
					contractNode.HasCheckbox = this.showCheckBoxes;
					contractNode.IsBusy = true;
					contractNode.auxiliaryItemImage = optionsImage;
					quickTreeNode.Childs.Add(contractNode);
				}
				// Runs for new contracts and for ones already present, so a repeated load of an
				// existing option contract adds another expiry child to it.
				if (isOptionContract && contractNode != null)
				{
					bool isFakeNonFixedInstrumentItem = (savedInstrument.StrikePrice == -1.0 || savedInstrument.StrikePrice == 0.0) && savedInstrument.Exp2 == "fakeNonFixedInstrument";
					// A contract whose expiries are not all loaded gets the expiry marker, and the
					// parent loses its contract marker.
					if (!instr.AllExpDateLoaded)
					{
						quickTreeNode.Name = null;
						contractNode.Name = "LazyLoadExpDateOnExpand";
					}
					InstrumentTreeNode expDateNode = new InstrumentTreeNode(instr.DisplayName);
					expDateNode.IsBusy = true;
					expDateNode.HasCheckbox = this.showCheckBoxes;
					expDateNode.auxiliaryItemImage = optionsImage;
					contractNode.Childs.Add(expDateNode);
					if (isFakeNonFixedInstrumentItem)
					{
						expDateNode.Name = "LazyLoadStrikeOnExpand";
					}
					InstrumentTreeNode instrumentNode = new InstrumentTreeNode(instr.DisplayName)
					{
						Tag = instr
					};
					instrumentNode.HasCheckbox = this.showCheckBoxes;
					instrumentNode.auxiliaryItemImage = optionsImage;
					expDateNode.Childs.Add(instrumentNode);
					// The contract's Tag points at the instrument leaf, which is how
					// quickTree_BeforeExpanding reaches the instrument later.
					contractNode.Tag = instrumentNode;
				}
			}
			MainForm.Instance.BeginInvoke(new Action(() => this.IsLoading = false));
			quickTreeNode.Name = null;
			this.quickTree.InvalidateLayout();
			this.quickTree.RequestRedraw();
		}

		/// <summary>
		/// Rebuilds the exchange selector from the names given. Calls from another thread are
		/// re-sent to the UI thread with a blocking Invoke. In remote mode the given list is
		/// replaced in place with the provider's sorted list.
		/// </summary>
		private void RefreshExchangesAndInstrTypes(List<string> exchangeExist)
		{
			if (this.exchDropDown.InvokeRequired)
			{
				this.exchDropDown.Invoke(new Action<List<string>>(this.RefreshExchangesAndInstrTypes), new object[] { exchangeExist });
				return;
			}
			List<string> list = this.provider.GetAllFilteredExchangesList();
			if (this.HasNonFixedInstruments)
			{
				exchangeExist.Clear();
				list.Sort();
				exchangeExist.AddRange(list);
			}
			// In single-menu mode the combo keeps its previous index when that index is above 0
			// and still in range; otherwise it falls back to the first entry. "All Exchanges" is
			// never shown as an item.
			if (this.ExchangeAsMenuSelectionMode == SearchMode.SingleMenu)
			{
				int comboedExchIndexBeforeChanging = this.exchangeMenuForViewModeComboBox.SelectedIndex;
				this.exchangeMenuForViewModeComboBox.Items.Clear();
				List<Utils.ComboItem> comboItems = new List<Utils.ComboItem>();
				foreach (string name in exchangeExist)
				{
					if (name != "All Exchanges" && list.Contains(name))
					{
						Utils.ComboItem comboItem = new Utils.ComboItem(name, name);
						comboItems.Add(comboItem);
					}
				}
				this.exchangeMenuForViewModeComboBox.Items.AddRange(comboItems.ToArray());
				// For example, index 3 kept with 5 items stays at 3, but with only 2 items it
				// becomes 0.
				this.exchangeMenuForViewModeComboBox.SelectedIndex = ((comboedExchIndexBeforeChanging > 0 && comboedExchIndexBeforeChanging < this.exchangeMenuForViewModeComboBox.Items.Count) ? comboedExchIndexBeforeChanging : 0);
				return;
			}
			// The count includes the "All Exchanges" entry that UpdateUICallback may have
			// inserted, so one real exchange plus that entry fills the multi-select list. Every
			// entry starts checked, and only names the provider also lists are kept.
			if (exchangeExist.Count > 1)
			{
				List<Utils.BoolValue> list2 = new List<Utils.BoolValue>();
				foreach (string item2 in exchangeExist)
				{
					if (item2 != "All Exchanges" && list.Contains(item2))
					{
						list2.Add(new Utils.BoolValue(item2, true, item2, null));
					}
				}
				this.exchDropDown.Values = list2;
				return;
			}
			// With at most one name, the multi-select list is emptied instead of rebuilt.
			if (this.exchDropDown.Values != null)
			{
				this.exchDropDown.Values.Clear();
			}
		}

		/// <summary>
		/// Rebuilds the type selector from the keys of the count dictionary. Calls from another
		/// thread are re-sent to the UI thread with a blocking Invoke. In remote mode, types the
		/// tree did not contain still have to be listed, so entries of 1 are written for them
		/// first; this overwrites any count already stored under those keys.
		/// </summary>
		private void RefreshExchangesInstrTypes(Dictionary<InstrumentTypeEnum, int> dicCounts)
		{
			if (this.typeDropDown.InvokeRequired)
			{
				this.typeDropDown.Invoke(new Action<Dictionary<InstrumentTypeEnum, int>>(this.RefreshExchangesInstrTypes), new object[] { dicCounts });
				return;
			}
			if (this.HasNonFixedInstruments)
			{
				// Option-master or instrument-list lookups offer options only, and the
				// futures-root selection mode offers futures only.
				if (this.provider != null && (this.provider.IsOptionMasterLookupMode || this.provider.InputMode == SmartInputMode.InstrumentListOnly))
				{
					dicCounts[InstrumentTypeEnum.OPTIONS] = 1;
				}
				else if (this.selectionMode == SelectionMode.SelectionFromFutRootToAllContracts)
				{
					dicCounts[InstrumentTypeEnum.FUTURES] = 1;
				}
				else
				{
					// In the remaining remote cases, every type in this fixed set that
					// IsInstrumentTypeAllowed does not exclude is added.
					InstrumentTypeEnum[] instrumentTypes = new InstrumentTypeEnum[]
					{
						InstrumentTypeEnum.CFD,
						InstrumentTypeEnum.FUTURES,
						InstrumentTypeEnum.FOREX,
						InstrumentTypeEnum.EQUITIES,
						InstrumentTypeEnum.OPTIONS,
						InstrumentTypeEnum.INDICES,
						InstrumentTypeEnum.CRYPTO_CCY,
						InstrumentTypeEnum.SPREADBET,
						InstrumentTypeEnum.BOND,
						InstrumentTypeEnum.ETF,
						InstrumentTypeEnum.TBILL,
						InstrumentTypeEnum.SPOT,
						InstrumentTypeEnum.CORPORATE,
						InstrumentTypeEnum.FUND
					};
					foreach (InstrumentTypeEnum instrType in instrumentTypes)
					{
						if (!this.IsInstrumentTypeAllowed(instrType))
						{
							dicCounts[instrType] = 1;
						}
					}
				}
				// The Null key holds the totals and is never offered as a type. Items follow the
				// dictionary's key order.
				if (this.InstrumentTypesAsMenuSelectionMode == SearchMode.SingleMenu)
				{
					int comboedInstrTypesIndexBeforeChanging = this.instrTypesMenuForViewModeComboBox.SelectedIndex;
					List<Utils.ComboItem> comboItems = new List<Utils.ComboItem>();
					foreach (InstrumentTypeEnum instrType in dicCounts.Keys)
					{
						if (instrType != InstrumentTypeEnum.Null)
						{
							Utils.ComboItem comboItem = new Utils.ComboItem(Utils.GetInstrumentCategory(instrType, false), instrType);
							comboItems.Add(comboItem);
						}
					}
					this.instrTypesMenuForViewModeComboBox.Items.Clear();
					this.instrTypesMenuForViewModeComboBox.Items.AddRange(comboItems.ToArray());
					// Index choice: keep the previous index if still valid, else futures in
					// futures-root mode, else the first selected type, else EQUITIES. With an
					// empty type selection nothing is selected.
					if (comboedInstrTypesIndexBeforeChanging >= 0 && comboedInstrTypesIndexBeforeChanging < this.instrTypesMenuForViewModeComboBox.Items.Count)
					{
						this.instrTypesMenuForViewModeComboBox.SelectedIndex = comboedInstrTypesIndexBeforeChanging;
						return;
					}
					if (this.selectionMode == SelectionMode.SelectionFromFutRootToAllContracts)
					{
						ComboBoxHelper.SelectValue(this.instrTypesMenuForViewModeComboBox, InstrumentTypeEnum.FUTURES);
						return;
					}
					if (this.selectedInstrTypes.Count > 0 && !ComboBoxHelper.SelectValue(this.instrTypesMenuForViewModeComboBox, this.selectedInstrTypes[0]))
					{
						ComboBoxHelper.SelectValue(this.instrTypesMenuForViewModeComboBox, InstrumentTypeEnum.EQUITIES);
					}
					return;
				}
				List<Utils.BoolValue> list = new List<Utils.BoolValue>();
				foreach (InstrumentTypeEnum instrType in dicCounts.Keys)
				{
					if (instrType != InstrumentTypeEnum.Null)
					{
						list.Add(new Utils.BoolValue(Utils.GetInstrumentCategory(instrType, false), true, instrType, null));
					}
				}
				this.typeDropDown.Values = list;
				return;
			}
			// In local mode the dictionary always has the Null totals key after Populate, so more
			// than one entry means at least one real type. Item texts here are the enum's integer
			// values; LocalizeDropDownWithExchangeSelectionCheckIfNeed later replaces them with
			// category labels and counts.
			if (dicCounts.Count > 1)
			{
				if (this.InstrumentTypesAsMenuSelectionMode == SearchMode.SingleMenu)
				{
					List<Utils.ComboItem> comboItems2 = new List<Utils.ComboItem>();
					foreach (InstrumentTypeEnum instrType in dicCounts.Keys)
					{
						int i = (int)instrType;
						if (i != -1)
						{
							Utils.ComboItem comboItem2 = new Utils.ComboItem(i.ToString(), i);
							comboItems2.Add(comboItem2);
						}
					}
					this.instrTypesMenuForViewModeComboBox.Items.Clear();
					this.instrTypesMenuForViewModeComboBox.Items.AddRange(comboItems2.ToArray());
					this.instrTypesMenuForViewModeComboBox.SelectedIndex = 0;
					// Index 0 is the default. The scan moves the selection to EQUITIES if it is
					// present, and the last match wins.
					for (int k = 0; k < this.instrTypesMenuForViewModeComboBox.Items.Count; k++)
					{
						if ((InstrumentTypeEnum)((Utils.ComboItem)((ArrayList)this.instrTypesMenuForViewModeComboBox.Items)[k]).value == InstrumentTypeEnum.EQUITIES)
						{
							this.instrTypesMenuForViewModeComboBox.SelectedIndex = k;
						}
					}
					return;
				}
				List<Utils.BoolValue> list2 = new List<Utils.BoolValue>();
				foreach (InstrumentTypeEnum instrType in dicCounts.Keys)
				{
					int l = (int)instrType;
					if (l != -1)
					{
						list2.Add(new Utils.BoolValue(l, true, l, null));
					}
				}
				this.typeDropDown.Values = list2;
				return;
			}
			// With no real type, single-menu mode empties the combo and multi-select mode empties
			// the list. Nothing happens when the multi-select list was never set.
			if (this.typeDropDown.Values != null)
			{
				if (this.InstrumentTypesAsMenuSelectionMode == SearchMode.SingleMenu)
				{
					this.instrTypesMenuForViewModeComboBox.Items.Clear();
					return;
				}
				this.typeDropDown.Values.Clear();
			}
		}

		/// <summary>
		/// Callers treat true as "leave this type out": Populate skips such instruments, and
		/// RefreshExchangesInstrTypes lists only types for which this is false. Most cases return
		/// whether the type's localization key is hidden, and types not listed return false, so
		/// they always stay.
		/// </summary>
		protected bool IsInstrumentTypeAllowed(InstrumentTypeEnum instrumentTypeEnum)
		{
			switch (instrumentTypeEnum)
			{
			case InstrumentTypeEnum.FOREX:
				return Localizer.IsHidden("panel.AdvancedSymbolLookupDropDownForm.Forex");
			case InstrumentTypeEnum.EQUITIES:
				return Localizer.IsHidden("panel.AdvancedSymbolLookupDropDownForm.Equities");
			case InstrumentTypeEnum.FUTURES:
				// Futures are also left out whenever CachedInstrument.IsAggregatedProvider reports
				// true, whatever the localization key says.
				return Localizer.IsHidden("panel.AdvancedSymbolLookupDropDownForm.Futures") || CachedInstrument.IsAggregatedProvider();
			case InstrumentTypeEnum.OPTIONS:
				return this.provider == null || !this.provider.HideOptions || Localizer.IsHidden("panel.AdvancedSymbolLookupDropDownForm.Options");
			case InstrumentTypeEnum.CFD:
				return Localizer.IsHidden("panel.AdvancedSymbolLookupDropDownForm.CFDs");
			case InstrumentTypeEnum.Bundle:
				return Localizer.IsHidden("panel.AdvancedSymbolLookupDropDownForm.CFDs");
			case InstrumentTypeEnum.INDICES:
				return Localizer.IsHidden("panel.AdvancedSymbolLookupDropDownForm.indices");
			case InstrumentTypeEnum.CRYPTO_CCY:
				return Localizer.IsHidden("panel.AdvancedSymbolLookupDropDownForm.crypto");
			case InstrumentTypeEnum.SPREADBET:
				return Localizer.IsHidden("panel.AdvancedSymbolLookupDropDownForm.Spreadbet");
			case InstrumentTypeEnum.BOND:
				return Localizer.IsHidden("panel.AdvancedSymbolLookupDropDownForm.Bonds");
			case InstrumentTypeEnum.ETF:
				return Localizer.IsHidden("panel.AdvancedSymbolLookupDropDownForm.ETFs");
			case InstrumentTypeEnum.TBILL:
				return Localizer.IsHidden("panel.AdvancedSymbolLookupDropDownForm.TBill");
			case InstrumentTypeEnum.SPOT:
				return Localizer.IsHidden("panel.AdvancedSymbolLookupDropDownForm.Spot");
			case InstrumentTypeEnum.CORPORATE:
				return Localizer.IsHidden("panel.AdvancedSymbolLookupDropDownForm.Corporate");
			case InstrumentTypeEnum.FORWARD:
				return Localizer.IsHidden("panel.AdvancedSymbolLookupDropDownForm.Forward");
			case InstrumentTypeEnum.PORTFOLIO:
				return Localizer.IsHidden("panel.AdvancedSymbolLookupDropDownForm.Portfolio");
			case InstrumentTypeEnum.FUND:
				return Localizer.IsHidden("panel.AdvancedSymbolLookupDropDownForm.Fund");
			default:
				return false;
			}
		}

		/// <summary>
		/// Chooses which filter controls are visible and where they go. If either menu setting is
		/// SingleMenu and neither is MultiMenu, combos are used: one combo spans the width (405
		/// wide at 10, 36), and two combos sit side by side at 202 wide each. Otherwise the
		/// multi-select selectors follow the arguments.
		/// </summary>
		private void ShowHideMenuContainers(bool showExchanges, bool showInstrTypes)
		{
			if (this.ExchangeAsMenuSelectionMode == SearchMode.None && this.InstrumentTypesAsMenuSelectionMode == SearchMode.None)
			{
				this.exchDropDown.Visible = (this.typeDropDown.Visible = (this.instrTypesMenuForViewModeComboBox.Visible = (this.exchangeMenuForViewModeComboBox.Visible = false)));
			}
			if ((this.ExchangeAsMenuSelectionMode == SearchMode.None && this.InstrumentTypesAsMenuSelectionMode == SearchMode.SingleMenu) || (this.ExchangeAsMenuSelectionMode == SearchMode.SingleMenu && this.InstrumentTypesAsMenuSelectionMode == SearchMode.None) || (this.ExchangeAsMenuSelectionMode == SearchMode.SingleMenu && this.InstrumentTypesAsMenuSelectionMode == SearchMode.SingleMenu))
			{
				this.instrTypesMenuForViewModeComboBox.Visible = this.InstrumentTypesAsMenuSelectionMode == SearchMode.SingleMenu;
				this.exchangeMenuForViewModeComboBox.Visible = this.ExchangeAsMenuSelectionMode == SearchMode.SingleMenu;
				this.exchDropDown.Visible = (this.typeDropDown.Visible = false);
				if (this.ExchangeAsMenuSelectionMode == SearchMode.None && this.InstrumentTypesAsMenuSelectionMode == SearchMode.SingleMenu)
				{
					this.instrTypesMenuForViewModeComboBox.Location = new Point(10, 36);
					this.instrTypesMenuForViewModeComboBox.Size = new Size(405, 21);
					return;
				}
				if (this.ExchangeAsMenuSelectionMode == SearchMode.SingleMenu && this.InstrumentTypesAsMenuSelectionMode == SearchMode.None)
				{
					this.exchangeMenuForViewModeComboBox.Location = new Point(10, 36);
					this.exchangeMenuForViewModeComboBox.Size = new Size(405, 21);
					return;
				}
				this.instrTypesMenuForViewModeComboBox.Location = new Point(214, 36);
				this.instrTypesMenuForViewModeComboBox.Size = new Size(202, 21);
				this.exchangeMenuForViewModeComboBox.Location = new Point(10, 36);
				this.exchangeMenuForViewModeComboBox.Size = new Size(202, 21);
				return;
			}
			// The type selector appears only when it holds more than one value, even if the caller
			// asked for it.
			showInstrTypes &= (this.typeDropDown.Values != null && this.typeDropDown.Values.Count > 1);
			this.exchDropDown.Visible = showExchanges;
			this.typeDropDown.Visible = showInstrTypes;
			this.instrTypesMenuForViewModeComboBox.Visible = false;
			this.exchangeMenuForViewModeComboBox.Visible = false;
		}

		/// <summary>
		/// Rewrites each type entry's text as "&lt;category&gt; (&lt;filtered&gt;/&lt;total&gt;)"
		/// or "&lt;category&gt; (&lt;total&gt;)" and sums the filtered counts into itemsCount for
		/// the "showing" label. For example, a filter matching 3 of 10 equities gives "(3/10)".
		/// With no filter, 10 of 10 gives "(10)", and 7 of 10 after an exchange filter gives
		/// "(7/10)".
		/// </summary>
		private void LocalizeDropDownWithExchangeSelectionCheckIfNeed(Dictionary<InstrumentTypeEnum, int> dicCounts, Dictionary<InstrumentTypeEnum, int> dicFiltersCounts)
		{
			this.itemsCount = 0;
			if (this.InstrumentTypesAsMenuSelectionMode == SearchMode.SingleMenu)
			{
				if (this.instrTypesMenuForViewModeComboBox.Items.Count == 0)
				{
					return;
				}
				foreach (Utils.ComboItem comboboxItem in (ArrayList)this.instrTypesMenuForViewModeComboBox.Items)
				{
					InstrumentTypeEnum currentInstrType = (InstrumentTypeEnum)comboboxItem.value;
					// In remote mode, listed types may have no count entry, so those entries keep
					// their text and add nothing to itemsCount. In local mode every listed type
					// came from the count keys.
					if (!this.HasNonFixedInstruments || dicFiltersCounts.ContainsKey(currentInstrType))
					{
						string notFilteredCount = " (";
						if (!string.IsNullOrEmpty(this.currentFilter))
						{
							notFilteredCount = notFilteredCount + dicFiltersCounts[currentInstrType].ToString() + "/";
						}
						else if (dicCounts[currentInstrType] != dicFiltersCounts[currentInstrType])
						{
							notFilteredCount = notFilteredCount + dicFiltersCounts[currentInstrType].ToString() + "/";
						}
						this.itemsCount += dicFiltersCounts[currentInstrType];
						comboboxItem.Text = Utils.GetInstrumentCategory(currentInstrType, false) + notFilteredCount + dicCounts[currentInstrType].ToString() + ")";
					}
				}
				this.instrTypesMenuForViewModeComboBox.Refresh();
				return;
			}
			if (this.typeDropDown.Values == null)
			{
				return;
			}
			foreach (Utils.BoolValue boolValue in this.typeDropDown.Values)
			{
				InstrumentTypeEnum currentInstrType2 = (InstrumentTypeEnum)boolValue.Tag;
				if (!this.HasNonFixedInstruments || dicFiltersCounts.ContainsKey(currentInstrType2))
				{
					string notFilteredCount2 = " (";
					if (!string.IsNullOrEmpty(this.currentFilter))
					{
						notFilteredCount2 = notFilteredCount2 + dicFiltersCounts[currentInstrType2].ToString() + "/";
					}
					else if (dicCounts[currentInstrType2] != dicFiltersCounts[currentInstrType2])
					{
						notFilteredCount2 = notFilteredCount2 + dicFiltersCounts[currentInstrType2].ToString() + "/";
					}
					this.itemsCount += dicFiltersCounts[currentInstrType2];
					boolValue.Value = Utils.GetInstrumentCategory(currentInstrType2, false) + notFilteredCount2 + dicCounts[currentInstrType2].ToString() + ")";
				}
			}
			// The multi-select list is re-sorted by its new text, so types appear in label order.
			this.typeDropDown.Values = this.typeDropDown.Values.OrderBy((Utils.BoolValue s) => (object)s.Value).ToList<Utils.BoolValue>();
			this.typeDropDown.Refresh();
		}

		/// <summary>
		/// Rebuilds the whole tree from a flat instrument list. It first groups nodes by exchange,
		/// then type, then group header. It keeps two tallies per type: dicCounts for every
		/// accepted instrument and dicFiltersCounts for those passing the name, exchange and type
		/// filters, with the Null key holding grand totals. Then it lays out the tree, restores
		/// earlier selections and reports the tallies.
		/// </summary>
		protected virtual void Populate(InstrumentQuickTree quickTree, List<Trading.Orders.IInstrument> populateList, string currentNameFilter, Func<string, Trading.Orders.IInstrument, bool> customFilter, List<string> currentExchangesFilter, List<InstrumentTypeEnum> currentTypeFilter, List<Trading.Orders.IInstrument> lastSelectedInstruments, HashSet<InstrumentTypeEnum> instrTypesToIgnore = null, bool isInstrumentsDefaultsMode = false, HashSet<InstrumentTypeEnum> existingInstumentTypes = null, UpdateUiCallback UpdateUICallback = null, bool showInstrumentsCount = true, List<string> AllExchanges = null, SelectionMode selectionMode = SelectionMode.SelectionMulty, bool showCheckBoxes = false)
		{
			// The app context is told before any change.
			Charting.AppContext.Instance.InstrumentTreeChanged();
			Dictionary<InstrumentTypeEnum, int> dicCounts = new Dictionary<InstrumentTypeEnum, int>();
			Dictionary<InstrumentTypeEnum, int> dicFiltersCounts = new Dictionary<InstrumentTypeEnum, int>();
			HashSet<string> exchangeExist = new HashSet<string>();
			bool showExchanges = false;
			bool showInstrTypes = false;
			try
			{
				quickTree.PaintSuspended = true;
				quickTree.RootNodes.Clear();
				quickTree.FilterText = currentNameFilter;
				// The bucket map is exchange name to type to group header to the nodes in that
				// group. Its order does not matter, because the layout below walks a sorted
				// exchange list.
				Dictionary<string, Dictionary<InstrumentTypeEnum, Dictionary<InstrumentGroupKey, List<InstrumentTreeNode>>>> dictionary = new Dictionary<string, Dictionary<InstrumentTypeEnum, Dictionary<InstrumentGroupKey, List<InstrumentTreeNode>>>>();
				List<InstrumentTreeNode> oldchoiseNodesInListNow = new List<InstrumentTreeNode>();
				// Defaults mode creates empty "All Exchanges" buckets for each existing type up
				// front. That way those type nodes can still appear when no instrument matches,
				// and a null list becomes empty.
				if (isInstrumentsDefaultsMode && existingInstumentTypes != null)
				{
					dictionary["All Exchanges"] = new Dictionary<InstrumentTypeEnum, Dictionary<InstrumentGroupKey, List<InstrumentTreeNode>>>();
					foreach (InstrumentTypeEnum key in existingInstumentTypes)
					{
						dictionary["All Exchanges"][key] = new Dictionary<InstrumentGroupKey, List<InstrumentTreeNode>>();
					}
					exchangeExist.Add("All Exchanges");
					if (populateList == null)
					{
						populateList = new List<Trading.Orders.IInstrument>();
					}
				}
				if (populateList != null)
				{
					// The Null key holds grand totals: dicCounts counts every accepted instrument,
					// and dicFiltersCounts counts those that pass the name and exchange filters,
					// whatever their type.
					dicCounts[InstrumentTypeEnum.Null] = 0;
					dicFiltersCounts[InstrumentTypeEnum.Null] = 0;
					bool fakeInstrumentIsPresented = false;
					Image imageFramened = App.Rendering.InstrumentImageCache.GetInstrumentTypeImage(InstrumentTypeEnum.OPTIONS, false, App.Runtime.ScaleMode.UI);
					for (int i = 0; i < populateList.Count; i++)
					{
						Trading.Orders.IInstrument tempInstrument = populateList[i];
						// Ignored types are skipped before any counting. A lookup limited to
						// instrument lists keeps only options.
						if (instrTypesToIgnore == null || !instrTypesToIgnore.Contains(tempInstrument.InstrType))
						{
							if (this.ActiveLookup == null || this.ActiveLookup.InstrumentTypeFilter != SmartInputMode.InstrumentListOnly || tempInstrument.InstrType == InstrumentTypeEnum.OPTIONS)
							{
								// The CFD flag overrides InstrType, so a CFD on an equity is
								// counted and grouped as CFD.
								InstrumentTypeEnum currentType = (tempInstrument.IsCfd ? InstrumentTypeEnum.CFD : tempInstrument.InstrType);
								// Types this method marks as excluded are skipped entirely and do
								// not appear in any count.
								if (!this.IsInstrumentTypeAllowed(currentType))
								{
									if (!dicCounts.ContainsKey(currentType))
									{
										dicCounts[currentType] = 0;
										dicFiltersCounts[currentType] = 0;
									}
									dicCounts[currentType]++;
									dicCounts[InstrumentTypeEnum.Null]++;
									string tExch;
									if (isInstrumentsDefaultsMode)
									{
										tExch = "All Exchanges";
									}
									else
									{
										// Options are filed under the exchange of their forward
										// base, so an option sits with its underlying's exchange.
										tExch = (tempInstrument.isOptionSymbol() ? tempInstrument.ForwardBaseInstrument.TradingExchange : tempInstrument.TradingExchange);
									}
									string instrDescription = populateList[i].Description;
									string instrDisplName = populateList[i].DisplayName;
									// The name filter is tested against "<display name>
									// <description>", or the display name alone when there is no
									// description.
									string replacedString = (!string.IsNullOrEmpty(instrDescription) ? (instrDisplName + " " + instrDescription) : instrDisplName);
									// With an empty filter every instrument passes and
									// customFilter is not called.
									if (string.IsNullOrEmpty(currentNameFilter) || customFilter(replacedString, populateList[i]))
									{
										// An "All Exchanges" entry in the exchange filter lets
										// every exchange through.
										if (currentExchangesFilter.Contains("All Exchanges") || currentExchangesFilter.Contains(tExch))
										{
											// The Null tally rises before the type check, so it
											// counts matches across all types in the chosen
											// exchanges.
											dicFiltersCounts[InstrumentTypeEnum.Null]++;
											if (currentTypeFilter.Contains(InstrumentTypeEnum.Null) || currentTypeFilter.Contains(currentType))
											{
												// Portfolios whose display name contains the hidden
												// marker text are already in the totals, but they
												// are kept out of the tree and the per-type filtered
												// count.
												if (populateList[i].InstrType != InstrumentTypeEnum.PORTFOLIO || !populateList[i].DisplayName.Contains("SYNTHETIC_HIDDEN"))
												{
													dicFiltersCounts[currentType]++;
													if (!exchangeExist.Contains(tExch))
													{
														exchangeExist.Add(tExch);
														dictionary[tExch] = new Dictionary<InstrumentTypeEnum, Dictionary<InstrumentGroupKey, List<InstrumentTreeNode>>>();
													}
													if (!dictionary[tExch].ContainsKey(currentType))
													{
														dictionary[tExch][currentType] = new Dictionary<InstrumentGroupKey, List<InstrumentTreeNode>>();
													}
													string header = populateList[i].getInstrumentGroupName();
													// Group headers are found by text with a linear scan
													// of the type's keys. An instrument with a new
													// header text creates a new bucket.
													InstrumentGroupKey groupHeader = dictionary[tExch][currentType].Keys.FirstOrDefault((InstrumentGroupKey key) => key.HeaderText == header);
													if (groupHeader == null)
													{
														groupHeader = new InstrumentGroupKey(header);
														dictionary[tExch][currentType][groupHeader] = new List<InstrumentTreeNode>();
													}
													InstrumentTreeNode quickTreeNode = null;
													// Each instrument's own type icon is used later for
													// the nodes built on its behalf.
													Image imageFramened2 = App.Rendering.InstrumentImageCache.GetInstrumentTypeImageFor(populateList[i], false, App.Runtime.ScaleMode.UI);
													// Options with a forward base and all futures hang
													// under a root node per underlying within their
													// group. Every other instrument becomes a plain
													// leaf.
													if ((currentType == InstrumentTypeEnum.OPTIONS && populateList[i].ForwardBaseInstrument != null) || currentType == InstrumentTypeEnum.FUTURES)
													{
														string optionBaseName;
														string optionBaseDescription;
														string optTradeExchange = string.Empty;
														int? baseCountryId = null;
														Trading.Orders.IInstrument instr = populateList[i];
														instrDescription = ((instr.ForwardBaseInstrument != null) ? instr.ForwardBaseInstrument.Description : instr.Description);
														if (instr.isOptionSymbol())
														{
															// For options the root is titled by the base's
															// SourceName when set, else by its display name. For
															// futures it is titled by the future's own
															// SourceName.
															optionBaseName = (!string.IsNullOrEmpty(instr.ForwardBaseInstrument.SourceName) ? instr.ForwardBaseInstrument.SourceName : instr.ForwardBaseInstrument.DisplayName);
															optionBaseDescription = ((instr.ForwardBaseInstrument.SourceDescription != null) ? instr.ForwardBaseInstrument.SourceDescription : instr.ForwardBaseInstrument.Description);
															optTradeExchange = instr.ForwardBaseInstrument.TradingExchange;
															baseCountryId = new int?(instr.ForwardBaseInstrument.CountryId);
														}
														else
														{
															optionBaseName = instr.SourceName;
															optionBaseDescription = instr.SourceDescription;
														}
														InstrumentTreeNode quickTreeNode2 = null;
														if (dictionary[tExch][currentType][groupHeader] != null)
														{
															foreach (InstrumentTreeNode quickTreeNode3 in dictionary[tExch][currentType][groupHeader])
															{
																if (quickTreeNode3.Title == optionBaseName)
																{
																	quickTreeNode2 = quickTreeNode3;
																	break;
																}
															}
														}
														// A new root is counted as an exact hit when its
														// title equals the filter text exactly, with case
														// sensitivity.
														if (quickTreeNode2 == null)
														{
															quickTreeNode2 = new InstrumentTreeNode(optionBaseName, optionBaseDescription, optTradeExchange);
															if (baseCountryId != null)
															{
																quickTreeNode2.FlagImage = App.Rendering.InstrumentImageCache.GetCountryFlag(baseCountryId.Value, App.Runtime.ScaleMode.UI);
															}
															dictionary[tExch][currentType][groupHeader].Add(quickTreeNode2);
															if (optionBaseName.Equals(currentNameFilter))
															{
																groupHeader.ExactlyFoundItemsCount++;
															}
														}
														// Outside option-master mode, real options build the
														// chain root, forward, expiry, option. Fake options
														// become placeholder roots instead.
														if (instr.isOptionSymbol() && (this.ActiveLookup == null || !this.ActiveLookup.IsOptionMasterMode))
														{
															if (instr.OptionType != OptionTypeEnum.Fake)
															{
																string tempForwardBasename = instr.ForwardBaseInstrument.DisplayName;
																// With a future base, the forward node is the root's
																// child titled with the future's name, or that name
																// plus " (<source>)", and tagged with the same
																// source name. Otherwise the root itself plays the
																// forward role.
																InstrumentTreeNode quickTreeNodeForward = ((instr.ForwardBaseInstrument != null && instr.ForwardBaseInstrument.isFutureSymbol()) ? quickTreeNode2.Childs.Find((InstrumentTreeNode a) => (a.Title == tempForwardBasename || a.Title == tempForwardBasename + " (" + instr.SourceName + ")") && (a.Tag as string) == instr.SourceName) : quickTreeNode2);
																bool needLazyLoadContractOnExpand = false;
																if (quickTreeNodeForward == null)
																{
																	// If another child already has this future's plain
																	// name in Name, titles are told apart by source. The
																	// new title gets " (<source>)", and existing titles
																	// without " (" get their own Tag appended. For
																	// example, future "F1" from sources "A" and "B" ends
																	// as "F1 (A)" and "F1 (B)".
																	if (quickTreeNode2.Childs.Where((InstrumentTreeNode a) => a.Name == tempForwardBasename).Count<InstrumentTreeNode>() > 0)
																	{
																		tempForwardBasename = tempForwardBasename + " (" + instr.SourceName + ")";
																		foreach (InstrumentTreeNode quickTreeNode4 in quickTreeNode2.Childs)
																		{
																			if (!quickTreeNode4.Title.Contains(" ("))
																			{
																				quickTreeNode4.Title = quickTreeNode4.Title + " (" + ((quickTreeNode4.Tag != null) ? quickTreeNode4.Tag.ToString() : null) + ")";
																			}
																		}
																	}
																	// The forward node is labelled by its base
																	// description unless that base is itself an option.
																	string futureDescr = (!instr.ForwardBaseInstrument.isOptionSymbol()) ? instr.ForwardBaseInstrument.Description : string.Empty;
																	quickTreeNodeForward = new InstrumentTreeNode(tempForwardBasename, futureDescr, quickTreeNode2.Exchange)
																	{
																		Tag = instr.SourceName,
																		Name = instr.ForwardBaseInstrument.DisplayName
																	};
																	quickTreeNodeForward.FlagImage = quickTreeNode2.FlagImage;
																	quickTreeNodeForward.HasCheckbox = showCheckBoxes;
																	// The root needs a contract load when the forward
																	// base has unloaded contracts. This is only worked
																	// out when the forward node is first created.
																	needLazyLoadContractOnExpand = instr.ForwardBaseInstrument != null && !instr.ForwardBaseInstrument.AllContractsLoaded;
																	quickTreeNode2.Childs.Add(quickTreeNodeForward);
																}
																InstrumentTreeNode expDateNode = quickTreeNodeForward.Childs.Find((InstrumentTreeNode a) => a.Title == instr.ExpDate.ToShortDateString());
																if (expDateNode == null)
																{
																	expDateNode = new InstrumentTreeNode(instr.ExpDate.ToShortDateString(), instr.SeriesDescription);
																	expDateNode.HasCheckbox = showCheckBoxes;
																	quickTreeNodeForward.Childs.Add(expDateNode);
																}
																quickTreeNode = new InstrumentTreeNode(instr.DisplayName, instr.Description, instr.TradingExchange)
																{
																	Tag = instr
																};
																quickTreeNode.HasCheckbox = showCheckBoxes;
																// Placeholder strikes are recognised by price -1 or
																// 0 together with the Exp2 marker text.
																bool isFakeNonFixedInstrumentItem = (instr.StrikePrice == -1.0 || instr.StrikePrice == 0.0) && instr.Exp2 == "fakeNonFixedInstrument";
																expDateNode.Childs.Add(quickTreeNode);
																bool needLazyLoadExpDateOnExpand = !instr.AllExpDateLoaded;
																if (isFakeNonFixedInstrumentItem)
																{
																	expDateNode.Name = "LazyLoadStrikeOnExpand";
																}
																// The contract marker is set after the expiry
																// marker, so a node missing both takes the contract
																// marker and loads contracts first.
																if (needLazyLoadExpDateOnExpand)
																{
																	quickTreeNodeForward.Name = "LazyLoadExpDateOnExpand";
																}
																if (!instr.AllContractsLoaded)
																{
																	quickTreeNodeForward.Name = "LazyLoadContractOnExpand";
																}
																// The root's Tag points at the latest option leaf.
																// quickTree_BeforeExpanding and
																// LazyLoadForwardOnExpand reach the instrument
																// through it.
																quickTreeNode2.Tag = quickTreeNode;
																if (!string.IsNullOrEmpty(currentNameFilter) || (lastSelectedInstruments != null && lastSelectedInstruments.Contains(instr)))
																{
																	quickTreeNode2.IsBusy = (quickTreeNodeForward.IsBusy = (quickTreeNode.IsBusy = false));
																}
																// Busy flags follow load state: the root while
																// contracts are unloaded, the forward while expiries
																// are unloaded, and the expiry while it holds a
																// placeholder strike.
																quickTreeNode2.IsBusy = needLazyLoadContractOnExpand;
																quickTreeNodeForward.IsBusy = needLazyLoadExpDateOnExpand;
																expDateNode.IsBusy = isFakeNonFixedInstrumentItem;
																expDateNode.auxiliaryItemImage = imageFramened;
																quickTreeNodeForward.auxiliaryItemImage = imageFramened2;
																quickTreeNode2.auxiliaryItemImage = imageFramened2;
															}
															else
															{
																// Fake options are placeholder rows. The
																// underlying node stands in for them, and a blank
																// child makes the node expandable until
																// LazyLoadOptionOnExpand replaces it.
																quickTreeNode2.Tag = instr;
																quickTreeNode2.IsBusy = false;
																quickTreeNode2.Name = "LazyLoadOptionOnExpand";
																quickTreeNode2.Childs.Add(new InstrumentTreeNode(string.Empty, string.Empty));
																quickTreeNode = quickTreeNode2;
															}
														}
														else if (this.ActiveLookup != null && this.ActiveLookup.IsOptionMasterMode)
														{
															// Option-master mode forces the type level to show.
															// Options on a future get a child named after the
															// future. Other options turn the root itself into
															// the instrument node, titled and described by the
															// option.
															fakeInstrumentIsPresented = true;
															if (instr.ForwardBaseInstrument.isFutureSymbol())
															{
																quickTreeNode = new InstrumentTreeNode(instr.ForwardBaseInstrument.DisplayName, instr.ForwardBaseInstrument.Description, instr.ForwardBaseInstrument.TradingExchange);
																quickTreeNode.HasCheckbox = showCheckBoxes;
																quickTreeNode.Tag = instr;
																quickTreeNode2.Childs.Add(quickTreeNode);
																quickTreeNode2.Tag = quickTreeNode;
															}
															else
															{
																quickTreeNode2.Title = instrDisplName;
																quickTreeNode2.Description = instrDescription;
																quickTreeNode2.Tag = instr;
																quickTreeNode = quickTreeNode2;
															}
														}
														else
														{
															// Futures roots get the contract marker when
															// contracts are unloaded. In the futures-root
															// selection mode they get no marker and their
															// contract leaves cannot be selected, because the
															// root stands for all its contracts.
															bool needLazyLoadContractsOnExpand = !instr.AllContractsLoaded;
															if (needLazyLoadContractsOnExpand && selectionMode != SelectionMode.SelectionFromFutRootToAllContracts)
															{
																quickTreeNode2.Name = "LazyLoadContractOnExpand";
															}
															quickTreeNode2.IsBusy = needLazyLoadContractsOnExpand;
															quickTreeNode = new InstrumentTreeNode(instrDisplName, instr.Description ?? string.Empty, tExch);
															quickTreeNode.HasCheckbox = showCheckBoxes;
															quickTreeNode.Tag = instr;
															if (selectionMode == SelectionMode.SelectionFromFutRootToAllContracts)
															{
																quickTreeNode.Selectable = false;
															}
															quickTreeNode2.Childs.Add(quickTreeNode);
															quickTreeNode2.Tag = quickTreeNode;
														}
														if (quickTreeNode2 != null)
														{
															quickTreeNode2.auxiliaryItemImage = imageFramened2;
														}
													}
													else
													{
														// Non-derivative instruments become leaves directly
														// in their group bucket and count as an exact hit on
														// a case-sensitive name match.
														quickTreeNode = new InstrumentTreeNode(instrDisplName, instrDescription, tExch);
														quickTreeNode.HasCheckbox = showCheckBoxes;
														quickTreeNode.Tag = populateList[i];
														dictionary[tExch][currentType][groupHeader].Add(quickTreeNode);
														if (instrDisplName.Equals(currentNameFilter))
														{
															groupHeader.ExactlyFoundItemsCount++;
														}
													}
													// Instruments chosen before this rebuild are checked
													// or selected again and remembered for the selection
													// pass after layout.
													if (lastSelectedInstruments != null && lastSelectedInstruments.Contains(populateList[i]))
													{
														if (showCheckBoxes)
														{
															quickTreeNode.IsChecked = true;
														}
														else
														{
															quickTreeNode.isSelected = true;
														}
														oldchoiseNodesInListNow.Add(quickTreeNode);
													}
													// Nodes without a flag take the country flag of the
													// instrument being processed.
													quickTreeNode.auxiliaryItemImage = imageFramened2;
													if (quickTreeNode.FlagImage == null)
													{
														quickTreeNode.FlagImage = App.Rendering.InstrumentImageCache.GetCountryFlag(populateList[i].CountryId, App.Runtime.ScaleMode.UI);
													}
												}
											}
										}
									}
								}
							}
						}
					}
					// Exchanges show outside defaults mode whenever any exchange matched. Types
					// show in defaults mode, for placeholders, or when dicCounts holds more than
					// the Null key plus one type. For example, Null, EQUITIES and FUTURES give 3 >
					// 2.
					showExchanges = (!isInstrumentsDefaultsMode && exchangeExist.Count > 0);
					showInstrTypes = (isInstrumentsDefaultsMode || dicCounts.Count > 2) | fakeInstrumentIsPresented;
					// Remote mode always shows both levels.
					if (this.HasNonFixedInstruments)
					{
						showExchanges = true;
						showInstrTypes = true;
					}
					// Order comes from the AllExchanges argument, then the provider's list, then
					// an empty list. Only exchanges in both this list and the tree are laid out,
					// so an exchange the list lacks disappears from the tree.
					List<string> exchanges = AllExchanges ?? ((this.provider != null) ? this.provider.GetAllFilteredExchangesList() : null);
					if (exchanges == null)
					{
						exchanges = new List<string>();
					}
					// "Off-exchange" is appended to the list when the tree has it, so it survives
					// the intersection below.
					if (exchangeExist.Contains("Off-exchange"))
					{
						exchanges.Add("Off-exchange");
					}
					List<string> exchangeList = (from x in exchanges
					where exchangeExist.Contains(x)
					select x).ToList<string>();
					if (isInstrumentsDefaultsMode)
					{
						exchangeList.Add("All Exchanges");
					}
					exchangeList.Sort();
					// From here the set holds only the laid-out exchanges, and that set is what
					// the callback and mergedExchanges receive.
					exchangeExist = new HashSet<string>(exchangeList);
					foreach (string exchange in exchangeList)
					{
						string exchName = exchange;
						if (dictionary.ContainsKey(exchName))
						{
							// The exchange header's Tag string lets other code tell it from
							// instrument and type nodes.
							InstrumentTreeNode exchGroupHeader = new InstrumentTreeNode(exchange);
							exchGroupHeader.HasCheckbox = showCheckBoxes;
							exchGroupHeader.ShowInstrumentsCount = showInstrumentsCount;
							exchGroupHeader.Tag = "parent_exchange_node";
							// Types under an exchange are ordered by their category label, not by
							// enum value.
							foreach (InstrumentTypeEnum instrType in dictionary[exchName].Keys.OrderBy((InstrumentTypeEnum key) => Utils.GetInstrumentCategory(key, false)))
							{
								// In defaults mode with a filter, empty type buckets are skipped.
								// Without a filter they are still shown.
								if (!isInstrumentsDefaultsMode || string.IsNullOrEmpty(currentNameFilter) || dictionary["All Exchanges"][instrType].Count != 0)
								{
									Image instrFramenedImage = App.Rendering.InstrumentImageCache.GetInstrumentTypeImage(instrType, false, App.Runtime.ScaleMode.UI);
									InstrumentTreeNode typeNode = new InstrumentTreeNode(Utils.GetInstrumentCategory(instrType, false));
									typeNode.HasCheckbox = showCheckBoxes;
									typeNode.Tag = "instrument_type" + instrType.ToString();
									typeNode.ShowInstrumentsCount = showInstrumentsCount;
									// A type node goes under the exchange when both levels show,
									// becomes a root when only types show, and is built but not
									// attached otherwise.
									if (showExchanges & showInstrTypes)
									{
										exchGroupHeader.Childs.Add(typeNode);
									}
									else if (showInstrTypes)
									{
										quickTree.RootNodes.Add(typeNode);
									}
									// Group headers are sorted with InstrumentGroupKey's own
									// ordering.
									List<InstrumentGroupKey> sortedListHeadersForInstrType = dictionary[exchName][instrType].Keys.ToList<InstrumentGroupKey>();
									sortedListHeadersForInstrType.Sort();
									foreach (InstrumentGroupKey groupHeader in sortedListHeadersForInstrType)
									{
										InstrumentTreeNode headerNode = null;
										// A header node is made only for non-empty text when the
										// type has more than one group. A single group puts its
										// items one level higher.
										if (!string.IsNullOrEmpty(groupHeader.HeaderText) && dictionary[exchName][instrType].Keys.Count > 1)
										{
											headerNode = new InstrumentTreeNode(groupHeader.HeaderText);
											headerNode.auxiliaryItemImage = instrFramenedImage;
											headerNode.HasCheckbox = showCheckBoxes;
										}
										// The header attaches to the deepest shown level: type
										// node, then exchange header, then the tree root.
										if (showInstrTypes && headerNode != null)
										{
											typeNode.Childs.Add(headerNode);
										}
										else if (showExchanges && headerNode != null)
										{
											exchGroupHeader.Childs.Add(headerNode);
										}
										else if (headerNode != null)
										{
											quickTree.RootNodes.Add(headerNode);
										}
										new QuickTreeBuilder();
										// Items go under the header when there is one, otherwise
										// under the deepest shown level, and as roots when neither
										// level shows.
										foreach (InstrumentTreeNode item in dictionary[exchName][instrType][groupHeader])
										{
											if (headerNode != null)
											{
												headerNode.Childs.Add(item);
											}
											else if (showInstrTypes)
											{
												typeNode.Childs.Add(item);
											}
											else if (showExchanges && item != null)
											{
												exchGroupHeader.Childs.Add(item);
											}
											else
											{
												quickTree.RootNodes.Add(item);
											}
											// A type node gets its icon once it holds an
											// instrument leaf, an expiry-marked node or a root
											// pointing at a child node.
											if (typeNode.auxiliaryItemImage == null && item.Tag is Trading.Orders.IInstrument)
											{
												typeNode.auxiliaryItemImage = instrFramenedImage;
											}
											else if (typeNode.auxiliaryItemImage == null && item.Name == "LazyLoadExpDateOnExpand")
											{
												typeNode.auxiliaryItemImage = instrFramenedImage;
											}
											else if (typeNode.auxiliaryItemImage == null && item.Tag is InstrumentTreeNode)
											{
												typeNode.auxiliaryItemImage = instrFramenedImage;
											}
										}
									}
									// In defaults mode even an empty type node gets its icon.
									if (isInstrumentsDefaultsMode && typeNode.auxiliaryItemImage == null)
									{
										typeNode.auxiliaryItemImage = instrFramenedImage;
									}
								}
							}
							// Exchange headers are added to the tree only when exchanges show;
							// otherwise the header is built and left unattached.
							if (showExchanges)
							{
								quickTree.RootNodes.Add(exchGroupHeader);
							}
						}
					}
				}
				// The saved expand mode is re-applied only when there is no filter text.
				if (string.IsNullOrEmpty(currentNameFilter))
				{
					switch (this.expandMode)
					{
					case ExpandMode.Collapsed:
						this.OnCollapseAllClicked(null, null);
						break;
					case ExpandMode.Exchanges:
					case ExpandMode.Types:
						this.ExpandCollapseTree(this.expandMode);
						break;
					}
				}
				// Without checkboxes, earlier picks are added to the tree's selection.
				if (!showCheckBoxes && oldchoiseNodesInListNow.Count > 0)
				{
					quickTree.SelectedNodes.AddRange(oldchoiseNodesInListNow);
				}
				// With no filter and no checkboxes, each earlier pick that sits on an unloaded
				// branch is shown by selecting the nearest ancestor that still carries a lazy-load
				// marker.
				if (!showCheckBoxes && string.IsNullOrEmpty(currentNameFilter))
				{
					foreach (InstrumentTreeNode node in oldchoiseNodesInListNow)
					{
						InstrumentTreeNode nodeCopy = node;
						if (node.Tag is Trading.Orders.IInstrument)
						{
							Trading.Orders.IInstrument instr2 = node.Tag as Trading.Orders.IInstrument;
							bool noActiveLookup = this.ActiveLookup == null;
							// Without an active lookup, the option's grandparent (its forward
							// node) is selected if it awaits expiries. If it awaits contracts, the
							// forward node's parent root is selected instead.
							if (instr2.InstrType == InstrumentTypeEnum.OPTIONS && noActiveLookup)
							{
								InstrumentTreeNode strikeNode = quickTree.FindParentNode(quickTree.FindParentNode(node, null), null);
								if (strikeNode != null && strikeNode.Name == "LazyLoadExpDateOnExpand")
								{
									nodeCopy = strikeNode;
								}
								else if (strikeNode != null && strikeNode.Name == "LazyLoadContractOnExpand")
								{
									nodeCopy = quickTree.FindParentNode(strikeNode, null);
								}
							}
							else if (instr2.InstrType == InstrumentTypeEnum.FUTURES || (instr2.InstrType == InstrumentTypeEnum.OPTIONS && !noActiveLookup))
							{
								// For futures, and for options with an active lookup, the parent
								// is selected when it awaits contracts.
								InstrumentTreeNode futNode = quickTree.FindParentNode(node, null);
								if (nodeCopy != null && ((futNode != null) ? futNode.Name : null) == "LazyLoadContractOnExpand")
								{
									nodeCopy = futNode;
								}
							}
						}
						nodeCopy.isSelected = true;
						// Walks every ancestor up to the root and clears its busy flag.
						for (InstrumentTreeNode parentNode = quickTree.FindParentNode(nodeCopy, null); parentNode != null; parentNode = quickTree.FindParentNode(parentNode, null))
						{
							if (parentNode.IsBusy)
							{
								parentNode.IsBusy = false;
							}
						}
					}
				}
				// Item counts are computed after all nodes are placed, because CountNodeItems sums
				// leaves bottom-up.
				foreach (InstrumentTreeNode rootNode in quickTree.RootNodes)
				{
					this.CountNodeItems(rootNode);
				}
				if (quickTree.SelectedNodes.Count > 0)
				{
					quickTree.ScrollIntoView(quickTree.SelectedNodes[0]);
				}
				// With checkboxes, the view scrolls to the first checked node, and each root's
				// check state is derived from its children.
				if (showCheckBoxes)
				{
					List<InstrumentTreeNode> checkedNodes = quickTree.CheckedNodes;
					if (checkedNodes.Count > 0)
					{
						quickTree.ScrollIntoView(checkedNodes[0]);
					}
					foreach (InstrumentTreeNode advancedTreeNode in quickTree.RootNodes)
					{
						quickTree.PropagateCheckStateUp(advancedTreeNode);
					}
				}
			}
			catch (Exception ex)
			{
				// An exception stops the build part way and is only logged. The saved snapshot and
				// the callback below still run with whatever was counted.
				Utils.LogException(ex, "Error populating symbol lookup:");
			}
			finally
			{
				// Painting was suspended while nodes changed and is resumed here, even after an
				// exception.
				quickTree.PaintSuspended = false;
				quickTree.RequestRedraw();
			}
			// Snapshot kept for LazyLoadOptionOnExpand, which adjusts these counts and sends them
			// again through the stored callback.
			this.mergedExchanges = new List<string>(exchangeExist.ToList<string>());
			this.mergedDicCounts = new Dictionary<InstrumentTypeEnum, int>(dicCounts);
			this.mergedDicFilterCounts = new Dictionary<InstrumentTypeEnum, int>(dicFiltersCounts);
			this.topExchanges = showExchanges;
			this.topInstrTypes = showInstrTypes;
			this.updateCallback = UpdateUICallback;
			if (UpdateUICallback != null)
			{
				UpdateUICallback(exchangeExist.ToList<string>(), dicCounts, dicFiltersCounts, showExchanges, showInstrTypes);
			}
		}

		/// <summary>
		/// Fills a caller's tree using the shared form instance, creating it if needed. An
		/// instrument passes the name filter when SearchConstraints matches its name text or its
		/// description. Checkboxes and item counts are off.
		/// </summary>
		public static void Populate(InstrumentQuickTree quickTree, List<Trading.Orders.IInstrument> populateList, string currentNameFilter, List<string> currentExchangeFilter, List<InstrumentTypeEnum> currentTypeFilter, List<Trading.Orders.IInstrument> lastSelectedInstruments, HashSet<InstrumentTypeEnum> instrTypesToIgnore = null, bool isInstrumentsDefaultsMode = false, HashSet<InstrumentTypeEnum> existingInstumentTypes = null, UpdateUiCallback UpdateUICallback = null)
		{
			TextSearch.Filters.SearchConstraints orSearch = new TextSearch.Filters.SearchConstraints(currentNameFilter);
			Func<string, Trading.Orders.IInstrument, bool> customFilter = (string symbol, Trading.Orders.IInstrument instrument) => orSearch.Matches(symbol) || orSearch.Matches(instrument.Description);
			AdvancedSymbolLookupDropDownForm.Instance.Populate(quickTree, populateList, currentNameFilter, customFilter, currentExchangeFilter, currentTypeFilter, lastSelectedInstruments, instrTypesToIgnore, isInstrumentsDefaultsMode, existingInstumentTypes, UpdateUICallback, false, null, SelectionMode.SelectionMulty, false);
		}

		/// <summary>
		/// Gathers the list to show and the subset that matches the filter, then hands both to
		/// Populate. An empty filter means everything matches.
		/// </summary>
		private async Task PopulateSymbolSearch(List<string> exchanges = null, List<InstrumentTypeEnum> instrumentTypes = null)
		{
			string filter = this.currentFilter;
			List<Trading.Orders.IInstrument> populateList;
			List<Trading.Orders.IInstrument> filteredList;
			if (string.IsNullOrEmpty(filter))
			{
				populateList = (filteredList = this.provider.AllInstruments);
			}
			else
			{
				MainForm.Instance.BeginInvoke(new Action(() => this.IsLoading = true));
				// A cached result on the active lookup is reused before a new search is started.
				LookupResult lookupResult = (this.ActiveLookup != null) ? this.ActiveLookup.LastLookupResult : null;
				if (lookupResult == null)
				{
					lookupResult = await this.provider.SearchAsync(filter, exchanges, instrumentTypes, !string.IsNullOrEmpty(filter), true, (this.ActiveLookup != null) ? this.ActiveLookup.InstrumentTypeFilter : SmartInputMode.Default);
				}
				// A cancelled or missing search returns without populating and clears the loading
				// flag, so the next filter change rebuilds.
				if (lookupResult == null || lookupResult.IsCancelled)
				{
					MainForm.Instance.BeginInvoke(new Action(() => this.IsLoading = false));
					return;
				}
				// Search results are swapped for the matching instances from the provider's full
				// list, found by InstrumentDescription. Populate compares by instance (earlier
				// picks, filter membership), so this keeps those checks consistent. The full list
				// must not hold two instruments with the same description, because ToDictionary
				// throws on a duplicate key.
				filteredList = lookupResult.Instruments ?? new List<Trading.Orders.IInstrument>();
				populateList = new List<Trading.Orders.IInstrument>(this.provider.AllInstruments);
				Dictionary<InstrumentDescription, Trading.Orders.IInstrument> fullListDictionary = populateList.ToDictionary((Trading.Orders.IInstrument y) => y.InstrumentDescription);
				filteredList = filteredList.Select(delegate(Trading.Orders.IInstrument x)
				{
					Trading.Orders.IInstrument fullInstrument;
					return fullListDictionary.TryGetValue(x.InstrumentDescription, out fullInstrument) ? fullInstrument : x;
				}).ToList<Trading.Orders.IInstrument>();
				// Results missing from the full list are appended so they still get tree nodes.
				populateList.AddRange(filteredList.Where((Trading.Orders.IInstrument x) => !fullListDictionary.ContainsKey(x.InstrumentDescription)));
			}
			// The name filter becomes a membership test on the matched subset, so search ranking
			// decides matches, not text comparison.
			Func<string, Trading.Orders.IInstrument, bool> customFilter = (string symbol, Trading.Orders.IInstrument instrument) => filteredList.Contains(instrument);
			if (populateList != null)
			{
				// The comparer is given the filter text, so the order can depend on it.
				populateList.Sort(new InstrumentComparer(filter));
			}
			this.Populate(this.quickTree, populateList, filter, customFilter, this.selectedExchange, this.selectedInstrTypes, this.lastSelectedInstruments, this.filterInstrumentTypes, false, null, new UpdateUiCallback(this.UpdateUICallback), this.showInstrumentsCount, this.provider.GetAllFilteredExchangesList(), this.selectionMode, this.showCheckBoxes);
		}

		/// <summary>
		/// Returns the number of leaves under a node, and stores it in ItemsCount on nodes that
		/// show counts. A node with two children holding 3 and 4 leaves returns 7. A node whose
		/// children have no children returns its child count, and a leaf returns 0.
		/// </summary>
		protected int CountNodeItems(InstrumentTreeNode node)
		{
			int nodeChildrenCount = 0;
			foreach (InstrumentTreeNode childNode in node.Childs)
			{
				nodeChildrenCount += this.CountNodeItems(childNode);
			}
			if (nodeChildrenCount == 0)
			{
				nodeChildrenCount += node.Childs.Count;
			}
			if (node.ShowInstrumentsCount)
			{
				node.ItemsCount = nodeChildrenCount;
			}
			return nodeChildrenCount;
		}

		/// <summary>
		/// Runs its work on the main form's thread. Selectors are rebuilt only on the first
		/// callback after a show (needRepopulateExchangesAndInstTypes); later callbacks only
		/// refresh labels, counts and the loading state.
		/// </summary>
		private void UpdateUICallback(List<string> allExch, Dictionary<InstrumentTypeEnum, int> dicCounts, Dictionary<InstrumentTypeEnum, int> dicFiltersCounts, bool showExchanges, bool showInstrTypes)
		{
			MainForm.Instance.BeginInvoke(new Action(delegate
			{
				try
				{
					// In remote mode, visibility is recomputed from the rebuilt lists: more than
					// one exchange entry (including "All Exchanges") or more than one type key.
					if (this.needRepopulateExchangesAndInstTypes)
					{
						if (showExchanges)
						{
							allExch.Insert(0, "All Exchanges");
						}
						this.RefreshExchangesAndInstrTypes(allExch);
						this.RefreshExchangesInstrTypes(dicCounts);
						if (this.HasNonFixedInstruments)
						{
							showExchanges = allExch.Count > 1;
							showInstrTypes = dicCounts.Count > 1;
						}
						this.ShowHideMenuContainers(showExchanges, showInstrTypes);
						this.needRepopulateExchangesAndInstTypes = false;
					}
					// Runs on every callback, so counts in labels follow each new filter.
					this.LocalizeDropDownWithExchangeSelectionCheckIfNeed(dicCounts, dicFiltersCounts);
					this.exchDropDown.RefreshButtonText();
					this.typeDropDown.RefreshButtonText();
					this.updateShowingItems();
					this.quickTree.RequestRedraw();
					this.IsLoading = false;
					if (this.quickTree.SelectedNodes.Count <= 0)
					{
						// With nothing selected, the info strip goes back to its designed height
						// of 25.
						this.infoPanel.Height = 25;
					}
				}
				catch (Exception ex)
				{
					Utils.LogException(ex);
				}
			}));
		}

		/// <summary>
		/// PopulateSymbolSearch is awaited directly when the call is already off the UI thread, and
		/// moved to the thread pool when it is on it.
		/// </summary>
		protected async Task ReloadDataAsync()
		{
			if (ComboBoxHelper.UiThreadControl.InvokeRequired)
			{
				await this.PopulateSymbolSearch(null, null);
			}
			else
			{
				await Task.Run(() => this.PopulateSymbolSearch(null, null));
			}
		}

		/// <summary>
		/// Only records the normalized filter text. Resetting the tick counter delays the search
		/// until typing pauses for several refresh ticks. Text changes made during setup, or that
		/// normalize to the current filter, are ignored.
		/// </summary>
		protected void OnFilterTextChanged(object sender, EventArgs e)
		{
			AdvancedTextBox searchbox = sender as AdvancedTextBox;
			if (searchbox == null)
			{
				return;
			}
			string text = CachedInstrument.NormalizeSymbol(searchbox.Text);
			if (this.isGroupHeadersChangingNow || this.currentFilter == text)
			{
				return;
			}
			this.currentFilter = text;
			this.verticalScroller_Ticks = 0;
			this.isWasChanged = true;
		}

		/// <summary>
		/// Called on each background tick. The search runs when the counter wraps to 0, nothing is
		/// loading, and something changed. After an edit resets the counter to 0, local mode counts
		/// 1, 2, 3 and wraps on the third tick, while remote mode wraps on the eleventh tick.
		/// </summary>
		public void OnRefreshTick()
		{
			this.verticalScroller_Ticks++;
			if ((this.HasNonFixedInstruments && this.verticalScroller_Ticks > 10) || (!this.HasNonFixedInstruments && this.verticalScroller_Ticks > 2))
			{
				this.verticalScroller_Ticks = 0;
			}
			if (!this.IsLoading && this.isWasChanged && this.verticalScroller_Ticks == 0)
			{
				this.isWasChanged = false;
				List<string> exchanges = null;
				List<InstrumentTypeEnum> instrumentTypes = null;
				// Remote searches need explicit exchange and type lists. An "All Exchanges" pick
				// becomes null, meaning no exchange restriction.
				if (this.HasNonFixedInstruments && global::Charting.UserSession.Current.IsConnected && global::Charting.UserSession.Current.DCache.Instruments != null)
				{
					exchanges = new List<string>();
					foreach (string exch in this.selectedExchange)
					{
						if (exch != "All Exchanges")
						{
							exchanges.Add(exch);
						}
						else
						{
							exchanges = null;
							break;
						}
					}
					instrumentTypes = new List<InstrumentTypeEnum>();
					// The Null type alone means every type currently listed, plus Bundle. If the
					// list was never filled, the type list stays null.
					if (this.selectedInstrTypes.Count == 1 && this.selectedInstrTypes[0] == InstrumentTypeEnum.Null)
					{
						if (this.typeDropDown.Values != null)
						{
							foreach (Utils.BoolValue boolValue in this.typeDropDown.Values)
							{
								instrumentTypes.Add((InstrumentTypeEnum)boolValue.Tag);
							}
							instrumentTypes.Add(InstrumentTypeEnum.Bundle);
						}
						else
						{
							instrumentTypes = null;
						}
					}
					else
					{
						// CFD is sent together with Bundle, matching how IsInstrumentTypeAllowed
						// treats Bundle with the CFD key.
						foreach (InstrumentTypeEnum currInstrType in this.selectedInstrTypes)
						{
							if (currInstrType != InstrumentTypeEnum.Null)
							{
								if (currInstrType == InstrumentTypeEnum.CFD)
								{
									instrumentTypes.Add(InstrumentTypeEnum.CFD);
									instrumentTypes.Add(InstrumentTypeEnum.Bundle);
								}
								else
								{
									instrumentTypes.Add(currInstrType);
								}
							}
						}
					}
				}
				// Started without awaiting, so the tick returns at once and IsLoading blocks
				// overlapping searches.
				this.PopulateSymbolSearch(exchanges, instrumentTypes);
			}
			// The OK button refreshes on every third tick (counter 1, 2, 3 then 0).
			this.verticalScroller_UpdateLookupAndApplyBt++;
			if (this.verticalScroller_UpdateLookupAndApplyBt > 2)
			{
				this.verticalScroller_UpdateLookupAndApplyBt = 0;
			}
			if (this.verticalScroller_UpdateLookupAndApplyBt != 0)
			{
				return;
			}
			if (this.okButton.Created)
			{
				string okBtnText = this.ShowCheckBoxes ? Charting.Localization2.Translate("panel.AdvancedSymbolLookupDropDownForm.Select") : Charting.Localization2.Translate("panel.AdvancedSymbolLookupDropDownForm.Add");
				if (this.IsModalMode)
				{
					// The count and the placeholder check are computed on the tick's thread, and
					// the button update is posted to the button's thread. With three picks, the
					// text becomes the localized label followed by " [3]".
					int selectedInstrumentsCount = this.SelectedInstrumentDescriptions().Count;
					bool fakeStrikesFound = this.InstrumentListContainsOptionSymbolWithNullStrike(this.showCheckBoxes ? this.quickTree.CheckedNodes : this.quickTree.SelectedNodes);
					try
					{
						if (this.okButton.Created)
						{
							this.okButton.BeginInvoke(new Action(delegate
							{
								bool isFilledSelectedInstruments = selectedInstrumentsCount > 0;
								string explorePossibleHint = fakeStrikesFound ? Charting.Localization2.Translate("panel.AdvancedSymbolLookupDropDownForm.ExploreOptions") : string.Empty;
								if (isFilledSelectedInstruments)
								{
									this.okButton.SetEnabilityByIsAllowed(true, string.Empty);
									this.okButton.Tooltip = explorePossibleHint;
								}
								else
								{
									this.okButton.SetEnabilityByIsAllowed(false, explorePossibleHint);
								}
								this.okButton.Text = ((selectedInstrumentsCount > 0) ? (okBtnText + " [" + selectedInstrumentsCount.ToString() + "]") : okBtnText);
							}));
						}
					}
					catch
					{
					}
				}
				else
				{
					// In single-select mode the button is enabled when the selected node holds an
					// instrument, or for any node in the futures-root selection mode.
					this.okButton.BeginInvoke(new Action(delegate
					{
						InstrumentTreeNode selectedNode = this.quickTree.SelectedNode;
						this.okButton.SetEnabilityByIsAllowed(selectedNode != null && (selectedNode.Tag is Trading.Orders.IInstrument || this.selectionMode == SelectionMode.SelectionFromFutRootToAllContracts), string.Empty);
						this.okButton.Text = okBtnText;
					}));
				}
			}
		}

		/// <summary>
		/// The guard flag stops selectAllCheckBox_CheckedChanged from acting on this programmatic
		/// change.
		/// </summary>
		private void SetSelectAllChecked(bool state)
		{
			this.performingPropertiesSet = true;
			this.selectAllCheckBox.CheckState = (state ? CheckState.Checked : CheckState.Unchecked);
			this.performingPropertiesSet = false;
		}

		/// <summary>
		/// Down arrow in the filter box moves focus into the tree and selects the first root if
		/// nothing is selected.
		/// </summary>
		private void filterTextBox_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Down)
			{
				if (this.quickTree.RootNodes.Count > 0)
				{
					if (this.quickTree.SelectedNodes.Count == 0)
					{
						this.quickTree.SelectedNode = this.quickTree.RootNodes[0];
					}
					this.quickTree.RequestRedraw();
				}
				this.quickTree.Focus();
			}
		}

		/// <summary>
		/// Rebuilds the exchange selection from the checked entries' Tags. If none is checked, the
		/// list is empty and no exchange passes Populate's filter.
		/// </summary>
		private void SearchExchangeButton_Click(object sender, EventArgs e)
		{
			if (this.isGroupHeadersChangingNow)
			{
				return;
			}
			this.selectedExchange.Clear();
			foreach (Utils.BoolValue boolValue in this.exchDropDown.Values)
			{
				if (boolValue.Checked)
				{
					this.selectedExchange.Add(boolValue.Tag.ToString());
				}
			}
			this.isWasChanged = true;
		}

		/// <summary>
		/// Rebuilds the type selection from the checked entries' Tags, the same way as the exchange
		/// selection. If none is checked, no type passes.
		/// </summary>
		private void SearchTypeButton_Click(object sender, EventArgs e)
		{
			if (this.isGroupHeadersChangingNow)
			{
				return;
			}
			this.selectedInstrTypes.Clear();
			foreach (Utils.BoolValue boolValue in this.typeDropDown.Values)
			{
				if (boolValue.Checked)
				{
					this.selectedInstrTypes.Add((InstrumentTypeEnum)boolValue.Tag);
				}
			}
			this.isWasChanged = true;
		}

		/// <summary>
		/// itemsCount comes from the last label rewrite, so the label shows filtered items rather
		/// than the provider's total.
		/// </summary>
		protected virtual void updateShowingItems()
		{
			if (this.provider != null)
			{
				this.totalShowingItemsLabel.Text = Localizer.GetString("panel.AdvancedSymbolLookupDropDownForm.Showing x items", new string[] { this.itemsCount.ToString() }, null);
				return;
			}
			this.totalShowingItemsLabel.Text = "";
		}

		/// <summary>
		/// Nothing happens with no picks. A dialog records the result in isSelected for
		/// SelectInstruments. A list-mode pop-up passes the picks to the lookup. A single-select
		/// pop-up does nothing here.
		/// </summary>
		private void okButton_Click(object sender, EventArgs e)
		{
			if (this.SelectedInstrumentDescriptions().Count == 0)
			{
				return;
			}
			if (base.Modal)
			{
				this.isSelected = true;
				this.HideForm(null);
				return;
			}
			if (this.IsModalMode && this.ActiveLookup != null)
			{
				this.ActiveLookup.LoadInstrumentsAsync(this.SelectedInstruments());
				this.HideForm(null);
			}
		}

		private void cancelButton_Click(object sender, EventArgs e)
		{
			this.HideForm(null);
		}

		/// <summary>
		/// Programmatic changes are ignored through the guard flag. Work runs in the background: in
		/// checkbox mode each root's check state is set, otherwise every node is selected or the
		/// selection is cleared.
		/// </summary>
		private void selectAllCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			if (this.performingPropertiesSet)
			{
				return;
			}
			if (this.showCheckBoxes)
			{
				Utils.RunInBackground(new Charting.WorkItem(new WaitCallback(delegate(object obj)
				{
					bool isChecked = this.selectAllCheckBox.Checked;
					foreach (InstrumentTreeNode rootNode in this.quickTree.RootNodes)
					{
						this.quickTree.SetNodeCheckState(rootNode, isChecked ? CheckState.Checked : CheckState.Unchecked, false, true);
					}
				}), null));
				return;
			}
			Utils.RunInBackground(new Charting.WorkItem(new WaitCallback(delegate(object obj)
			{
				if (this.selectAllCheckBox.Checked)
				{
					this.quickTree.SelectAllNodes();
					return;
				}
				this.quickTree.SelectedNodes.Clear();
			}), null));
		}

		/// <summary>
		/// A dialog treats a double click as OK, and checkbox mode ignores it. Otherwise the
		/// clicked node's Tag goes to the lookup, which gets null for a group node, and the form
		/// hides.
		/// </summary>
		private void quickTree_NodeMouseDoubleClick(object sender, NodeEventArgs ev)
		{
			if (base.Modal)
			{
				this.okButton_Click(this.okButton, EventArgs.Empty);
				return;
			}
			if (this.showCheckBoxes)
			{
				return;
			}
			if (this.SelectedInstrumentDescriptions().Count == 0)
			{
				return;
			}
			if (this.ActiveLookup != null)
			{
				this.ActiveLookup.SelectInstrumentInternalAsync(ev.Node.Tag as Trading.Orders.IInstrument, true);
			}
			this.HideForm(null);
		}

		/// <summary>
		/// Escape always hides. Enter acts as OK in a dialog; otherwise it passes only the first
		/// selected instrument to the lookup and hides, doing nothing when none is selected.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (e.KeyCode == Keys.Escape)
			{
				this.HideForm(null);
				return;
			}
			if (e.KeyCode == Keys.Return)
			{
				if (base.Modal)
				{
					this.okButton_Click(this.okButton, EventArgs.Empty);
					return;
				}
				List<Trading.Orders.IInstrument> selectedInstruments = this.SelectedInstruments();
				if (selectedInstruments != null && selectedInstruments.Count > 0)
				{
					if (this.ActiveLookup != null)
					{
						this.ActiveLookup.SelectInstrumentInternalAsync(selectedInstruments[0], false);
					}
					this.HideForm(null);
				}
			}
		}

		/// <summary>
		/// Typing while focus is elsewhere is sent to the filter box. Letters and allowed symbol
		/// characters are appended, backspace removes the last character, and the caret moves to
		/// the end. The text change then goes through OnFilterTextChanged.
		/// </summary>
		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			base.OnKeyPress(e);
			if (!this.filterTextBox.ContainsFocus && (char.IsLetter(e.KeyChar) || Utils.GetAllowedSymbolChars().Contains(e.KeyChar) || e.KeyChar == '\b'))
			{
				this.filterTextBox.Focus();
				if (e.KeyChar == '\b')
				{
					if (this.filterTextBox.Text.Length > 0)
					{
						this.filterTextBox.Text = this.filterTextBox.Text.Remove(this.filterTextBox.Text.Length - 1);
					}
				}
				else
				{
					AdvancedTextBox advancedTextBox = this.filterTextBox;
					advancedTextBox.Text += e.KeyChar.ToString();
				}
				this.filterTextBox.SelectionStart = this.filterTextBox.Text.Length;
			}
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			return base.ProcessCmdKey(ref msg, keyData);
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
		}

		/// <summary>
		/// Reports false while either selector's pop-up list is open.
		/// </summary>
		protected override bool ChekOtherVisibleParams()
		{
			return !this.exchDropDown.IsDroppedDown && !this.typeDropDown.IsDroppedDown;
		}

		public override void Localize()
		{
			this.Text = Charting.Localization2.Translate("panel.AdvancedSymbolLookupDropDownForm.Header");
			TooltipTypes.ToolTipR.Instance().SetToolTip(this.filterTextBox, Charting.Localization2.Translate("panel.AdvancedSymbolLookupDropDownForm.filterTextBox.ToolTip"), false, false);
			this.filterTextBox.WatermarkText = Charting.Localization2.Translate("AdvancedSymbolLookup.filterTextBox.WatermarkText");
			TooltipTypes.ToolTipR.Instance().SetToolTip(this.exchDropDown, Charting.Localization2.Translate("panel.AdvancedSymbolLookupDropDownForm.exchangeComboBox.ToolTip"), false, false);
			this.okButton.Text = Charting.Localization2.Translate("panel.AdvancedSymbolLookupDropDownForm.Add");
			this.cancelButton.Text = Charting.Localization2.Translate("panel.AdvancedSymbolLookupDropDownForm.Cancel");
			this.selectAllCheckBox.Text = Charting.Localization2.Translate("panel.AdvancedSymbolLookupDropDownForm.Select all");
			// Shows the provider's full instrument count until updateShowingItems replaces it with
			// the filtered count.
			if (this.provider != null)
			{
				this.totalShowingItemsLabel.Text = Localizer.GetString("panel.AdvancedSymbolLookupDropDownForm.Showing x items", new string[] { this.provider.AllInstruments.Count.ToString() }, null);
			}
			else
			{
				this.totalShowingItemsLabel.Text = "";
			}
			this.quickTree.EmptyTableText = Charting.Localization2.Translate("panel.AdvancedSymbolLookupDropDownForm.table.EmptyTableText");
			this.exchDropDown.AllItemsText = Charting.Localization2.Translate("panel.AdvancedSymbolLookupDropDownForm.exchangeComboBox.All exchanges");
			this.exchDropDown.NoItemsText = Charting.Localization2.Translate("panel.AdvancedSymbolLookupDropDownForm.exchangeComboBox.No exchanges");
			this.exchDropDown.ItemsCheckedText = Charting.Localization2.Translate("panel.AdvancedSymbolLookupDropDownForm.exchangeComboBox.exchanges");
			this.exchDropDown.RefreshButtonText();
			this.typeDropDown.AllItemsText = Charting.Localization2.Translate("panel.AdvancedSymbolLookupDropDownForm.typeComboBox.All types");
			this.typeDropDown.NoItemsText = Charting.Localization2.Translate("panel.AdvancedSymbolLookupDropDownForm.typeComboBox.No types");
			this.typeDropDown.ItemsCheckedText = Charting.Localization2.Translate("panel.AdvancedSymbolLookupDropDownForm.typeComboBox.types");
			this.collapceAllButton.Tooltip = Charting.Localization2.Translate("panel.AdvancedSymbolLookupDropDownForm.collapceAllButton");
			this.expandExchangesButton.Tooltip = Charting.Localization2.Translate("panel.AdvancedSymbolLookupDropDownForm.expandExchangesButton");
			this.expandTypesButton.Tooltip = Charting.Localization2.Translate("panel.AdvancedSymbolLookupDropDownForm.expandTypesButton");
			this.typeDropDown.RefreshButtonText();
			this.quickTree.Localize();
		}

		public override void ThemeChanged()
		{
			base.ThemeChanged();
			com.TalnoNor.Trading.Theme theme = AppContext2.Instance.ThemeColors;
			com.TalnoNor.Trading.ThemeColors colors = theme.Colors;
			if (this.quickTree != null)
			{
				this.quickTree.ThemeChanged();
				this.quickTree.BackgroundBrush = BrushFactory.CreateSolidBrush(colors.TableBackcolor);
			}
			this.BackColor = colors.Window_BackgroundColor;
			this.selectAllCheckBox.BackColor = colors.Window_ConfirmAreaBackgroundColor;
			this.panelButtons.BackColor = colors.Window_ConfirmAreaBackgroundColor;
			this.panelButtons.Separator.TopColor = colors.Window_SeparatorConfirmTopColor;
			this.panelButtons.Separator.BottomColor = colors.Window_SeparatorConfirmBottomColor;
			this.InfoLabel.LinkColor = colors.LinkColor;
			// Each of the three tree buttons gets its own style map. The hover image is also used
			// for the pressed state.
			AdvancedControls.ButtonStyleMap selectButtonClrs = AdvancedControls.ButtonStyleMap.GenerateDefaultColors(AdvancedButtonStyle.Standard);
			Bitmap collapseAllBmpNormal = theme.GetBitmap("components.advanced_symbol_lookup.icon_collapse_all_default.png", false);
			Bitmap collapseAllBmpMouseOver = theme.GetBitmap("components.advanced_symbol_lookup.icon_collapse_all_hover.png", false);
			selectButtonClrs.SetImages(collapseAllBmpNormal, collapseAllBmpMouseOver, collapseAllBmpMouseOver, null);
			this.collapceAllButton.ApplyStyles(selectButtonClrs);
			AdvancedControls.ButtonStyleMap selectButtonClrs2 = AdvancedControls.ButtonStyleMap.GenerateDefaultColors(AdvancedButtonStyle.Standard);
			Bitmap expandExchangesBmpNormal = theme.GetBitmap("components.advanced_symbol_lookup.icon_expand_exchanges_default.png", false);
			Bitmap expandExchangesBmpMouseOver = theme.GetBitmap("components.advanced_symbol_lookup.icon_expand_exchanges_hover.png", false);
			selectButtonClrs2.SetImages(expandExchangesBmpNormal, expandExchangesBmpMouseOver, expandExchangesBmpMouseOver, null);
			this.expandExchangesButton.ApplyStyles(selectButtonClrs2);
			AdvancedControls.ButtonStyleMap selectButtonClrs3 = AdvancedControls.ButtonStyleMap.GenerateDefaultColors(AdvancedButtonStyle.Standard);
			Bitmap expandTypesBmpNormal = theme.GetBitmap("components.advanced_symbol_lookup.icon_expand_types_default.png", false);
			Bitmap expandTypesBmpMouseOver = theme.GetBitmap("components.advanced_symbol_lookup.icon_expand_types_hover.png", false);
			selectButtonClrs3.SetImages(expandTypesBmpNormal, expandTypesBmpMouseOver, expandTypesBmpMouseOver, null);
			this.expandTypesButton.ApplyStyles(selectButtonClrs3);
			this.filterTextBox.ThemeChanged();
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			if (base.Visible)
			{
				// PrepareForm leaves a single space in a full lookup's filter box; it is cleared
				// here before the box gets focus.
				if (this.filterTextBox.Text == " ")
				{
					this.filterTextBox.Text = string.Empty;
				}
				this.quickTree.RequestFullRepaint();
				if (this.focusTextBoxOnShowingFormFlag)
				{
					this.filterTextBox.Focus();
				}
			}
		}

		/// <summary>
		/// The tick handler is detached from whichever window it uses in the current mode, along
		/// with the selector handlers, before DisposeStatic and the base dispose run.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			if (Utils.IsRssManagementMode && Charting.AppContext.MainWindow != null)
			{
				Charting.AppContext.MainWindow.BackgrTick -= new RefreshHandler(this.OnRefreshTick);
			}
			else if (!Utils.IsRssManagementMode)
			{
				MainForm.Instance.BackgrTick -= new RefreshHandler(this.OnRefreshTick);
			}
			if (this.exchDropDown != null)
			{
				this.exchDropDown.ValueSelectionChanged -= new EventHandler(this.SearchExchangeButton_Click);
			}
			if (this.typeDropDown != null)
			{
				this.typeDropDown.ValueSelectionChanged -= new EventHandler(this.SearchTypeButton_Click);
			}
			this.DisposeStatic();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Only a non-modal dispose clears the shared instance, so Instance builds a new form on
		/// its next read.
		/// </summary>
		protected virtual void DisposeStatic()
		{
			if (!base.Modal)
			{
				AdvancedSymbolLookupDropDownForm.advancedLookupDropDownForm = null;
			}
		}

		/// <summary>
		/// Returns at once when the form is already visible or the parameter is not a lookup. Setup
		/// is bracketed by isGroupHeadersChangingNow for full lookups, so control changes made here
		/// schedule no search. Exceptions are swallowed and the flag is always reset.
		/// </summary>
		public override async void ShowForm(Point Location, object parameter = null)
		{
			AdvancedSymbolLookup lookup = parameter as AdvancedSymbolLookup;
			if (base.Visible || lookup == null)
			{
				return;
			}
			// Checkboxes appear only for list-mode lookups that hide the all-instruments list.
			this.ShowCheckBoxes = (lookup.IsListModeEnabled ? lookup.HideAllInstrumentsList : false);
			this.lookupLimit = lookup.LookupLimit;
			// For the small lookup the flag stays false, so its filter text changes still schedule
			// searches.
			this.isGroupHeadersChangingNow = !this.quickTree.IsSmallLookup;
			this.showInstrumentsCount = true;
			this.selectionMode = SelectionMode.SelectionMulty;
			try
			{
				AdvancedSymbolLookupDropDownForm.PrepareForm(this, lookup, lookup.IsListModeEnabled);
				this.quickTree.SelectionMode = (lookup.IsListModeEnabled ? App.Trees.SelectionMode.Multiple : App.Trees.SelectionMode.Single);
				// The full lookup copies the lookup's current non-null instruments so Populate can
				// select them again. The small lookup starts with no picks.
				this.lastSelectedInstruments = new List<Trading.Orders.IInstrument>();
				if (!this.quickTree.IsSmallLookup)
				{
					List<Trading.Orders.IInstrument> lastInstruments = lookup.Instruments;
					for (int i = 0; i < lastInstruments.Count; i++)
					{
						if (lastInstruments[i] != null)
						{
							this.lastSelectedInstruments.Add(lastInstruments[i]);
						}
					}
				}
				// The provider is set after PrepareForm. needRepopulateExchangesAndInstTypes makes
				// the first callback rebuild the selectors.
				this.provider = lookup.DataProvider;
				this.needRepopulateExchangesAndInstTypes = true;
				this.InstrumentTypesToIgnore = lookup.InstrumentTypes;
				// A small lookup waits for the data before showing. The full lookup shows at once
				// and fills in as loading completes. The small lookup shows its rows alone (UpdateLocation
				// sizes it to them), without the filter, info and buttons strips (a list-mode lookup's pick is
				// taken by Enter or a double click there) or the tree panel's margin.
				if (this.quickTree.IsSmallLookup)
				{
					this.topPanel.Visible = this.infoPanel.Visible = this.panelButtons.Visible = false;
					this.treePanel.Padding = Padding.Empty;
					await this.ReloadDataAsync();
				}
				else
				{
					this.ReloadDataAsync();
				}
				// Placement uses the size at this point, which for the small lookup is after its
				// data has loaded.
				this.UpdateLocation();
				this.IsModalMode = lookup.IsListModeEnabled;
				this.Localize();
				base.Owner = lookup.FindForm();
				base.ShowInTaskbar = lookup.HideAllInstrumentsList;
				base.ShowForm(base.Location, parameter);
				this.OnShown(EventArgs.Empty);
			}
			catch
			{
			}
			finally
			{
				// Reset even on failure, so later filter and selector changes are not ignored.
				this.isGroupHeadersChangingNow = false;
			}
		}

		/// <summary>
		/// Shows a separate modal instance, not the shared one. It returns the chosen descriptions
		/// after OK, an empty list after cancel, and null if an exception occurs.
		/// </summary>
		public static List<InstrumentDescription> SelectInstruments(InstrumentDataProvider dataProvider, Form parentForm, bool allowMultySelect, HashSet<InstrumentTypeEnum> instrTypesToIgnore = null, bool getSymbolWithRoute = false, bool showInstrumentsCount = true, SelectionMode selectionMode = SelectionMode.SelectionMulty)
		{
			AdvancedSymbolLookupDropDownForm advancedSymbolsLookup = new AdvancedSymbolLookupDropDownForm();
			advancedSymbolsLookup.ShowCheckBoxes = false;
			advancedSymbolsLookup.isGroupHeadersChangingNow = true;
			advancedSymbolsLookup.showInstrumentsCount = showInstrumentsCount;
			advancedSymbolsLookup.selectionMode = selectionMode;
			try
			{
				AdvancedSymbolLookupDropDownForm.PrepareForm(advancedSymbolsLookup, null, true);
				advancedSymbolsLookup.IsModalMode = allowMultySelect;
				Rectangle bounds = Screen.FromPoint(Cursor.Position).Bounds;
				if (parentForm != null)
				{
					bounds = Screen.FromControl(parentForm).Bounds;
				}
				// Centred on the parent's screen, or the cursor's screen without a parent. A 1920
				// by 1080 screen at the origin with a 530 by 582 form gives (695, 249).
				advancedSymbolsLookup.Location = new Point(bounds.X + bounds.Width / 2 - advancedSymbolsLookup.Width / 2, bounds.Y + bounds.Height / 2 - advancedSymbolsLookup.Height / 2);
				advancedSymbolsLookup.lastSelectedInstruments = new List<Trading.Orders.IInstrument>();
				advancedSymbolsLookup.provider = dataProvider;
				advancedSymbolsLookup.needRepopulateExchangesAndInstTypes = true;
				advancedSymbolsLookup.isGroupHeadersChangingNow = false;
				advancedSymbolsLookup.filterInstrumentTypes = instrTypesToIgnore;
				advancedSymbolsLookup.ReloadDataAsync();
				advancedSymbolsLookup.Localize();
				advancedSymbolsLookup.updateShowingItems();
				advancedSymbolsLookup.TopMost = true;
				advancedSymbolsLookup.ShowInTaskbar = true;
				// ShowDialog blocks until the dialog closes. isSelected is set only by
				// okButton_Click on a modal form.
				advancedSymbolsLookup.ShowDialog(parentForm);
				if (advancedSymbolsLookup.isSelected)
				{
					return advancedSymbolsLookup.SelectedInstrumentDescriptions();
				}
				return new List<InstrumentDescription>();
			}
			catch
			{
				return null;
			}
			finally
			{
				advancedSymbolsLookup.isGroupHeadersChangingNow = false;
			}
		}

		/// <summary>
		/// Collects distinct instruments from checked nodes, or from selected nodes. A selected
		/// group node contributes its loaded instruments. Fake (placeholder) options count only in
		/// option-master mode.
		/// </summary>
		private List<Trading.Orders.IInstrument> SelectedInstruments()
		{
			HashSet<Trading.Orders.IInstrument> selectedUnique = new HashSet<Trading.Orders.IInstrument>();
			if (this.showCheckBoxes)
			{
				foreach (InstrumentTreeNode node in this.quickTree.CheckedNodes)
				{
					if (node.Tag is Trading.Orders.IInstrument)
					{
						Trading.Orders.IInstrument instr = node.Tag as Trading.Orders.IInstrument;
						if (instr != null && (this.provider.IsOptionMasterLookupMode || instr.OptionType != OptionTypeEnum.Fake))
						{
							selectedUnique.Add(instr);
						}
					}
				}
			}
			else
			{
				foreach (InstrumentTreeNode selectedNode in this.quickTree.SelectedNodes)
				{
					Trading.Orders.IInstrument instr2 = selectedNode.Tag as Trading.Orders.IInstrument;
					if (instr2 != null)
					{
						// In non-master mode a fake option node stands for its loaded children,
						// and only once its lazy-load marker is gone. Until then it adds nothing.
						if (!this.provider.IsOptionMasterLookupMode && instr2.OptionType == OptionTypeEnum.Fake)
						{
							if (selectedNode.Name == null)
							{
								this.AddSelectedInstrumentsFromGroupNodes(selectedNode.Childs, selectedUnique);
							}
						}
						else
						{
							selectedUnique.Add(instr2);
						}
					}
					else
					{
						// Untagged group nodes contribute every instrument found under them.
						foreach (Trading.Orders.IInstrument instrument in this.AddCurrentOptionExpanded(selectedNode))
						{
							selectedUnique.Add(instrument);
						}
					}
				}
			}
			return selectedUnique.ToList<Trading.Orders.IInstrument>();
		}

		/// <summary>
		/// Collects instruments from a node's subtree. An instrument-tagged child is taken without
		/// looking below it, and an untagged child is searched recursively. Fake options count only
		/// in option-master mode.
		/// </summary>
		private HashSet<Trading.Orders.IInstrument> AddCurrentOptionExpanded(InstrumentTreeNode baseNode)
		{
			HashSet<Trading.Orders.IInstrument> selectedUnique = new HashSet<Trading.Orders.IInstrument>();
			foreach (InstrumentTreeNode node in baseNode.Childs)
			{
				Trading.Orders.IInstrument instrument = node.Tag as Trading.Orders.IInstrument;
				if (instrument != null)
				{
					if (this.provider.IsOptionMasterLookupMode || instrument.OptionType != OptionTypeEnum.Fake)
					{
						selectedUnique.Add(instrument);
					}
				}
				else
				{
					foreach (Trading.Orders.IInstrument instrument2 in this.AddCurrentOptionExpanded(node))
					{
						selectedUnique.Add(instrument2);
					}
				}
			}
			return selectedUnique;
		}

		/// <summary>
		/// Uses SelectedInstruments_, not SelectedInstruments, so group nodes expand only under its
		/// stricter rules. A null instrument gives a null entry.
		/// </summary>
		private List<InstrumentDescription> SelectedInstrumentDescriptions()
		{
			List<InstrumentDescription> descriptions = new List<InstrumentDescription>();
			foreach (Trading.Orders.IInstrument instrument in this.SelectedInstruments_())
			{
				descriptions.Add((instrument != null) ? instrument.InstrumentDescription : null);
			}
			return descriptions;
		}

		/// <summary>
		/// Returns true when a Fake (placeholder) option is among the nodes or under an expanded
		/// node. Collapsed subtrees are not searched.
		/// </summary>
		private bool InstrumentListContainsOptionSymbolWithNullStrike(List<InstrumentTreeNode> nodes)
		{
			for (int i = 0; i < nodes.Count; i++)
			{
				InstrumentTreeNode searchNode = nodes[i];
				Trading.Orders.IInstrument instrument = searchNode.Tag as Trading.Orders.IInstrument;
				if (instrument != null && instrument.OptionType == OptionTypeEnum.Fake)
				{
					return true;
				}
				if (searchNode.IsExpanded && this.InstrumentListContainsOptionSymbolWithNullStrike(searchNode.Childs))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Like SelectedInstruments, but a selected group node contributes children only in list
		/// mode (when it has no marker or is not busy) or in the futures-root selection mode. This
		/// set drives the OK count and the dialog result.
		/// </summary>
		private HashSet<Trading.Orders.IInstrument> SelectedInstruments_()
		{
			HashSet<Trading.Orders.IInstrument> selectedUnique = new HashSet<Trading.Orders.IInstrument>();
			if (this.showCheckBoxes)
			{
				foreach (InstrumentTreeNode node in this.quickTree.CheckedNodes)
				{
					if (node.Tag is Trading.Orders.IInstrument)
					{
						Trading.Orders.IInstrument instr = node.Tag as Trading.Orders.IInstrument;
						if (instr != null && (this.provider.IsOptionMasterLookupMode || instr.OptionType != OptionTypeEnum.Fake))
						{
							selectedUnique.Add(instr);
						}
					}
				}
			}
			else
			{
				for (int i = 0; i < this.quickTree.SelectedNodes.Count; i++)
				{
					InstrumentTreeNode node2 = this.quickTree.SelectedNodes[i];
					if (node2.Tag is Trading.Orders.IInstrument)
					{
						Trading.Orders.IInstrument instr2 = node2.Tag as Trading.Orders.IInstrument;
						if (instr2 != null)
						{
							if (!this.provider.IsOptionMasterLookupMode && instr2.OptionType == OptionTypeEnum.Fake)
							{
								if (node2.Name == null)
								{
									this.AddSelectedInstrumentsFromGroupNodes(node2.Childs, selectedUnique);
								}
							}
							else
							{
								selectedUnique.Add(instr2);
							}
						}
					}
					else if ((this.IsModalMode && (node2.Name == null || !node2.IsBusy)) || this.selectionMode == SelectionMode.SelectionFromFutRootToAllContracts)
					{
						this.AddSelectedInstrumentsFromGroupNodes(node2.Childs, selectedUnique);
					}
				}
			}
			return selectedUnique;
		}

		/// <summary>
		/// Adds the instrument on each node, including intermediate nodes tagged with one. It
		/// descends into a node unless that node still has a marker and is busy. Fake options count
		/// only in option-master mode.
		/// </summary>
		private void AddSelectedInstrumentsFromGroupNodes(List<InstrumentTreeNode> nodes, HashSet<Trading.Orders.IInstrument> selectedUnique)
		{
			foreach (InstrumentTreeNode node in nodes)
			{
				if (node.Name == null || !node.IsBusy)
				{
					this.AddSelectedInstrumentsFromGroupNodes(node.Childs, selectedUnique);
				}
				Trading.Orders.IInstrument instr = node.Tag as Trading.Orders.IInstrument;
				if (instr != null && (this.provider.IsOptionMasterLookupMode || instr.OptionType != OptionTypeEnum.Fake))
				{
					selectedUnique.Add(instr);
				}
			}
		}

		/// <summary>
		/// A dialog is closed first. Popups are hidden and the owner is detached before the lookup
		/// is released, and the cached lookup result is cleared so the next show searches again.
		/// </summary>
		public override void HideForm(object parameter = null)
		{
			TooltipTypes.ToolTipR.Instance().HideTooltip(this);
			if (base.Modal)
			{
				base.Close();
			}
			this.exchDropDown.HidePopup();
			this.typeDropDown.HidePopup();
			base.Owner = null;
			// Mono's X11 driver moves a form taken from its owner under its hidden foster window, where
			// no later showing is seen; a new handle makes the shown instance a top-level window again.
			if (base.Visible && !base.Modal && Type.GetType("Mono.Runtime") != null)
			{
				base.RecreateHandle();
			}
			// ActiveLookup is set to null before RaiseClosed, so handlers of that event see the
			// form already detached.
			if (this.ActiveLookup != null)
			{
				this.ActiveLookup.LastLookupResult = null;
				AdvancedSymbolLookup closedLookup = this.ActiveLookup;
				this.ActiveLookup = null;
				closedLookup.RaiseClosed();
			}
			base.HideForm(parameter);
		}

		/// <summary>
		/// Resets per-show state. A small lookup keeps its current filter, while the full lookup
		/// starts with an empty filter and a placeholder space in the box.
		/// </summary>
		private static void PrepareForm(AdvancedSymbolLookupDropDownForm form, AdvancedSymbolLookup lookup, bool modal)
		{
			form.expandMode = ExpandMode.Exchanges;
			form.lookupLimit = null;
			form.filterInstrumentTypes = null;
			if (!form.quickTree.IsSmallLookup)
			{
				form.currentFilter = "";
			}
			form.selectedInstrTypes.Clear();
			form.selectedExchange.Clear();
			form.ActiveLookup = lookup;
			if (!form.quickTree.IsSmallLookup)
			{
				form.filterTextBox.Text = " ";
			}
			// The default type selection is Null, meaning all types. Single-menu mode instead uses
			// the lookup's selected instrument type, or EQUITIES.
			InstrumentTypeEnum instrumentType = InstrumentTypeEnum.Null;
			if (form.InstrumentTypesAsMenuSelectionMode == SearchMode.SingleMenu)
			{
				if (lookup != null && lookup.SelectedInstrument != null)
				{
					instrumentType = lookup.SelectedInstrument.InstrType;
				}
				else
				{
					instrumentType = InstrumentTypeEnum.EQUITIES;
				}
			}
			// The selections always start as one type entry and "All Exchanges".
			form.selectedInstrTypes.Add(instrumentType);
			form.selectedExchange.Add("All Exchanges");
			form.isSelected = false;
			form.okButton.Enabled = false;
			form.SetSelectAllChecked(false);
			form.Size = new Size(530, 582);
			// The button strip and themed footer appear only for a modal pick or a lookup that
			// hides the all-instruments list.
			form.panelButtons.Visible = (modal || (lookup != null && lookup.HideAllInstrumentsList));
			form.DrawThemeFooter = (modal || (lookup != null && lookup.HideAllInstrumentsList));
		}

		/// <summary>
		/// The mode is saved so Populate applies it again after the next rebuild. With nothing
		/// selected, the first node is selected; otherwise the view scrolls to the first root.
		/// </summary>
		protected void OnCollapseAllClicked(object sender, EventArgs e)
		{
			this.expandMode = ExpandMode.Collapsed;
			this.quickTree.CollapseAll();
			if (this.quickTree.SelectedNodes.Count == 0)
			{
				this.quickTree.SelectNextNode(null);
				return;
			}
			this.quickTree.ScrollIntoView(this.quickTree.RootNodes.FirstOrDefault<InstrumentTreeNode>());
		}

		/// <summary>
		/// The expand mode comes from the clicked button's Tag; a sender that is not a button only
		/// causes a redraw.
		/// </summary>
		private void ExpandCollapseTree(object sender, EventArgs e)
		{
			AdvancedButton bt = sender as AdvancedButton;
			if (bt != null)
			{
				this.ExpandCollapseTree((ExpandMode)bt.Tag);
			}
			this.quickTree.RequestRedraw();
		}

		/// <summary>
		/// Collapses everything first so the result does not depend on earlier expansion. Exchanges
		/// expands only the roots, Types also expands their children, and any other value behaves
		/// like Exchanges.
		/// </summary>
		private void ExpandCollapseTree(ExpandMode type)
		{
			bool expandChildren = false;
			if (type == ExpandMode.Exchanges)
			{
				expandChildren = false;
			}
			else if (type == ExpandMode.Types)
			{
				expandChildren = true;
			}
			this.OnCollapseAllClicked(null, null);
			this.expandMode = type;
			foreach (InstrumentTreeNode quickTreeNode in this.quickTree.RootNodes)
			{
				this.quickTree.SetNodeCollapsed(quickTreeNode, false, false, false);
				if (expandChildren)
				{
					foreach (InstrumentTreeNode quickTreeNode2 in quickTreeNode.Childs)
					{
						this.quickTree.SetNodeCollapsed(quickTreeNode2, false, false, false);
					}
				}
			}
		}

		/// <summary>
		/// Keeps the loading panel centred horizontally and 15 pixels above the tree panel's
		/// vertical centre. OK and Cancel sit 3 pixels either side of the button strip's centre. A
		/// 419-wide strip with a 100-wide OK puts OK at x 106 and Cancel at x 212.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			if (this.statusLoadingPanel != null)
			{
				this.statusLoadingPanel.Location = new Point(this.treePanel.Width / 2 - this.statusLoadingPanel.Width / 2, this.treePanel.Height / 2 - (this.statusLoadingPanel.Height + 15));
			}
			if (this.okButton != null)
			{
				this.okButton.Location = new Point(this.panelButtons.Width / 2 - (this.okButton.Width + 3), this.okButton.Location.Y);
			}
			if (this.cancelButton != null)
			{
				this.cancelButton.Location = new Point(this.panelButtons.Width / 2 + 3, this.cancelButton.Location.Y);
			}
		}

		/// <summary>
		/// Setting it also shows or hides the loading panel, which is why other threads change it
		/// through BeginInvoke on the main form.
		/// </summary>
		protected bool IsLoading
		{
			get
			{
				return this.drawLoading;
			}
			set
			{
				this.drawLoading = value;
				this.statusLoadingPanel.Visible = value;
			}
		}

		/// <summary>
		/// The fill panel is added before the docked strips, so the strips claim their edges first
		/// and the tree panel takes the space left over.
		/// </summary>
		private void InitializeComponent()
		{
			this.okButton = new AdvancedButton();
			this.cancelButton = new AdvancedButton();
			this.selectAllCheckBox = new AdvancedCheckBox();
			this.topPanel = new Panel();
			this.filterTextBox = new AdvancedTextBox();
			this.typeDropDown = new MultiCheckBoxSelector(null, null, null);
			this.exchDropDown = new MultiCheckBoxSelector(null, null, null);
			this.instrTypesMenuForViewModeComboBox = new AdvancedComboBox();
			this.exchangeMenuForViewModeComboBox = new AdvancedComboBox();
			this.panelButtons = new CustomPanel();
			this.infoPanel = new Panel();
			this.expandTypesButton = new AdvancedButton();
			this.expandExchangesButton = new AdvancedButton();
			this.collapceAllButton = new AdvancedButton();
			this.totalShowingItemsLabel = new AdvancedLabel();
			this.InfoLabel = new AdvancedLinkLabel();
			this.treePanel = new Panel();
			this.topPanel.SuspendLayout();
			this.panelButtons.SuspendLayout();
			this.infoPanel.SuspendLayout();
			base.SuspendLayout();
			this.okButton.Location = new Point(204, 10);
			this.okButton.Name = "okButton";
			this.okButton.Size = new Size(100, 23);
			this.okButton.TabIndex = 2;
			this.okButton.Style = AdvancedButtonStyle.Standard;
			this.okButton.Click += new EventHandler(this.okButton_Click);
			this.cancelButton.Location = new Point(310, 10);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new Size(100, 23);
			this.cancelButton.TabIndex = 1;
			this.cancelButton.Style = AdvancedButtonStyle.CancelButton;
			this.cancelButton.Click += new EventHandler(this.cancelButton_Click);
			this.selectAllCheckBox.BackColor = Color.FromArgb(200, 200, 200);
			this.selectAllCheckBox.Location = new Point(7, 10);
			this.selectAllCheckBox.Name = "selectAllCheckBox";
			this.selectAllCheckBox.Size = new Size(104, 24);
			this.selectAllCheckBox.TabIndex = 2;
			this.selectAllCheckBox.Text = "Select all";
			this.selectAllCheckBox.UseVisualStyleBackColor = false;
			this.selectAllCheckBox.CheckedChanged += new EventHandler(this.selectAllCheckBox_CheckedChanged);
			this.topPanel.Controls.Add(this.filterTextBox);
			this.topPanel.Controls.Add(this.typeDropDown);
			this.topPanel.Controls.Add(this.exchDropDown);
			this.topPanel.Controls.Add(this.instrTypesMenuForViewModeComboBox);
			this.topPanel.Controls.Add(this.exchangeMenuForViewModeComboBox);
			this.topPanel.Dock = DockStyle.Top;
			this.topPanel.Location = new Point(2, 2);
			this.topPanel.Name = "topPanel";
			this.topPanel.Size = new Size(419, 35);
			this.topPanel.TabIndex = 1;
			this.filterTextBox.AutoCompleteMode = AutoCompleteMode.None;
			this.filterTextBox.AutoCompleteSource = AutoCompleteSource.None;
			this.filterTextBox.BackColor = Color.Transparent;
			this.filterTextBox.ForceHideScrollbar = false;
			this.filterTextBox.Location = new Point(10, 9);
			this.filterTextBox.MaxLength = 32767;
			this.filterTextBox.MinimumSize = new Size(185, 25);
			this.filterTextBox.Multiline = false;
			this.filterTextBox.Name = "filterTextBox";
			this.filterTextBox.PasswordChar = '\0';
			this.filterTextBox.ReadOnly = false;
			this.filterTextBox.ScrollBars = ScrollBars.Vertical;
			this.filterTextBox.SelectionLength = 0;
			this.filterTextBox.SelectionStart = 0;
			this.filterTextBox.Size = new Size(185, 25);
			this.filterTextBox.TabIndex = 0;
			this.filterTextBox.WatermarkText = "";
			this.filterTextBox.WordWrap = true;
			this.filterTextBox.CharacterCasing = CharacterCasing.Upper;
			this.filterTextBox.TextChanged += new EventHandler(this.OnFilterTextChanged);
			this.filterTextBox.KeyDown += new KeyEventHandler(this.filterTextBox_KeyDown);
			this.typeDropDown.AllItemsText = "All";
			this.typeDropDown.BackColor = Color.Gray;
			this.typeDropDown.Values = null;
			this.typeDropDown.ItemsCheckedText = "Items Checked";
			this.typeDropDown.Location = new Point(335, 9);
			this.typeDropDown.Name = "typeComboBox";
			this.typeDropDown.NoItemsText = "None";
			this.typeDropDown.Size = new Size(124, 25);
			this.typeDropDown.TabIndex = 2;
			this.exchDropDown.AllItemsText = "All";
			this.exchDropDown.BackColor = Color.Gray;
			this.exchDropDown.Values = null;
			this.exchDropDown.ItemsCheckedText = "Items Checked";
			this.exchDropDown.Location = new Point(203, 9);
			this.exchDropDown.Name = "exchangeComboBox";
			this.exchDropDown.NoItemsText = "None";
			this.exchDropDown.Size = new Size(124, 25);
			this.exchDropDown.TabIndex = 2;
			this.instrTypesMenuForViewModeComboBox.Location = new Point(10, 9);
			this.instrTypesMenuForViewModeComboBox.BackColor = Color.Gray;
			this.instrTypesMenuForViewModeComboBox.Size = new Size(124, 25);
			this.instrTypesMenuForViewModeComboBox.TabIndex = 2;
			this.instrTypesMenuForViewModeComboBox.Name = "anotherComboBox";
			this.instrTypesMenuForViewModeComboBox.Visible = false;
			this.exchangeMenuForViewModeComboBox.Location = new Point(10, 9);
			this.exchangeMenuForViewModeComboBox.BackColor = Color.Gray;
			this.exchangeMenuForViewModeComboBox.Size = new Size(412, 25);
			this.exchangeMenuForViewModeComboBox.TabIndex = 2;
			this.exchangeMenuForViewModeComboBox.Name = "exchangeSingleComboBox";
			this.exchangeMenuForViewModeComboBox.Visible = false;
			this.panelButtons.Controls.Add(this.cancelButton);
			this.panelButtons.Controls.Add(this.okButton);
			this.panelButtons.Controls.Add(this.selectAllCheckBox);
			this.panelButtons.Dock = DockStyle.Bottom;
			this.panelButtons.Location = new Point(2, 314);
			this.panelButtons.Name = "buttonsPanel";
			this.panelButtons.Size = new Size(419, 45);
			this.panelButtons.TabIndex = 3;
			this.infoPanel.Controls.Add(this.expandTypesButton);
			this.infoPanel.Controls.Add(this.expandExchangesButton);
			this.infoPanel.Controls.Add(this.collapceAllButton);
			this.infoPanel.Controls.Add(this.totalShowingItemsLabel);
			this.infoPanel.Dock = DockStyle.Bottom;
			this.infoPanel.Location = new Point(2, 279);
			this.infoPanel.Name = "infoPanel";
			this.infoPanel.Padding = new Padding(0, 0, 7, 0);
			this.infoPanel.Size = new Size(419, 25);
			this.infoPanel.TabIndex = 4;
			this.expandTypesButton.Location = new Point(68, 0);
			this.expandTypesButton.Name = "expandTypesButton";
			this.expandTypesButton.Size = new Size(21, 21);
			this.expandTypesButton.TabIndex = 3;
			this.expandTypesButton.ImageAlign = ContentAlignment.MiddleCenter;
			this.expandTypesButton.MainButtonGroupLocation = AdvancedButtonGroupLocation.Middle;
			this.expandTypesButton.Click += new EventHandler(this.ExpandCollapseTree);
			this.expandExchangesButton.Location = new Point(39, 0);
			this.expandExchangesButton.Name = "expandExchangesButton";
			this.expandExchangesButton.Size = new Size(21, 21);
			this.expandExchangesButton.TabIndex = 2;
			this.expandExchangesButton.MainButtonGroupLocation = AdvancedButtonGroupLocation.Middle;
			this.expandExchangesButton.ImageAlign = ContentAlignment.MiddleCenter;
			this.expandExchangesButton.Click += new EventHandler(this.ExpandCollapseTree);
			this.collapceAllButton.Location = new Point(10, 0);
			this.collapceAllButton.Name = "collapceAllButton";
			this.collapceAllButton.Size = new Size(21, 21);
			this.collapceAllButton.TabIndex = 1;
			this.collapceAllButton.MainButtonGroupLocation = AdvancedButtonGroupLocation.Middle;
			this.collapceAllButton.ImageAlign = ContentAlignment.MiddleCenter;
			this.collapceAllButton.Click += new EventHandler(this.OnCollapseAllClicked);
			this.totalShowingItemsLabel.AutoSize = true;
			this.totalShowingItemsLabel.Dock = DockStyle.Right;
			this.totalShowingItemsLabel.CustomBackColor = Color.Empty;
			this.totalShowingItemsLabel.CustomForeColor = Color.Empty;
			this.totalShowingItemsLabel.CustomShadowColor = Color.Empty;
			this.totalShowingItemsLabel.Location = new Point(310, 0);
			this.totalShowingItemsLabel.Name = "showingItems";
			this.totalShowingItemsLabel.ShowToolTip = false;
			this.totalShowingItemsLabel.Size = new Size(84, 26);
			this.totalShowingItemsLabel.MinimumSize = new Size(0, 26);
			this.totalShowingItemsLabel.TabIndex = 6;
			this.totalShowingItemsLabel.Text = "showingItems";
			this.totalShowingItemsLabel.TextAlign = ContentAlignment.MiddleCenter;
			this.totalShowingItemsLabel.TextAlignment = StringAlignment.Center;
			this.totalShowingItemsLabel.TextLineAlignment = StringAlignment.Center;
			this.totalShowingItemsLabel.Visible = true;
			this.treePanel.Dock = DockStyle.Fill;
			this.treePanel.Location = new Point(2, 59);
			this.treePanel.Name = "treePanel";
			this.treePanel.Padding = new Padding(10, 8, 10, 3);
			this.treePanel.Size = new Size(419, 220);
			this.treePanel.TabIndex = 5;
			base.ClientSize = new Size(423, 361);
			base.Controls.Add(this.treePanel);
			base.Controls.Add(this.infoPanel);
			base.Controls.Add(this.panelButtons);
			base.Controls.Add(this.topPanel);
			this.MaximumSize = new Size(1024, 768);
			this.MinimumSize = new Size(320, 300);
			base.Name = "AdvancedSymbolLookupDropDownForm";
			base.StartPosition = FormStartPosition.Manual;
			this.Text = "AdvancedSymbolLookupDropDownForm";
			this.topPanel.ResumeLayout(false);
			this.panelButtons.ResumeLayout(false);
			this.infoPanel.ResumeLayout(false);
			this.infoPanel.PerformLayout();
			base.ResumeLayout(false);
		}

		/// <summary>
		/// Backing field for Instance.
		/// </summary>
		private static AdvancedSymbolLookupDropDownForm advancedLookupDropDownForm;

		private IContainer components;

		protected Control statusLoadingPanel;

		protected InstrumentQuickTree quickTree;

		public AdvancedComboBox exchangeMenuForViewModeComboBox;

		public AdvancedComboBox instrTypesMenuForViewModeComboBox;

		private AdvancedButton okButton;

		private AdvancedButton cancelButton;

		private AdvancedCheckBox selectAllCheckBox;

		private Panel topPanel;

		protected AdvancedTextBox filterTextBox;

		private MultiCheckBoxSelector typeDropDown;

		private MultiCheckBoxSelector exchDropDown;

		private CustomPanel panelButtons;

		private Panel infoPanel;

		private AdvancedButton expandTypesButton;

		private AdvancedButton expandExchangesButton;

		private AdvancedButton collapceAllButton;

		private AdvancedLabel totalShowingItemsLabel;

		private AdvancedLinkLabel InfoLabel;

		private Panel treePanel;

		/// <summary>
		/// Exchanges, totals and filtered counts from the last Populate, kept so a later option
		/// expand can adjust them and report them again.
		/// </summary>
		private List<string> mergedExchanges;

		private Dictionary<InstrumentTypeEnum, int> mergedDicCounts;

		private Dictionary<InstrumentTypeEnum, int> mergedDicFilterCounts;

		/// <summary>
		/// Level visibility from the last Populate, sent again with the snapshot.
		/// </summary>
		private bool topExchanges;

		private bool topInstrTypes;

		/// <summary>
		/// Callback given to the last Populate, used again after an option expand.
		/// </summary>
		private UpdateUiCallback updateCallback;

		/// <summary>
		/// A single Null entry means all types.
		/// </summary>
		private List<InstrumentTypeEnum> selectedInstrTypes = new List<InstrumentTypeEnum>();

		private string currentFilter;

		/// <summary>
		/// An "All Exchanges" entry means no exchange restriction.
		/// </summary>
		private List<string> selectedExchange = new List<string>();

		/// <summary>
		/// Set only when OK is pressed on a modal form, and read by SelectInstruments.
		/// </summary>
		private bool isSelected;

		/// <summary>
		/// Picks restored by Populate. For a full lookup they are filled from the lookup on each
		/// show.
		/// </summary>
		private List<Trading.Orders.IInstrument> lastSelectedInstruments;

		private byte? lookupLimit;

		private bool showInstrumentsCount;

		/// <summary>
		/// Expand state re-applied after each rebuild with no filter; PrepareForm starts it at
		/// Exchanges.
		/// </summary>
		private ExpandMode expandMode;

		private SelectionMode selectionMode;

		private bool showCheckBoxes;

		/// <summary>
		/// Guard that stops selectAllCheckBox_CheckedChanged from reacting to programmatic changes.
		/// </summary>
		private bool performingPropertiesSet;

		/// <summary>
		/// Source of all instruments and searches. Most methods return early or fail when it is
		/// unset.
		/// </summary>
		protected InstrumentDataProvider provider;

		protected int itemsCount;

		/// <summary>
		/// Types dropped from every rebuild; null drops none.
		/// </summary>
		protected HashSet<InstrumentTypeEnum> filterInstrumentTypes;

		protected bool drawLoading;

		/// <summary>
		/// Set on each show or dialog setup so the first callback rebuilds the selectors, then
		/// cleared.
		/// </summary>
		protected bool needRepopulateExchangesAndInstTypes;

		/// <summary>
		/// Debounce counter for searches. Starting at 2 lets a pending change run on the first tick
		/// in local mode (2 becomes 3, which wraps to 0) and on the ninth tick in remote mode.
		/// </summary>
		private int verticalScroller_Ticks = 2;

		/// <summary>
		/// Counter that makes the OK-button refresh run on every third tick.
		/// </summary>
		private int verticalScroller_UpdateLookupAndApplyBt = 2;

		/// <summary>
		/// Set by filter and selector changes; the tick that runs the search clears it.
		/// </summary>
		private bool isWasChanged;

		/// <summary>
		/// True while setup code fills controls, so their change events schedule no search.
		/// </summary>
		private bool isGroupHeadersChangingNow;
	}
}
