/*
 * Holds a properties list and lets callBack replace it with another list.
 */
using System.Collections;
using Resources;

namespace Optimization {
	internal partial class PropertyBag : AppPaths.ISettingsGroup {
		internal PropertyBag(ArrayList al) {
			properties = al;
		}

		public ArrayList Properties {
			get {
				return properties;
			}
		}

		public void callBack(ArrayList v) {
			properties = v;
		}
	}
}
