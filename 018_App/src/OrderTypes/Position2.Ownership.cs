using System.Collections.Generic;
using System.Linq;
using com.TalnoNor.Trading.cache;

namespace OrderTypes
{
	/// <summary>
	/// Whose position it is and whether the reverse commands may take it (the positions panel's checks).
	/// </summary>
	public partial class Position2
	{
		/// <summary>
		/// The position is in an account of the logged-in user of its connection; an account that names no
		/// user is taken as the user's own (the connection sends the user's accounts and the managed ones,
		/// and the managed ones carry their user).
		/// </summary>
		public bool IsMine()
		{
			User me = DataCache?.GetCurrentUser();
			User owner = Account?.User;
			if (me == null || owner == null)
				return Account != null;
			return owner.Id == me.Id;
		}

		/// <summary>The position's account is locked by somebody (a dealer), so the position is left alone.</summary>
		public bool IsBlocked() => Account != null && Account.LockedBySomebody;

		/// <summary>The open positions of the book that are the user's own (see IsMine).</summary>
		public static List<Position2> OpenMine(IEnumerable<Position2> positions) => positions == null ? new List<Position2>() : positions.Where(p => p != null && p.IsMine()).ToList();
	}
}
