using System.Collections;
using System.Xml;

namespace AppPaths
{
	/// <summary>
	/// A setting field (ChartStyles.PropertyItem: name, value, type code, group) under the name the settings form and
	/// the settings of the panels use.
	/// </summary>
	public partial class ConnectionField : ChartStyles.PropertyItem
	{
		public ConnectionField()
		{
		}

		public ConnectionField(string name, object value, int type, string group)
			: base(name, value, type, group)
		{
		}

		public ConnectionField(string name, object value, int type, string group, string parentGroup)
			: base(name, value, type, group, parentGroup)
		{
		}

		public ConnectionField(string name, object value, int type, string group, object[] what)
			: base(name, value, type, group, what)
		{
		}

		public ConnectionField(XmlNode what)
			: base(what)
		{
		}

		/// <summary>The field of that name in the list (null when there is none).</summary>
		public static ConnectionField getPropertyVo(ArrayList properties, string name)
		{
			return Find(properties, name) as ConnectionField;
		}

		/// <summary>The field's layout flags (the item's Flags bits) as the settings form reads them.</summary>
		public new PropertyFlags Flags
		{
			get { return (PropertyFlags)base.Flags; }
			set { base.Flags = (int)value; }
		}

		/// <summary>
		/// Whether the field's numeric editor takes a minus sign: only when the field's range reaches below zero
		/// (a field with no minimum of its own keeps the unbounded default, which does).
		/// </summary>
		public bool AllowMinus
		{
			get { return MinValue < 0; }
		}

		/// <summary>
		/// The object the field stands for (e.g. the product of a product notification switch), kept with it so
		/// the field's change can be applied to that object.
		/// </summary>
		public object RelatedObject { get; set; }

		/// <summary>
		/// The step the field's numeric editor rounds its value to, and the factor it shows the value with; 0 when
		/// the field has none of its own (the editor keeps its defaults).
		/// </summary>
		public double RoundTo { get; set; }
		public double Coefficient { get; set; }

		/// <summary>The name the field's editor is given instead of the field's name (null: the field's name).</summary>
		public string ControlName { get; set; }

		/// <summary>Set by a field whose change alters the list of fields shown: the form builds its rows again.</summary>
		public bool NeedsRefresh { get; set; }

		/// <summary>The folder the field's file dialog opens in while the field has no path (null: the dialog's own).</summary>
		public string FileFolder { get; set; }

		/// <summary>Whether the field's account choice offers all accounts at once, and may be left empty.</summary>
		public bool AllowAll { get; set; }
		public bool AllowNone { get; set; }

		/// <summary>How the field's value is written for showing (the column header text with its line breaks restored);
		/// null: as it is.</summary>
		public System.Func<object, string> ValueFormatter { get; set; }

		/// <summary>The search the field's numeric editor offers; null: none.</summary>
		public FieldSearchOptions SearchOptions { get; set; }

		/// <summary>The settings form's handler of the field's changes, cleared when the form goes so the field no longer
		/// calls into it.</summary>
		public System.Action<ConnectionField> ChangedCallback { get; set; }
	}
}
