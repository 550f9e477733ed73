using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using com.TalnoNor.Trading.util;
using Resources;

namespace Positions
{
	/// <summary>
	/// Builds the quick SL/TP submenu of the orders and positions panels: one entry per preset distance for
	/// the stop loss (largest first), "Remove SL", "Remove TP", then the take-profit presets (smallest first).
	/// A click calls the panel that built the menu back with the leg, the offset in ticks (0 removes it) and
	/// the menu's place; the panel (Owner) is dropped when it closes, after which clicks call nothing. The
	/// preset distances are the user's (the workspace's "QuickSLTPManager.SLTPItems": "SL:5;10;...|TP:5;10;...",
	/// LoadSettings), else the terminal's defaults (5 to 100 ticks on each side).
	/// </summary>
	public class OrderActionService
	{
		private static readonly OrderActionService instance = new OrderActionService();
		private const string PresetsPropertyName = "QuickSLTPManager.SLTPItems";
		private static readonly double[] defaultPresets = { 5, 10, 15, 20, 25, 50, 75, 100 };
		private static List<double> slPresets = new List<double>(defaultPresets);
		private static List<double> tpPresets = new List<double>(defaultPresets);

		private object owner;
		private OrderActionCallback callback;
		private PlacedFrom placedFrom;

		public static OrderActionService Instance => instance;

		/// <summary>The panel the menu calls back; null drops it and its callback.</summary>
		public object Owner
		{
			get { return owner; }
			set
			{
				owner = value;
				if (value == null)
					callback = null;
			}
		}

		/// <summary>
		/// Takes the preset distances from the workspace's properties; a missing or half-empty value gives the
		/// defaults on both sides.
		/// </summary>
		public static void LoadSettings(ArrayList properties)
		{
			var property = PropertyItem.Find(properties, PresetsPropertyName);
			string text = property?.GetValue()?.ToString();
			List<double> sl = null, tp = null;
			if (!string.IsNullOrEmpty(text))
			{
				string[] halves = text.Split('|');
				if (halves.Length == 2)
				{
					sl = ParsePresets(halves[0], "SL:");
					tp = ParsePresets(halves[1], "TP:");
				}
			}
			if (sl == null || tp == null || sl.Count == 0 || tp.Count == 0)
			{
				sl = new List<double>(defaultPresets);
				tp = new List<double>(defaultPresets);
			}
			sl.Sort();
			tp.Sort();
			slPresets = sl;
			tpPresets = tp;
		}

		private static List<double> ParsePresets(string half, string prefix)
		{
			if (!half.StartsWith(prefix, StringComparison.Ordinal))
				return null;
			var values = new List<double>();
			foreach (string part in half.Substring(prefix.Length).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
			{
				if (double.TryParse(part, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double value))
					values.Add(value);
			}
			return values;
		}

		/// <summary>The orders panel's quick SL/TP menu for the selected orders.</summary>
		public static void BuildQuickSlTpMenu(ToolStripMenuItem menu, OrderActionCallback callback, PlacedFrom placedFrom, List<OrderTypes.ProtectiveOrder> orders)
		{
			instance.Fill(menu, callback, placedFrom);
		}

		/// <summary>The positions panel's modify submenu for the selected positions (the same quick SL/TP entries).</summary>
		public static void PopulateMenu(ToolStripMenuItem menu, OrderActionCallback callback, PlacedFrom placedFrom, List<OrderTypes.PositionBase> positions)
		{
			instance.Fill(menu, callback, placedFrom);
		}

		private void Fill(ToolStripMenuItem menu, OrderActionCallback newCallback, PlacedFrom newPlacedFrom)
		{
			callback = newCallback;
			owner = newCallback?.Target;
			placedFrom = newPlacedFrom;
			menu.DropDownItems.Clear();
			string sl = Charting.Localization2.Translate("panel.orders.SL");
			string tp = Charting.Localization2.Translate("panel.orders.TP");
			string ticks = Charting.Localization2.Translate("panel.orders.ticks");
			string remove = Charting.Localization2.Translate("OrdersPanel.CreateQuickSLTPmenu.Remove");
			var slList = slPresets;
			var tpList = tpPresets;
			for (int i = slList.Count - 1; i >= 0; i--)
				menu.DropDownItems.Add(CreateItem(sl + " " + slList[i] + " " + ticks, true, false, slList[i]));
			menu.DropDownItems.Add(CreateItem(remove + " " + sl, true, false, 0d));
			menu.DropDownItems.Add(new ToolStripSeparator());
			menu.DropDownItems.Add(CreateItem(remove + " " + tp, false, true, 0d));
			for (int i = 0; i < tpList.Count; i++)
				menu.DropDownItems.Add(CreateItem(tp + " " + tpList[i] + " " + ticks, false, true, tpList[i]));
		}

		private ToolStripMenuItem CreateItem(string text, bool isSl, bool isTp, double offset)
		{
			var item = new ToolStripMenuItem(text);
			item.Click += (sender, e) =>
			{
				if (owner != null)
					callback?.Invoke(isSl, isTp, false, false, true, offset, placedFrom, null);
			};
			return item;
		}
	}
}
