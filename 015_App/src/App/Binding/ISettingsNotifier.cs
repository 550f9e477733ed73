/*
 * Lets a settings source announce that its settings changed, through a plain EventHandler event.
 */
using System;

namespace App.Binding
{
	public interface ISettingsNotifier
	{
		event EventHandler SettingsChanged;
	}
}
