/*
 * Shows one shared event-log popup beside a toolbar point, built on the first ShowAt call and then
 * reused through popupInstance. Calling ShowAt again hides a visible popup, so the toolbar button
 * acts as a toggle. Settings assigned to SavedProperties are held in templatePropsTemp and applied
 * only in the constructor, so they must be set before the first ShowAt to take effect. Closing the
 * popup only hides it. Losing focus also hides it, unless the calendar popup reports the mouse
 * over the chart.
 */
namespace Positions {
	/// <summary>
	/// Popup variant of the event log panel shown from a toolbar.
	/// </summary>
	[Controls2.ScreenName("EventsToolbarPanel")]
	public partial class EventsToolbarPanel:EventLogPanel {
		/// <summary>
		/// True if it is visible.
		/// </summary>
		public static bool IsOpen => popupInstance != null && popupInstance.Visible;

		public static void RepopulateItems() {
			popupInstance?.populate();
		}
		public static void ReapplyLocalization() {
			popupInstance?.Localize();
		}
		private EventsToolbarPanel(Charting.AppContext app) : base(app) {
			this.initializing = true;
			this.percentsOnContract = false;
			this.IsInitialized = false;
			this.priceCorrection = false;
			this.persistLayout = false;
			this.IsDetached = true;
			SetPanelMode(default(FormActivation.PanelState?));

			if (!isPropertyInitialized) {
				SaveDeafaultSettings(true);
			}

			// The held settings are applied once and then cleared, so later changes to this field
			// are not read by the existing instance.
			if (templatePropsTemp != null) {
				callBack(templatePropsTemp);
				templatePropsTemp = null;
			}
			this.MinimumSize = this.Size = new System.Drawing.Size(680, 300);
			this.showTitleBar = false;
			ShowInTaskbar = false;
			this.initializing = false;
			ThemeManager.Instance.AddThemeChangedHandler(new ThemeChangedHandler(ThemeChanged));
		}

		public static void ShowAt(System.Drawing.Point location, System.Windows.Forms.Form owner) {
			if (popupInstance == null) {
				// Workspace layout stays suspended while the panel is built, and is resumed right
				// after.
				TalnoNor.Workspaces.WorkspaceManager.Instance.IsLayoutSuspended = true;
				popupInstance = new EventsToolbarPanel(Charting.AppContext.Instance);
				TalnoNor.Workspaces.WorkspaceManager.Instance.IsLayoutSuspended = false;
			}
			// A visible popup is hidden rather than shown again.
			if (popupInstance.Visible) {
				popupInstance.Visible = false;
				return;
			}

			// Places the popup up and to the left of the point, clamped at zero. For example, with
			// a 680x300 popup, a point at (1000, 400) gives (320, 100), and a point at (500, 200)
			// gives (0, 0).
			var x = System.Math.Max(0, location.X - popupInstance.Width);
			var y = System.Math.Max(0, location.Y - popupInstance.Height);
			popupInstance.Location = new System.Drawing.Point(x, y);
			popupInstance.Show(owner);
		}
		/// <summary>
		/// Window Initialization Function
		/// </summary>
		public override void jbInit() {
			base.jbInit();
			// Turns off the three forward-inclusion flags, selects whole rows, and hides zero rows
			// in the position table.
			PositionStore.pprcIncludeBaseForwards = false;
			PositionStore.pprcIncludeForward90Days = false;
			PositionStore.pprcIncludeForwards = false;
			PositionStore.DisplayMode = QuickTableControls.TableSelectionMode.Row;
			PositionStore.showZeroRows = false;
		}
		protected override void OnDeactivate(System.EventArgs e) {
			base.OnDeactivate(e);
			if (!AdvancedControls.MonthCalendarPopup.Instance.mouseOverChart())
				this.Visible = false;
			// Clears the toolbar button's pressed state so it matches the hidden popup.
			if (popupInstance != null && popupInstance.toolbarButton != null)
				popupInstance.toolbarButton.isPressed = false;
		}

		public override void preparePopup() {
			base.preparePopup();
			// Hides every menu item except separators and the filter, search, clear and options
			// items.
			for (var i = 0; i < this.PopupMenu.Items.Count; i++) {
				if (!(this.PopupMenu.Items[i] is System.Windows.Forms.ToolStripSeparator) && this.PopupMenu.Items[i] != this.filterButton && this.PopupMenu.Items[i] != this.searchBox && this.PopupMenu.Items[i] != this.clearButton && this.PopupMenu.Items[i] != this.optionsButton) {
					this.PopupMenu.Items[i].Available = false;
				}
			}
		}

		/// <summary>
		/// Empty override, so the base handler's behavior does not run for this panel.
		/// </summary>
		public override void show_Popup(object sender, System.EventArgs e) {

		}

		public override bool CanClose() {
			// Refuses to close and hides the popup instead, keeping the instance for reuse.
			popupInstance.Visible = false;
			return false;
		}

		protected override void WndProc(ref System.Windows.Forms.Message m) {
			// 0x84 is the Windows non-client hit-test message. Hits on the bottom, right and
			// top-right edges return without base handling, while the left, top and top-left edges
			// still reach the base.
			if (m.Msg == 0x84) {
				//convert the screen coordinate in lParam to a client coordinate
				var screenPoint = this.PointToClient(new System.Drawing.Point(m.LParam.ToInt32()));

				switch (HitTestBorder(screenPoint)) {
					case Interop.NativeMethods.MouseAction.BottomLeft:
					case Interop.NativeMethods.MouseAction.Bottom:
					case Interop.NativeMethods.MouseAction.BottomRight:
					case Interop.NativeMethods.MouseAction.Right:
					case Interop.NativeMethods.MouseAction.TopRight:
						//signal that user isn't trying to resize form
						return;
				}
			}

			base.WndProc(ref m);
		}

		public override System.Windows.Forms.FormWindowState WindowState {
			get {
				return base.WindowState;
			}
			set {
				// Only the Normal state is passed to the base; maximize and minimize requests are
				// ignored.
				if (value == System.Windows.Forms.FormWindowState.Maximized || value == System.Windows.Forms.FormWindowState.Minimized)
					return;
				base.WindowState = value;
			}
		}

		public static System.Xml.XmlNode SavedProperties {
			get {
				var n0 = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("properties");
				// With no instance yet, an empty properties element is returned.
				if (popupInstance != null) {
					var arr = popupInstance.propertyList.Properties;
					for (int i = 0; i < arr.Count; i++) {
						n0.AppendChild(Charting.SettingsXmlStore.XmlDocumentProvider.ImportNode((arr[i] as PropertyItem).ToXmlNode(), true));
					}
				}
				return n0;
			}
			set {
				System.Collections.ArrayList arr = new System.Collections.ArrayList();

				for (var i = 0; i < value.ChildNodes.Count; i++) {
					// Each child node becomes one PropertyItem, kept in document order.
					PropertyItem prop0 = new PropertyItem(value.ChildNodes[i]);
					arr.Add(prop0);
				}
				templatePropsTemp = arr;
			}
		}
	}
}
