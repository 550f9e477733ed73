using System.Collections.Generic;

namespace Screens
{
	/// <summary>
	/// Account fields are the same field when their keys are (several accounts report the same field; one
	/// check box is offered for it).
	/// </summary>
	internal class AccountFieldComparer : IEqualityComparer<AccountFieldInfo>
	{
		public bool Equals(AccountFieldInfo x, AccountFieldInfo y)
		{
			if (ReferenceEquals(x, y))
			{
				return true;
			}
			if (x == null || y == null)
			{
				return false;
			}
			return x.Key == y.Key;
		}

		public int GetHashCode(AccountFieldInfo obj)
		{
			return obj?.Key?.GetHashCode() ?? 0;
		}
	}
}
