using System.Collections;

namespace Bindings
{
	internal partial class PropertyBag
	{
		private ArrayList properties;
	}
}
