/*
 * Keeps an ArrayList of properties that callBack replaces and the Properties getter returns.
 */
using System.Collections;

namespace Bindings
{
	internal partial class PropertyBag : Resources.IPropertyProvider
	{
		public ArrayList Properties
		{
			get
			{
				return properties;
			}
		}

		public void callBack(ArrayList properties)
		{
			this.properties = properties;
		}
	}
}
