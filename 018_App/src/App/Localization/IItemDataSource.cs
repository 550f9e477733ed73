/*
 * Disposable source that returns string arrays for an item id and numeric value, and lists its
 * item keys.
 */
using System;
using System.Collections.Generic;

namespace App.Localization
{
	public interface IItemDataSource : IDisposable
	{
		string[] GetValue(double dataX, string itemId);
		List<string> GetItemKeys();
	}
}
