/*
 * Internal enums for chart drawings: creation mode, line data format and style, selection and lock
 * state, mark icons, and a choice between close and high-low prices. Each enum is numbered from 0
 * by position.
 */
using System.Runtime.CompilerServices;

namespace Runtime.Script.Charts.Drawings
{
	using System.Reflection;

	[Obfuscation(ApplyToMembers=true, Exclude=true)]
	internal enum CreationMode
	{
		Manually,
		Programmatically
	}

	[Obfuscation(ApplyToMembers=true, Exclude=true)]
	internal enum DrawingLineDataFormat
	{
		None,
		Degree
	}
	
	[Obfuscation(ApplyToMembers=true, Exclude=true)]
	internal enum DrawingLineStyle
	{
	   Line,
	   DottedLine,
	   IsoDot,
	   ShapedLine,
	   DottedLineWide,
	   Dash
	}

	[Obfuscation(ApplyToMembers=true, Exclude=true)]
	internal enum DrawingSelectionState
	{
		/// <summary>
		/// As the zero value, None is what an unset field or default(DrawingSelectionState) holds;
		/// Line, Unlocked and Manually play the same part in their enums.
		/// </summary>
		None,
		Hovered,
		Selected
	}

	[Obfuscation(ApplyToMembers=true, Exclude=true)]
	internal enum DrawingState
	{
		Unlocked,
		Locked
	}

	[Obfuscation(ApplyToMembers=true, Exclude=true)]
	internal enum MarkIcons
	{
		DollarMark,
		QuestionMark,
		ExclamationMark,
		CrossMark,
		SmileMark,
		WideSmileMark,
		SorrowMark,
		ArrowDownMark,
		ArrowLeftMark,
		ArrowRightMark,
		ArrowTopMark
	}

	[Obfuscation(ApplyToMembers=true, Exclude=true)]
	internal enum PriceTypePPZ
	{
		Close,
		HighLow
	}
}
