/*
 * Table alert action, code 4, that colors a TableItemBase when run and clears that coloring on
 * AntiRun. A flag (cyt, saved as "allColumns") chooses the whole row; otherwise only the column
 * indexes in cyr are colored. When the item has no Row, the colors go into the item's backColors
 * and foreColors by column index. XmlSettings saves the indexes as comma-joined text and the
 * colors as ARGB integers. Properties and callBack turn the same state into an editable list of
 * visible columns and read the edited choice back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Xml;
using Alert = OrderTypes.Alert;
using ComboItem = com.TalnoNor.Trading.util.Utils.ComboItem;
using TableItemBase = Accounts.TableItemBase;
namespace TableAlerts;

public partial class ColoringAlert : AlertAction2
{
	public Color BackColor
	{
		get
		{
			return cyp;
		}
		set
		{
			cyp = value;
		}
	}

	public Color ForeColor
	{
		get
		{
			return cyq;
		}
		set
		{
			cyq = value;
		}
	}

	[Browsable(false)]
	public List<int> ColumnIndexes
	{
		get
		{
			return cyr;
		}
		set
		{
			cyr = value;
		}
	}

	/// <summary>
	/// The defaults are yellow on black with all columns on and no indexes. Clone and the
	/// XmlSettings setter overwrite them.
	/// </summary>
	public ColoringAlert(Alert alert)
		: base(alert)
	{
		cyp = Color.Yellow;
		cyq = Color.Black;
		cyr = new List<int>();
		cya = Charting.Localization2.Translate("screen.tableAlerts.action.coloring");
		cyt = true;
	}

	public override int GetActionCode()
	{
		return 4;
	}

	public override void Run(object obj)
	{
		if (!(obj is TableItemBase item))
		{
			return;
		}
		if (item.Row != null)
		{
			// The whole row is colored when the flag is set or when the index count equals the
			// cell count, for example 5 indexes on a 5-cell row. Otherwise each listed cell is
			// colored, and indexes at or past Cells.Count are skipped.
			if (cyt || cyr.Count == item.Row.Cells.Count)
			{
				item.Row.BackColor = cyp;
				item.Row.ForeColor = cyq;
				return;
			}
			for (int i = 0; i < cyr.Count; i++)
			{
				int num = cyr[i];
				if (num < item.Row.Cells.Count)
				{
					item.Row.Cells[num, true].FillColor = cyp;
					item.Row.Cells[num, true].HighlightColor = cyq;
				}
			}
			return;
		}
		// With no Row, the colors are stored per index, so they can apply once the row exists.
		for (int j = 0; j < cyr.Count; j++)
		{
			int num2 = cyr[j];
			if (num2 < item.backColors.Count)
			{
				item.backColors[num2] = cyp;
				item.foreColors[num2] = cyq;
			}
		}
	}

	public override void AntiRun(object obj)
	{
		if (!(obj is TableItemBase item))
		{
			return;
		}
		if (item.Row != null)
		{
			// This uses the same test as Run, so the reset covers exactly what Run painted. null
			// resets the whole row and cyr only the listed cells.
			if (cyt || cyr.Count == item.Row.Cells.Count)
			{
				item.ResetColors(null);
			}
			else
			{
				item.ResetColors(cyr);
			}
			return;
		}
		for (int i = 0; i < cyr.Count; i++)
		{
			int num = cyr[i];
			if (num < item.backColors.Count)
			{
				item.backColors.Remove(num);
				item.foreColors.Remove(num);
			}
		}
	}

	public override object Clone(Alert newAlert)
	{
		return new ColoringAlert(newAlert)
		{
			Enabled = Enabled,
			cyt = cyt,
			cyp = cyp,
			cyq = cyq,
			cyr = new List<int>(cyr)
		};
	}

	/// <summary>
	/// Builds the text used for XML and the editor, e.g. [0,2,5] gives "0,2,5" and an empty list
	/// gives "".
	/// </summary>
	private static string JoinIndexes(List<int> arr)
	{
		string text = string.Empty;
		for (int i = 0; i < arr.Count; i++)
		{
			text = text + arr[i] + ",";
		}
		return text.TrimEnd(',');
	}

	private static List<int> ParseIndexes(string st)
	{
		List<int> list = new List<int>();
		// Empty pieces are dropped and non-numeric ones are skipped, so "0,2,,x,5" yields [0,2,5]
		// and "" yields an empty list.
		string[] array = st.Split(new char[1] { ',' }, StringSplitOptions.RemoveEmptyEntries);
		int result;
		for (int i = 0; i < array.Length; i++)
		{
			if (int.TryParse(array[i], out result))
			{
				list.Add(result);
			}
		}
		return list;
	}

	[Browsable(false)]
	public override XmlElement XmlSettings
	{
		get
		{
			XmlElement xmlSettings = base.XmlSettings;
			xmlSettings.SetAttribute("ActionCode", GetActionCode().ToString());
			xmlSettings.SetAttribute("ColumnIndex", JoinIndexes(cyr));
			xmlSettings.SetAttribute("BackColor", cyp.ToArgb().ToString());
			xmlSettings.SetAttribute("ForeColor", cyq.ToArgb().ToString());
			xmlSettings.SetAttribute("allColumns", cyt.ToString());
			return xmlSettings;
		}
		set
		{
			base.XmlSettings = value;
			// ColumnIndex and BackColor are read unconditionally. ForeColor and allColumns are
			// optional, and each keeps its current value when absent.
			cyr = ParseIndexes(value.Attributes["ColumnIndex"].Value);
			int num = int.Parse(value.Attributes["BackColor"].Value);
			// A stored 0 becomes Color.Empty rather than the transparent black that FromArgb(0)
			// would give.
			cyp = ((num == 0) ? Color.Empty : Color.FromArgb(num));
			if (value.Attributes["ForeColor"] != null)
			{
				num = int.Parse(value.Attributes["ForeColor"].Value);
				cyq = ((num == 0) ? Color.Empty : Color.FromArgb(num));
			}
			if (value.Attributes["allColumns"] != null)
			{
				// When the text does not parse, TryParse sets the flag to false.
				bool.TryParse(value.Attributes["allColumns"].Value, out cyt);
			}
		}
	}

	public override System.Collections.ArrayList Properties
	{
		get
		{
			System.Collections.ArrayList properties = base.Properties;
			PropertyItem obj = PropertyItem.Find(properties, "property.disableAfetrRun");
			if (obj != null)
			{
				properties.Remove(obj);
			}
			// The pair holds fore then back, the order callBack reads as FirstColor and
			// SecondColor.
			ColorPair colors = new ColorPair(cyq, cyp);
			obj = new PropertyItem("property.Coloring.Colors", colors, 183, "property.appearance")
			{
				SortIndex = 0
			};
			properties.Add(obj);
			List<ComboItem> list = new List<ComboItem>();
			// In all-columns mode the text lists every visible column. With 4 entries where index
			// 1 is hidden, it becomes "0,2,3".
			string text = (cyt ? string.Empty : JoinIndexes(cyr));
			for (int i = 0; i < cys.Count; i++)
			{
				if (!Localizer.IsHidden(cys[i]))
				{
					// Each item keeps its original index i, so hidden entries do not shift the
					// saved indexes.
					list.Add(new ComboItem(cys[i], i));
					if (cyt)
					{
						text = text + i + ",";
					}
				}
			}
			text = text.TrimEnd(',');
			obj = new PropertyItem("columnIndex", text, 21, "property.appearance", list.ToArray())
			{
				ParentGroup = "#1#" + Charting.Localization2.Translate("Property.ColumnIndex"),
				SortIndex = 1
			};
			obj.Caption = " ";
			properties.Add(obj);
			return properties;
		}
	}

	public override void callBack(System.Collections.ArrayList v)
	{
		base.callBack(v);
		PropertyItem obj = PropertyItem.Find(v, "property.Coloring.Colors");
		if (obj != null && obj.Value is ColorPair colors)
		{
			ForeColor = colors.FirstColor;
			BackColor = colors.SecondColor;
		}
		obj = PropertyItem.Find(v, "columnIndex");
		if (obj == null)
		{
			return;
		}
		cyr.Clear();
		List<int> list = ParseIndexes(obj.Value.ToString());
		// Only visible entries are counted, matching the columns the editor offered.
		int num = cys.Count;
		for (int i = 0; i < cys.Count; i++)
		{
			if (Localizer.IsHidden(cys[i]))
			{
				num--;
			}
		}
		// Choosing as many indexes as there are visible columns switches to all-columns mode and
		// leaves cyr empty. With 3 visible columns, "0,2,3" sets the flag.
		cyt = list.Count == num;
		if (!cyt)
		{
			cyr = list;
		}
	}
}
