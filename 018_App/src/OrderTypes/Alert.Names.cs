using System.Collections.Generic;
using System.ComponentModel;

namespace OrderTypes
{
	/// <summary>
	/// The names the alert condition editors use for the alert's condition groups.
	/// </summary>
	public partial class Alert
	{
		/// <summary>The alert's condition groups (= ConditionGroups).</summary>
		[Browsable(false)]
		public List<ConditionGroup> Groups
		{
			get { return ConditionGroups; }
			set { ConditionGroups = value; }
		}

		/// <summary>The alert's kind flags as the grid settings read them: a filter rule (FilterAlert), a row-colouring rule (ColoringAlert).</summary>
		[Browsable(false)]
		public bool IsFilter
		{
			get { return FilterAlert; }
			set { FilterAlert = value; }
		}

		[Browsable(false)]
		public bool IsColoring
		{
			get { return ColoringAlert; }
			set { ColoringAlert = value; }
		}
	}
}
