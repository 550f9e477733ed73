/*
 * Exposes a property list and takes an updated list back through callBack.
 */
using System.Collections;

namespace Charting
{
	public interface ActionBase
	{
		ArrayList Properties
		{
			get;
		}

		void callBack(ArrayList properties);
	}
}
