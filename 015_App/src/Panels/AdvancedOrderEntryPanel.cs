/*
 * Hosts an order entry control inside a scrollable, themed panel and forwards panel-level calls to
 * it. The constructor builds the scroll panel, and then LoadAdvancedOrderEntry creates the control
 * through the overridable CreateAdvancedOE factory. That method wires the control's height,
 * account, route, symbol, drag and close events and swaps it in for any earlier instance. Most
 * overrides hand work to the control, with extra steps when it is a NewStyleOrderEntryPanel2:
 * settings XML is nested under an AdvancedOE child, symbol links go through ApplyInstrumentAsync,
 * and quotes from the tracked instrument are passed on. destroy unhooks the wired handlers and
 * disposes the control.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Xml;
using System.Windows.Forms;
using System.Collections.Generic;
using Panels;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.element;
using LorbeVik.Cache.Instruments;
using AccountsPanel;
using AppSettings;
using Calendar;
using HotKeys;
using Localization;
using OrderEntry;
using OrderEntry2;
using AppContext = AppContext2.AppContext;

namespace Panels
{
	[ControlName("AdvancedOEPanel")]
	
	public class AdvancedOrderEntryPanel : ApplicationPanel
	{

		#region dataMembers
		/// <summary>
		/// The hosted order entry control, created in LoadAdvancedOrderEntry and set to null by
		/// destroy, which is why many members check it for null before use.
		/// </summary>
		protected OrderEntryBase advancedOEControl;
		private AppContext app;
		/// <summary>
		/// When non-null, drops are handed to the window manager to link with this panel instead of
		/// being handled by the base class.
		/// </summary>
		private ApplicationPanel _baseCompositPanel;
		/// <summary>
		/// True only while DoDragDrop runs from this panel's own mouse move, so DragEnter can
		/// ignore drags that start here.
		/// </summary>
		private bool userIsDragging;
		/// <summary>
		/// Instrument whose NewQuote event this panel subscribes to in CurrentSymbolChanged; it is
		/// also the payload of drags started from the panel.
		/// </summary>
		private Instrument2 fromAppSymbol;
		private List<PanelAction> _Actions;
		private ScrollablePanel panel1;

		
		/// <summary>
		/// Initial value for IsComboSelected, applied when the control is created; the public
		/// property below reads and writes the control directly instead of this field.
		/// </summary>
		private bool _useDefualtSymbolLookupSelection = true;
		public bool DefaultSymbolLookupSelection
		{
			// Reads false when the control is not a NewStyleOrderEntryPanel2, and the setter does
			// nothing in that case.
			get { return (advancedOEControl as NewStyleOrderEntryPanel2)?.IsComboSelected ?? false; }
			set { if(advancedOEControl is NewStyleOrderEntryPanel2) (advancedOEControl as NewStyleOrderEntryPanel2).IsComboSelected = value;}
		}

		public override List<PanelAction> GetActions
		{
			get { return _Actions; }
		}

		public override string PanelHeader
		{
			get { return Localizer.GetString("panel.neworder"); }
		}
		
		#endregion
		
		
		#region constructors

		/// <summary>
		/// panel1 must be in Controls before LoadAdvancedOrderEntry runs, because that method adds
		/// the order entry control into panel1 and searches Controls for a ScrollablePanel when it
		/// replaces an earlier control.
		/// </summary>
		public AdvancedOrderEntryPanel(AppContext app, ApplicationPanel baseCompositPanel,
			bool satelite, bool useDefaultSymbolLookupSelection = true)
			: base(app, satelite)
		{
			panel1 = new ScrollablePanel();

			_useDefualtSymbolLookupSelection = useDefaultSymbolLookupSelection;
			HomeTabAllowed = true;
			_baseCompositPanel = baseCompositPanel;
			this.app = app;
			LocalizeOnTabChange = false;
			
			SetPanelPadding(new Padding(1, 1, 1, 1));
			
			ShowWebMessage = true;
			PreviewKeys = true;
			IsPanelEnabled = false;
			IsTopMost = true;
			
			UpdatePanelName();
			
			PanelIcon = Localizer.LoadImage("resources.Panels.orderEntryPanel.ico");
			PrimaryBitmap = Localizer.GetResourceImage("resources.Panels.orderEntryPanel.ico");
			SecondaryBitmap = Localizer.GetResourceImage("resources.Panels.Inverse.orderEntryPanel.png");

			// The small starting size is superseded by Dock Fill once the panel is laid out.
			panel1.Size = new Size(10, 10);
			panel1.SetBackgroundColor(ThemeManager.Current2().ThemePalette.Window_BackgroundColor);
			panel1.Dock = DockStyle.Fill;
			Controls.Add(panel1);
			IsDependantPanel = false;
			usePropertyWidth = true;
			DisableIfConnectionIsOff = true;
			AllowDisconnected = true;
			LoadAdvancedOrderEntry();
			ResizePanel(377, 391);
			
			HelpTopic = "orderEntryPanel.helpIndex";
		}
		
		
		#endregion
		
		
		#region methods

		#region createToolstrip

		/// <summary>
		/// After the main form has loaded, asks the control to lay out its margin panel; nothing
		/// happens for other control types.
		/// </summary>
		public override void OnLoadMainForm()
		{
			(advancedOEControl as NewStyleOrderEntryPanel2)?.LayoutMarginPanel();
		}

		/// <summary>
		/// A NewStyleOrderEntryPanel2 builds its own copy through OpenAdvancedOrderEntry; any other
		/// control falls back to the base copy.
		/// </summary>
		public override ApplicationPanel CreateCopy()
		{
			if (advancedOEControl is NewStyleOrderEntryPanel2)
			{
				return (advancedOEControl as NewStyleOrderEntryPanel2).OpenAdvancedOrderEntry();
			}
			return base.CreateCopy();
		}

		/// <summary>
		/// Replaces the hosted control while keeping its instrument. The old instrument is read
		/// first, then the new control is created and wired, the instrument is reapplied, and the
		/// old control is removed from the scroll panel before it is disposed. The casts to
		/// NewStyleOrderEntryPanel2 rely on the declared return type of CreateAdvancedOE.
		/// </summary>
		private void LoadAdvancedOrderEntry()
		{
			var ins = advancedOEControl == null ? null : advancedOEControl.GetInstrument();
			var previousOEControl = advancedOEControl;
			advancedOEControl = CreateAdvancedOE(app.CurrentAccounts, app.CurrentSession());
			(advancedOEControl as NewStyleOrderEntryPanel2).IsNotifyEnabled = false;

			// Account controls from the new control replace the panel's extension list; when
			// AccountControls is null, the existing list is kept.
			if ((advancedOEControl as NewStyleOrderEntryPanel2).AccountControls != null)
			{
				_ExtensionList.Clear();
				_ExtensionList.AddRange((advancedOEControl as NewStyleOrderEntryPanel2).AccountControls.ToArray());
			}
			
			advancedOEControl.Dock = DockStyle.Top;
			advancedOEControl.HeightChanged += SetLayout;
			advancedOEControl.AccountChanged += CurrentAccountChanged;
			advancedOEControl.RouteChanged += CurrentRouteChanged;
			advancedOEControl.SymbolChanged += CurrentSymbolChanged;
			advancedOEControl.AllowDrop = true;
			advancedOEControl.DragEnter += AdvancedOrderEntryPanel_DragEnter;
			advancedOEControl.DragDrop += AdvancedOrderEntryPanel_DragDrop;
			advancedOEControl.MouseMove += AdvancedOrderEntryPanel_MouseMove;
			advancedOEControl.CloseRequested += HandleCloseclick;
			advancedOEControl.MouseDown += HandleMouseDownClick;
			// The scroll panel shares the control's context menu, so the area around the control
			// shows the same menu.
			panel1.ContextMenuStrip = advancedOEControl.ContextMenuStrip;
			(advancedOEControl as NewStyleOrderEntryPanel2).DefaultSet += HandleSettingsSaved;
			(advancedOEControl as NewStyleOrderEntryPanel2).IsComboSelected = _useDefualtSymbolLookupSelection;
			
			// Applies the default height through the same handler used for HeightChanged, so a
			// detached panel is sized before any height change is raised.
			SetLayout(advancedOEControl.GetDefaultHeight());

			if (ins != null)
			{
				advancedOEControl.SetSymbol(ins);
			}

			// Only the first ScrollablePanel found in Controls is searched for the old control.
			if (previousOEControl != null)
			{
				for (var i = 0; i < Controls.Count; i++)
				{
					if (Controls[i] is ScrollablePanel)
					{
						(Controls[i] as ScrollablePanel).GetControls().Remove(previousOEControl);	
						break;
					}
				}
			}
			
			
			panel1.GetControls().Add(advancedOEControl);
			advancedOEControl.BringToFront();

			// Disposal comes after removal, so the old control is no longer in panel1's collection
			// when it is released.
			previousOEControl?.Dispose();
		}

		/// <summary>
		/// Factory for the hosted control, which subclasses can override to supply a derived
		/// NewStyleOrderEntryPanel2; the first argument receives app.CurrentAccounts.
		/// </summary>
		public virtual NewStyleOrderEntryPanel2 CreateAdvancedOE(DataCache2 app, SessionSettings sessionSettings)
		{
			return new NewStyleOrderEntryPanel2(app, sessionSettings);
		}

		/// <summary>
		/// A mouse down on the control moves focus to the scroll panel.
		/// </summary>
		private void HandleMouseDownClick(object sender, MouseEventArgs e)
		{
			panel1.FocusPanel();
		}

		/// <summary>
		/// The top padding of 26 leaves room for the 25-pixel toolbar plus the 1-pixel border. This
		/// padding is set back to 1 once the panel is re-attached.
		/// </summary>
		protected override void OnDetachedChanged()
		{
			// A toolbar is shown when the panel is detached or MarketDepthPanel is set; callBack
			// uses the same expression to set the control's IsPanelActive.
			var toolbar = IsDetached || MarketDepthPanel;
			if (toolbar)
			{
				SetPanelPadding(new Padding(1, 25 + 1, 1, 1));
			}
			else
			{
				SetPanelPadding(new Padding(1, 1, 1, 1));
			}
			if (advancedOEControl is NewStyleOrderEntryPanel2 )
			{
				(advancedOEControl as NewStyleOrderEntryPanel2).IsPanelActive = toolbar;
			}
		}

		private void HandleCloseclick()
		{
			ClosePanel(ClosePanelReason.User);
		}


		/// <summary>
		/// Shows an information box, then saves two templates under the name returned by ToString:
		/// the common one and the non-common one, both built without hidden entries.
		/// </summary>
		public void HandleSettingsSaved(object sender, EventArgs e)
		{
			AdvancedMessageBox.ShowWithOptions(Localizer.GetString("panel.settings.saveDefault"),
				Localizer.GetString("panel.settings.Information"), MessageBoxButtons.OK, AdvancedMessageBoxIcon.None, true, null, null, true);
			GuiCache.Instance.SaveDefaultPanel(ToString(), GetXmlSettingsTemplate(true, false), GetXmlSettingsTemplate(false, false));
		}

		/// <summary>
		/// Raised from SetLayout with the control's size widened by 2 pixels.
		/// </summary>
		public event Action<Size> OrderEntryHeightChanged;

		/// <summary>
		/// Adds a bottom cancel strip only when the control is not a NewStyleOrderEntryPanel2, then
		/// puts an IPriceEditable control into dialog mode with the given button text. The strip is
		/// sent to the back so that docking places it first and it keeps its 30-pixel band below
		/// the fill panel.
		/// </summary>
		public void AddCancelBar(string placeOrderButtonText)
		{
			Panel _pPlaceOrderButtonDialog = null;

			if (!(advancedOEControl is NewStyleOrderEntryPanel2))
			{
				_pPlaceOrderButtonDialog = new Panel();
				_pPlaceOrderButtonDialog.Dock = DockStyle.Bottom;
				_pPlaceOrderButtonDialog.Height = 30;
				Controls.Add(_pPlaceOrderButtonDialog);
				_pPlaceOrderButtonDialog.BackColor = Color.Transparent;

				var pPlaceOrderButton1 = new AdvancedButton();
				pPlaceOrderButton1.Text = Localizer.GetString("panel.oe.cancel");
				pPlaceOrderButton1.Anchor = AnchorStyles.Right;
				pPlaceOrderButton1.Height = 24;
				pPlaceOrderButton1.Width = 120;
				pPlaceOrderButton1.Top = 2;
				// The 120-pixel button is placed 5 pixels from the strip's current right edge, and
				// Anchor Right holds that gap on resize.
				pPlaceOrderButton1.Left = _pPlaceOrderButtonDialog.Width - 125;


				var pPlaceOrderText = new AdvancedLabel();
				pPlaceOrderText.Text = Localizer.GetString("panel.oe.clickbuyorsell");
				pPlaceOrderText.Anchor = AnchorStyles.Left | AnchorStyles.Right;
				pPlaceOrderText.Left = 2;
				pPlaceOrderText.Top = 2;
				// The label runs from x = 2 to 130 pixels short of the right edge, leaving room
				// for the button.
				pPlaceOrderText.Width = _pPlaceOrderButtonDialog.Width - 130;
				pPlaceOrderText.ForeColor = Color.DimGray;
				pPlaceOrderText.TextAlign = ContentAlignment.MiddleCenter;
				pPlaceOrderText.Height = 27;
				pPlaceOrderText.BackColor = Color.Transparent;

				_pPlaceOrderButtonDialog.Controls.Add(pPlaceOrderButton1);
				_pPlaceOrderButtonDialog.Controls.Add(pPlaceOrderText);
				// With DialogResult Cancel, clicking the button closes a modal host form with a
				// Cancel result.
				pPlaceOrderButton1.DialogResult = DialogResult.Cancel;
			}

			if (advancedOEControl is IPriceEditable)
			{
				(advancedOEControl as IPriceEditable).ActivateDialogMode(placeOrderButtonText);
			}

			if (_pPlaceOrderButtonDialog != null)
			{
				_pPlaceOrderButtonDialog.SendToBack();
			}
		}

		/// <summary>
		/// Escape closes the panel only while it is detached; base handling runs first.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (IsDetached && e.KeyCode == Keys.Escape)
			{
				Close();
			}
		}
		
		#region item/panel changes

		/// <summary>
		/// A NewStyleOrderEntryPanel2 also refreshes its dependent panel; any control receives the
		/// lot display flag.
		/// </summary>
		public override void UpdateSettings(bool showLots)
		{
			base.UpdateSettings(showLots);
			if (advancedOEControl != null)
			{
				(advancedOEControl as NewStyleOrderEntryPanel2)?.RefreshDependentPanel();
				advancedOEControl.UpdateLots(showLots);
			}
			Refresh();
		}

		/// <summary>
		/// Reinitialises the control and then reapplies settings with lots shown.
		/// </summary>
		public override void ReInitialize()
		{
			base.ReInitialize();
			if (advancedOEControl != null)
			{
				advancedOEControl.Reinitilize();
			}
			UpdateSettings(true);
		}

		public override void Localize()
		{
			base.Localize();
			if (advancedOEControl != null)
			{
				advancedOEControl.Localize();
			}
		}

		#endregion
        
		#endregion
        
		#region item changes

		/// <summary>
		/// Does nothing unless the panel is connected and the current accounts are granted; the
		/// control is populated before the base class.
		/// </summary>
		public override void populate()
		{
			if (connected != PanelState.Connected)
			{
				return;
			}
			var user = AppContext.CurrentUser().CurrentAccounts;
			if (!user.IsGranted())
			{
				return;
			}
			if (advancedOEControl != null)
			{
				advancedOEControl.Populate();
			}
			base.populate();
			ApplyInstrument(null);
		}
		
		public void ApplyInstrument(Instrument2 ins)
		{
		}

		#endregion

		#region attributes, flags

		public override string GetLinkingAccount()
		{
			return getAccount()?.ToString();
		}

		public override Instrument2 GetLinkingSymbol()
		{
			return getInstrument();
		}


		/// <summary>
		/// A NewStyleOrderEntryPanel2 receives the description asynchronously, and the method
		/// returns early. Other controls resolve the description by streaming key through the
		/// instrument cache and set it only when found.
		/// </summary>
		public override void SymbolLinking_In(InstrumentDescription newName, ApplicationPanel app = null)
		{
			base.SymbolLinking_In(newName, null);
			var oe = advancedOEControl as NewStyleOrderEntryPanel2;
			if (oe != null)
			{
				oe.ApplyInstrumentAsync(newName);
				return;
			}
			fromAppSymbol = ((IInstrumentCache)AppContext.CurrentUser().CurrentAccounts.GetInstruments()).FindByStreamingKey(newName);
			if (fromAppSymbol != null)
			{
				advancedOEControl.SetSymbol(fromAppSymbol);
				UpdatePanelName();
			}
		}

		/// <summary>
		/// The base class receives null in place of the calling panel.
		/// </summary>
		public override void AccountLinking_In(string account, ApplicationPanel app = null)
		{
			base.AccountLinking_In(account, null);
			advancedOEControl.SetAccount(account);
		}

		/// <summary>
		/// This string is also the key under which HandleSettingsSaved stores default settings.
		/// </summary>
		public override string ToString()
		{
			return "NAME_ADVANCED_ORDER_ENTRY_PANEL";
		}

		public override Instrument2 getInstrument()
		{
			return advancedOEControl?.GetInstrument();
		}

		public override Account getAccount()
		{
			return advancedOEControl?.GetAccount();
		}
		
		/// <summary>
		/// Reading requires the control to exist, because its properties are appended to the base
		/// list.
		/// </summary>
		public override ArrayList Properties
		{
			get
			{
				var o = base.Properties;
				o.AddRange(advancedOEControl.Properties);
				return o;
			}
			set { base.Properties = value; }
		}

		/// <summary>
		/// Properties go to the control before the base class, and then the control's active flag
		/// is reset from the detached or market depth state; exceptions stop the method without
		/// propagating.
		/// </summary>
		public override void callBack(ArrayList properties)
		{
			try
			{
				if (advancedOEControl != null)
				{
					advancedOEControl.callBack(properties);
				}
				base.callBack(properties);
				var advOe = advancedOEControl as NewStyleOrderEntryPanel2;
				if (advOe != null)
				{
					advOe.IsPanelActive = IsDetached || MarketDepthPanel;
				}
			}
			catch (Exception ex)
			{
			}
		}

		/// <summary>
		/// Each resize lays out the margin panel again and updates the control's children.
		/// </summary>
		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			var advOe = advancedOEControl as NewStyleOrderEntryPanel2;
			if (advOe != null)
			{
				advOe.LayoutMarginPanel();
				advOe.UpdateControls();
			}
		}

		/// <summary>
		/// The control's template is appended as a child; SetXmlSettingsTemplate reads back the
		/// first child element named AdvancedOE.
		/// </summary>
		public override XmlElement GetXmlSettingsTemplate(bool isCommon, bool allowHidden)
		{
			var parentElement = base.GetXmlSettingsTemplate(isCommon, allowHidden);
			if (advancedOEControl is NewStyleOrderEntryPanel2)
			{
				parentElement.AppendChild((advancedOEControl as NewStyleOrderEntryPanel2).XmlSettingsTemplate);
			}

			return parentElement;
		}

		/// <summary>
		/// Only the first AdvancedOE child element is applied; when there is none, the control
		/// keeps its current settings.
		/// </summary>
		public override void SetXmlSettingsTemplate(XmlElement element)
		{
			base.SetXmlSettingsTemplate(element);
			if (advancedOEControl is NewStyleOrderEntryPanel2)
			{
				for (var i = 0; i < element.ChildNodes.Count; i++)
				{
					if (element.ChildNodes[i] is XmlElement && element.ChildNodes[i].Name == "AdvancedOE")
					{
						(advancedOEControl as NewStyleOrderEntryPanel2).XmlSettingsTemplate = (XmlElement)element.ChildNodes[i];
						return;
					}
				}
			}
		}

		/// <summary>
		/// With a composite parent, drops go to the window manager to link that parent, and they
		/// are ignored if no window manager exists.
		/// </summary>
		protected override void list1_DropOperation(object[] droppedItems)
		{
			if (_baseCompositPanel != null)
			{
				if (PanelFactory.WindowManager != null)
				{
					PanelFactory.WindowManager.LinkSatilitePanel(_baseCompositPanel, droppedItems);
				}
			}
			else
			{
				base.list1_DropOperation(droppedItems);
			}
		}

		/// <summary>
		/// A string is wrapped in a one-element array, and an object array is passed on as is.
		/// String wins when both are present, and other formats are ignored.
		/// </summary>
		private void AdvancedOrderEntryPanel_DragDrop(object sender, DragEventArgs e)
		{
			if (e.Data.GetDataPresent(typeof(string)))
			{
				var data = e.Data.GetData(typeof(string));
				if (data != null)
				{
					list1_DropOperation(new[] { data });
				}
			}
			else if (e.Data.GetDataPresent(typeof(object[])))
			{
				var items = (object[])e.Data.GetData(typeof(object[]));
				if (items != null)
				{
					list1_DropOperation(items);
				}
			}
		}

		/// <summary>
		/// Drags this panel started itself are ignored, so the window manager only sees drags from
		/// elsewhere.
		/// </summary>
		private void AdvancedOrderEntryPanel_DragEnter(object sender, DragEventArgs e)
		{
			if (!userIsDragging)
			{
				if (PanelFactory.WindowManager != null)
				{
					PanelFactory.WindowManager.DragEnterHandler(this, e);
				}
			}
		}

		/// <summary>
		/// Unsubscribes from instrument quotes and from the control's events before disposing and
		/// clearing the control; base destroy runs last.
		/// </summary>
		public override void destroy()
		{
			if (fromAppSymbol != null)
			{
				fromAppSymbol.NewQuote -= fromAppInstrument_NewQuote;
			}
			
			
			if (advancedOEControl != null)
			{
				advancedOEControl.HeightChanged -= SetLayout;
				advancedOEControl.AccountChanged -= CurrentAccountChanged;
				advancedOEControl.RouteChanged -= CurrentRouteChanged;
				advancedOEControl.SymbolChanged -= CurrentSymbolChanged;
				advancedOEControl.DragEnter -= AdvancedOrderEntryPanel_DragEnter;
				advancedOEControl.DragDrop -= AdvancedOrderEntryPanel_DragDrop;
				advancedOEControl.MouseMove -= AdvancedOrderEntryPanel_MouseMove;
				advancedOEControl.CloseRequested -= HandleCloseclick;
				advancedOEControl.MouseDown -= HandleMouseDownClick;
				if (advancedOEControl is NewStyleOrderEntryPanel2)
				{
					(advancedOEControl as NewStyleOrderEntryPanel2).DefaultSet -= HandleSettingsSaved;
				}
								
				advancedOEControl.Dispose();
				advancedOEControl = null;
			}
			app = null;
			base.destroy();
		}
	   
		
		/// <summary>
		/// A detached panel is sized to the control plus 8 pixels in width and 27 in height, which
		/// equals the 26-pixel top padding plus the 1-pixel bottom padding. Example: a 377 by 391
		/// control gives a 385 by 418 panel.
		/// </summary>
		private void SetLayout(Size s)
		{
			if(IsDetached)
				Size = new Size(s.Width + 8, s.Height + 26 + 1);

			if (OrderEntryHeightChanged != null)
			{
				OrderEntryHeightChanged(new Size(s.Width + 2, s.Height));
			}
			panel1.RefreshLayout();
		}

		/// <summary>
		/// Null descriptions are ignored. Otherwise the quote subscription moves from the previous
		/// instrument to the control's current one, so only one instrument feeds newQuote; then the
		/// name is updated and the symbol is linked out.
		/// </summary>
		private void CurrentSymbolChanged(InstrumentDescription value)
		{
			if (value == null)
			{
				return;
			}
			if (fromAppSymbol != null)
			{
				fromAppSymbol.NewQuote -= fromAppInstrument_NewQuote;
			}
			fromAppSymbol = advancedOEControl.GetInstrument();
			if (fromAppSymbol != null)
			{
				fromAppSymbol.NewQuote += fromAppInstrument_NewQuote;
			}
			UpdatePanelName();
			SymbolLinking_Out(value);
		}

		private void CurrentRouteChanged(string value)
		{
			if (RouteChangeRequested != null)
			{
				RouteChangeRequested(value);
			}
		}

		/// <summary>
		/// AccountChangeRequested is raised before the account is linked out.
		/// </summary>
		private void CurrentAccountChanged(string value)
		{
			if (AccountChangeRequested != null)
			{
				AccountChangeRequested(value);
			}
			AccountLinking_Out(value);
		}

		/// <summary>
		/// Any mouse move with the left button held starts a copy drag that carries fromAppSymbol,
		/// possibly null, in a one-element array. DoDragDrop blocks until the drag ends, so
		/// userIsDragging stays true for the whole drag.
		/// </summary>
		private void AdvancedOrderEntryPanel_MouseMove(object sender, MouseEventArgs e)
		{
			if (e.Button == System.Windows.Forms.MouseButtons.Left)
			{
				var inst = new object[1];
				inst[0] = fromAppSymbol;
				userIsDragging = true;
				advancedOEControl.DoDragDrop(inst, System.Windows.Forms.DragDropEffects.Copy);
				userIsDragging = false;
			}
		}

		public delegate void AccountChangeHandler(string value);

		public event AccountChangeHandler AccountChangeRequested;
		public event AccountChangeHandler RouteChangeRequested;

		/// <summary>
		/// Forwards limitPrice to the control, which must exist.
		/// </summary>
		public void UpdateLimitPrice(string symbol, double limitPrice, double price, int year,
			int month, int day, int putCall, string prefMMID, double amount)
		{
			advancedOEControl.SetLimitPrice(limitPrice);
		}
		
		public void ApplyOrderParams(Hashtable orderParams)
		{
			if (advancedOEControl != null)
			{
				advancedOEControl.SetParams(orderParams);
			}
		}
 
		
		
		#region theme changes
		/// <summary>
		/// Each total update ticks a NewStyleOrderEntryPanel2 after the base update.
		/// </summary>
		public override void UpdateTotal()
		{
			base.UpdateTotal();
			if (advancedOEControl is NewStyleOrderEntryPanel2)
			{
				(advancedOEControl as NewStyleOrderEntryPanel2).Tick();
			}
		}

		public override void RecalculateTotal()
		{
			base.RecalculateTotal();
			if (advancedOEControl is NewStyleOrderEntryPanel2)
			{
				(advancedOEControl as NewStyleOrderEntryPanel2).RecalculateTotal();
			}
		}

		/// <summary>
		/// Reloads the icons and the scroll panel colour for the new theme, then forwards the
		/// change to a theme-aware control.
		/// </summary>
		public override void ThemeChanged()
		{
			base.ThemeChanged();
			PanelIcon = Localizer.LoadImage("resources.Panels.orderEntryPanel.ico");
			PrimaryBitmap = Localizer.GetResourceImage("resources.Panels.orderEntryPanel.ico");

			panel1.SetBackgroundColor(ThemeManager.Current2().ThemePalette.Window_BackgroundColor);
			if (advancedOEControl is IThemeAware)
			{
				(advancedOEControl as IThemeAware).ThemeChanged();
			}
		}

		/// <summary>
		/// Passes the latest bid-and-ask quote to a NewStyleOrderEntryPanel2 and skips the call
		/// when no such quote exists.
		/// </summary>
		private void fromAppInstrument_NewQuote()
		{
			if (fromAppSymbol != null && advancedOEControl is NewStyleOrderEntryPanel2 && fromAppSymbol.GetLastQuote(QuoteValid.BidAndAsk) != null)
			{
				(advancedOEControl as NewStyleOrderEntryPanel2).newQuote(fromAppSymbol.GetLastQuote(QuoteValid.BidAndAsk));
			}
		}
		#endregion
		
		#endregion
		#endregion methods
	}
}
