/*
 * Small grid contracts: delegates that fetch a value by index, format a cell or return a column's
 * values, and interfaces for reordering, hot-key panels, XML-backed items, menu sorting and text
 * matching. It also holds enums for layout, display, alignment and format choices. KeyBinding is
 * an alias for AccountSelection.ActionInfo, so IHotKeyPanel exposes a list of that type. No type
 * here keeps state.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using KeyBinding = AccountSelection.ActionInfo;

namespace App.Grid
{
	public enum PanelLayout
	{
		Default,
		Alternate
	}

	public interface INamedValue
	{
		string Label { get; set; }
		double Amount { get; set; }
	}

	public delegate double ValueGetter(int index);

	public delegate string CellFormatter(string id, double value, int column);

	public interface IReorderable
	{
		void MoveDown();
		void MoveUp();
	}

	public enum ItemSelectionMode
	{
		Option0,
		Option1,
		Option2
	}

	public enum ChartStyle
	{
		Option0,
		Option1,
		Option2,
		Option3,
		Option4,
		Option5
	}

	internal interface IHotKeyPanel
	{
		string PanelName { get; }
		/// <summary>
		/// The element type is AccountSelection.ActionInfo under the KeyBinding alias, so code
		/// outside this file sees that type and not a separate binding class.
		/// </summary>
		List<KeyBinding> PanelHotKeys { get; }
		void Panel_KeyUp(object sender, KeyEventArgs e);
	}

	internal interface IKeyProcessor
	{
		bool ProcessKey(string code);
	}

	public interface IXmlBackedItem
	{
		XmlNode Node { get; set; }
		string Title { get; set; }
		void Reset();
	}

	/// <summary>
	/// Each value carries its display text in a Description attribute that differs from the member
	/// name where spaces or symbols are needed. For example, BarAndValue carries "Bar &amp; value",
	/// so text must be read from the attribute and not from ToString.
	/// </summary>
	public enum ValueDisplayType
	{
		[Description("Value")]
		Value,
		[Description("Bar")]
		Bar,
		[Description("Bar & value")]
		BarAndValue,
		[Description("Graphic")]
		Graphic
	}

	public interface IMenuSortable
	{
		bool NeedSortMenu { get; }
		int GetMenuIndex(string headerKey);
	}

	public interface IMatchable
	{
		string[] MatchStrings { get; }
	}

	/// <summary>
	/// RelativeByColumn shows as "Relative by column". The underlying numbers are implicit:
	/// Absolute 0, Relative 1, RelativeByColumn 2.
	/// </summary>
	public enum PriceDisplayMode
	{
		[Description("Absolute")]
		Absolute,
		[Description("Relative")]
		Relative,
		[Description("Relative by column")]
		RelativeByColumn
	}

	public enum ColumnAlignment
	{
		Option0,
		Option1,
		Option2,
		Option3
	}

	public enum ValueFormat
	{
		Option0,
		Option1,
		Option2
	}

	public delegate Hashtable ColumnValuesProvider(int columnIndex);

	public delegate void ColumnFilterHandler(object column);

	public delegate void PreviewHandler(bool preview);

	public delegate void SizeChangedHandler(int width, int height);
}
