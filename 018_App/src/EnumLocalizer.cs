using System;
using Core.Enums;

/// <summary>
/// The localization key of an enum value is its [Description] (else its name); the text is that
/// key's translation.
/// </summary>
public class EnumLocalizer
{
	protected EnumLocalizer()
	{
	}

	public static string GetName<T>(T value) where T : Enum
	{
		return Charting.Localization2.Translate(EnumDescriptionExtensions.GetDescription<T>(value));
	}

	public static string GetText(Enum value)
	{
		return Charting.Localization2.Translate(Charting3.EnumDescriptionHelper.GetDescription(value));
	}
}
