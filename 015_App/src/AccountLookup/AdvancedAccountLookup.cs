/*
 * Provides an account lookup combo that can open a shared popup form showing a filterable tree of
 * account groups, user groups, users and linked accounts, in place of a plain drop-down list. A
 * lookup hands its Account and AccountGroup items and its current selection to the single form
 * instance through ShowForm. ShowForm records the lookup in currentLookup, resets the form with
 * PrepareForLookup and builds the tree in LoadTree on a thread-pool work item. ShowAccountPicker
 * instead runs the same form as a modal dialog through PickAccounts and PrepareForDialog, and
 * returns the chosen text to the caller. Confirming either writes one value back (double-click or
 * Enter), or a comma-joined list or "All" built from the checked nodes in multi-select mode. A GUI
 * timer tick rebuilds the tree after the filter text changes and refreshes the Select button's
 * count.
 */
using App.Controls.Trees;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace AccountLookup
{
	[ControlNameAttribute("AdvancedAccountLookup")]
	public partial class AdvancedAccountLookup :
	  AdvancedLookup,
	  AppSettings.IToolStripItemProvider
	{
		/// <summary>
		/// When true, the drop-down button keeps the base lookup behaviour and the account tree
		/// form is never opened from it.
		/// </summary>
		public bool UseDefaultDropDown;
		/// <summary>
		/// Static bitmaps shared by every lookup; the static constructor registers LoadImages so
		/// they are re-read whenever the theme changes.
		/// </summary>
		private static Bitmap lookupButtonImage;
		private static Bitmap selectAccountImage;
		private static Bitmap selectAccountHoverImage;
		/// <summary>
		/// Custom tool strip caption; it is used only when non-empty, otherwise the localized
		/// default is returned.
		/// </summary>
		private string toolStripItemText;
		private static Bitmap menuItemImage;
		private static Bitmap menuItemHoverImage;
		/// <summary>
		/// Allows the "All" value: GetCheckedItems returns "All" when every counted node is
		/// checked, and AddItemsWithClear disables the text box when more than one item is loaded.
		/// </summary>
		public bool AllowAll;
		/// <summary>
		/// When false, the SelectedItems setter cuts a comma list down to its first entry. When
		/// true, the form shows its multi-select check box unless AlwaysMultiSelect is also set.
		/// </summary>
		public bool AllowMultiSelect;
		/// <summary>
		/// Opens the form already expanded and keeps Select enabled with nothing checked;
		/// confirming with no checks then clears the lookup's selection.
		/// </summary>
		public bool AlwaysMultiSelect;
		/// <summary>
		/// Written by the form's IsExpanded setter, so the next opening of the form restores the
		/// mode the user last chose.
		/// </summary>
		public bool MultiSelectMode;
		/// <summary>
		/// Copied to the form on each opening. Node text becomes the user login, and selection is
		/// counted and collected per user rather than per leaf.
		/// </summary>
		public bool GroupByUser;
		/// <summary>
		/// Copied to the form on each opening; when false, linked accounts are left out of the tree
		/// entirely.
		/// </summary>
		public bool ShowLinkedAccounts;

		/// <summary>
		/// Fixed resource key handed to the base lookup for its main message text.
		/// </summary>
		protected override string MainTextKey
		{
			get
			{
				return "AdvancedAccountLookup.AccountNotExist";
			}
		}

		protected override string HeaderTextKey
		{
			get
			{
				return "AdvancedAccountLookup.IncorrectAccount";
			}
		}

		/// <summary>
		/// Registers LoadImages as a skin setter so the bitmaps follow theme changes, then calls it
		/// once so the images exist before the first control draws.
		/// </summary>
		static AdvancedAccountLookup()
		{
			AppContext2.ThemeManager.Current2().AddSkinSetter(new AppContext2.ThemeChangedHandler(LoadImages), true);
			LoadImages();
		}

		/// <summary>
		/// The menu item bitmaps are read from the same resources as the select-account bitmaps.
		/// </summary>
		private static void LoadImages()
		{
			lookupButtonImage = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("components.lookup.account_lookup_default.png", false);
			selectAccountImage = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("b_toolbar.toolStripMenuIcons.select_account_regular.png", false);
			selectAccountHoverImage = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("b_toolbar.toolStripMenuIcons.select_account_hover.png", false);
			menuItemImage = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("b_toolbar.toolStripMenuIcons.select_account_regular.png", false);
			menuItemHoverImage = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("b_toolbar.toolStripMenuIcons.select_account_hover.png", false);
		}

		public override string SelectedItems
		{
			get
			{
				return base.SelectedItems;
			}
			// Normalizes a selection string before the base stores it. A null value is ignored and
			// leaves the current selection as it is. Without AllowMultiSelect, "A,B" becomes "A".
			// "All" with more than one item becomes the login of the first Account in Items, and
			// stays "All" if no item is an Account. The text box is disabled for multi-value or
			// "All" text, because that cannot be edited as a single entry. For example, ",A,"
			// trims to "A" and keeps the box enabled, while "A,B" disables it.
			set
			{
				if (value == null)
					return;
				string text = value;
				if (!AllowMultiSelect && value.Contains(","))
					text = value.Split(',')[0];
				else if (!AllowMultiSelect && text == "All" && ((ArrayList)Items).Count > 1)
				{
					Account account = ((IEnumerable<object>)((ArrayList)Items).ToArray()).FirstOrDefault<object>(x => x is Account) as Account;
					if (account != null)
						text = account.AccountLogin;
				}
				if (text.Trim(',').Contains(",") || text == "All")
					comboTextBox.Enabled = false;
				else
					comboTextBox.Enabled = true;
				base.SelectedItems = text;
			}
		}

		public override object SelectedItem
		{
			get
			{
				return base.SelectedItem;
			}
			// A single selection always re-enables the text box. The change is marshalled through
			// the sync control's Invoke when the setter runs off that control's thread.
			set
			{
				if (Ui2.ComboHelper.SyncControl.InvokeRequired)
				{
					Ui2.ComboHelper.SyncControl.Invoke((Delegate) new Action(() => comboTextBox.Enabled = true));
				}
				else
					comboTextBox.Enabled = true;
				base.SelectedItem = value;
			}
		}

		/// <summary>
		/// After the base loads the items, the text box is disabled only when AllowAll is set and
		/// more than one item was added, which matches the state the SelectedItems setter uses for
		/// "All". With zero or one item, or without AllowAll, the box is left unchanged.
		/// </summary>
		public override void AddItemsWithClear(List<object> newItems, bool saveChoice, object defValue)
		{
			base.AddItemsWithClear(newItems, saveChoice, defValue);
			if (newItems.Count <= 1 || !AllowAll)
				return;
			if (InvokeRequired)
			{
				Invoke((Delegate) new Action(() => comboTextBox.Enabled = false));
			}
			else
				comboTextBox.Enabled = false;
		}

		/// <summary>
		/// Opens the form as a modal picker that is not bound to any lookup control. It returns the
		/// chosen text, or null on cancel, on error, or when the form is already showing.
		/// </summary>
		public static string ShowAccountPicker(List<object> allAccounts, Form parentForm, bool allowMultiSelect = false, bool mamMode = false)
		{
			return AdvancedAccountLookupForm.PickAccounts(allAccounts, parentForm, allowMultiSelect, mamMode);
		}

		/// <summary>
		/// Lets the base lookup ask whether focus is inside the shared form, so it can treat focus
		/// there as still belonging to the lookup.
		/// </summary>
		protected override bool IsDropDownFormContainFocus()
		{
			return AdvancedAccountLookupForm.Instance.ContainsFocus;
		}

		/// <summary>
		/// Only a click within the rightmost 22 pixels opens the form, and only when more than one
		/// item exists. For example, with Width 150 the click needs e.X of at least 129.
		/// Point.Empty tells ShowForm to place the form over the lookup itself.
		/// </summary>
		protected override void OnDropDownButtonClicked(MouseEventArgs e)
		{
			if (UseDefaultDropDown)
			{
				base.OnDropDownButtonClicked(e);
			}
			else
			{
				if (e.X <= Width - 22 || ((ArrayList) Items).Count <= 1)
					return;
				AdvancedAccountLookupForm.Instance.ShowForm(Point.Empty, (object) this);
			}
		}

		/// <summary>
		/// The button always shows lookupButtonImage. The background is the active border brush
		/// while pressed, the normal-state brush while focused, and null (no fill) otherwise.
		/// </summary>
		protected override void GetCurSplitButtonStyle(out Image image, out Brush background)
		{
			image = (Image) lookupButtonImage;
			background = (Brush) null;
			if (dropDownMouseDown)
			{
				background = BorderActivePen.Brush;
			}
			else
			{
				if (!IsFocused)
					return;
				background = normalStateBrush;
			}
		}

		public override string ToolStripItemText
		{
			get
			{
				if (!string.IsNullOrEmpty(toolStripItemText))
					return toolStripItemText;
				return Localization.Localizer.GetString("autoHideToolStripItem.accountLookUp");
			}
			set
			{
				toolStripItemText = value;
			}
		}

		/// <summary>
		/// Intentionally left empty: the menu item always uses the theme bitmaps from LoadImages,
		/// so images supplied by the caller are ignored.
		/// </summary>
		public override void SetToolStripItemImages(Image normalStateImage, Image hoverStateImage)
		{
		}

		/// <summary>
		/// Builds a menu item that opens the account form centred on the screen holding this
		/// control. The item falls back to the control's Image when the theme bitmap is missing,
		/// and swaps to the hover image only when both bitmaps exist.
		/// </summary>
		public override System.Windows.Forms.ToolStripItem GetToolstripItem()
		{
			ToolStripMenuItem item = new ToolStripMenuItem(ToolStripItemText)
			{
				Tag = Tag,
				Enabled = Enabled,
				DisplayStyle = ToolStripItemDisplayStyle.Text,
				Image = menuItemImage == null ? Image : menuItemImage
			};
			if (menuItemImage != null && menuItemHoverImage != null)
			{
				item.MouseEnter += (sender, e) => item.Image = menuItemHoverImage;
				item.MouseLeave += (sender, e) => item.Image = menuItemImage;
			}
			// The screen bounds and the form instance are captured once, here; the form's width
			// and height are read at click time. For example, a 1920x1080 screen at 0,0 and a
			// 500x400 form give the location (710, 340).
			Rectangle scrBounds = Screen.FromControl((Control) this).Bounds;
			AdvancedAccountLookupForm instance = AdvancedAccountLookupForm.Instance;
			item.Click += (sender, e) => instance.ShowForm(new Point(scrBounds.X + scrBounds.Width / 2 - instance.Width / 2, scrBounds.Y + scrBounds.Height / 2 - instance.Height / 2), (object) this);
			return item;
		}

		/// <summary>
		/// The shared popup/dialog form that holds the account tree. One instance is reached
		/// through Instance, and each use resets its per-opening state in either PrepareForLookup
		/// or PrepareForDialog.
		/// </summary>
		public class AdvancedAccountLookupForm : AppSettings.MyBaseForm, ILocalizable
		{
			/// <summary>
			/// Created lazily by Instance and set back to null in OnClosed, so the next access
			/// builds a fresh form.
			/// </summary>
			private static AdvancedAccountLookupForm instance;
			/// <summary>
			/// The lookup that receives confirmed results. It is null in dialog mode and after a
			/// single-item confirm.
			/// </summary>
			private static AdvancedAccountLookup currentLookup;
			/// <summary>
			/// Node icons in plain and checked pairs, re-read by LoadImages on every theme change.
			/// </summary>
			private static Bitmap userImage;
			private static Bitmap userLockedImage;
			private static Bitmap groupImage;
			private static Bitmap accountImage;
			private static Bitmap userCheckedImage;
			private static Bitmap userLockedCheckedImage;
			private static Bitmap groupCheckedImage;
			private static Bitmap accountCheckedImage;
			private static Bitmap closedEndImage;
			private static Bitmap closedEndCheckedImage;
			private static Bitmap openedEndImage;
			private static Bitmap openedEndCheckedImage;
			private static Bitmap mamImage;
			private static Bitmap mamCheckedImage;
			private static Bitmap linkedImage;
			private static Bitmap linkedCheckedImage;
			private AdvancedButton selectButton;
			private AdvancedButton cancelButton;
			private AdvancedCheckBox selectAllCheckBox;
			private AdvancedCheckBox multiSelectCheckBox;
			private AdvancedTextBox filterTextBox;
			private EditableTree accountTree;
			/// <summary>
			/// Maps a group key of the form "id(vendor)" to its node, so each user group appears
			/// once per load. The same object is also the lock that serializes LoadTree runs.
			/// </summary>
			private Hashtable groupNodes;
			/// <summary>
			/// Nodes to check once a load completes. They are added while the tree is built, then
			/// applied and cleared at the end of LoadTree.
			/// </summary>
			private List<ConnectionNode> nodesToCheck;
			private string searchText;
			/// <summary>
			/// True only when SearchText is exactly "All"; every node built while it is set is
			/// queued for checking.
			/// </summary>
			private bool selectAll;
			/// <summary>
			/// Preselected entries, matched against account node text and against account group
			/// names.
			/// </summary>
			private List<string> selectedIds;
			/// <summary>
			/// The object list from the last load, reused when the filter changes.
			/// </summary>
			private List<object> items;
			/// <summary>
			/// Set on each keystroke and consumed on the next timer tick, so typing triggers at
			/// most one reload per tick.
			/// </summary>
			private bool filterChanged;
			/// <summary>
			/// Blocks the check box and filter handlers while the code changes those controls
			/// itself.
			/// </summary>
			private bool suppressEvents;
			private string filterText;
			/// <summary>
			/// Set by Select, double-click, or Enter in single mode. PickAccounts returns a result
			/// only when this is set.
			/// </summary>
			private bool confirmed;
			private bool isExpanded;
			/// <summary>
			/// Read from a session rule at the start of every load; when true, accounts nest under
			/// their user group nodes.
			/// </summary>
			private bool groupByUserGroups;
			/// <summary>
			/// Set only in dialog mode. Accounts then nest under user groups, show the mamMode
			/// icon, are never treated as linked, and are not merged by user.
			/// </summary>
			private bool mamMode;
			private bool groupByUser;
			private bool showLinkedAccounts;
			/// <summary>
			/// True while LoadTree applies the queued checks, so OnNodeCheckChanged does not
			/// recount after every single node.
			/// </summary>
			private bool checkingNodes;

			public static AdvancedAccountLookupForm Instance
			{
				get
				{
					if (instance == null)
						instance = new AdvancedAccountLookupForm();
					return instance;
				}
			}

			public string SearchText
			{
				get
				{
					return searchText;
				}
				// Sets selectAll for the exact text "All". Null or empty text leaves selectedIds
				// untouched; LoadTree clears it separately. Otherwise the text is split on commas
				// with empty entries dropped, so "a,,b" gives ["a","b"].
				set
				{
					searchText = value;
					selectAll = searchText == "All";
					if (string.IsNullOrEmpty(searchText))
						return;
					selectedIds = new List<string>();
					selectedIds.AddRange((IEnumerable<string>) searchText.Split(new char[1]
					{
						','
					}, StringSplitOptions.RemoveEmptyEntries));
				}
			}

			public bool IsExpanded
			{
				get
				{
					return isExpanded;
				}
				// Switches between single-pick and multi-select. The footer buttons and the Select
				// All box become visible, and the tree is shortened by 83 pixels instead of 42 to
				// leave room for the footer; at Height 350 that is 267 instead of 308. Check boxes
				// are toggled on every node with check updates suspended, and the tree is
				// refreshed once. The new mode is copied into currentLookup.MultiSelectMode.
				set
				{
					isExpanded = value;
					selectButton.Visible = instance.cancelButton.Visible = instance.selectAllCheckBox.Visible = value;
					DrawThemeFooter = value;
					accountTree.Height = value ? Height - 83 : Height - 42;
					accountTree.CheckBoxes = value;
					accountTree.SuspendCheckUpdate = true;
					foreach (ConnectionNode node in accountTree.AllNodes.ToArray())
						node.ShowCheckBox = isExpanded;
					accountTree.SuspendCheckUpdate = false;
					accountTree.RefreshNodes();
					if (currentLookup != null)
						currentLookup.MultiSelectMode = isExpanded;
					Refresh();
				}
			}

			/// <summary>
			/// Loads the node icons first, then registers LoadImages so they follow later theme
			/// changes.
			/// </summary>
			static AdvancedAccountLookupForm()
			{
				LoadImages();
				AppContext2.ThemeManager.Current2().AddSkinSetter(new AppContext2.ThemeChangedHandler(LoadImages));
			}

			/// <summary>
			/// Builds every control in code. The start size is 500x400, and the user can resize
			/// between 320x300 and 1024x768; the bottom-anchored footer controls follow the form as
			/// it resizes. Localize and ThemeChanged run last because they need the controls to
			/// exist.
			/// </summary>
			public AdvancedAccountLookupForm()
			{
				groupNodes = new Hashtable();
				nodesToCheck = new List<ConnectionNode>();
				showLinkedAccounts = true;
				StartPosition = FormStartPosition.Manual;
				ShowInTaskbar = false;
				TopMost = true;
				KeyPreview = true;
				FormBorderStyle = FormBorderStyle.Sizable;
				Size = new Size(500, 400);
				HasCaption = false;
				MinimumSize = new Size(320, 300);
				MaximumSize = new Size(1024, 768);
				selectButton = new AdvancedButton();
				// Footer positions are measured from the initial height of 400, and their anchors
				// keep them in place on later resizes.
				selectButton.Bounds = new Rectangle(290, Height - 33, 98, 23);
				selectButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
				selectButton.Click += new EventHandler(OnSelectClick);
				Controls.Add((Control) selectButton);
				cancelButton = new AdvancedButton();
				cancelButton.Bounds = new Rectangle(393, Height - 33, 98, 23);
				cancelButton.Click += new EventHandler(OnCancelClick);
				cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
				Controls.Add((Control) cancelButton);
				selectAllCheckBox = new AdvancedCheckBox();
				selectAllCheckBox.CheckedChanged += new EventHandler(OnSelectAllChanged);
				selectAllCheckBox.Bounds = new Rectangle(20, Height - 30, 98, 21);
				selectAllCheckBox.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
				Controls.Add((Control) selectAllCheckBox);
				selectAllCheckBox.SendToBack();
				multiSelectCheckBox = new AdvancedCheckBox();
				multiSelectCheckBox.CheckedChanged += new EventHandler(OnMultiSelectChanged);
				multiSelectCheckBox.LostFocus += new EventHandler(OnChildLostFocus);
				multiSelectCheckBox.Bounds = new Rectangle(215, 10, 98, 21);
				multiSelectCheckBox.Anchor = AnchorStyles.Top | AnchorStyles.Left;
				Controls.Add((Control) multiSelectCheckBox);
				filterTextBox = new AdvancedTextBox();
				filterTextBox.Bounds = new Rectangle(6, 8, 200, 21);
				filterTextBox.MinimumSize = new Size(200, 21);
				filterTextBox.TextChanged += new EventHandler(OnFilterTextChanged);
				filterTextBox.KeyDown += new KeyEventHandler(OnFilterKeyDown);
				filterTextBox.LostFocus += new EventHandler(OnChildLostFocus);
				filterTextBox.TabIndex = 1;
				Controls.Add((Control) filterTextBox);
				accountTree = new EditableTree();
				accountTree.AccessibleRole = AccessibleRole.Outline;
				accountTree.AllowDrop = false;
				accountTree.BackColor = SystemColors.Window;
				accountTree.Location = new Point(0, 75);
				accountTree.Name = "treeView";
				accountTree.Size = new Size(319, 182);
				accountTree.TabIndex = 28;
				accountTree.Text = "advTree1";
				// Losing focus in any of these child controls may hide the popup; see
				// OnChildLostFocus.
				accountTree.LostFocus += new EventHandler(OnChildLostFocus);
				accountTree.NodeDoubleClick += new NodeEventHandler(OnNodeDoubleClick);
				accountTree.NodeCheckChanged += new NodeEventHandler(OnNodeCheckChanged);
				// This Bounds assignment replaces the Location and Size set above.
				accountTree.Bounds = new Rectangle(8, 35, 483, 336);
				accountTree.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				Controls.Add((Control) accountTree);
				accountTree.BringToFront();
				filterTextBox.SendToBack();
				// OnCacheUpdated runs on every tick of the main form's GUI timer; OnClosed removes
				// this handler.
				NetTrader.MainForm.Instance.GuiTimerTick6Elapsed += new Localization.ActionCallback(OnCacheUpdated);
				Localize();
				ThemeChanged();
			}

			/// <summary>
			/// Toggling multi-select flips the expansion. The handler is suppressed while the
			/// PrepareFor methods set Checked from code.
			/// </summary>
			private void OnMultiSelectChanged(object sender, EventArgs e)
			{
				if (suppressEvents)
					return;
				IsExpanded = !IsExpanded;
			}

			private void OnCancelClick(object sender, EventArgs e)
			{
				HideForm((object) null);
			}

			/// <summary>
			/// In multi-select mode, writes the checked list to the lookup. With nothing checked,
			/// an AlwaysMultiSelect lookup is cleared (empty item, index -1); any other lookup is
			/// left unchanged. In single mode nothing is written here, and confirmed only lets
			/// PickAccounts return the tree selection.
			/// </summary>
			private void OnSelectClick(object sender, EventArgs e)
			{
				if (isExpanded && currentLookup != null)
				{
					string str = GetCheckedItems();
					if (!string.IsNullOrEmpty(str))
					{
						currentLookup.SelectedItems = str;
					}
					else
					{
						if (currentLookup.AlwaysMultiSelect)
						{
							currentLookup.SelectedItem = (object) string.Empty;
							currentLookup.SelectedIndex = -1;
						}
					}
				}
				confirmed = true;
				HideForm((object) null);
			}

			/// <summary>
			/// Returns the display text of the selected node's LookupItem. It returns null when no
			/// node is selected or the node holds other data.
			/// </summary>
			private string GetSelectedText()
			{
				Panels.LookupItem data = instance.accountTree?.SelectedNode?.Data as Panels.LookupItem;
				if (data != null)
					return data.DisplayText;
				return (string) null;
			}

			/// <summary>
			/// Walks every root with CollectCheckedNodes, and returns null when nothing is checked.
			/// When every counted node is checked and the lookup allows it, the result is "All"; in
			/// dialog mode currentLookup is null, so "All" is never returned there. Otherwise each
			/// collected node's Value is joined with commas. With groupByUser, a user node that has
			/// children contributes each child account instead. The trailing comma and spaces are
			/// trimmed, so checked values A and B give "A,B".
			/// </summary>
			private string GetCheckedItems()
			{
				int processedNodes = 0;
				List<ConnectionNode> checkeNodes = new List<ConnectionNode>();
				for (int index = 0; index < instance.accountTree.RootNodes.Count; ++index)
					instance.CollectCheckedNodes(instance.accountTree.RootNodes[index], checkeNodes, ref processedNodes);
				if (checkeNodes.Count <= 0)
					return (string) null;
				StringBuilder stringBuilder = new StringBuilder();
				if (checkeNodes.Count == processedNodes && currentLookup != null && currentLookup.AllowAll)
				{
					stringBuilder.Append("All");
				}
				else
				{
					for (int index1 = 0; index1 < checkeNodes.Count; ++index1)
					{
						if (groupByUser && checkeNodes[index1].Nodes.Count > 0)
						{
							for (int index2 = 0; index2 < checkeNodes[index1].Nodes.Count; ++index2)
								stringBuilder.Append(string.Concat(((Panels.LookupItem) checkeNodes[index1].Nodes[index2].Data).Value.ToString(), ","));
						}
						else
							stringBuilder.Append(string.Concat(((Panels.LookupItem) checkeNodes[index1].Data).Value.ToString(), ","));
					}
				}
				return stringBuilder.ToString().Trim(',', ' ');
			}

			/// <summary>
			/// Applies the Select All state to every node, with check updates suspended, and
			/// repaints once at the end.
			/// </summary>
			private void OnSelectAllChanged(object sender, EventArgs e)
			{
				if (suppressEvents)
					return;
				ConnectionNode[] array = accountTree.AllNodes.ToArray();
				accountTree.SuspendCheckUpdate = true;
				for (int index = 0; index < array.Length; ++index)
				{
					array[index].Checked = selectAllCheckBox.Checked;
				}
				accountTree.SuspendCheckUpdate = false;
				accountTree.RefreshNodes();
			}

			protected bool MatchesSearch(string text, SearchTools.Matching.OrSearch orSearch)
			{
				return orSearch.IsMatch(text);
			}

			/// <summary>
			/// Builds a node for an entry of the account group list. It is queued for checking when
			/// selectAll is set or its name appears in selectedIds.
			/// </summary>
			private ConnectionNode CreateGroupNode(Calendar.AccountGroup group)
			{
				ConnectionNode groupNode = new ConnectionNode(((object) group).ToString());
				groupNode.Data = new Panels.LookupItem((object) group, ((object) group).ToString());
				groupNode.Image = groupImage;
				groupNode.CheckedImage = groupCheckedImage;
				if (isExpanded)
					groupNode.ShowCheckBox = true;
				if (selectAll || selectedIds != null && selectedIds.Contains(group.GetName()))
					nodesToCheck.Add(groupNode);
				return groupNode;
			}

			/// <summary>
			/// Returns the user group node for an account, or null. Null is returned when the
			/// account fails the filter (user login when grouping by user, account text otherwise),
			/// when it has no data cache, or when its group id is unknown.
			/// </summary>
			private ConnectionNode GetGroupNode(Account account, EditableTree treeView, Hashtable types, SearchTools.Matching.OrSearch orSearch)
			{
				if (!MatchesSearch(groupByUser ? account.UserLogin : ((object) account).ToString(), orSearch))
					return (ConnectionNode) null;
				IOrderEntryView.ComboItem2 userGroup = ((DataCacheBusinessObject)account).DataCache?.GetGroups().Get((long) account.User.GroupId);
				if (userGroup == null)
					return (ConnectionNode) null;
				return this.GetGroupNode(userGroup, treeView, types);
			}

			private void SetAccountImages(Account account, ConnectionNode node)
			{
				node.Image = accountImage;
				node.CheckedImage = accountCheckedImage;
			}

			/// <summary>
			/// Creates each group node once per load, keyed as "id(vendor)" in types. A new node is
			/// attached under its parent group, which is resolved recursively through the vendor's
			/// data cache so ancestors are created first. When the parent id is 0, or the parent or
			/// its cache is not found, the node goes to the root. For example, group 7 with parent
			/// 3 on vendor X gets key "7(X)": node 3 is created if missing, then 7 is added to its
			/// children.
			/// </summary>
			private ConnectionNode GetGroupNode(IOrderEntryView.ComboItem2 userGroup, EditableTree treeView, Hashtable types)
			{
				if (userGroup != null)
				{
					string key = string.Concat(userGroup.GetId().ToString(), "(", ((com.TalnoNor.Trading.message.Message)userGroup).VendorName, ")");
					ConnectionNode groupNode;
					if (types.ContainsKey((object) key))
					{
						groupNode = (ConnectionNode) types[(object) key];
					}
					else
					{
						groupNode = new ConnectionNode(userGroup.GetName());
						groupNode.Image = groupImage;
						groupNode.CheckedImage = groupCheckedImage;
						groupNode.Data = new Panels.LookupItem((object) userGroup, true, userGroup.GetName());
						if (isExpanded)
							groupNode.ShowCheckBox = true;
						types.Add((object) key, (object) groupNode);
						List<ConnectionNode> list = treeView.RootNodes;
						if (userGroup.GetParentId() > 0L)
						{
							DataCache dataCache = AppContext2.AppContext.CurrentUser().Session.FindDataCache(((com.TalnoNor.Trading.message.Message)userGroup).VendorName);
							if (dataCache != null)
							{
								IOrderEntryView.ComboItem2 parentGroup = dataCache.GetGroups().Get(userGroup.GetParentId());
								if (parentGroup != null)
									list = this.GetGroupNode(parentGroup, treeView, types).Nodes;
							}
						}
						list.Add(groupNode);
					}
					return groupNode;
				}
				return (ConnectionNode) null;
			}

			/// <summary>
			/// Searches only the direct children of node (or the roots when node is null) for a
			/// matching UserId. It returns null for an empty id.
			/// </summary>
			public ConnectionNode FindNodeByUserId(ConnectionNode node, string userID)
			{
				List<ConnectionNode> list = node != null ? node.Nodes : accountTree.RootNodes;
				if (string.IsNullOrEmpty(userID))
					return (ConnectionNode) null;
				for (int index = 0; index < list.Count; ++index)
				{
					Panels.LookupItem data = list[index].Data as Panels.LookupItem;
					if (data != null && data.UserId == userID)
						return list[index];
				}
				return (ConnectionNode) null;
			}

			/// <summary>
			/// Places one account in the tree. When grouping by user groups or in mamMode, the
			/// parent is the account's group node. Unless skipSearchNode is set, an existing node
			/// for this account among the group's children and grandchildren is reused instead of
			/// adding a new one. A new node is created only if the account passes the filter.
			/// Accounts that share a user id are merged under one user node.
			/// </summary>
			public void AddAccountNode(Account account, EditableTree treeView, Hashtable types, SearchTools.Matching.OrSearch orSearch, Dictionary<string, ConnectionNode> optimizationStructure, bool skipSearchNode = false)
			{
				ConnectionNode parent = (ConnectionNode) null;
				if (groupByUserGroups || mamMode)
					parent = GetGroupNode(account, treeView, types, orSearch);
				ConnectionNode targetNode = (ConnectionNode) null;
				// LoadTree passes skipSearchNode true because it has just cleared the tree, so no
				// existing node can be found.
				if (!skipSearchNode && parent != null)
				{
					foreach (ConnectionNode childNode in parent.Nodes)
					{
						if (targetNode != null)
							break;
						// Accounts are matched by reference, not by text.
						if (((Panels.LookupItem)childNode.Data).Value == (object)account && !childNode.IsFolder)
						{
							targetNode = childNode;
							break;
						}
						if (childNode.Nodes.Count > 0)
						{
							foreach (ConnectionNode childNode2 in childNode.Nodes)
							{
								if (((Panels.LookupItem)childNode2.Data).Value == (object)account)
								{
									targetNode = childNode2;
									break;
								}
							}
						}
					}
				}
				if (targetNode == null)
				{
					if (!MatchesSearch(groupByUser ? account.UserLogin : ((object) account).ToString(), orSearch))
						return;
					targetNode = new ConnectionNode(((object) account).ToString());
					targetNode.Data = new Panels.LookupItem((object) account, ((object) account).ToString());
					((Panels.LookupItem)targetNode.Data).UserId = account.UserID;
					if (isExpanded)
						targetNode.ShowCheckBox = true;
					// Accounts of the session's default user are drawn bold with the found-node
					// brush.
					if ((object)((Account)((Panels.LookupItem)targetNode.Data).Value).User == (object)AppContext2.AppContext.CurrentUser().Session.DCache.DefaultUser)
					{
						targetNode.Font = AppContext2.ThemeManager.Current2().ThemePalette.Font_12px_bold;
						targetNode.ForeBrush = AppContext2.ThemeManager.Current2().ThemePalette.AccountLookupFoundNodeBrush;
					}
					// optimizationStructure maps a user id to the node that currently stands for
					// that user, which avoids a scan. Without it, FindNodeByUserId scans only the
					// parent's direct children.
					ConnectionNode oldUserNode = (ConnectionNode) null;
					if (optimizationStructure != null && account.UserID != null)
						optimizationStructure.TryGetValue(account.UserID, out oldUserNode);
					else
						oldUserNode = this.FindNodeByUserId(parent, account.UserID);
					if (mamMode)
					{
						targetNode.Image = mamImage;
						targetNode.CheckedImage = mamCheckedImage;
					}
					else if (oldUserNode != null)
					{
						// When a second account for a user arrives, the user's existing leaf
						// becomes a user folder. A copy of the leaf is added as its first child,
						// and the folder is retitled with the user login and flagged
						// HasMultipleAccounts. A pending check moves from the folder to the copy,
						// so the account ends up checked. For example, accounts A1 and A2 of user
						// U first give a leaf "A1", then a folder "U" with children "A1" and "A2".
						if (oldUserNode.Nodes.Count == 0)
						{
							ConnectionNode node = new ConnectionNode(oldUserNode.Text);
							node.Data = (object) new Panels.LookupItem(((Panels.LookupItem) oldUserNode.Data).Value, ((Panels.LookupItem) oldUserNode.Data).DisplayText);
							((Panels.LookupItem) node.Data).UserId = account.UserID;
							if (optimizationStructure != null)
								optimizationStructure[account.UserID] = oldUserNode;
							node.Image = accountImage;
							node.CheckedImage = accountCheckedImage;
							// With groupByUser, the child accounts are not countable, so
							// CollectCheckedNodes counts only the user folder.
							if (groupByUser)
								node.Countable = false;
							SetAccountImages(account, node);
							if ((object)((Account)((Panels.LookupItem)node.Data).Value).User == (object)AppContext2.AppContext.CurrentUser().Session.DCache.DefaultUser)
							{
								node.Font = AppContext2.ThemeManager.Current2().ThemePalette.Font_12px_bold;
								node.ForeBrush = AppContext2.ThemeManager.Current2().ThemePalette.TreeSelection_FillBrush;
							}
							if (isExpanded)
								node.ShowCheckBox = true;
							oldUserNode.Nodes.Add(node);
							oldUserNode.Text = account.UserLogin;
							((Panels.LookupItem)oldUserNode.Data).HasMultipleAccounts = true;
							parent = oldUserNode;
							parent.Image = userImage;
							parent.CheckedImage = userCheckedImage;
							if (nodesToCheck.Contains(oldUserNode))
							{
								nodesToCheck.Remove(oldUserNode);
								nodesToCheck.Add(node);
							}
						}
						else
							parent = oldUserNode;
						if (groupByUser)
							targetNode.Countable = false;
						SetAccountImages(account, targetNode);
					}
					else
						SetAccountImages(account, targetNode);
					if (parent == null)
						treeView.RootNodes.Add(targetNode);
					else
						parent.Nodes.Add(targetNode);
					// Records the new node as the user's node only when it sits under a parent
					// whose LookupItem carries no user id, such as a group node.
					if (optimizationStructure != null && parent != null && account.UserID != null && ((Panels.LookupItem) parent.Data).UserId == null)
						optimizationStructure[account.UserID] = targetNode;
					// Preselection is matched on the node text, which is the account's display
					// string at this point.
					if (selectAll || selectedIds != null && selectedIds.Contains(targetNode.Text))
						nodesToCheck.Add(targetNode);
				}
				// The text is refreshed on every call: the user login when grouping by user,
				// otherwise the account string. A locked account gets the locker's name appended,
				// as "A1 [x]".
				targetNode.Text = groupByUser ? account.UserLogin : ((object) account).ToString();
				// The locked icon always overrides; the user icon is used only when no icon was
				// set earlier.
				if (!string.IsNullOrEmpty(account.LockedBy))
				{
					targetNode.Image = userLockedImage;
					targetNode.CheckedImage = userLockedCheckedImage;
				}
				else if (targetNode.Image == null)
				{
					targetNode.Image = userImage;
					targetNode.CheckedImage = userCheckedImage;
				}
				if (string.IsNullOrEmpty(account.LockedBy))
					return;
				targetNode.Text = string.Concat(targetNode.Text, " [", account.LockedBy, "]");
			}

			/// <summary>
			/// Works only in single mode. It hides the form, writes the node's value to the lookup,
			/// selects the text and ends editing, then drops currentLookup so later events cannot
			/// write to it. In dialog mode only confirmed matters.
			/// </summary>
			private void OnNodeDoubleClick(object sender, NodeEventArgs e)
			{
				if (accountTree.SelectedNode == null || isExpanded)
					return;
				confirmed = true;
				HideForm((object) null);
				if (currentLookup != null && accountTree.SelectedNode.Data is Panels.LookupItem)
				{
					currentLookup.SelectedItem = ((Panels.LookupItem) accountTree.SelectedNode.Data).Value;
					currentLookup.SelectAll();
					currentLookup.CallEditingFinish(true);
				}
				ClearCurrentLookup();
			}

			/// <summary>
			/// Recounts only in multi-select mode, and not while LoadTree is applying checks in
			/// bulk.
			/// </summary>
			private void OnNodeCheckChanged(object sender, NodeEventArgs e)
			{
				if (!isExpanded || checkingNodes)
					return;
				UpdateSelectionState();
			}

			/// <summary>
			/// Walks the tree depth first and always recurses into children. With groupByUser, each
			/// countable node with a user id is counted once; if checked, it is collected unless a
			/// node with the same user id is already collected. Without it, only leaves are counted
			/// and collected, never folders. For example, a group with leaves A (checked) and B
			/// gives processedNodes 2 and the list [A].
			/// </summary>
			protected void CollectCheckedNodes(ConnectionNode node, List<ConnectionNode> checkeNodes, ref int processedNodes)
			{
				if (groupByUser && node.Countable && ((Panels.LookupItem) node.Data).UserId != null)
				{
					processedNodes = 1 + processedNodes;
					if (node.Checked)
					{
						bool flag = false;
						foreach (ConnectionNode checkedNode in checkeNodes)
						{
							if (((Panels.LookupItem) node.Data).UserId == ((Panels.LookupItem) checkedNode.Data).UserId)
								flag = true;
						}
						if (!flag)
							checkeNodes.Add(node);
					}
				}
				else if (!groupByUser && node.Nodes.Count == 0)
				{
					if (node.Checked)
						checkeNodes.Add(node);
					processedNodes = 1 + processedNodes;
				}
				for (int index = 0; index < node.Nodes.Count; ++index)
					CollectCheckedNodes(node.Nodes[index], checkeNodes, ref processedNodes);
			}

			/// <summary>
			/// Runs on the thread pool with an object[] of {items, selected objects}, in that
			/// order. Errors are reported, while items and IsLoading are still reset afterwards.
			/// </summary>
			private void LoadTree(object obj)
			{
				List<object> objectList = (List<object>) ((object[]) obj)[0];
				ArrayList arrayList = (ArrayList) ((object[]) obj)[1];
				lock (groupNodes)
				{
				AppContext2.AppContext.CurrentUser().EnsureInitialized();
				// A session rule decides whether accounts nest under user groups for this load.
				groupByUserGroups = AppContext2.AppContext.CurrentUser().Session.HasRule("TERMINAL_HTML");
				try
				{
					accountTree.IsLoading = true;
					accountTree.RootNodes.ClearNodes();
					accountTree.ResetState();
					groupNodes.Clear();
					SearchTools.Matching.OrSearch search = new SearchTools.Matching.OrSearch(filterText);
					// Selected objects become preselection text; for example ["A","B"] becomes
					// "A,B" and sets selectedIds. A reload with null here starts with nothing
					// preselected, because the end of each load clears that state.
					if (arrayList != null)
					{
						StringBuilder stringBuilder = new StringBuilder();
						for (int index = 0; index < arrayList.Count; ++index)
							stringBuilder.Append(string.Concat(arrayList[index].ToString(), ","));
						SearchText = stringBuilder.ToString().TrimEnd(new char[1]
						{
							','
						});
					}
					List<Account> accountList = new List<Account>();
					List<Calendar.AccountGroup> userGroupList = new List<Calendar.AccountGroup>();
					for (int index = 0; index < objectList.Count; ++index)
					{
						if (objectList[index] is Account)
							accountList.Add((Account) objectList[index]);
						else if (objectList[index] is Calendar.AccountGroup)
							userGroupList.Add((Calendar.AccountGroup) objectList[index]);
					}
					// The account groups folder is added only when at least one group passes the
					// filter.
					ConnectionNode parent = (ConnectionNode) null;
					if (userGroupList.Count > 0)
					{
						parent = new ConnectionNode(Localization.Localizer.GetString("Account groups"));
						parent.Image = groupImage;
						parent.CheckedImage = groupCheckedImage;
						parent.Data = (object) new Panels.LookupItem(true);
						if (isExpanded)
							parent.ShowCheckBox = true;
						Calendar.AccountGroup group = (Calendar.AccountGroup) null;
						for (int index = 0; index < userGroupList.Count; ++index)
						{
							group = userGroupList[index];
							if (MatchesSearch(group.GetName(), search))
							{
								parent.Nodes.Add(CreateGroupNode(group));
								accountTree.ExpandNode(parent, true, false, true);
							}
						}
						if (parent.Nodes.Count > 0)
							accountTree.RootNodes.Add(parent);
					}
					Dictionary<string, ConnectionNode> optimizationStructure = new Dictionary<string, ConnectionNode>();
					List<Account> account1 = new List<Account>();
					foreach (Account account2 in accountList)
					{
						// An account counts as linked when bit value 4 of AccountVisibilityFlag is
						// set. The default user's accounts and all accounts in mamMode are never
						// treated as linked. Linked accounts are dropped when showLinkedAccounts
						// is false.
						bool isLinked = (object)account2.User == (object)AppContext2.AppContext.CurrentUser().Session.DCache.DefaultUser || mamMode ? false : ((int)account2.AccountVisibilityFlag & 4) == 4;
						if (!isLinked)
							AddAccountNode(account2, accountTree, groupNodes, search, optimizationStructure, true);
						else if (showLinkedAccounts)
							account1.Add(account2);
					}
					// Linked accounts become flat leaves that are not merged by user and are
					// preselected by display text. The folder is added only if at least one of
					// them passes the filter.
					if (account1.Count > 0)
					{
						var node = new ConnectionNode(Localization.Localizer.GetString("AdvancedAccountLookup.Linked accounts"));
						node.Image = linkedImage;
						node.CheckedImage = linkedCheckedImage;
						node.ShowCheckBox = IsExpanded;
						bool flag = false;
						foreach (Account index in account1)
						{
							if (MatchesSearch(((object)index).ToString(), search))
							{
								flag = true;
								ConnectionNode accountNode = new ConnectionNode(((object) index).ToString());
								accountNode.Data = (object) new Panels.LookupItem((object) index, ((object) index).ToString());
								accountNode.ShowCheckBox = isExpanded;
								((Panels.LookupItem) accountNode.Data).UserId = index.UserID;
								accountNode.Image = accountImage;
								accountNode.CheckedImage = accountCheckedImage;
								node.Nodes.Add(accountNode);
								if (selectAll || selectedIds != null && selectedIds.Contains(accountNode.Text))
									nodesToCheck.Add(accountNode);
							}
						}
						if (flag)
							accountTree.RootNodes.Add(node);
					}
					else if (accountTree.RootNodes.Count == 1 && accountTree.RootNodes[0].IsFolder)
					{
						foreach (ConnectionNode childNode in accountTree.RootNodes[0].Nodes)
							accountTree.RootNodes.Add(childNode);
						accountTree.RootNodes.RemoveAt(0);
					}
					// The tree is rebuilt once, after every node has been added and before
					// expansion and checks are applied.
					accountTree.RebuildNodes();
					if (parent != null)
					{
						for (int index = 0; index < parent.Nodes.Count; ++index)
							accountTree.ExpandNode(parent.Nodes[index], true, true, true);
					}
					// Checks are applied with checkingNodes set, and the first checked node is
					// selected and scrolled into view. Preselection state is then cleared, so a
					// later filter reload starts with nothing checked.
					if (nodesToCheck != null)
					{
						checkingNodes = true;
						accountTree.SetNodesCheckState(nodesToCheck, CheckState.Checked);
						checkingNodes = false;
						accountTree.SelectedNodes.Clear();
						if (nodesToCheck.Count > 0)
							accountTree.SelectedNode = nodesToCheck[0];
						if (nodesToCheck.Count > 0)
							accountTree.EnsureVisible(nodesToCheck[0]);
						SearchText = (string) null;
						selectedIds = (List<string>) null;
						nodesToCheck.Clear();
					}
				}
				catch (Exception ex)
				{
					Utils.ReportError(ex);
				}
				// Stored even after an error, so filter reloads use the same source list.
				items = objectList;
				accountTree.IsLoading = false;
				}
			}

			/// <summary>
			/// Queues LoadTree, so the caller can show the form while the tree fills in the
			/// background.
			/// </summary>
			private void BeginLoadTree(List<object> data, ArrayList selectedObjects)
			{
				Utils.QueueOnThreadPool(new Localization.ThreadPoolWorkItem(new System.Threading.WaitCallback(LoadTree), (object) new object[2]
				{
					(object) data,
					(object) selectedObjects
				}));
			}

			/// <summary>
			/// The modal path. It returns null when the form is already visible, when the user
			/// cancels, or on any exception. The form is centred on the parent's screen; with a
			/// null parent its location is left as it was. After ShowDialog returns, the checked
			/// list is read in expanded mode and the selected display text otherwise; the dialog
			/// starts expanded, but the multi-select box can collapse it.
			/// </summary>
			public static string PickAccounts(List<object> allAccounts, Form parentForm, bool allowMultiSelect, bool mamMode = false)
			{
				if (Instance.Visible)
					return (string) null;
				instance.suppressEvents = true;
				try
				{
					PrepareForDialog(allowMultiSelect, mamMode);
					instance.BeginLoadTree(allAccounts, (ArrayList) null);
					if (parentForm != null)
					{
						Rectangle bounds = Screen.PrimaryScreen.Bounds;
						if (parentForm != null)
							bounds = Screen.FromControl((Control) parentForm).Bounds;
						instance.Location = new Point(bounds.X + bounds.Width / 2 - instance.Width / 2, bounds.Y + bounds.Height / 2 - instance.Height / 2);
					}
					instance.suppressEvents = false;
					instance.filterTextBox.Focus();
					// Unlike the popup path, the dialog is not topmost and appears in the taskbar.
					instance.TopMost = false;
					instance.ShowInTaskbar = true;
					instance.ShowDialog((IWin32Window) parentForm);
					if (instance.confirmed)
						return instance.IsExpanded ? instance.GetCheckedItems() : instance.GetSelectedText();
				}
				catch
				{
				}
				finally
				{
					instance.suppressEvents = false;
				}
				return (string) null;
			}

			/// <summary>
			/// The popup path for a lookup. The call is ignored when the form is already visible or
			/// the parameter is not a lookup, and only Account and AccountGroup items are copied.
			/// The location is the given point when non-empty. Otherwise it is the lookup's screen
			/// position moved 5 pixels up and left, then corrected by CorrectPopupLocation. With
			/// neither, the location is left unchanged. Exceptions are swallowed.
			/// </summary>
			public override void ShowForm(Point Location, object parameter = null)
			{
				AdvancedAccountLookup lookup = parameter as AdvancedAccountLookup;
				if (Instance.Visible || lookup == null)
					return;
				instance.suppressEvents = true;

				try
				{
					PrepareForLookup(lookup);
					List<object> objectList = new List<object>();
					for (int index1 = 0; index1 < ((ArrayList) lookup.Items).Count; ++index1)
					{
						var index2 = ((ArrayList)lookup.Items)[index1];
						if (index2 is Account || index2 is Calendar.AccountGroup)
							objectList.Add(index2);
					}
					var point = Point.Empty;
					instance.BeginLoadTree(objectList, lookup.SelectedItemList);
					if (Location != Point.Empty)
					{
						point = Location;
						instance.Location = Location;
					}
					else if (lookup.Parent != null)
					{
						point = lookup.Parent.PointToScreen(lookup.Location);
						point.X -= 5;
						point.Y -= 5;
						Rectangle boundsLocation = new Rectangle(point.X, point.Y, instance.Width, instance.Height);
						point = AdvancedComboBox.CorrectPopupLocation(lookup, boundsLocation, false);
						instance.Location = point;
					}
					instance.suppressEvents = false;
					// The lookup's form becomes the owner; HideForm clears it.
					instance.Owner = lookup.FindForm();
					instance.TopMost = true;
					instance.ShowInTaskbar = false;
					instance.Show();
					base.ShowForm(point);
					instance.filterTextBox.Focus();
					return;
				}
				catch
				{
					return;
				}
				finally
				{
					instance.suppressEvents = false;
				}
			}

			/// <summary>
			/// The filter box gets a single space, which OnVisibleChanged replaces with empty text
			/// once the form shows. Both changes run with events suppressed, so neither marks the
			/// filter changed. Select All starts checked when the lookup text is "All". The size is
			/// set before IsExpanded because that setter sizes the tree from the form's Height.
			/// </summary>
			private static void PrepareForLookup(AdvancedAccountLookup lookup)
			{
				currentLookup = lookup;
				instance.filterTextBox.Text = " ";
				instance.selectAllCheckBox.Checked = lookup.SelectedItemText == "All";
				instance.selectButton.Enabled = false;
				instance.filterText = (string) null;
				instance.confirmed = false;
				instance.multiSelectCheckBox.Visible = lookup.AllowMultiSelect && !lookup.AlwaysMultiSelect;
				instance.Size = new Size(320, 350);
				instance.IsExpanded = lookup.AlwaysMultiSelect || lookup.MultiSelectMode;
				instance.multiSelectCheckBox.Checked = lookup.MultiSelectMode;
				instance.mamMode = false;
				instance.groupByUser = lookup.GroupByUser;
				instance.showLinkedAccounts = lookup.ShowLinkedAccounts;
			}

			/// <summary>
			/// The dialog always starts expanded at 400x500, with no grouping by user and with
			/// linked accounts shown. The multi-select box is visible only when allowMultiSelect is
			/// true. The size is set before IsExpanded for the same reason as in PrepareForLookup.
			/// </summary>
			private static void PrepareForDialog(bool allowMultiSelect, bool mamMode)
			{
				currentLookup = (AdvancedAccountLookup) null;
				instance.filterTextBox.Text = "";
				instance.selectAllCheckBox.Checked = false;
				instance.selectButton.Enabled = false;
				instance.filterText = (string) null;
				instance.confirmed = false;
				instance.multiSelectCheckBox.Visible = allowMultiSelect;
				instance.Size = new Size(400, 500);
				instance.IsExpanded = true;
				instance.multiSelectCheckBox.Checked = true;
				instance.mamMode = mamMode;
				instance.groupByUser = false;
				instance.showLinkedAccounts = true;
			}

			/// <summary>
			/// The filter is stored lower-cased; the reload waits for the next timer tick.
			/// </summary>
			private void OnFilterTextChanged(object sender, EventArgs e)
			{
				if (suppressEvents)
					return;
				filterChanged = true;
				filterText = ((Control) sender).Text.ToLower();
			}

			/// <summary>
			/// Does nothing while the form is hidden. On each tick it reloads with the last items,
			/// without preselection, if the filter changed. In multi-select mode it also refreshes
			/// the selection state.
			/// </summary>
			public void OnCacheUpdated()
			{
				if (!Visible)
					return;
				if (filterChanged)
				{
					filterChanged = false;
					BeginLoadTree(items, (ArrayList) null);
				}
				if (isExpanded)
					UpdateSelectionState();
			}

			/// <summary>
			/// Counts nodes the same way as GetCheckedItems. Select is enabled when anything is
			/// checked or the lookup is AlwaysMultiSelect, and its caption shows the count, for
			/// example "Select [3]". Select All mirrors whether every counted node is checked; an
			/// empty tree gives 0 == 0 and checks it. The box is set with events suppressed so
			/// OnSelectAllChanged does not overwrite the node checks.
			/// </summary>
			private void UpdateSelectionState()
			{
				int num = 0;
				List<ConnectionNode> checkeNodes = new List<ConnectionNode>();
				for (int index = 0; index < instance.accountTree.RootNodes.Count; ++index)
				{
					instance.CollectCheckedNodes(instance.accountTree.RootNodes[index], checkeNodes, ref num);
				}
				selectButton.Enabled = currentLookup != null && currentLookup.AlwaysMultiSelect || checkeNodes.Count > 0;
				string text = Localization.Localizer.GetString("AdvancedAccountLookup.Select");
				selectButton.Text = checkeNodes.Count > 0 ? text + " [" + checkeNodes.Count.ToString() + "]" : text;
				bool flag = checkeNodes.Count == num;
				if (selectAllCheckBox.Checked == flag)
					return;
				suppressEvents = true;
				selectAllCheckBox.Checked = flag;
				suppressEvents = false;
			}

			/// <summary>
			/// KeyPreview lets the form see keys before its children. Escape hides the form without
			/// confirming. Enter on a LookupItem node confirms only in single mode, but in both
			/// modes it writes that node's value to the lookup. Unlike a double-click, it does not
			/// end editing on the lookup.
			/// </summary>
			protected override void OnKeyDown(KeyEventArgs e)
			{
				base.OnKeyDown(e);
				if (e.KeyCode == Keys.Escape)
				{
					HideForm((object) null);
				}
				else
				{
					if (e.KeyCode != Keys.Return || accountTree.SelectedNode == null || !(accountTree.SelectedNode.Data is Panels.LookupItem))
						return;
					if (!isExpanded)
						confirmed = true;
					HideForm((object) null);
					if (currentLookup != null && accountTree.SelectedNode != null && accountTree.SelectedNode.Data is Panels.LookupItem)
					{
						currentLookup.SelectedItem = ((Panels.LookupItem) accountTree.SelectedNode.Data).Value;
						currentLookup.SelectAll();
					}
					ClearCurrentLookup();
				}
			}

			public override void ThemeChanged()
			{
				accountTree.ThemeChanged();
				accountTree.BackColor = AppContext2.ThemeManager.Current2().ThemePalette.Window_BackgroundColor;
				this.BackColor = AppContext2.ThemeManager.Current2().ThemePalette.Window_BackgroundColor;
				this.multiSelectCheckBox.BackColor = AppContext2.ThemeManager.Current2().ThemePalette.Window_BackgroundColor;
				this.selectAllCheckBox.BackColor = AppContext2.ThemeManager.Current2().ThemePalette.Window_ConfirmAreaBackgroundColor;
			}

			private static void LoadImages()
			{
				userImage = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_user.png", false);
				userLockedImage = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_user_locked.png", false);
				groupImage = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_user_group.png", false);
				accountImage = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_user_account.png", false);
				userCheckedImage = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_user_checked.png", false);
				userLockedCheckedImage = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_user_locked_checked.png", false);
				groupCheckedImage = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_user_group_checked.png", false);
				accountCheckedImage = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_user_account_checked.png", false);
				closedEndImage = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_user_ClosedEnd.png", false);
				closedEndCheckedImage = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_user_ClosedEnd_Checked.png", false);
				openedEndImage = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_user_OpenedEnd.png", false);
				openedEndCheckedImage = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_user_OpenedEnd_checked.png", false);
				mamImage = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_user_MAM.png", false);
				mamCheckedImage = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_user_MAM_checked.png", false);
				linkedImage = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_user_Linked.png", false);
				linkedCheckedImage = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_user_Linked_checked.png", false);
			}

			/// <summary>
			/// The Select caption here uses a different resource from UpdateSelectionState, which
			/// replaces it, together with the count, once it runs in multi-select mode.
			/// </summary>
			public override void Localize()
			{
				selectButton.Text = Localization.Localizer.GetString("AdvancedAccountLookup.Add");
				cancelButton.Text = Localization.Localizer.GetString("AdvancedAccountLookup.Cancel");
				selectAllCheckBox.Text = Localization.Localizer.GetString("AdvancedAccountLookup.Select All");
				multiSelectCheckBox.Text = Localization.Localizer.GetString("AdvancedAccountLookup.Multy select");
				filterTextBox.WatermarkText = Localization.Localizer.GetString("AdvancedAccountLookup.filterTextBox.WatermarkText");
			}

			protected override void OnShown(EventArgs e)
			{
				base.OnShown(e);
				filterTextBox.Focus();
				selectAllCheckBox.SendToBack();
			}

			/// <summary>
			/// Each time the form is shown, the placeholder space left by PrepareForLookup is
			/// cleared without raising the filter logic, and the tree scroll is reset.
			/// </summary>
			protected override void OnVisibleChanged(EventArgs e)
			{
				base.OnVisibleChanged(e);
				if (Visible)
				{
					filterTextBox.Focus();
					if (filterTextBox.Text == " ")
					{
						suppressEvents = true;
						filterTextBox.Text = string.Empty;
						suppressEvents = false;
					}
					accountTree.ResetScroll();
				}
			}

			/// <summary>
			/// Closing is cancelled and the form is hidden instead, so a user close keeps the
			/// single instance for reuse.
			/// </summary>
			protected override void OnClosing(CancelEventArgs e)
			{
				e.Cancel = true;
				HideForm((object) null);
				base.OnClosing(e);
			}

			/// <summary>
			/// The popup hides once focus leaves all of its own controls; a modal dialog never
			/// hides this way.
			/// </summary>
			private void OnChildLostFocus(object sender, EventArgs e)
			{
				if (Modal || this.filterTextBox.ContainsFocus || this.accountTree.Focused || (this.multiSelectCheckBox.Focused || this.selectAllCheckBox.Focused) || (this.selectButton.Focused || this.cancelButton.Focused))
					return;
				HideForm((object) null);
			}

			/// <summary>
			/// The Down arrow moves focus from the filter box into the tree.
			/// </summary>
			private void OnFilterKeyDown(object sender, KeyEventArgs e)
			{
				if (e.KeyCode != Keys.Down)
					return;
				accountTree.Focus();
			}

			/// <summary>
			/// The owner is cleared before hiding, so the hidden form stays tied to no lookup's
			/// form.
			/// </summary>
			public override void HideForm(object parameter = null)
			{
				Owner = (Form) null;
				base.HideForm((object) null);
			}

			/// <summary>
			/// Unsubscribes from the timer and clears instance, so the next access to Instance
			/// builds a new form.
			/// </summary>
			protected override void OnClosed(EventArgs e)
			{
				NetTrader.MainForm.Instance.GuiTimerTick6Elapsed -= new Localization.ActionCallback(OnCacheUpdated);
				base.OnClosed(e);
				instance = (AdvancedAccountLookupForm) null;
				HideForm((object) null);
			}

			private static void ClearCurrentLookup()
			{
				currentLookup = (AdvancedAccountLookup) null;
			}
		}
	}
}
