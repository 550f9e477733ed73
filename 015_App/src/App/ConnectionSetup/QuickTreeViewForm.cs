/*
 * Shows a list of QuickTreeItem sources as a tree and offers tools to work with them.
 * FillDataSources turns each source's GetData list into nodes: strings become top-level nodes, and
 * nested lists hang children under the most recently added node, recursively through ground.
 * Buttons on the bottom panel collapse or expand the tree, copy it to the clipboard as indented
 * text or as raw ToString lines, and, when a source asks for it, open a viewer chosen by the
 * sources' content type. ShowSources builds a fresh form, fills it and shows it owned by the
 * active workspace's main form.
 */
using AccountPerformance;
using App.Trading.Ui;
using AppCore;
using AppPaths;
using BrokerModels;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using ControlLayout;
using Forms2;
using MarketData;
using Positions;
using QuickTree;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ToolbarControls;
using LorbeVik.Cache.Instruments;
using TalnoNor.Workspaces;


namespace App.ConnectionSetup
{
	internal partial class QuickTreeViewForm: AdvancedForm
	{
		#region methods
		AdvancedButton expandExchangesButton;
		AdvancedButton collapceAllButton;
		AdvancedButton addiditionalButton;
		AdvancedButton copyToClipboardButton;
		AdvancedButton copyRawToClipboardButton;

		/// <summary>
		/// Holds the form made by the latest ShowSources call; each call replaces it with a new
		/// instance.
		/// </summary>
		private static QuickTreeViewForm _screen;

		public QuickTreeViewForm() : base()
		{
			InitializeComponent();

			treeView = new ActionTreeView();
			treeView.AccessibleRole = System.Windows.Forms.AccessibleRole.Outline;
			treeView.AllowDrop = false;
			treeView.BackColor = System.Drawing.SystemColors.Window;
			treeView.Location = new System.Drawing.Point(0, 75);
			treeView.Name = "treeView";
			treeView.Size = new System.Drawing.Size(319, 182);
			treeView.TabIndex = 28;
			treeView.Text = "advTree1";
			treeView.Bounds = new Rectangle(8, 35, 483, 336);
			// With Dock set to Fill, layout overrides the location, size and bounds set above. The
			// bottom panel is added after the tree, so it is docked first and takes the bottom
			// strip before the tree fills the rest.
			treeView.Dock = DockStyle.Fill;

			Controls.Add(treeView);

			bottomPanel = new PanelControl()
			{
				Dock = DockStyle.Bottom,
				Size = new Size(483, 25)
			};

			Controls.Add(bottomPanel);

			expandExchangesButton = new AdvancedButton()
			{

				Checked = false,
				DialogResult = System.Windows.Forms.DialogResult.None,
				ImageAlign = System.Drawing.ContentAlignment.MiddleLeft,
				ImageCheked = null,
				Location = new System.Drawing.Point(45, 0),
				MinimumDropDownSize = new System.Drawing.Size(0, 0),
				Name = "expandExchangesButton",
				Size = new System.Drawing.Size(25, 25),
				TabIndex = 2,
				Style = AdvancedButtonStyle.ToolBar,
				Tooltip = null,
				TooltipSubButton = null
			};
			expandExchangesButton.Click += expandExchangesButton_Click;

			bottomPanel.Controls.Add(expandExchangesButton);

			addiditionalButton = new AdvancedButton()
			{
				Checked = false,
				DialogResult = System.Windows.Forms.DialogResult.None,
				ImageAlign = System.Drawing.ContentAlignment.MiddleLeft,
				ImageCheked = null,
				Location = new System.Drawing.Point(80, 0),
				MinimumDropDownSize = new System.Drawing.Size(0, 0),
				Name = "addiditionalButton",
				Size = new System.Drawing.Size(30, 25),
				TabIndex = 2,
				Style = AdvancedButtonStyle.ToolBar,
				Tooltip = null,
				TooltipSubButton = null,
				Text = "",
			};
			addiditionalButton.Click += addiditionalButton_click;
			// Stays hidden until FillDataSources finds at least one source whose
			// DisplayAdditionalButton is set.
			addiditionalButton.Visible = false;

			copyToClipboardButton = new AdvancedButton()
			{
				Name = "copyToClipboardButton",
				Size = new System.Drawing.Size(30, 25),
				Style = AdvancedButtonStyle.ToolBar,
				Location = new System.Drawing.Point(0, 0),

				Tooltip = "copy text to clipboard",
				Text = "C"
			};
			copyToClipboardButton.Click += copyToClipboardButton_Click;

			copyRawToClipboardButton = new AdvancedButton()
			{
				Name = "copyRawToClipboardButton",
				Size = new System.Drawing.Size(30, 25),
				Style = AdvancedButtonStyle.ToolBar,
				Location = new System.Drawing.Point(35, 0),
				Tooltip = "copy raw text to clipboard",
				Text = "CR"
			};
			copyRawToClipboardButton.Click += copyRawToClipboardButton_Click;

			// Docked right inside the bottom panel; its 70 pixel width fits the C and CR buttons
			// placed at x 0 and 35.
			clipboardPanel = new PanelControl()
			{
				Dock = DockStyle.Right,
				Size = new Size(70, 25)
			};

			clipboardPanel.Controls.Add(copyRawToClipboardButton);
			clipboardPanel.Controls.Add(copyToClipboardButton);

			bottomPanel.Controls.Add(addiditionalButton);
			bottomPanel.Controls.Add(clipboardPanel);

			collapceAllButton = new AdvancedButton()
			{

				Checked = false,
				DialogResult = System.Windows.Forms.DialogResult.None,
				ImageAlign = System.Drawing.ContentAlignment.MiddleLeft,
				Location = new System.Drawing.Point(10, 0),
				MinimumDropDownSize = new System.Drawing.Size(0, 0),
				Name = "collapceAllButton",
				Size = new System.Drawing.Size(25, 25),
				TabIndex = 1,
				Style = AdvancedButtonStyle.ToolBar,
				Tooltip = null,
				TooltipSubButton = null
			};
			collapceAllButton.Click += collapceAllButton_Click;

			bottomPanel.Controls.Add(collapceAllButton);

			ThemeChanged();
		}


		public override void ThemeChanged()
		{
			// The null checks cover calls that arrive before the constructor has created the
			// buttons and the tree.
			base.ThemeChanged();

			if (expandExchangesButton != null)
				expandExchangesButton.Image = ThemeManager.GetInstance().ThemeBrushes.GetBitmap("components.advanced_symbol_lookup.icon_expand_types_default.png", false);
			if (collapceAllButton != null)
				collapceAllButton.Image = ThemeManager.GetInstance().ThemeBrushes.GetBitmap("components.advanced_symbol_lookup.icon_collapse_all_default.png", false);
			if (treeView != null)
				treeView.ThemeChanged();
		}

		private void copyRawToClipboardButton_Click(object sender, EventArgs e)
		{

			// Writes one line per source from its ToString, with no tree indentation.
			StringBuilder builder = new StringBuilder();
			foreach (QuickTreeItem source in datasources)
			{
				builder.AppendLine(source.ToString());
			}
			Clipboard.SetText(builder.ToString());
		}

		private void copyToClipboardButton_Click(object sender, EventArgs e)
		{
			StringBuilder builder = new StringBuilder();
			foreach (QuickTreeItem source in datasources)
			{
				ArrayList obj = source.GetData();
				if (obj != null)
				{
					// Level -1 makes the top-level entries of the list come out at level 0, with
					// no tabs. The formatted text already ends in a newline, so AppendLine leaves
					// a blank line between sources. Sources whose data is null are skipped.
					builder.AppendLine(FormatNodeText(obj, -1));
				}
			}
			Clipboard.SetText(builder.ToString());
		}

		private void addiditionalButton_click(object sender, EventArgs e)
		{
			// Each MessageCode group is handled on its own, so messages that belong together are
			// passed to GetContent as one list. Content types not matched below do nothing.
			foreach (IGrouping<int, QuickTreeItem> messageByTypeGroup in from source in datasources group source by source.MessageCode)
			{
				List<QuickTreeItem> messages = messageByTypeGroup.ToList();
				messages.Sort((x, y) => x.Id.CompareTo(y.Id));
				// The content type comes from the group's first item in datasources order, while
				// GetContent receives the copy sorted by Id.
				QuickTreeItem messageWithType = messageByTypeGroup.First();
				if (messageWithType.ContentType == QT_CONTENT_TYPE.REPORT_DATA)
				{
					try
					{
						ReportResponse contant = messageWithType.GetContent(messages) as ReportResponse;
						if (contant != null)
						{
							new AdditionalPropertyForm(contant)
							{
								StartPosition = FormStartPosition.CenterScreen
							}.Show();
						}
						else
						{
							// A result that is not a ReportResponse gets this message; an
							// exception from GetContent gets the longer one in the catch.
							MessageBoxHelper.ShowWithFocus("Can't open table", null);
						}
					}
					catch
					{
						MessageBoxHelper.ShowWithFocus("Can't open report. It possible part of big report. Select all messages to display report.", null);
					}

				}
				else if (messageWithType.ContentType == QT_CONTENT_TYPE.STRING)
				{
					NotepadViewer.ShowTextInNotepad(messageWithType.GetContent(messages) as string);
				}
				else if (messageWithType.ContentType == QT_CONTENT_TYPE.TREEVIEW)
				{
					try
					{
						ShowSources(messageWithType.GetContent(messages) as List<QuickTreeItem>);
					}
					catch
					{
						MessageBoxHelper.ShowWithFocus("Can't view QuickTree", null);
					}


				}
				else if (messageWithType.ContentType == QT_CONTENT_TYPE.DEPTH)
				{
					try
					{
						var resultByContent = messageWithType.GetContent(messages) as Dictionary<InstrumentDescription, InstrumentDepthState>;
						if (resultByContent != null)
						{
							// Opens one depth panel per instrument in the result, with header and
							// footer hidden, the instrument looked up in the terminal cache and
							// its display name appended to the panel name.
							foreach (var item in resultByContent)
							{
								MarketDepthPanel depthPanel = new MarketDepthPanel(ApplicationContext.TerminalContext())
								{

								};

								depthPanel.views.HeaderPanel.Visible = false;
								depthPanel.views.FooterPanel.Visible = false;

								var marketDepthResult = item.Value;

								var marketDepthData = new DepthData(marketDepthResult.GetBids(null), marketDepthResult.GetAsks(null));

								depthPanel.views.SetDepthData(marketDepthData);

								depthPanel.views.Instrument = ((IInstrumentCache)ApplicationContext.TerminalContext().Cache.GetInstrumentCache()).GetInstrument(item.Key);
								depthPanel.views.UpdateView();

								depthPanel.VisName += $" {depthPanel.views.Instrument.DisplayName}";

								WorkspaceManager.Instance.ActiveWorkspace.ShowPanel(depthPanel, false, false);
								depthPanel.IsModified = true;
							}
						}
						else
						{
							// Throwing sends a null or wrongly typed result to the same catch, so
							// it shows the same message as a failed GetContent.
							throw new Exception();
						}
					}
					catch
					{
						MessageBoxHelper.ShowWithFocus("Can't view MarketDepthPanel", null);
					}

				}
				else if (messageWithType.ContentType == QT_CONTENT_TYPE.MARGIN_SENSITIVITY_ANALYZER)
				{
					// Unlike the other branches, this one has no try, so an exception here leaves
					// the handler.
					DepthViewForm panel = new DepthViewForm(messageWithType.GetContent(messages) as List<MarginTable>);

					WorkspaceManager.Instance.ActiveWorkspace.ShowPanel(panel, false, false);
					panel.IsModified = true;
					panel.populate();
				}
			}
		}

		public static void ShowSources(List<QuickTreeItem> sources)
		{
			_screen = new QuickTreeViewForm();
			_screen.FillDataSources(sources);
			_screen.StartPosition = FormStartPosition.CenterParent;

			if (WorkspaceManager.Instance.ActiveWorkspace != null)
			{
				_screen.Show(WorkspaceManager.Instance.ActiveWorkspace.MainForm);
			}
			else if (Utils.MultiTerminalModeEnabled && MultiTerminalManager.Instance.ActiveWorkspace != null)
			{
				_screen.Show(MultiTerminalManager.Instance.ActiveWorkspace.MainForm);
			}



			_screen.BringToFront();
		}

		/// <summary>
		/// The button text joins the distinct AdditionalButtionText values with spaces; sources
		/// with "A", "A" and "B" give "A B". BulkCompute is set on the tree for the whole time
		/// nodes are being added and cleared afterwards.
		/// </summary>
		private void FillDataSources(List<QuickTreeItem> sources)
		{
			datasources = sources;
			addiditionalButton.Visible = sources.FindAll(x => x.DisplayAdditionalButton).Count > 0;
			addiditionalButton.Text =
				String.Join(" ", sources.Select(x => x.AdditionalButtionText).Distinct().ToList());

			treeView.BulkCompute = true;

			foreach (var item in sources)
			{
				var content = item.GetData();
				if (content != null)
				{
					foreach (var element in content)
					{
						if (element is string)
						{
							treeView.Nodes.Add(new ConnectionNode((string)element));
						}
						else
						{
							// A list element attaches its children to the top-level node added
							// last, which is the string that came before it.
							var col = element as ArrayList;
							if (col != null)
								ground(col, treeView.Nodes[treeView.Nodes.Count - 1]);
						}

					}
				}
			}

			treeView.BulkCompute = false;
		}
		/// <summary>
		/// Adds each string in data as a child of node and recurses into nested lists, which attach
		/// under the last child added. Strings longer than 250 characters are split into chunks:
		/// 600 characters give nodes of 250, 250 and 100, while exactly 250 gives one node.
		/// </summary>
		private void ground(ArrayList data, ConnectionNode node)
		{
			foreach (var d in data)
			{
				var str = d as string;
				if (str != null)
				{
					for (; str.Length > 250; str = str.Substring(250))
					{
						node.Nodes.Add(new ConnectionNode(str.Substring(0, 250)));
					}
					node.Nodes.Add(new ConnectionNode(str));
				}
				else if (d is ArrayList)
				{
					ground((ArrayList)d, node.Nodes[node.Nodes.Count - 1]);
				}
			}
		}

		private void collapceAllButton_Click(object sender, EventArgs e)
		{
			// Clears the selection before collapsing and passes null to FilterCondition.
			treeView.SelectedNode = null;
			treeView.CollapseAll();
			treeView.FilterCondition(null);
		}

		private void expandExchangesButton_Click(object sender, EventArgs e)
		{
			// Runs the collapse handler first to reset the selection and filter, then expands
			// every node and repaints.
			collapceAllButton_Click(null, null);
			treeView.ExpandAll();
			treeView.Refresh();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Text = "QuickTreeViewScreen";
		}

		/// <summary>
		/// Builds clipboard text from the same nested data the tree is built from. A string is
		/// written on its own line after level tabs; a list recurses into each element at level +
		/// 1; any other value adds nothing. For example, level -1 on a list of "a" and a list
		/// holding "b" gives "a", then a line with one tab and "b".
		/// </summary>
		static internal string FormatNodeText(object data, int level)
		{
			StringBuilder builder = new StringBuilder();
			var str = data as string;
			if (str != null)
			{
				builder.AppendLine(new string('\t', level) + str);

			}
			else
			{
				var arr = data as ArrayList;
				if (arr != null)
				{
					foreach (var element in arr)
					{
						builder.Append(FormatNodeText(element, level + 1));
					}
				}
			}

			return builder.ToString();
		}



		#endregion

		#region fields
		private System.ComponentModel.IContainer components;
		#endregion
	}
}
