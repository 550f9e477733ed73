using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using QuickTableControls;

namespace AccountSelection
{
	/// <summary>
	/// The fields of HotkeyManager: the settings it edits (and the copy Cancel restores), its icons and texts, and
	/// the controls its InitializeComponent creates.
	/// </summary>
	partial class HotkeyManager
	{
		private IContainer components;
		private string instanceId;
		private HotKeySettings hotKeySettings;
		private HotKeySettings originalSettings;
		private string userActionGroupName;
		private Image removeIcon;
		private Image removeHoverIcon;
		private Image clearIcon;
		private Image clearHoverIcon;
		private Image editIcon;
		private Image editHoverIcon;
		private Panel gridPanel;
		private QuickTable grid;
		private AdvancedButton addButton;
		private AdvancedButton resetButton;
		private AdvancedPictureBox infoPictureBox;
		private ToolStripMenuItem addIndicatorItem;
		private ToolStripMenuItem quickAddIndicatorItem;
	}

	/// <summary>The id and the listeners of a user-action row.</summary>
	partial class UserActionRow
	{
		private string itemId;
		private readonly List<IItemListener> itemListeners = new List<IItemListener>();
	}
}
