/*
 * Provides a modal dialog for choosing which commands a toolbar shows: a grouped tree of available
 * commands on the left and a flat, ordered list of chosen commands on the right. EditToolbar
 * copies the caller's lists into the form, sorts the copy of all commands with the group order
 * comparer, calls FillTrees to build both trees, shows the dialog, and on OK rewrites the caller's
 * list from the right tree. The add and remove buttons, the Delete key and node drops move nodes
 * between the two trees while updating the form's copies. FillTrees reads groups, all, current,
 * builderMode and additionalNames, so they must all be set before it runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Actions;

using ToolbarControls;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using Forms2;
using ListOrderComparer = AccountLookup.ActionGroupOrderComparer;
// A node dropped on one of the action trees (their NodeDrop / NodeDragOver).
using NodeDropEventArgs = App.ConnectionSetup.ActionNodeDropEventArgs;


namespace App.ConnectionSetup
{
	/// <summary>
	/// Окно сконфигурируемости панели инструментов
	/// </summary>
	public class CustomizeToolbarForm : AdvancedForm
	{
		/// <summary>
		/// Группу действий с которыми работает диалог
		/// </summary>
		List<string> groups;

		/// <summary>
		/// Доступные действия по группам
		/// </summary>
		Dictionary<string, List<AccountLookup.RibbonCommand>> AvailableActions;

		/// <summary>
		/// Дополнительные наименования действий
		/// </summary>
		Dictionary<string, string> additionalNames;

		/// <summary>
		/// Диалог для действий билдера
		/// </summary>
		bool builderMode = false;

		/// <summary>
		/// Все признаки
		/// </summary>
		List<AccountLookup.RibbonCommand> all;

		/// <summary>
		/// Текущие признаки
		/// </summary>
		List<AccountLookup.RibbonCommand> current;

		#region Компоненты

		private IContainer components;
		private AdvancedButton addButton;
		private AdvancedButton removeButton;
		/// <summary>
		/// Holds one top-level node per group, tagged with the group id string and holding command
		/// children, followed by a single separator node.
		/// </summary>
		private ActionTreeView treeViewAvailable;
		private AdvancedControls.AdvancedPanel panelAvailable;
		private AdvancedControls.AdvancedPanel panelCurrent;
		/// <summary>
		/// A flat list whose top-level node order becomes the toolbar order when the dialog is
		/// confirmed.
		/// </summary>
		private ActionTreeView treeViewCurrent;
		private AdvancedControls.AdvancedPanel bottomPanel;
		private AdvancedButton OKButton;
		private AdvancedButton CancelButton2;
		private AdvancedLabel labAvailable;
		private AdvancedLabel labCurrent;
		#endregion


		/// <summary>
		/// InitializeComponent must run before the lines below, which configure the controls it
		/// creates. Only the current tree lets whole groups be dragged. The trees are moved into
		/// their panels and docked, replacing the designer's location and size. UpdateTexts runs
		/// last so translated texts replace the designer defaults.
		/// </summary>
		public CustomizeToolbarForm() : base(false) {
			AvailableActions = new Dictionary<string, List<AccountLookup.RibbonCommand>>();
			InitializeComponent();

			FormBorderStyle = FormBorderStyle.FixedSingle;

			addButton.Style = removeButton.Style = AdvancedButtonStyle.Standard;

			treeViewCurrent.AllowDrop = true;
			treeViewCurrent.AllowNodeReorder = true;
			treeViewCurrent.DragGroups = true;
			treeViewCurrent.BuiltinDropDownHeight = 26;

			treeViewAvailable.AllowDrop = true;
			treeViewAvailable.AllowNodeReorder = true;
			treeViewAvailable.DragGroups = false;
			treeViewAvailable.BuiltinDropDownHeight = 26;
			treeViewAvailable.BuiltinDropDownAllowInput = true;

			panelAvailable.Controls.Add(treeViewAvailable);
			treeViewAvailable.Dock = DockStyle.Fill;
			treeViewAvailable.ThemeChanged();

			panelCurrent.Controls.Add(treeViewCurrent);
			treeViewCurrent.Dock = DockStyle.Fill;
			treeViewCurrent.ThemeChanged();

			treeViewCurrent.KeyDown  += treeViewCurrent_KeyDown;

			bottomPanel.BackColor = Color.Empty;

			UpdateTexts();
		}

		public void UpdateTexts()
		{
			// The OK button text is not translated here, so it keeps the designer's "OK".
			Text = global::Charting.Localization2.Translate("screen.customizeToolbarScreen.title");

			labAvailable.Text = global::Charting.Localization2.Translate("screen.customizeToolbarScreen.labAvailable.Text");
			labCurrent.Text = global::Charting.Localization2.Translate("screen.customizeToolbarScreen.labCurrent.Text");

			addButton.Text =  global::Charting.Localization2.Translate("screen.customizeToolbarScreen.addButton.Text");
			removeButton.Text =  global::Charting.Localization2.Translate("screen.customizeToolbarScreen.removeButton.Text");

			CancelButton2.Text =global::Charting.Localization2.Translate("screen.customizeToolbarScreen.CancelButton2.Text");
		}

		private void treeViewCurrent_KeyDown(object sender, KeyEventArgs e)
		{
			// 46 is the value of Keys.Delete, so Delete in the current tree acts like the remove
			// button; the null sender and arguments are never read by removeButton_Click.
			if (e.KeyValue == 46)
			{
				removeButton_Click(null, null);
			}
		}


		/// <summary>
		/// The caller's currentActions is changed in place and only on OK; after Cancel it is left
		/// as it was. allAvailable is never changed, because the form works on new lists that still
		/// share the same command objects. AdditionalName may be null, in which case no suffixes
		/// are added to titles.
		/// </summary>
		public static void EditToolbar(List<AccountLookup.RibbonCommand> allAvailable, List<AccountLookup.RibbonCommand> currentActions, List<string> AdvancedStripActionGroups, bool builderActions, Dictionary<string, string> AdditionalName = null)
		{
			using (CustomizeToolbarForm screen = new CustomizeToolbarForm())
			{
				screen.builderMode = builderActions;
				screen.groups = AdvancedStripActionGroups;
				screen.additionalNames = AdditionalName;
				// Делаем клоны исходных данных
				screen.all = new List<AccountLookup.RibbonCommand>(allAvailable.ToArray());
				// Sorting the copy by the group order keeps commands within each group in a stable
				// display order for FillTrees.
				screen.all.Sort(new ListOrderComparer(AdvancedStripActionGroups));

				screen.current = new List<AccountLookup.RibbonCommand>(currentActions.ToArray());

				screen.FillTrees();

				if (screen.ShowDialog() == DialogResult.OK)
				{
					currentActions.Clear();
					// Only top-level nodes are read, in their display order. Nodes whose Tag is
					// not a command, such as group headers tagged with a string, are left out of
					// the result.
					for (int i = 0; i < screen.treeViewCurrent.Nodes.Count; i++)
					{
						if (screen.treeViewCurrent.Nodes[i].Tag is AccountLookup.RibbonCommand)
						{
							currentActions.Add(screen.treeViewCurrent.Nodes[i].Tag as AccountLookup.RibbonCommand);
						}
					}
				}
			}
		}

		/// <summary>
		/// Runs in two passes: first it builds a filtered list per group in AvailableActions, then
		/// it turns those lists and current into tree nodes. Any exception, for example a null Id
		/// reaching ToUpper, is logged and stops the fill, leaving the trees partly built.
		/// </summary>
		private void FillTrees()
		{
			try
			{
				AvailableActions.Clear();
				for (int i = 0; i < groups.Count; i++)
				{
					List<AccountLookup.RibbonCommand> l = new List<AccountLookup.RibbonCommand>();
					AvailableActions[groups[i]] = l;

					for (int j = 0; j < all.Count; j++)
					{
						if (all[j].GroupID == groups[i])
						{
							// In normal mode the separator, every id containing BUILDER in any
							// case, and the listed workspace and environment ids are hidden. In
							// builder mode only ids containing BUILDER are kept. The ids checked
							// after this block are hidden in both modes.
							if (builderMode == false)
							{
								if (all[j].Id == "SEPARATOR") // по умолчанию сепаратор не даем выбирать
									continue;

								if (all[j].Id.ToUpper().Contains("BUILDER"))
								{
									continue;
								}

								if (all[j].Id == "WORKSPACE_LOCK")
									continue;
								if (all[j].Id == "WORKSPACE_RENAME")
									continue;
								if (all[j].Id == "WORKSPACE_CLOSE")
									continue;
								if (all[j].Id == "WORKSPACE_CLOSEALL")
									continue;
								if (all[j].Id == "WORKSPACE_CLONE")
									continue;
								if (all[j].Id == "ENVIROMENT_LOCKTRADING")
									continue;
								if (all[j].Id == "ENVIROMENT_SHOW_WORKSPACE_BAR")
									continue;
								if (all[j].Id == "ENVIROMENT_SHOW_STATUSBAR")
									continue;
								if (all[j].Id == "ENVIROMENT_TRADING_PASSWORD")
									continue;
								if (all[j].Id == "ENVIROMENT_PASSWORD")
									continue;
								if (all[j].Id == "MORE_HOME")
									continue;
								if (all[j].Id == "PANELS_NAME_FULL_LOGS_PANEL")
									continue;

							}
							else
							{

								if (all[j].Id.ToUpper().Contains("BUILDER") == false)
								{

									continue;
								}

							}

							if (all[j].Id == "BUILDER_RUN_DEBUG")
								continue;
							if (all[j].Id == "BUILDER_RUN_RELEASE")
								continue;
							if (all[j].Id == "BUILDER_RUN_QUICK_BACKTESTING")
								continue;
							if (all[j].Id == "BUILDER_RUN_VISUALIZE_BACKTESTING")
								continue;
							if (all[j].Id == "BUILDER_RUN_OPTIMIZATION")
								continue;
							if (all[j].Id == "BUILDER_RUN_WALKFORWARD")
								continue;
							if (all[j].Id == "BUILDER_EXIT")
								continue;
							if (all[j].Id == "BUILDER_PRINT")
								continue;
							if (all[j].Id == "BUILDER_UNDO")
								continue;
							if (all[j].Id == "BUILDER_REDO")
								continue;
							if (all[j].Id == "BUILDER_COPY")
								continue;
							if (all[j].Id == "BUILDER_CUT")
								continue;
							if (all[j].Id == "BUILDER_PASTE")
								continue;
							if (all[j].Id == "BUILDER_DELETE")
								continue;
							if (all[j].Id == "BUILDER_REPLACE")
								continue;
							if (all[j].Id == "BUILDER_SELECT_ALL")
								continue;
							if (all[j].Id == "BUILDER_CONSOLE")
								continue;
							if (all[j].Id == "BUILDER_COMMENT")
								continue;
							if (all[j].Id == "BUILDER_UNCOMMENT")
								continue;
							if (all[j].Id == "BUILDER_SHOW_TOOLBAR")
								continue;

							if (all[j].Id == "ENVIROMENT_SETTINGS")
								continue;
							if (all[j].Id == "ENVIROMENT_LOGIN")
								continue;
							if (all[j].Id == "ENVIROMENT_LOGOUT")
								continue;
							if (all[j].Id == "ENVIROMENT_HELP")
								continue;

							// A command already on the toolbar, matched by Id, is left out so that
							// it never appears in both trees.
							bool skip = false;

							for (int u = 0; u < current.Count; u++)
							{
								if (all[j].Id == current[u].Id)
								{
									skip = true;
									break;
								}
							}
							if (!skip)
							{
								l.Add(all[j]);
							}
						}
					}
				}

				treeViewAvailable.Nodes.Clear();
				for (int i = 0; i < groups.Count; i++)
				{
					List<AccountLookup.RibbonCommand> l;
					AvailableActions.TryGetValue(groups[i], out l);


					// The header text is translated from the key prefix plus the group id. The raw
					// id goes into Tag, which removeButton_Click compares with GroupID to find
					// where a removed command belongs.
					var group = new App.Trees.FunctionNode(global::Charting.Localization2.Translate("screen.customizeToolbarScreen." + groups[i]));

					group.Tag = groups[i];
					treeViewAvailable.Nodes.Add(group);
					if (l != null)
					{
						foreach (AccountLookup.RibbonCommand it in l)
						{
							// For example, a title translated as "&Open" with an extra name
							// translated as "chart" becomes "Open (chart)".
							App.Trees.FunctionNode nodeA = new App.Trees.FunctionNode(StripShortcut(global::Charting.Localization2.Translate(it.TitleKey)));

							if (additionalNames != null)
							{
								if (additionalNames.ContainsKey(it.Id))
								{
									nodeA.Text += " (" + global::Charting.Localization2.Translate(additionalNames[it.Id]) + ")";
								}
							}

							nodeA.Tag = it;
							nodeA.Preview = it.Preview;
							nodeA.Image = it.Image;
							nodeA.SelectedImage = it.SelectedImage;
							group.Children.Add(nodeA);
						}
					}
				}


				// This separator node stays in the available tree when it is added, so a separator
				// can be placed on the toolbar any number of times.
				treeViewAvailable.Nodes.Add(CreateSeparatorNode());


				treeViewCurrent.Nodes.Clear();

				for (int i = 0; i < current.Count; i++)
				{
					App.Trees.FunctionNode nodeA = new App.Trees.FunctionNode(StripShortcut(global::Charting.Localization2.Translate(current[i].TitleKey)));

					if (additionalNames != null)
					{
						if (additionalNames.ContainsKey(current[i].Id))
						{
							nodeA.Text += " (" + global::Charting.Localization2.Translate(additionalNames[current[i].Id]) + ")";
						}
					}

					nodeA.Tag = current[i];
					nodeA.Preview = current[i].Preview;
					nodeA.Image = current[i].Image;
					nodeA.SelectedImage = current[i].SelectedImage;
					treeViewCurrent.Nodes.Add(nodeA);
				}

				// Both trees are redrawn once, after all their nodes have been replaced.
				treeViewAvailable.RebuildAndRefresh();
				treeViewCurrent.RebuildAndRefresh();
			}
			catch (Exception err)
			{
				Utils.LogException(err);
			}
		}

		/// <summary>
		/// Removes only one leading ampersand, so "&amp;&amp;x" becomes "&amp;x". Ampersands
		/// elsewhere are kept, an empty string is returned unchanged, and a null string would
		/// throw.
		/// </summary>
		private string StripShortcut(string text)
		{
			if (text.StartsWith("&"))
			{
				text = text.Substring(1, text.Length - 1);
			}

			return text;
		}

		/// <summary>
		/// Добавление
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void addButton_Click(object sender, EventArgs e)
		{
			// Drawing stays suspended while nodes move. Each node's errors are caught inside the
			// loop, so the flags are still reset at the end.
			treeViewAvailable.IsDrawingSuspended = true;
			treeViewCurrent.IsDrawingSuspended = true;

			// Group headers fail the command check and are skipped. A selected separator adds a
			// fresh separator and stays in the available tree. Any other command node is moved to
			// the end of the current tree and added to current.
			List<App.Trees.FunctionNode> list = treeViewAvailable.SelectedNodes;
			for (int i = 0; i < list.Count; i++)
			{
				try
				{
					App.Trees.FunctionNode node = list[i];

					if (!(node.Tag is AccountLookup.RibbonCommand))
					{
						continue;
					}

					if (node.Tag is SeparatorAction) // Сепаратор
					{
						treeViewCurrent.Nodes.Add(CreateSeparatorNode());
					}
					else
					{
						AccountLookup.RibbonCommand currentAction = (AccountLookup.RibbonCommand)node.Tag;
						current.Add(currentAction);

						treeViewAvailable.RemoveNode(node);

						treeViewCurrent.Nodes.Add(node);
					}

				}
				catch (Exception err)
				{
					Utils.LogException(err);
				}
			}


			treeViewAvailable.IsDrawingSuspended = false;
			treeViewCurrent.IsDrawingSuspended = false;
		}

		/// <summary>
		/// Удаление
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void removeButton_Click(object sender, EventArgs e)
		{
			treeViewAvailable.IsDrawingSuspended = true;
			treeViewCurrent.IsDrawingSuspended = true;

			// Copying the selection first lets the loop walk a fixed snapshot while the nodes are
			// being removed from the tree.
			List<App.Trees.FunctionNode> copyList = new List<App.Trees.FunctionNode>();

			for (int i = 0; i < treeViewCurrent.SelectedNodes.Count; i++)
			{
				copyList.Add(treeViewCurrent.SelectedNodes[i]);
			}

			for (int i = 0; i < copyList.Count; i++)
			{
				try
				{
					App.Trees.FunctionNode node = copyList[i];

					// Every removed command, separators included, is appended to all. Only
					// non-separators go back into the available tree, under the top-level node
					// whose string Tag equals their GroupID. If no such group exists, the node
					// ends up in neither tree.
					AccountLookup.RibbonCommand currentAction = (AccountLookup.RibbonCommand)node.Tag;
					all.Add(currentAction);
					treeViewCurrent.RemoveNode(node);

					// Добавляем в лист доступных
					if (!(node.Tag is SeparatorAction))
					{
						App.Trees.FunctionNode groupNode = null;

						for (int j = 0; j < treeViewAvailable.Nodes.Count; j++)
						{
							if (treeViewAvailable.Nodes[j].Tag is string)
							{
								if ((string)treeViewAvailable.Nodes[j].Tag == currentAction.GroupID)
								{
									groupNode = treeViewAvailable.Nodes[j];
									break;
								}
							}

						}

						if (groupNode != null)
						{
							groupNode.Children.Add(node);
						}
					}
				}
				catch (Exception err)
				{
					Utils.LogException(err);
				}
			}

			// The first remaining node is selected so the current tree still has a selection after
			// a removal.
			if (treeViewCurrent.Nodes.Count > 0)
			{
				treeViewCurrent.SelectedNode = treeViewCurrent.Nodes[0];
			}


			treeViewAvailable.IsDrawingSuspended = false;
			treeViewCurrent.IsDrawingSuspended = false;
		}


		/// <summary>
		/// Each call creates a new SeparatorAction, so every separator on the toolbar is its own
		/// object.
		/// </summary>
		private App.Trees.FunctionNode CreateSeparatorNode()
		{
			SeparatorAction def = new SeparatorAction();
			return new App.Trees.FunctionNode(global::Charting.Localization2.Translate(def.TitleKey))
			{
				Tag = def,
				Preview = true,
				Image = def.Image,
			};
		}



		/// <summary>
		/// Sets messageResult when the node under the drag is not a command, such as a group
		/// header. ActionTreeView decides what that flag does.
		/// </summary>
		private void treeViewAvailable_DragOver(object sender, NodeDropEventArgs e)
		{
			if (!(e.target.Tag is AccountLookup.RibbonCommand))
			{
				e.messageResult = true;
			}
		}

		/// <summary>
		/// Any drop on the available tree runs the removal of the current tree's selected nodes,
		/// whatever was dragged.
		/// </summary>
		private void treeViewAvailable_DropToEmptyList(object sender, NodeDropEventArgs e)
		{
			removeButton_Click(null, null);
			e.messageResult = true;
		}

		/// <summary>
		/// Only a separator dragged in from outside the current tree, namely the one in the
		/// available tree, inserts a new separator at the drop index. The source node stays where
		/// it is.
		/// </summary>
		private void treeViewCurrent_DragDrop(object sender, NodeDropEventArgs e)
		{
			if (e.target.Tag is SeparatorAction && !treeViewCurrent.Nodes.Contains(e.target))
			{
				treeViewCurrent.Nodes.Insert(e.dragNodeIndex, CreateSeparatorNode());
				// Добавляем разделитель

				e.messageResult = true;
			}
		}

		/// <summary>
		/// Setting DialogResult closes the modal dialog, so EditToolbar's ShowDialog returns OK.
		/// The cancel button's designer DialogResult already does the same for Cancel.
		/// </summary>
		private void OKButton_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.OK;
		}

		private void CancelButton2_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
		}


		#region Windows Forms Designer generated code

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Creates the controls and wires their events. The BeginInit and SuspendLayout calls at
		/// the start are paired with EndInit and ResumeLayout at the end, so layout runs once after
		/// every property is set.
		/// </summary>
		private void InitializeComponent()
		{
			addButton = new AdvancedButton();
			removeButton = new AdvancedButton();
			treeViewAvailable = new ActionTreeView();
			panelAvailable = new AdvancedControls.AdvancedPanel();
			panelCurrent = new AdvancedControls.AdvancedPanel();
			treeViewCurrent = new ActionTreeView();
			bottomPanel = new AdvancedControls.AdvancedPanel();
			OKButton = new AdvancedButton();
			CancelButton2 = new AdvancedButton();
			labAvailable = new AdvancedLabel();
			labCurrent = new AdvancedLabel();


			((System.ComponentModel.ISupportInitialize)(addButton)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(removeButton)).BeginInit();
			bottomPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(OKButton)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(CancelButton2)).BeginInit();

			SuspendLayout();


			// 
			// addButton
			// 
			this.addButton.Checked = false;
			this.addButton.DialogResult = DialogResult.None;
			this.addButton.Image = null;
			this.addButton.ImageAlign = ContentAlignment.MiddleLeft;
			this.addButton.Location = new Point(260, 202);
			this.addButton.Name = "addButton";
			this.addButton.Size = new Size(60, 23);
			this.addButton.TabIndex = 3;
			this.addButton.TabStop = true;
			this.addButton.Style = AdvancedButtonStyle.ToolBar;
			this.addButton.Click += addButton_Click;
			// 
			// removeButton
			// 
			this.removeButton.Checked = false;
			this.removeButton.DialogResult = DialogResult.None;
			this.removeButton.Image = null;
			this.removeButton.ImageAlign = ContentAlignment.MiddleLeft;
			this.removeButton.Location = new Point(260, 233);
			this.removeButton.Name = "removeButton";
			this.removeButton.Size = new Size(60, 23);
			this.removeButton.TabIndex = 4;
			this.removeButton.TabStop = true;
			this.removeButton.Style = AdvancedButtonStyle.ToolBar;
			this.removeButton.Click += removeButton_Click;
			// 
			// treeViewAvailable
			// 
			this.treeViewAvailable.AccessibleName = "";
			this.treeViewAvailable.AccessibleRole = AccessibleRole.Outline;
			this.treeViewAvailable.AllowDrop = true;
			this.treeViewAvailable.BackColor = SystemColors.Window;
			this.treeViewAvailable.Dock = DockStyle.Fill;
			this.treeViewAvailable.Location = new Point(398, 18);
			this.treeViewAvailable.FullRowSelect = true;
			this.treeViewAvailable.Name = "treeView";
			this.treeViewAvailable.Size = new Size(319, 182);
			this.treeViewAvailable.TabIndex = 28;
			this.treeViewAvailable.Text = "currentTree";

			this.treeViewAvailable.NodeDrop += treeViewAvailable_DropToEmptyList;
			this.treeViewAvailable.NodeDragOver += treeViewAvailable_DragOver;
			// 
			// panelAvailable
			// 
			this.panelAvailable.Location = new Point(8, 44);
			this.panelAvailable.Name = "panelAvailable";
			this.panelAvailable.Size = new Size(240, 370);
			this.panelAvailable.TabIndex = 5;
			this.panelAvailable.Text = "panelEx1";
			// 
			// panelCurrent
			// 
			this.panelCurrent.Location = new Point(335, 44);
			this.panelCurrent.Name = "panelCurrent";
			this.panelCurrent.Size = new Size(240, 370);
			this.panelCurrent.TabIndex = 6;
			this.panelCurrent.Text = "panelEx1";
			// 
			// treeViewCurrent
			// 
			this.treeViewCurrent.AccessibleName = "";
			this.treeViewCurrent.AccessibleRole = AccessibleRole.Outline;
			this.treeViewCurrent.AllowDrop = true;
			this.treeViewCurrent.BackColor = SystemColors.Window;
			this.treeViewCurrent.Dock = DockStyle.Fill;
			this.treeViewCurrent.Location = new Point(398, 18);
			this.treeViewCurrent.FullRowSelect = true;
			this.treeViewCurrent.Name = "treeView";
			this.treeViewCurrent.Size = new Size(319, 182);
			this.treeViewCurrent.TabIndex = 28;
			this.treeViewCurrent.Text = "currentTree";
			this.treeViewCurrent.NodeDrop += treeViewCurrent_DragDrop;
			// 
			// bottomPanel
			// 
			this.bottomPanel.Controls.Add(OKButton);
			this.bottomPanel.Controls.Add(CancelButton2);
			this.bottomPanel.Dock = DockStyle.Bottom;
			this.bottomPanel.Location = new Point(0, 416);
			this.bottomPanel.Name = "bottomPanel";
			this.bottomPanel.Size = new Size(584, 46);
			this.bottomPanel.TabIndex = 7;
			// 
			// OK
			// 
			this.OKButton.AccessibleRole = AccessibleRole.PushButton;
			this.OKButton.Checked = false;
			this.OKButton.Cursor = Cursors.Hand;
			this.OKButton.DialogResult = DialogResult.None;
			this.OKButton.Image = null;
			this.OKButton.ImageAlign = ContentAlignment.MiddleLeft;
			this.OKButton.Location = new Point(371, 15);
			this.OKButton.Name = "OKButton";
			this.OKButton.Size = new Size(98, 25);
			this.OKButton.TabIndex = 5;
			this.OKButton.TabStop = true;
			this.OKButton.Style = AdvancedButtonStyle.ToolBar;
			this.OKButton.Text = "OK";
			this.OKButton.Click += OKButton_Click;
			// 
			// CancelButton2
			// 
			this.CancelButton2.AccessibleRole = AccessibleRole.PushButton;
			this.CancelButton2.Checked = false;
			this.CancelButton2.Cursor = Cursors.Hand;
			this.CancelButton2.DialogResult = DialogResult.Cancel;
			this.CancelButton2.Image = null;
			this.CancelButton2.ImageAlign = ContentAlignment.MiddleLeft;
			this.CancelButton2.Location = new Point(475, 15);
			this.CancelButton2.Name = "CancelButton2";
			this.CancelButton2.Size = new Size(98, 25);
			this.CancelButton2.TabIndex = 6;
			this.CancelButton2.TabStop = true;
			this.CancelButton2.Style = AdvancedButtonStyle.Standard;
			this.CancelButton2.Text = "Cancel";
			this.CancelButton2.Click += CancelButton2_Click;
			// 
			// labAvailable
			// 
			this.labAvailable.AutoSize = true;
			this.labAvailable.Location = new Point(6, 27);
			this.labAvailable.Name = "labAvailable";
			this.labAvailable.Size = new Size(80, 13);
			this.labAvailable.TabIndex = 8;

			// 
			// labCurrent
			// 
			this.labCurrent.AutoSize = true;
			this.labCurrent.Location = new Point(333, 27);
			this.labCurrent.Name = "labCurrent";
			this.labCurrent.Size = new Size(67, 13);
			this.labCurrent.TabIndex = 9;

			// 
			// CustomizeToolbarScreen
			// 
			AutoScaleDimensions = new SizeF(6F, 13F);

			ClientSize = new Size(584, 462);
			Controls.Add(labCurrent);
			Controls.Add(labAvailable);
			Controls.Add(bottomPanel);
			Controls.Add(panelCurrent);
			Controls.Add(panelAvailable);
			Controls.Add(removeButton);
			Controls.Add(addButton);
			Name = "CustomizeToolbarScreen";
			StartPosition = FormStartPosition.CenterScreen;
			Text = "CustomizeToolbarScreen";

			((System.ComponentModel.ISupportInitialize)(addButton)).EndInit();
			((System.ComponentModel.ISupportInitialize)(removeButton)).EndInit();
			bottomPanel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(OKButton)).EndInit();
			((System.ComponentModel.ISupportInitialize)(CancelButton2)).EndInit();

			ResumeLayout(false);
			PerformLayout();
		}

		#endregion
	}
}
