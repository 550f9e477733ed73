/*
 * Hosts a heatmap view with a tab strip of instrument lists above it, and streams heatmap data for
 * whichever list is selected. Changing the tab unsubscribes from the algorithm group of the old
 * list, loads the new list's heatmap asynchronously, then subscribes to that list's group. A
 * version counter shared by the tab handler and destroy keeps a slow load from subscribing after a
 * newer selection or after teardown. View settings flow through the property and XML methods and
 * the settings menu, and each change ends with a heatmap refresh.
 */
namespace AccountPerformance
{
    using TradePanel = App.Panels.ApplicationPanelBase;
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Drawing;
  using System.Linq;
  using System.Windows.Forms;
  using System.Xml;
  using com.TalnoNor.Trading.commons.cache.Algorithm;
  using com.TalnoNor.Trading.controls.AdvancedStyle;
  using InstrumentLists;

[ControlAlias("HeatmapPanel")]
	internal class HeatmapPanel : TradePanel, Algorithms.IGroupSubscriber
	{
		public HeatmapPanel(TerminalCore.ApplicationContext app) : base(app)
		{
      // The view settings object is passed into the heatmap control below, so menu clicks and
      // property callbacks change what that control draws.
      View_Heatmap_panel = new HeatmapSettings.HeatmapSettings2();
      // Holds the list id and name to restore, and is consumed by the first tab rebuild that finds
      // a matching list.
      groupControler = new HeatmapSettings.CustomListSettings();
      Name = "HeatmapPanel";
      toolbarPanel = new Panel()
      {
        Dock = DockStyle.Top,
        Padding = new Padding(0, 5, 0, 5),
        Height = 41
      };

      _toolbarTabStrip = new HeatMap.HeatmapAutoHideTabStrip()
      {
        TabStripStyle = AdvancedTabStripStyle.Style_6,
        Dock = DockStyle.Fill,
        Padding = new Padding(0, 0, 0, 6),
        ShowTooltips = false,
        Size = new Size(222, 41),
        TabIndex = 0,
        TabItemsBackgroundColor = Color.Empty,
        Text = "_toolbarTabStrip",
        TooltipDirection = Forms2.TooltipDirection.Top
      };
      // Tabs come only from instrument lists, so the add button is hidden.
      _toolbarTabStrip.AddButton.Visible = false;

      this._toolbarTabStrip.WidthStyle = AdvancedTabWidthStyle.Fixed;
      
      // Every selection change, including ones made in code during a rebuild, goes through this
      // handler and switches the group subscription.
      this._toolbarTabStrip.TabSelectionChanged += _toolbarTabStrip_OnTabSelectionChanged;

      heatmapPanel = new HeatMap.HeatmapMainControl(app, View_Heatmap_panel);
      heatmapPanel.Dock = DockStyle.Fill;



      // The Fill control is added before the Top toolbar. WinForms docks the last-added control
      // first, so the toolbar takes its strip and the heatmap fills the rest.
      Controls.Add(heatmapPanel);


      toolbarPanel.Controls.Add(_toolbarTabStrip);
      Controls.Add(toolbarPanel);


      PropertiesBarVisible = false;
      _initSettingsMenu();
			Localize();
			ThemeChanged();
			InitializeSessionSetting(967, 698);
			MinimumSize = new Size(100, 100);
			HelpTopic = "panel.Heatmap.helpIndex";
		}
    public void ProcessMessage(Messaging.ServerMessage message)
    {

    }
    
    public override void populate()
    {
      _rebuildToolbarTabStrip();
        }
    public override void Localize()
    {
      base.Localize();
      heatmapPanel?.Localize();
      _didChangeLanguage();
        }
    public override void ThemeChanged()
    {
      // Null-conditional calls let this run even when a control has not been assigned yet.
      base.ThemeChanged();
      View_Heatmap_panel?.ThemeChanged();
      heatmapPanel?.ThemeChanged();
      _toolbarTabStrip?.ThemeChanged();
      // Selecting the current tab again reapplies its look under the new theme.
      _toolbarTabStrip?.ReselectCurrentTab();
      if (toolbarPanel != null)
      {
        toolbarPanel.BackColor = TerminalCore.ThemeManager.GetActiveTheme().ThemeBrushes.Colors.HeatmapPanel_ToolbarPanel_BackColor;
      }
    }
    public override ArrayList Properties
    {
      get
      {
        ArrayList arrayList = base.Properties;
        arrayList.AddRange(View_Heatmap_panel.Properties);


        // The selected list's id and name go into the properties, so a later callBack can hand
        // them to groupControler and a rebuild can select the same tab again.
        if (_toolbarTabStrip.SelectedTabItem?.Tag is InstrumentList instrumentList && instrumentList != null)
        {
          HeatmapSettings.CustomListSettings store = new HeatmapSettings.CustomListSettings(instrumentList.GetId(), instrumentList.GetName());
          arrayList.AddRange(store.Properties);
        }

        return arrayList;
      }

      set
      {
        base.Properties = value;
      }
    }

    public override void callBack(ArrayList properties)
    {
      base.callBack(properties);
      View_Heatmap_panel.callBack(properties);
      groupControler?.callBack(properties);
      // The menu check marks are synced before the redraw, so they match the settings just
      // applied.
      _ToolStripMenu_UpdateViewControler();
      heatmapPanel.RefreshHeatmap();
      }

    public override void UpdateTotal()
    {
      base.UpdateTotal();
      heatmapPanel.ClearHeatmap();
    }

    public override void destroy()
    {
      // Bumping the version makes any load still awaiting in the tab handler see a mismatch and
      // skip its subscribe.
      _selectionVersion++;
      var selectedTab = _toolbarTabStrip?.SelectedTabItem?.Tag;
      if (selectedTab is InstrumentList instrumentList && instrumentList != null)
      {
        var cache = TerminalCore.ApplicationContext.TerminalContext()?.Connection?.DCache?.AlgorithmGroups;
        if (cache != null)
        {
          // Finds the first heatmap group whose InstrumentListIds contains the selected list, or
          // -1 when there is none, in which case nothing is unsubscribed.
          var groupId = cache.GetGroups(AlgorithmType.Heatmap).FirstOrDefault(a => a.InstrumentListIds.Contains(instrumentList.GetId()))?.Id ?? -1;
          if (groupId != -1)
          {
            cache.Unsubscribe(this, groupId);
          }
        }
        }

      View_Heatmap_panel.Dispose();

      base.destroy();
    }

    public override String ToString()
    {
        return "NAME_HEATMAP_PANEL";
        }

    public override string PanelHeader
    {
      get
      {
        return AppPaths.Translator.GetString("panel.Heatmap");
      }
    }


    public override void SaveDeafaultSettings(bool applySettings = true)
    {
      // The previous flag value is kept and put back afterwards, so a nested call cannot clear a
      // flag that an outer call set.
      bool ignoreChanges = _isDeafaultSettingsSaving;
      _isDeafaultSettingsSaving = true;
      base.SaveDeafaultSettings(applySettings);
      _isDeafaultSettingsSaving = ignoreChanges;
      }
    
    public override XmlElement GetXmlSettings(bool isCommon, bool allowHidden, bool isTemplate)
    {
      XmlElement xmlSettings = base.GetXmlSettings(isCommon, allowHidden, isTemplate);
      // The heatmap view settings go in as a child element of the base panel XML, and
      // SetXmlSettings reads them back from that same element.
      xmlSettings.AppendChild(View_Heatmap_panel.SaveSettings(isCommon));
      return xmlSettings;
      }

    public override void SetXmlSettings(XmlElement element)
    {
      base.SetXmlSettings(element);
      View_Heatmap_panel.SetSettings(element);
      }

    private void _rebuildToolbarTabStrip()
    {
      _toolbarTabStrip.ClearTabItems();

      TerminalCore.DataCache dataCache = AppContext?.Connection.DCache;
      var cache = dataCache?.Instruments as InstrumentStore.InstrumentCache;
      if(cache == null)
      {
        return;
      }



      List<InstrumentList> instrumentLists = cache.GetInstrumentLists().Snapshot();
      // With one list or none the tab strip is hidden, but a single list still gets its tab and is
      // selected below.
      toolbarPanel.Visible = instrumentLists.Count > 1;


      if (instrumentLists.Count == 0) return;

      // Tabs are ordered by localized display name, not by cache order. Lists named "Beta" and
      // "Alpha" appear as Alpha, Beta.
      instrumentLists.Sort((x, y) => InstrumentList.GetDisplayName(dataCache, x.GetId()).CompareTo(InstrumentList.GetDisplayName(dataCache, y.GetId())));

      var instrumentListNameToSelect = groupControler?.ListName;
      var selectedInstrumentListId = groupControler?.ListId;
      int? tabIndexToSelect = null;
      for (int i = 0; i < instrumentLists.Count; i++)
      {
        var inslist = instrumentLists[i];
        var header = InstrumentList.GetDisplayName(dataCache, inslist.GetId());
        AdvancedTabItem advancedTabItem = new AdvancedTabItem(header)
        {
          Tag = inslist,
          AllowClose = false,
          AllowMoreActionsButton = false,
          AllowActionButton = false,
          Tooltip = header
        };
        _toolbarTabStrip.AddTabItem(advancedTabItem);

        // && binds tighter than ||, so a tab matches when the saved id is set and equal, or when
        // the name is equal. The loop continues after a match, so the last matching index wins.
        if (selectedInstrumentListId != null && inslist.GetId() == selectedInstrumentListId.Value || inslist.GetName() == instrumentListNameToSelect)
        {
          tabIndexToSelect = i;
        }

      }


      if (tabIndexToSelect.HasValue)
      {
        _toolbarTabStrip.SelectedTabIndex = tabIndexToSelect.Value;
        // Clearing the restore target means later rebuilds stop forcing this list and fall back to
        // the first tab.
        groupControler = null;
      }
      else
      {
        // With no saved match, the first list in sorted order is shown.
        _toolbarTabStrip.SelectedTabIndex = 0;
}
    }

    private async void _toolbarTabStrip_OnTabSelectionChanged(Forms2.TabSelectionChangedEventArgs ev)
    {
        // Each selection gets its own number. If A takes version 1 and B takes 2 while A is still
        // loading, A's check finds 1 != 2 and returns without subscribing.
        int version = ++_selectionVersion;
        var newInstrumentList = ev?.eventData?.Tag as InstrumentList;
        var oldInstrumentList = ev?.oldEventData?.Tag as InstrumentList;



        var cache = TerminalCore.ApplicationContext.TerminalContext()?.Connection?.DCache?.AlgorithmGroups;
        if (cache == null)
        {
          return;
        }


        // The old group is released before the new one is loaded, so the panel is not left
        // subscribed to both.
        if (oldInstrumentList != null)
        {
          var oldGroupId = cache.GetGroups(AlgorithmType.Heatmap).FirstOrDefault(a => a.InstrumentListIds.Contains(oldInstrumentList.GetId()))?.Id ?? -1;
          if (oldGroupId != -1)
          {
            cache.Unsubscribe(this, oldGroupId);
          }
        }
        if (newInstrumentList != null)
        {


          var groupId = cache.GetGroups(AlgorithmType.Heatmap).FirstOrDefault(a => a.InstrumentListIds.Contains(newInstrumentList.GetId()))?.Id ?? -1;
          // A list with no heatmap group gets neither a load nor a subscription.
          if (groupId != -1)
          {
            var args = new HeatmapData.HeatmapGroupRequest(groupId, newInstrumentList.GetId());
            await heatmapPanel.LoadHeatmapAsync(newInstrumentList, args);
            // Returns when a newer selection or destroy changed the version during the await.
            if (version != _selectionVersion)
            {
              return;
            }

            cache.Subscribe(this, groupId);
          }
        }
    }

	  private void _didChangeLanguage()
	  {
	    if(_toolbarTabStrip == null)
	    {
	      return;
	    }
	    var cache = AppContext?.Connection.DCache;
	    foreach(AdvancedTabItem tab in _toolbarTabStrip.TabItems)
	    {
	      InstrumentList tag = tab.Tag as InstrumentList;
	      // A tab whose Tag is not an InstrumentList passes a null id to GetDisplayName.
	      tab.Text = InstrumentList.GetDisplayName(cache, tag?.GetId());
	      tab.Tooltip = tab.Text;
	    }

	    _toolbarTabStrip.Localize();
	    _toolbarTabStrip.Invalidate();
	  }

    private void _initSettingsMenu()
    {
      // Each item's translation key doubles as its Tag, and the click handler switches on that
      // key. The parent items share the handler too, hit the default case and only refresh.
      ToolStripMenuItem createMenuItem(string key)
      {
        var item = new ToolStripMenuItem(AppPaths.Translator.GetString(key))
        {
          Tag = key
        };
        item.Click += _ToolStripMenu_InfoWindowMode_Clicked;
        return item;
      }

      var infoWindowModeMenuItem = createMenuItem("panel.Heatmap.Settings.SymbolLevel.Visibility.InfoWindowMode");
      SettingsMenu.Items.Add(infoWindowModeMenuItem);
      _setting_infoWindowModeAttachedToCursorToolStripMenuItem = createMenuItem("panel.Heatmap.Settings.SymbolLevel.Visibility.InfoWindowMode.AttachedToCursor");
      infoWindowModeMenuItem.DropDownItems.Add(_setting_infoWindowModeAttachedToCursorToolStripMenuItem);
      _setting_infoWindowModeHiddenToolStripMenuItem = createMenuItem("panel.Heatmap.Settings.SymbolLevel.Visibility.InfoWindowMode.Hidden");
      infoWindowModeMenuItem.DropDownItems.Add(_setting_infoWindowModeHiddenToolStripMenuItem);

      var viewMenuItem = createMenuItem("panel.Heatmap.SettingsGroup.View");
      SettingsMenu.Items.Add(viewMenuItem);
      _setting_gradingScaleToolStripMenuItem = createMenuItem("panel.Heatmap.SettingsGroup.GradationScale");
      viewMenuItem.DropDownItems.Add(_setting_gradingScaleToolStripMenuItem);
      _setting_NumberOfDisplayedSymbolsToolStripMenuItem = createMenuItem("panel.Heatmap.SettingsGroup.NumberOfDisplayedSymbols");
      viewMenuItem.DropDownItems.Add(_setting_NumberOfDisplayedSymbolsToolStripMenuItem);

      UpdateSettingsMenu(false);
    }
  
  private void _ToolStripMenu_InfoWindowMode_Clicked(object sender, EventArgs e)
    {
      var mitem = sender as ToolStripMenuItem;
      if (mitem == null) return;
      var tag = mitem.Tag as String;
      if (tag == null) return;


      switch (tag)
      {
        case "panel.Heatmap.Settings.SymbolLevel.Visibility.InfoWindowMode.AttachedToCursor":
          View_Heatmap_panel.InfoWindowsSettings.InfoWindowMode = HeatmapView.InfoWindowMode.AttachedToCursor;
          break;
        case "panel.Heatmap.Settings.SymbolLevel.Visibility.InfoWindowMode.Hidden":
          View_Heatmap_panel.InfoWindowsSettings.InfoWindowMode = HeatmapView.InfoWindowMode.Hidden;
          break;
        case "panel.Heatmap.SettingsGroup.GradationScale":
          // Checked holds the current state, set by _ToolStripMenu_UpdateViewControler, so
          // inverting it toggles the setting. A checked scale item turns the scale off.
          View_Heatmap_panel.ViewSettings.GradationScaleVisible = !mitem.Checked;
          break;
        case "panel.Heatmap.SettingsGroup.NumberOfDisplayedSymbols":
          View_Heatmap_panel.ViewSettings.NumberOfDisplayedSymbolsVisible = !mitem.Checked;
          break;
        default:
          break;
      }
      _ToolStripMenu_UpdateViewControler();
      heatmapPanel.RefreshHeatmap();
    }


    private void _ToolStripMenu_UpdateViewControler()
    {
      // The two info-window items act as a radio pair: only the item matching the current mode is
      // checked.
      _setting_infoWindowModeAttachedToCursorToolStripMenuItem.Checked = View_Heatmap_panel.InfoWindowsSettings.InfoWindowMode == HeatmapView.InfoWindowMode.AttachedToCursor;
      _setting_infoWindowModeHiddenToolStripMenuItem.Checked = View_Heatmap_panel.InfoWindowsSettings.InfoWindowMode == HeatmapView.InfoWindowMode.Hidden;

      _setting_gradingScaleToolStripMenuItem.Checked = View_Heatmap_panel.ViewSettings.GradationScaleVisible;
      _setting_NumberOfDisplayedSymbolsToolStripMenuItem.Checked = View_Heatmap_panel.ViewSettings.NumberOfDisplayedSymbolsVisible;

    }
		#region Instances
    private HeatMap.HeatmapAutoHideTabStrip _toolbarTabStrip;
    private HeatMap.HeatmapMainControl heatmapPanel;
    private Panel toolbarPanel;
    private HeatmapSettings.HeatmapSettings2 View_Heatmap_panel;
    private HeatmapSettings.CustomListSettings groupControler;
    /// <summary>
    /// Incremented on every tab change and in destroy; compared after the async heatmap load.
    /// </summary>
    private int _selectionVersion;
    private ToolStripMenuItem _setting_infoWindowModeAttachedToCursorToolStripMenuItem;
    private ToolStripMenuItem _setting_infoWindowModeHiddenToolStripMenuItem;
    private ToolStripMenuItem _setting_gradingScaleToolStripMenuItem;
    private ToolStripMenuItem _setting_NumberOfDisplayedSymbolsToolStripMenuItem;
		#endregion
	}
}
