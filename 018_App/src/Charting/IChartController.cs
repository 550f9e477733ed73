/*
 * Chart control surface: reset and refresh, create objects from a Hashtable of parameters, and
 * style, select or remove items by integer id.
 */
using System.Collections;

namespace Charting
{
	public interface IChartController
	{
		void Reset();

		object CreateObject(ScreenType type, Hashtable parameters);

		void Refresh();

		void RemoveItem(int id);

		void SetItemStyle(int id, PenStyle colorStyleWidth);

		void SetAbsoluteMode(bool isAbsolute);

		double? GetItemHeight();

		void SelectItem(int id);
	}
}
