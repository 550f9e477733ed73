/*
 * A WinForms panel that shows news from the active RSS sources in a sortable table. A checkbox
 * selector lists the active sources; changing the checked set only records the new source list and
 * sets feedsDirty. RecalculateTotal then starts an RssFeedLoader, at once after a change, or when
 * 60 seconds have passed since the last start. OnFeedsLoaded adds rows for new items and repaints
 * items seen again with the old-item background. Links open in BrowserPanel from the link column,
 * a double-click or the view menu, and the checked sources are saved and restored through
 * Properties and callBack.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using com.TalnoNor.Trading.util;

using AccountLookup;
using QuickTableControls;
using System.Collections;
using System.Collections.ObjectModel;
using Resources;
using System.ServiceModel.Syndication;
using Instruments2;
using __nc3ca25a93c7434f8a9ab41bd;
using Controls2;
using RssManagement;

namespace App.Panels
{
	[ScreenName("RssPanel")]
	public class RssPanel : ApplicationPanelBase
	{
		#region variables declaration
		/// <summary>
		/// Disposed in Dispose when disposing is true.
		/// </summary>
		private Container components;
		private MultiCheckBoxSelector sourceSelector;
		/// <summary>
		/// Used to detect if NEWS sources changed
		/// </summary>
		private List<string> previousSources;
		/// <summary>
		/// Display names from the last recorded change, compared together with the source tags.
		/// </summary>
		private List<string> previousSelected;
		/// <summary>
		/// Pairs of display name and source URL passed to each new RssFeedLoader.
		/// </summary>
		private List<KeyValuePair<string, string>> feedSources;

		/// <summary>
		/// The newest loader; an older one has yqe called before it is replaced.
		/// </summary>
		private RssFeedLoader feedLoader;
		private BackgroundProcessor busyIndicator;
		private Panel selectorPanel;

		/// <summary>
		/// Server UTC time of the last load start, used to space out the periodic loads.
		/// </summary>
		private DateTime lastRefreshTime;
		/// <summary>
		/// Set by a selection change and cleared by RecalculateTotal when that method starts a
		/// forced load.
		/// </summary>
		private bool feedsDirty;
		/// <summary>
		/// Set by ThemeChanged so that RecalculateTotal repaints highlighted rows in the new
		/// old-item color.
		/// </summary>
		private bool themeChanged;
		private Color oldItemBackColor;
		#endregion

		public override bool ShowToolBar
		{
			get
			{
				return base.ShowToolBar;
			}
			set
			{
				// The chained assignment sets base.ShowToolBar first and gives the selector panel
				// the same visibility. The search control gets the selector panel only while the
				// toolbar is shown.
				this.selectorPanel.Visible = base.ShowToolBar = value;
				this.SetUpSearchControl(null, this.ShowToolBar ? this.selectorPanel : null, false);
			}
		}

		/// <summary>
		/// Сохраненные в настройках панели источники новостей
		/// которые отмечены для выбора этой панелью
		/// </summary>
		private HashSet<String> CheckedSourceTags
		{
			// Returns the URL tags of the checked entries, or an empty set when the selector has
			// no values.
			get
			{
				HashSet<String> toReturn = new HashSet<String>();
				if (sourceSelector.Values != null)
				{
					foreach (Utils.BoolValue f in sourceSelector.Values)
					{
						if (f.Checked) { toReturn.Add((string)f.Tag); }
					}
				}
				return toReturn;
			}
			set
			{
				// Null input, or a call made before the selector or table exist, is ignored. Each
				// entry ends up checked only if its tag is in the set, and tags that no entry has
				// are ignored.
				if (value == null || sourceSelector == null || sourceSelector.Values == null || PositionStore == null) { return; }
				foreach (Utils.BoolValue f in sourceSelector.Values)
				{
					string s = (string)f.Tag;
					f.Checked = value.Contains(s);
				}
				// Recomputes the source list so that feedsDirty is set when the restored set
				// differs from the last recorded one.
				this.Selector_ValueSelectionChanged(this.sourceSelector, EventArgs.Empty);
				this.sourceSelector.RefreshButtonText();
			}
		}

		/// <summary>
		/// The panel's parts: the sources selector with the search box, the news table and its menu.
		/// </summary>
		public RssPanel()
		{
			// No source is selected yet: the first selection change compares against empty lists.
			this.previousSources = new List<string>();
			this.previousSelected = new List<string>();
			// InitializeComponent must run first because it creates busyIndicator, which feed
			// loading uses.
			this.InitializeComponent();
			this.InitializeSelector();
			this.InitializeTable();
			this.InitializeMenu();
		}

		private void InitializeSelector()
		{
			// OpenSettings is passed to the selector as its third handler; it opens the RSS page
			// of the environment settings.
			this.sourceSelector = new MultiCheckBoxSelector(null, null, new EventHandler(this.OpenSettings));
			this.sourceSelector.Name = "selectorRssSources";
			this.sourceSelector.Size = new Size(200, 21);
			this.sourceSelector.Dock = DockStyle.Left;

			this.selectorPanel = new Panel();
			this.selectorPanel.Size = new Size(200, 24);
			this.selectorPanel.Dock = DockStyle.Top;
			// Adds 3 pixels below the selector row.
			this.selectorPanel.Padding = new Padding(this.selectorPanel.Padding.Left, this.selectorPanel.Padding.Top, this.selectorPanel.Padding.Right, this.selectorPanel.Padding.Bottom + 3);

			this.InitializeSearchControl(null, this.selectorPanel);

			this.selectorPanel.Controls.Add(this.sourceSelector);
			this.Controls.Add(this.selectorPanel);

			this.sourceSelector.ValueSelectionChanged += new EventHandler(this.Selector_ValueSelectionChanged);
		}



		private void InitializeTable()
		{
			this.PositionStore = new QuickTable();
			// A template row over an empty SyndicationItem gives the table its column count and
			// column parameters; it is not added as news.
			this.PositionStore.BindTable(new RssItemRow(new SyndicationItem(), string.Empty), this);

			this.PositionStore.Dock = DockStyle.Fill;
			this.Controls.Add(this.PositionStore);

			this.PositionStore.qdv = true;
			this.PositionStore.AllowSorting = true;
			this.PositionStore.qjw = true;
			this.PositionStore.qiq = 0;
			this.PositionStore.ShowFilterRow = false;
			this.PositionStore.qhw = true;
			this.PositionStore.sortDescending = true;
			this.PositionStore.AllowTotal = false;

			this.PositionStore.MouseDoubleClick += new MouseEventHandler(this.Table_MouseDoubleClick);
			this.PositionStore.CellClicked += new CellClickEventHandler(Table_CellClicked);

			this.PositionStore.AmountText = new QuickTable.AmountTextHandler(
				 this.SetAmountText);

			PositionStore.PopupMenu = PopupMenu;
		}

		private void InitializeMenu()
		{
			System.Windows.Forms.ToolStripMenuItem openResources = new ToolStripMenuItem(global::Charting.Localization2.Translate("panel.News.menu.view"));
			openResources.Click += new System.EventHandler(this.ViewMenuItem_Click);
			// Name and Tag are both set to the translation key so that preparePopup can find this
			// item by that key.
			openResources.Name = "panel.News.menu.view";
			openResources.Tag = "panel.News.menu.view";
			PopupMenu.Items.Add(openResources);

			this.BuildPopupMenu(true);

			this.ProcessHotkeysMenu();
		}

		public override void preparePopup()
		{
			base.preparePopup();
			ToolStripMenuItem miSourceXml = this.GetMenuCommandById("panel.News.menu.view");
			if (miSourceXml != null)
			{
				// Viewing is enabled only while at least one row is selected.
				miSourceXml.Enabled = (PositionStore != null && PositionStore.SelectedRows != null && PositionStore.SelectedRows.Count > 0);
			}
		}

		private void ViewMenuItem_Click(Object sender, EventArgs e)
		{
			OpenSelectedLinks();
		}

		private void Table_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			OpenSelectedLinks();
		}

		private void Table_CellClicked(QuickTable table, int columnIndex, int rowIndex)
		{
			// Column 6 is the Link column.
			if (columnIndex != 6) { return; } // работаем только с ссылкой
			try
			{
				RssItemRow rq = table.Rows[rowIndex].Item as RssItemRow;
				if (rq != null && columnIndex == 6)
				{
					object val;
					string label = rq.getColumnLabel(columnIndex, out val);

					if (!string.IsNullOrEmpty(label))
					{
						// The label is the comma-joined link text of the row, so each
						// comma-separated part is opened as its own URL.
						foreach (string s in label.Split(','))
						{
							BrowserPanel.OpenUrl(s);
						}
					}
				}
			}
			catch (System.Exception ex)
			{
				// Errors are logged and not passed on to the table.
				Utils.LogException(ex, "RssPanel::quickTable_CellClicked");
			}
		}


		/// <summary>
		/// An index of -1 or any index out of range styles every column, while a valid index styles
		/// only that column. Only column 6 gets a style: it is marked as a link and its cell is set
		/// not enabled.
		/// </summary>
		private void ApplyCellStyles(int indexColumn, TableRow row)
		{
			if (PositionStore == null || row == null || !(row.Item is RssItemRow))
			{
				return;
			}
			int left = 0;
			int right = PositionStore.tableColumns.Count - 1;
			if (indexColumn >= 0 && indexColumn < PositionStore.tableColumns.Count)
			{
				left = right = indexColumn;
			}
			for (int i = left; i <= right; i++)
			{
				CellStyle data = null;
				bool isUnderline = true;
				if (i == 6)
				{
					data = new CellStyle();
					data.Kind = 51;
					data.IsLink = true;
					isUnderline = true;
				}
				if (data != null)
				{
					row.Cells[i, true].IsEnabled = !isUnderline;
					row.Cells[i, true].Style = data;
				}
			}
		}

		private void OpenSettings(object sender, EventArgs e)
		{
			ActionRegistry.ActionDispatcher.Execute("ENVIROMENT_SETTINGS", "property.Rss");
		}

		/// <summary>
		/// Достать ссылки и открыть их в браузере
		/// </summary>
		private void OpenSelectedLinks()
		{
			// Only the first selected row is used, and only its absolute links are opened.
			List<TableRow> qtis = PositionStore.SelectedTableRows;

			if (qtis == null || qtis.Count == 0) { return; }
			Collection<SyndicationLink> links = (qtis[0].Item as RssItemRow).SyndicationItem.Links;

			if (links != null)
			{
				foreach (SyndicationLink l in links)
				{
					if (l.Uri.IsAbsoluteUri)
					{
						BrowserPanel.OpenUrl(l.Uri.AbsoluteUri);
					}
				}
			}
		}

		/// <summary>
		/// Пересчитываем параметры новостной ленты
		/// Перезагрузка RSS не нужна
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Selector_ValueSelectionChanged(object sender, EventArgs e)
		{
			// Group expansion is saved before the source list can change.
			PositionStore.SaveGroupExpansion();

			bool show = sourceSelector.Count > 0;
			// The main button is enabled only when the selector has entries.
			sourceSelector.SetMainButtonEnabled(show);

			IList<string> tags = new List<string>();
			IList<string> vals = new List<string>();
			List<KeyValuePair<string, string>> sources = new List<KeyValuePair<string, string>>();
			foreach (Utils.BoolValue f in sourceSelector.CheckedValues)
			{
				tags.Add(f.Tag as string);
				vals.Add(f.Value as string);
				// The pair holds the display name first and the URL tag second.
				sources.Add(new KeyValuePair<string, string>(f.Value as string, f.Tag as string));
			}

			HashSet<string> oldTagsSet = new HashSet<string>(previousSources);
			HashSet<string> newTags = new HashSet<string>(tags);
			HashSet<string> oldNamesSet = new HashSet<string>(previousSelected);
			HashSet<string> newNames = new HashSet<string>(vals);
			// Compared as sets, so order and duplicates do not count. For example, unchecking a
			// source and checking it again gives equal sets and no reload. The loading itself
			// happens later in RecalculateTotal.
			if ((!oldTagsSet.SetEquals(newTags)) || (!oldNamesSet.SetEquals(newNames)))
			{
				previousSources = new List<string>(newTags);
				previousSelected = new List<string>(newNames);
				feedSources = sources;
				feedsDirty = true;
			}
		}

		/// <summary>
		/// Получение списка включенных NEWS источников и заполнение ими списка выбора
		/// </summary>
		private void ReloadSources()
		{
			try
			{
				if (sourceSelector.Values == null) { sourceSelector.Values = new List<Utils.BoolValue>(); }
				IList<Utils.BoolValue> chosenSources = sourceSelector.Values;
				// The list is cleared and filled again with every active source checked, so
				// earlier unchecked states are reset to checked.
				chosenSources.Clear();
				foreach (FeedSourceInfo sfd in RssManagement.RssSourceList.Current.igcB())
				{
					if (sfd.Active)
					{
						Utils.BoolValue value = new Utils.BoolValue();
						value.Checked = true;
						value.Value = sfd.NameLabel;
						value.Tag = sfd.SourceUrl;
						chosenSources.Add(value);
					}
				}
				sourceSelector.RefreshButtonText();
				// Recomputes feedSources from the refilled list.
				Selector_ValueSelectionChanged(sourceSelector, EventArgs.Empty);
			}
			catch (Exception ex)
			{
				Utils.LogException(ex);
			}

		}




		private void StartFeedLoading(bool forceUpdate)
		{
			if (feedLoader != null)
			{
				// Only the newest loader is kept, so the old one gets yqe before it is replaced.
				feedLoader.yqe();
			}
			if (forceUpdate)
			{
				// The busy indicator starts only for forced loads; OnFeedsLoaded stops it in every
				// case.
				busyIndicator.Start();
			}

			feedLoader = new RssFeedLoader(feedSources, new RssFeedLoader.FeedsLoadedCallback(this.OnFeedsLoaded));
		}

		/// <summary>
		///  Вызывается из фоновой обрабокизагрузчика RSS источников 
		/// </summary>
		/// <param name="feeds">Список источников и рядов</param>
		private void OnFeedsLoaded(List<KeyValuePair<string, List<SyndicationItem>>> feeds)
		{
			try
			{
				// Returning here still runs the finally block, so the busy indicator is stopped.
				if (this.PositionStore == null) { return; }

				if (feeds == null) { return; }

				this.PositionStore.SaveGroupExpansion();

				// The flag is set for the whole batch and cleared after the groups are rebuilt.
				this.PositionStore.IsLiveUpdating = true;

				foreach (KeyValuePair<string, List<SyndicationItem>> f in feeds)
				{
					foreach (SyndicationItem q in f.Value)
					{
						TableRow key = null;
						// Rows are matched by the RSS Id, so an item with a null Id always goes to
						// GetOrCreateRow.
						if (q.Id != null)
						{
							key = this.PositionStore.FindRow(q.Id);
						}
						if (key == null)
						{
							TableRow newRow = this.PositionStore.GetOrCreateRow(new RssItemRow(q, f.Key));
							// -1 styles every column of the new row, which in effect is just its
							// link cell.
							ApplyCellStyles(-1, newRow);
						}
						else
						{
							RssItemRow rqi = key.Item as RssItemRow;
							// A row keeps the default color on the load where it first appears. It
							// switches to the old-item color on the next load that still contains
							// it, and only the first repeat repaints it.
							if (!rqi.IsHighlighted)
							{
								rqi.IsHighlighted = true;
								key.BackColor = this.oldItemBackColor;
								key.RefreshColumns(key.Item);
							}
						}
					}
				}

				// Groups are rebuilt once, after the whole batch.
				this.PositionStore.RebuildGroups(null);
				this.PositionStore.IsLiveUpdating = false;

				this.PositionStore.RequestRepaint();
			}
			catch (Exception ex)
			{
				Utils.LogException(ex);
			}
			finally
			{
				// изменяем состояние фоновой обработки
				this.busyIndicator.Stop();
			}
		}

		/// <summary>
		/// Настройки панели поменялись
		/// надо заполнить и отсортировать таблицу
		/// </summary>
		public override void UpdateSettings(bool showLots)
		{
			if (PositionStore == null) { return; }
			// Rows are refreshed before the base class applies the new settings.
			PositionStore.UpdateAllItems(false);

			base.UpdateSettings(showLots);
		}

		public override void RecalculateTotal()
		{
			base.RecalculateTotal();

			if (themeChanged && PositionStore != null)
			{
				// Every row here is taken as an RssItemRow, and only highlighted rows are
				// repainted in the new color.
				themeChanged = false;
				foreach (TableRow rowChange in PositionStore.Rows)
				{
					if ((rowChange.Item as RssItemRow).IsHighlighted)
					{
						rowChange.BackColor = oldItemBackColor;
						rowChange.RefreshColumns(rowChange.Item);
					}
				}
				PositionStore.RequestRepaint();
			}

			if (feedsDirty)
			{
				// A change of sources forces an immediate load and resets the timer. The return
				// skips the periodic check for this call.
				feedsDirty = false;
				lastRefreshTime = Utils.ServerUtcTime;
				StartFeedLoading(true);

				return;
			}

			// The periodic check runs only when no loader exists or awmw of the current loader is
			// false. For example, with the last start at time t, a call at t+59 s does nothing and
			// a call at t+61 s starts a load.
			if (feedLoader == null || !feedLoader.awmw)
			{
				DateTime now = Utils.ServerUtcTime;
				if (now - lastRefreshTime > TimeSpan.FromMilliseconds(60000))
				{
					lastRefreshTime = now;
					StartFeedLoading(false);
				}
			}
		}

		public override void Localize()
		{
			base.Localize();

			if (sourceSelector == null) { return; }

			// The selector texts are translated and the button text is refreshed to use them.
			this.sourceSelector.AllItemsText = global::Charting.Localization2.Translate("panel.Rss.AllSources");
			this.sourceSelector.NoItemsText = global::Charting.Localization2.Translate("panel.Rss.NoneSources");
			this.sourceSelector.ItemsCheckedText = global::Charting.Localization2.Translate("panel.Rss.FeedsChecked");
			this.sourceSelector.RefreshButtonText();

			this.PositionStore.EmptyText = global::Charting.Localization2.Translate("panel.Rss.NoDataToDisplay");
		}

		public override void ThemeChanged()
		{
			base.ThemeChanged();

			// цвет устаревших новостей
			this.oldItemBackColor = AppContext2.Instance.ThemeColors.Colors.QuickTable_OldItemBackColor;

			// Applied by the next RecalculateTotal call.
			this.themeChanged = true;
		}

		public override string PanelHeader
		{
			get
			{
				return global::Charting.Localization2.Translate("panel.Rss");
			}
		}

		/// <summary>
		/// Cоздать точную копию
		/// </summary>
		public override ApplicationPanelBase CreateCopy()
		{
			// The copy opens a new panel under the "RSS_PANEL" key and copies the XML settings. It
			// then applies this panel's Properties, which include the checked source tags.
			RssPanel rp = (RssPanel)AccessControl.Instance.OpenPanel(ToString());

			rp.XmlSettings = this.XmlSettings;
			rp.callBack(this.Properties);

			return rp;
		}
		public override string ToString()
		{
			// This key is also used by CreateCopy to open the copy.
			return "RSS_PANEL";
		}

		public override void destroy()
		{
			if (PositionStore != null)
			{
				this.PositionStore.MouseDoubleClick -= new MouseEventHandler(this.Table_MouseDoubleClick);
				this.PositionStore.CellClicked -= new CellClickEventHandler(Table_CellClicked);
			}
			// The busy indicator is disposed and set to null.
			this.busyIndicator?.Dispose();
			this.busyIndicator = null;
			base.destroy();
		}

		#region properties
		public override ArrayList Properties
		{
			get
			{
				ArrayList arrayList = base.Properties;
				// The checked URL tags are saved under a hidden property.
				arrayList.Add(new PropertyItem("defaultRssSourcesToCheck", SettingsSerializer.Serialize(this.CheckedSourceTags), 3, "property.hidden"));
				return arrayList;
			}
		}

		public override void callBack(ArrayList properties)
		{
			base.callBack(properties);

			PropertyItem qTableColumn = PropertyItem.Find(properties, "defaultRssSourcesToCheck");
			if (qTableColumn != null)
			{
				// Restoring goes through the CheckedSourceTags setter, which checks the matching
				// entries and recomputes the source list.
				this.CheckedSourceTags = SettingsSerializer.Deserialize<HashSet<String>>((string)qTableColumn.Value);
			}

		}
		#endregion
		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}

			if (feedLoader != null)
			{
				// The running loader gets yqe and is dropped before the panel goes away.
				feedLoader.yqe();
				feedLoader = null;
			}

			// подчищаем NEWS источники 
			RssManagement.RssSourceList.Current.Changed -= new RefreshHandler(this.ReloadSources);

			this.sourceSelector.ValueSelectionChanged -= new EventHandler(this.Selector_ValueSelectionChanged);

			// The menu items and the table's handlers and menu are detached before the base
			// dispose runs.
			this.PopupMenu.Items.Clear();


			PositionStore.MouseDoubleClick -= new MouseEventHandler(this.Table_MouseDoubleClick);
			this.PositionStore.AmountText = null;
			this.PositionStore.PopupMenu = null;

			base.Dispose(disposing);
		}

		/// <summary>
		/// Creates the component container and the busy indicator used by StartFeedLoading and
		/// OnFeedsLoaded.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.busyIndicator = new BackgroundProcessor();
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Text = "RssPanel";
		}
	}
}
