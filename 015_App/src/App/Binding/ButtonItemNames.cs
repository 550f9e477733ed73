using System;

namespace App.Binding
{
	/// <summary>
	/// The settings form's button field (type 202) holds a Charting.ButtonItem (a button's text and its click
	/// handler); the form reads them as Caption and ClickHandler.
	/// </summary>
	internal static class ButtonItemNames
	{
		extension(global::Charting.ButtonItem item)
		{
			public string Caption => item.text;
		}
	}
}
