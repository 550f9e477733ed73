using System;

namespace App.Pricing
{
	public enum ViewMode
	{
		Normal = 0,
		Compact = 1,
		Detailed = 2,
		// The names the volatility smile uses for the side it draws (VolatilitySmileCalculator).
		Call = Normal,
		Put = Compact,
		Combined = Detailed,
	}

	public enum SortOrder
	{
		Ascending = 0,
		Descending = 1,
	}

	public enum LabelPosition
	{
		Top = 0,
		Bottom = 1,
		Left = 2,
		Right = 3,
	}

	public enum ExportFormat
	{
		Text = 0,
		Xml = 1,
		Binary = 2,
	}

	public enum BorderStyle
	{
		Solid = 0,
		Dashed = 1,
		Dotted = 2,
		Double = 3,
	}

	public enum AlignmentMode
	{
		Start = 0,
		Center = 1,
		End = 2,
	}

	/// <summary>
	/// Each member is a distinct bit, so a HasFlag(Execute) test is true only for a value
	/// that holds Execute.
	/// </summary>
	[Flags]
	public enum PermissionFlags
	{
		None = 0,
		Read = 1,
		Write = 2,
		Execute = 8,
		Administer = 4,
		// The names the option series visibility uses for its two sources (SeriesSelector,
		// RiskAnalysisSettingsModel): the option table and the chart, each a bit, ALL both.
		OPTION_TABLE = Read,
		CHART_TERMINAL = Write,
		ALL = OPTION_TABLE | CHART_TERMINAL,
		Execution = OPTION_TABLE,
		Internal = CHART_TERMINAL,
	}
}
