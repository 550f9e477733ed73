using System.Runtime.CompilerServices;

namespace Runtime.Shared
{
	using System;
	using System.Reflection;

	/// <summary>
	/// Values are sparse (0, 1, 2, 10, 100, 0x65 = 101); do not assume a contiguous range.
	/// </summary>
	[Obfuscation(ApplyToMembers=true, Exclude=true)]
	public enum ProgramLanguage
	{
		OLDLanguage = 0,
		SELNOVIK = 1,
		MIKAEL_NOV = 2,
		EasyLanguage = 10,
		CSharp = 100,
		VB = 0x65,
		/// <summary>Not known yet: a module's info before its file is read.</summary>
		Unknown = -1,
		/// <summary>Any language: a module info that holds for every language.</summary>
		All = -2,
		/// <summary>No script language: a file the editor shows with plain-text colouring (never stored).</summary>
		PlainText = -3,
		/// <summary>The editor's name of EasyLanguage (EL).</summary>
		BasicEL = EasyLanguage
	}

    /// <summary>
    /// Implicit values; Empty sits at 4, not zero, so the default value is Strategy.
    /// </summary>
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum ProjectType
    {
        Strategy,
        Indicator,
        Autobroker,
        Package,
        Empty,
        Macros,
        NinjaIndicator,
        CustomColumn,
        SDK,
        Plugin,
        TableIndicator,
        /// <summary>Not known yet: a module's info before its file is read.</summary>
        Unknown = -1,
        // The builder's further kinds, which no module of this program is given: a chart-formula module, a
        // compiled C# module, a trading tool, an indicator source opened alone, a source-only project and a
        // group of indicators.
        Metastock = 100,
        CSharp = 101,
        NewRobot = 102,
        IndicatorFile = 103,
        Source = 104,
        IndicatorGroup = 105
    }

	/// <summary>
	/// Value order is shared with array DataType reports, so it must not be reordered.
	/// </summary>
	[Obfuscation(ApplyToMembers=true, Exclude=true)]
	public enum ScriptDataTypes
	{
		Int,
		Double,
		String,
		Boolean,
		Color,
		DateTime,
		Char,
		Void,
		Object,
		TimeSpan,
		ScriptInstrument,
		ScriptAccount,
		TimeInterval,
		TimeZoneInfo,
		/// <summary>Any type: a documented variable or event whose type the definition does not give.</summary>
		All,
		/// <summary>A type that cannot be resolved.</summary>
		Unknown = -1
	}

	[Obfuscation(ApplyToMembers=true, Exclude=true)]
	public enum ScriptFuncType
	{
		Internal,
		Imported,
		Exported,
		System
	}

	[Obfuscation(ApplyToMembers=true, Exclude=true)]
	public enum ScriptVarStruct
	{
		Scalar,
		StaticArray,
		DynamicArray
	}

	/// <summary>
	/// ReturnValue is last; the trailing comma is allowed and adds no member.
	/// </summary>
	[Obfuscation(ApplyToMembers=true, Exclude=true)]
	public enum ScriptVarTypes
	{
		Internal,
		Imported,
		Exported,
		Input,
		Local,
		ParamByVal,
		ParamByRef,
		ReturnValue,
	}
}
