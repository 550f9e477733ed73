using System.Drawing;
using com.TalnoNor.Trading.gui.element;

namespace OrderEntry2
{
	/// <summary>
	/// One entry of the detail-quote grid: its localization key, the caption and value shown, its
	/// place (row, column; -1 when not placed), whether it is shown, how its value is coloured and
	/// the access rule that must allow it.
	/// </summary>
	public class DetailQuote
	{
		private bool visible = true;

		public DetailQuote(string key, string text, string value, int row, int column)
		{
			Key = key;
			Text = text;
			Value = value;
			Row = row;
			Column = column;
			Allowed = true;
		}

		/// <summary>
		/// An entry whose value is coloured by the given mode (e.g. by the change from the previous value).
		/// </summary>
		public DetailQuote(string key, string text, string value, int row, int column, ColouringModes mode)
			: this(key, text, value, row, column)
		{
			Mode = mode;
		}

		/// <summary>
		/// An entry whose key is its own caption (e.g. "VWAP+").
		/// </summary>
		public DetailQuote(string key, string value, int row, int column)
			: this(key, key, value, row, column)
		{
		}

		public string Key { get; set; }

		public string Text { get; set; }

		public string Value { get; set; }

		public int Row { get; set; }

		public int Column { get; set; }

		public ColouringModes Mode { get; set; }

		public Color Color { get; set; }

		/// <summary>
		/// The function right the entry needs; null or empty for none.
		/// </summary>
		public string Rule { get; set; }

		/// <summary>
		/// False once the rule is found not allowed for the session.
		/// </summary>
		public bool Allowed { get; set; }

		/// <summary>
		/// Shown only when switched on and allowed by its rule.
		/// </summary>
		public bool Visible
		{
			get
			{
				return visible && Allowed;
			}
			set
			{
				visible = value;
			}
		}

		public DetailQuote Copy()
		{
			DetailQuote copy = (DetailQuote)MemberwiseClone();
			return copy;
		}
	}
}
