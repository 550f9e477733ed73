/*
 * Treats LookupItem instances as equal by Name alone, ignoring Priority, so hashed collections and
 * Distinct keep one per name.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace App.ConnectionSetup
{
	internal class LookupItemNameComparer : IEqualityComparer<LookupItem>
	{
		public bool Equals(LookupItem x, LookupItem y)
		{
			return x.Name.Equals(y.Name);
		}

		public int GetHashCode(LookupItem obj)
		{
			return obj.Name.GetHashCode();
		}
	}
}
