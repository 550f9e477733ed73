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

	public static string GetKey<T>(T value) where T : Enum
	{
		return EnumDescriptionExtensions.GetDescription<T>(value);
	}

	public static string ufo<T>(T value) where T : Enum
	{
		return EnumLocalizer.GetKey<T>(value);
	}

	public static string ufo(Enum value)
	{
		return Charting3.EnumDescriptionHelper.GetDescription(value);
	}

	public static string GetName<T>(T value) where T : Enum
	{
		return Localization.Localizer.GetString(EnumLocalizer.GetKey<T>(value));
	}

	public static string GetText(Enum value)
	{
		return Localization.Localizer.GetString(Charting3.EnumDescriptionHelper.GetDescription(value));
	}
}
