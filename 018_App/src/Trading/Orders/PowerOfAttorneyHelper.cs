/*
 * Turns power-of-attorney selections into numeric user ids using the main connection's function
 * flag and rule values. ResolveUserId keeps an explicit id and otherwise looks up the primary
 * account's user in the login-to-id map parsed from the account's rule; ParsePoaId then accepts
 * only a positive long, returning -1 for everything else.
 */
using System.Collections.Generic;
using System.Linq;
using com.TalnoNor.Trading.cache;

namespace Trading.Orders
{
	public class PowerOfAttorneyHelper
	{
		/// <summary>
		/// Marks "no power of attorney"; ParsePoaId returns -1L for it.
		/// </summary>
		public const string NoPowerOfAttorney = "-1";

		public static bool IsPowerOfAttorneyEnabled()
		{
			return hv.AppContext.MainConnection.Value.IsFunctionAllowed("FUNCTION_POWER_OF_ATTORNEY", (Account)null);
		}

		public static List<PowerOfAttorneyUser> GetPowerOfAttorneyUsers(Account account)
		{
			var list = new List<PowerOfAttorneyUser>();
			var text = hv.AppContext.MainConnection.Value.GetRuleValue("VALUE_POWER_OF_ATTORNEY", account);
			if (string.IsNullOrEmpty(text))
			{
				return list;
			}

			return PowerOfAttorneyUser.Parse(text);
		}

		public static Dictionary<string, string> GetUserIdsByLogin(Account account)
		{
			// A duplicate login makes the first ToDictionary throw; the map is ordered by login
			// before being copied into the returned dictionary.
			return GetPowerOfAttorneyUsers(account)
				.ToDictionary(x => x.login, y => y.id.ToString())
				.OrderBy(kvp => kvp.Key)
				.ToDictionary(keyItem => keyItem.Key, valueItem => valueItem.Value);
		}

		public static string ResolveUserId(string selectedUserID, Account selectedAccount)
		{
			if (!string.IsNullOrEmpty(selectedUserID) && selectedUserID != NoPowerOfAttorney)
			{
				return selectedUserID;
			}

			if (selectedAccount == null)
			{
				// With no account the input comes back unchanged, whether null, empty or "-1".
				return selectedUserID;
			}

			var dictionary = GetUserIdsByLogin(selectedAccount);
			var key = (hv.FeatureFlags.UseAccountManager ? hv.AppContext.MainConnection.Value.AccountManager?.PrimaryAccount : hv.AppContext.MainConnection.Value.AccountStore.GetPrimaryAccount())?.User.ToString();
			if (key != null && dictionary.ContainsKey(key))
			{
				return dictionary[key];
			}

			return NoPowerOfAttorney;
		}

		public static long GetPoaFromTable(hr.OrderMessage pTable, Account account)
		{
			var poaStr = NoPowerOfAttorney;
			if (!string.IsNullOrEmpty(pTable.PowerOfAttorneyId))
			{
				poaStr = pTable.PowerOfAttorneyId;
			}

			return ParsePoaId(poaStr, account);
		}

		public static long ParsePoaId(string poaStr, Account account)
		{
			poaStr = ResolveUserId(poaStr, account);
			// Zero, negative or non-numeric ids all become -1L.
			if (!string.IsNullOrEmpty(poaStr) && long.TryParse(poaStr, out var result) && result > 0L)
			{
				return result;
			}

			return -1L;
		}

		public static long GetPoaFromHolder(OrderModifier mod, Account account)
		{
			if (mod == null)
			{
				return -1L;
			}

			return ParsePoaId(mod.Venue, account);
		}
	}
}
