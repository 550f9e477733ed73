/*
 * Builds a tabbed panel that shows two views of one BovespaDataCache: a BovespaPanel and a
 * BovespaPanel2, each hosted as a tab inside a TabbedPanelHost that sits in a scrollable panel.
 * IbovPanel forwards most lifecycle calls (populate, totals, async updates, localization,
 * settings) to the sub-panels. It registers itself and a selection-refresh callback with the
 * shared cache, and hands them back in destroy. Its XML settings nest each sub-panel's settings
 * under a named wrapper element. BovespaPanel2 stacks input, info and result controls, pushes
 * input edits into the cache and saves its own settings as children of its panel element.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using App.ResultPanels;
using AdvancedTabControls;
using AppSettings;
using Localization;
using Ui2;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;

namespace Panels
{
	/// <summary>
	/// The control tree is this panel, then scrollPanel, then contentPanel, then tabHost, with the
	/// two sub-panels as its tabs; the scroll panel can only scroll because contentPanel gets a
	/// minimum size on each tab change.
	/// </summary>
	[ControlName("IbovPanel")]
	public class IbovPanel : ApplicationPanel, IDataObserver
	{
		private BovespaDataCache dataCache;
		private TabbedPanelHost tabHost;
		private BovespaPanel bovespaPanel;
		private BovespaPanel2 synolioPanel;
		private AdvancedPanel contentPanel;
		private ScrollablePanel scrollPanel;

		public IbovPanel(AppContext2.AppContext app) : base(app)
		{
			// RefreshSelection is registered with the cache before bovespaPanel exists, so the
			// null-conditional calls in the callback cover a call that arrives during
			// construction; destroy hands the same delegate back to the cache.
			dataCache = app.__n9da5bb750a8199ca7dc13853.__nad4c75d6798c71fc35f35023();
			dataCache.__nd29fa3b4259d284a58c7848a(RefreshSelection);
			contentPanel = new AdvancedPanel();
			tabHost = new TabbedPanelHost
			{
				Dock = DockStyle.Fill
			};
			contentPanel.Controls.Add(tabHost);
			SizeChanged += ResizeContent;
			// The tab-change handler is attached before the tabs are added and selected, so any
			// change event raised by adzk or SelectTab already applies the minimum sizes and
			// resizes.
			tabHost.SelectedTabChangedEvent += delegate(TabChangedEventArgs ev)
			{
				AdvancedPanel panel = contentPanel;
				TabbedPanelHost host = tabHost;
				// The minimum height is the selected tab's own minimum plus the tab strip height.
				// With the synolio tab (580x700) and a 35-pixel strip this gives 580x735. Both the
				// host and the outer panel get it so the scroll panel can scroll instead of
				// squeezing the content.
				Size minSize = new Size(tabHost.SelectedTabContent.MinimumSize.Width, tabHost.SelectedTabContent.MinimumSize.Height + tabHost.adyz.Height);
				host.MinimumSize = minSize;
				panel.MinimumSize = minSize;
				ResizeContent(null, EventArgs.Empty);
			};
			tabHost.adyz.AdvancedTabStripStyle = AdvancedTabStripStyle.Metro;
			tabHost.adyz.WidthStyle = AdvancedTabWidthStyle.DynamicIconText;
			tabHost.adyz.Height = 35;
			// Both sub-panels share this panel's cache instance.
			bovespaPanel = new BovespaPanel(dataCache);
			tabHost.adzk(bovespaPanel, "panel.Ibov.Tab.Bovespa", new Padding(0));
			synolioPanel = new BovespaPanel2(dataCache);
			tabHost.adzk(synolioPanel, "panel.Ibov.Tab.Synolio", new Padding(0));
			// SelectTab(1) runs only after both tabs are added, so index 1 exists.
			tabHost.SelectTab(1);
			scrollPanel = new ScrollablePanel
			{
				Dock = DockStyle.Fill,
				AutoScroll = true
			};
			scrollPanel.__nefb06189a3ca10f952f0985e().Add(contentPanel);
			Controls.Add(scrollPanel);
			// ThemeChanged and Localize run last because the Localize override forwards to the
			// sub-panels, which only exist from this point.
			ThemeChanged();
			Localize();
		}
		private void RefreshSelection()
		{
			bovespaPanel?.SelectionState?.ssf();
		}
		/// <summary>
		/// Sizes the selected tab and contentPanel to the panel's width minus 10 and its height
		/// minus the tab strip height, plus 26 more pixels when attached; for an attached 800x600
		/// panel with the 35-pixel strip that is 790x591, detached 790x565.
		/// </summary>
		private void ResizeContent(object sender, EventArgs e)
		{
			if (contentPanel != null)
			{
				if (tabHost?.SelectedTabContent != null)
				{
					if (tabHost?.adyz != null)
					{
						AdvancedPanel panel = contentPanel;
						Control content = tabHost.SelectedTabContent;
						Size size = new Size(Width - 10, Height - tabHost.adyz.Height + ((!IsDetached) ? 26 : 0));
						content.Size = size;
						panel.Size = size;
					}
				}
			}
			// The scroll panel is updated on every call, even when the checks above skip the
			// resize, and it is still null for calls made by the tab-change handler while the
			// constructor is adding tabs.
			scrollPanel?.__nc93993176cd70f73331c60dc();
		}
		public void BovespaDataUpdated()
		{
			// Can be called from any thread; off the UI thread it requeues itself with BeginInvoke
			// and returns, so the populate calls below only run on the thread that owns the
			// control.
			if (InvokeRequired)
			{
				BeginInvoke(new Action(BovespaDataUpdated));
				return;
			}
			bovespaPanel.populate();
			synolioPanel.populate();
		}
		public override string PanelHeader => Localizer.__n8d65d341c7c2363f50df522e("panel.Ibov");

		public override string ToString()
		{
			return "NAME_IBOV_PANEL";
		}

		public override void populate()
		{
			base.populate();
			if (dataCache == null)
			{
				return;
			}
			// Shows the loading state and passes this panel to the cache, then fills both
			// sub-panels right away only when the cache check on the next line is true; the same
			// check gates BovespaPanel2.UpdateInfo.
			bovespaPanel.ShowLoading();
			dataCache.__ncc2da2b8084a40aee8c2edc0(this);
			if (dataCache.__n4b5c675b40c92d42fbbf2eb0())
			{
				bovespaPanel.populate();
				synolioPanel.populate();
			}
		}

		public override void UpdateItemsAsync()
		{
			base.UpdateItemsAsync();
			bovespaPanel.UpdateItemsAsync();
			synolioPanel.UpdateItemsAsync();
		}

		public override void RecalculateTotal()
		{
			base.RecalculateTotal();
			bovespaPanel.RecalculateTotal();
			synolioPanel?.RecalculateTotal();
		}

		public override ArrayList Properties
		{
			get
			{
				// The base list is extended with the cache's items; BovespaPanel2 adds the same
				// cache items to its own list, and callBack sends edited properties back to the
				// same cache.
				ArrayList list = base.Properties;
				list.AddRange(dataCache.__nd6566396d6e8d7e13b07dab1());
				return list;
			}
		}

		public override void callBack(ArrayList properties)
		{
			base.callBack(properties);
			dataCache.__n7ebbc6b062c7b1ed11afabf6(properties);
		}

		/// <summary>
		/// Template wrappers are named synolioPanel and bovespaPanel, unlike the
		/// SynolioPanelSettings and BovespaPanelSettings wrappers used by XmlSettings, so the two
		/// formats are not interchangeable.
		/// </summary>
		public override XmlElement GetXmlSettingsTemplate(bool isCommon, bool allowHidden)
		{
			XmlElement template = base.GetXmlSettingsTemplate(isCommon, allowHidden);
			if (synolioPanel != null)
			{
				XmlElement synolioElement = XmlDocumentFactory.__n9fbd280614f7f4b16512b378.CreateElement("synolioPanel");
				synolioElement.AppendChild(synolioPanel.GetXmlSettingsTemplate(isCommon, allowHidden));
				template.AppendChild(synolioElement);
			}
			if (bovespaPanel != null)
			{
				XmlElement bovespaElement = XmlDocumentFactory.__n9fbd280614f7f4b16512b378.CreateElement("bovespaPanel");
				bovespaElement.AppendChild(bovespaPanel.GetXmlSettingsTemplate(isCommon, allowHidden));
				template.AppendChild(bovespaElement);
			}
			return template;
		}

		public override void SetXmlSettingsTemplate(XmlElement element)
		{
			base.SetXmlSettingsTemplate(element);
			// Matching is by element name, so wrapper order does not matter; each wrapper's first
			// child must be an XmlElement holding the sub-panel template, as
			// GetXmlSettingsTemplate writes it.
			for (int i = 0; i < element.ChildNodes.Count; i++)
			{
				if (synolioPanel != null && element.ChildNodes[i].Name == "synolioPanel")
				{
					synolioPanel.SetXmlSettingsTemplate((XmlElement)element.ChildNodes[i].ChildNodes[0]);
				}
				else if (bovespaPanel != null && element.ChildNodes[i].Name == "bovespaPanel")
				{
					bovespaPanel.SetXmlSettingsTemplate((XmlElement)element.ChildNodes[i].ChildNodes[0]);
				}
			}
		}

		public override XmlElement XmlSettings
		{
			get
			{
				// The sub-panel settings are appended after the base settings, synolio first; the
				// setter looks them up by name, so this order is not relied on.
				XmlElement settings = base.XmlSettings;
				XmlElement synolioElement = XmlDocumentFactory.__n9fbd280614f7f4b16512b378.CreateElement("SynolioPanelSettings");
				synolioElement.AppendChild(synolioPanel.XmlSettings);
				settings.AppendChild(synolioElement);
				XmlElement bovespaElement = XmlDocumentFactory.__n9fbd280614f7f4b16512b378.CreateElement("BovespaPanelSettings");
				bovespaElement.AppendChild(bovespaPanel.XmlSettings);
				settings.AppendChild(bovespaElement);
				return settings;
			}
			set
			{
				// The sub-panels are restored before the base call gets the same element. Here,
				// as in the template path, the first child of each wrapper element is passed on.
				for (int i = 0; i < value.ChildNodes.Count; i++)
				{
					if (value.ChildNodes[i].Name == "SynolioPanelSettings")
					{
						synolioPanel.XmlSettings = (XmlElement)value.ChildNodes[i].ChildNodes[0];
					}
					else if (value.ChildNodes[i].Name == "BovespaPanelSettings")
					{
						bovespaPanel.XmlSettings = (XmlElement)value.ChildNodes[i].ChildNodes[0];
					}
				}
				base.XmlSettings = value;
			}
		}

		public override void Localize()
		{
			base.Localize();
			bovespaPanel?.Localize();
			synolioPanel?.Localize();
		}

		public override void destroy()
		{
			// Hands this panel and the RefreshSelection delegate to the cache before base.destroy,
			// the same pair given to it in populate and in the constructor.
			if (dataCache != null)
			{
				dataCache.__n0389f323158122be021f0bb9(this);
				dataCache.__nfbf732d08a613afff4f55905(RefreshSelection);
			}
			base.destroy();
		}

		public override void UpdateSettings(bool showLots)
		{
			base.UpdateSettings(showLots);
			// Only the synolio panel receives the lots setting; the bovespa tab is not updated
			// here.
			synolioPanel.UpdateSettings(showLots);
		}
	}
	/// <summary>
	/// A tab page holding the input, info and result controls over the shared cache; edits in the
	/// input control go straight to the cache through the three handlers below.
	/// </summary>
	[ControlName("BovespaPanel")]
	internal class BovespaPanel2 : ApplicationPanel
	{
		private BovespaDataCache dataCache;
		private SynolioInfoControl infoControl;
		private SynolioInputControl inputControl;
		private ResultControl resultControl;

		public BovespaPanel2(BovespaDataCache bovespaDataCache)
		{
			dataCache = bovespaDataCache;
			// TopLevel must be false before the panel is added as a tab, since WinForms does not
			// allow a top-level form inside another control's Controls.
			TopLevel = false;
			SupportsLinking = (ahnv = (ahnu = false));
			ahnn = false;
			ahkl = (ahkm = false);
			Visible = true;
			MinimumSize = new Size(580, 700);
			ahjz = true;
			FormBorderStyle = FormBorderStyle.None;
			ahrg = true;
			ahls = false;
			// Docking follows reverse add order, so inputControl, added last, is placed at the
			// very top, infoControl under it, and resultControl, added first with Fill, takes the
			// rest; at the 700-pixel minimum height that leaves 587 pixels for results.
			resultControl = new ResultControl(dataCache)
			{
				Dock = DockStyle.Fill
			};
			Controls.Add(resultControl);
			infoControl = new SynolioInfoControl
			{
				Dock = DockStyle.Top,
				Height = 80
			};
			Controls.Add(infoControl);
			inputControl = new SynolioInputControl(dataCache)
			{
				Dock = DockStyle.Top,
				Height = 33
			};
			inputControl.DueDateChange += OnDueDateChanged;
			inputControl.SelicChanged += OnSelicChanged;
			inputControl.RollingPointsChanged += OnRollingPointsChanged;
			Controls.Add(inputControl);
			BuildMenu();
			ahni = true;
			ahvy(new Padding(0));
			ThemeChanged();
			Localize();
		}
		private void OnRollingPointsChanged(object sender, EventArgs e)
		{
			// Each handler casts sender with as, so the event must be raised by the
			// AdvancedNumeric or AdvancedDateTimePicker itself; the numeric Value is converted to
			// double before it reaches the cache.
			dataCache.__n08b5853b73750cabc8c95a1e((double)(sender as AdvancedNumeric).Value);
		}
		private void OnSelicChanged(object sender, EventArgs e)
		{
			dataCache.__n21043c4cd51b5c758a780890((double)(sender as AdvancedNumeric).Value);
		}
		private void OnDueDateChanged(object sender, EventArgs eventArgs)
		{
			dataCache.__n7aca3394ac41f40fcf86eb70((sender as AdvancedDateTimePicker).ToValue);
		}

		public override string PanelHeader => Localizer.__n8d65d341c7c2363f50df522e("panel.synolio.resultTable.Name");

		protected override void Dispose(bool disposing)
		{
			// The three input handlers are detached before base disposal so the input control no
			// longer calls into this panel.
			inputControl.DueDateChange -= OnDueDateChanged;
			inputControl.SelicChanged -= OnSelicChanged;
			inputControl.RollingPointsChanged -= OnRollingPointsChanged;
			base.Dispose(disposing);
		}

		public override ArrayList Properties
		{
			get
			{
				ArrayList list = base.Properties;
				list.AddRange(dataCache.__nd6566396d6e8d7e13b07dab1());
				return list;
			}
		}

		public override void callBack(ArrayList properties)
		{
			base.callBack(properties);
			dataCache.__n7ebbc6b062c7b1ed11afabf6(properties);
		}

		public override void populate()
		{
			base.populate();
			resultControl?.PopulateAll();
			inputControl.ResetDefaults();
		}

		public override void ThemeChanged()
		{
			base.ThemeChanged();
			infoControl?.ThemeChanged();
			resultControl?.ThemeChanged();
		}

		public override void RecalculateTotal()
		{
			base.RecalculateTotal();
			resultControl?.RecalculateAllTotals();
			// The info refresh is queued with BeginInvoke rather than run inline, so it happens
			// after the totals are recalculated and this method has returned.
			ComboHelper.aoct.BeginInvoke(new Action(delegate
			{
				UpdateInfo();
			}));
		}

		public override string ToString()
		{
			return "Synolio_panel";
		}

		public override void UpdateSettings(bool showLots)
		{
			base.UpdateSettings(showLots);
			UpdateInfo();
			dataCache.__n78fd282543255fe44bac41e6();
		}

		private void UpdateInfo()
		{
			// Nothing is shown until the cache check passes; the business-day pair comes from one
			// cache call, which is made twice on the next lines.
			if (!dataCache.__n4b5c675b40c92d42fbbf2eb0())
			{
				return;
			}
			infoControl.ShowDate(dataCache.__n7dafdfcbd8f81c11f6868aee());
			infoControl.ShowBusinessDays(dataCache.__n33aafe1d9cd51193901d7b88().Item1, dataCache.__n33aafe1d9cd51193901d7b88().Item2);
			infoControl.ShowAtAuction(dataCache.__na9d4483a39f9d27f1b5f03da());
			infoControl.ShowAccelerator(dataCache.__n8805e4273d9f9417afb0d605());
		}

		public override void UpdateItemsAsync()
		{
			base.UpdateItemsAsync();
			resultControl?.UpdateItemsAsyncAll();
		}

		public override void Localize()
		{
			base.Localize();
			infoControl?.Localize();
			inputControl?.Localize();
			resultControl?.Localize();
		}

		protected void BuildMenu()
		{
			// The strip is cleared first, so calling BuildMenu again leaves a single
			// column-manager item; the Tag keeps the localization key next to the translated text.
			toolStrip.Items.Clear();
			ahqo = new ToolStripMenuItem(Localizer.__n8d65d341c7c2363f50df522e("panel.menu.ColumnsManager"));
			ahqo.Tag = "panel.menu.ColumnsManager";
			ahqo.Click += clickColumnManager;
			ahqo.MergeIndex = 7;
			toolStrip.Items.Add(ahqo);
			ProcessHotkeysMenu();
		}

		public override XmlElement GetXmlSettingsTemplate(bool isCommon, bool allowHidden)
		{
			try
			{
				// Any exception while building the template is passed to Utils, and null is
				// returned instead of a partial template.
				XmlElement template = base.GetXmlSettingsTemplate(isCommon, allowHidden);
				AppendSettings(template, isCommon, allowHidden);
				return template;
			}
			catch (Exception ex)
			{
				Utils.__n78510eb8c502b5d74fec6973(ex);
				return null;
			}
		}

		public override void SetXmlSettingsTemplate(XmlElement element)
		{
			// Unlike IbovPanel, the child settings are applied before the base call sees the
			// element.
			ApplySettings(element);
			base.SetXmlSettingsTemplate(element);
		}

		private void AppendSettings(XmlElement elem, bool isCommon = false, bool allowHidden = false)
		{
			foreach (XmlElement xmlElement in resultControl.GetXmlSettingsTemplates(isCommon, allowHidden))
			{
				// ImportNode copies each node and its subtree into the factory document so it can
				// be appended to elements built from that document.
				elem.AppendChild(XmlDocumentFactory.__n9fbd280614f7f4b16512b378.ImportNode(xmlElement, deep: true));
			}
			foreach (XmlElement node in inputControl.ToXmlElements())
			{
				elem.AppendChild(XmlDocumentFactory.__n9fbd280614f7f4b16512b378.ImportNode(node, deep: true));
			}
		}

		private void ApplySettings(XmlElement value)
		{
			XmlElement xmlElement = value;
			if (xmlElement == null)
			{
				return;
			}
			for (int i = 0; i < xmlElement.ChildNodes.Count; i++)
			{
				// Only a child named inputParams goes to the input control; every other child,
				// whatever its name, is handed to the result control, and each child is cast to
				// XmlElement.
				if (xmlElement.ChildNodes[i].Name == "inputParams")
				{
					inputControl.LoadFromXml((XmlElement)xmlElement.ChildNodes[i]);
				}
				else
				{
					resultControl.ApplyXmlSettings((XmlElement)xmlElement.ChildNodes[i]);
				}
			}
		}

		public override XmlElement XmlSettings
		{
			get
			{
				XmlElement settings = base.XmlSettings;
				// Uses the default false flags of AppendSettings.
				AppendSettings(settings);
				return settings;
			}
			set
			{
				ApplySettings(value);
				base.XmlSettings = value;
			}
		}
	}
}
