/*
 * Finds the power-of-attorney users allowed on an account and resolves which user id an order
 * should carry. The user list comes from the account rule value, parsed by
 * PowerOfAttorneyUser.Parse into a login-to-id map. An explicit id is used as given. Otherwise the
 * session's selected-account user is looked up by login in that map, and "-1" means none. Each
 * GetPoaId overload passes its input to the string version, which returns a positive long or -1.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using com.TalnoNor.Trading.cache;

namespace OrderTypes
{
	public class PowerOfAttorneyService
	{
		/// <summary>
		/// The same marker appears as the literal "-1" in the methods below.
		/// </summary>
		public const string NoPoaUserId = "-1";


		public static bool IsPowerOfAttorneyEnabled()
		{
			return TradeHistory.TradeApplication.Instance.TradeManager.IsFunctionAllowed("FUNCTION_POWER_OF_ATTORNEY", null);
		}

		public static List<PowerOfAttorneyUser> GetPoaUsers(Account account)
		{
			List<PowerOfAttorneyUser> list = new List<PowerOfAttorneyUser>();
			string text = TradeHistory.TradeApplication.Instance.TradeManager.GetRuleValue("VALUE_POWER_OF_ATTORNEY", account);
			if (string.IsNullOrEmpty(text))
			{
				return list;
			}
			return PowerOfAttorneyUser.Parse(text);
		}

		public static Dictionary<string, string> GetPoaUserMap(Account account)
		{
			// ToDictionary throws on duplicate or null logins. The map is sorted by login and then
			// copied into a new dictionary.
			return (from kvp in GetPoaUsers(account).ToDictionary((PowerOfAttorneyUser x) => x.login, (PowerOfAttorneyUser y) => y.id.ToString())
					orderby kvp.Key
					select kvp).ToDictionary(keyItem => keyItem.Key, valueItem => valueItem.Value);
		}

		public static string ResolveUserId(string selectedUserID, Account selectedAccount)
		{
			// Example: "42" is returned as is; only an empty id or "-1" triggers the lookup.
			if (!string.IsNullOrEmpty(selectedUserID) && selectedUserID != "-1")
			{
				return selectedUserID;
			}
			if (selectedAccount == null)
			{
				// Without an account there is no map, so the input comes back unchanged, including
				// empty.
				return selectedUserID;
			}
			Dictionary<string, string> dictionary = GetPoaUserMap(selectedAccount);
			// The key is the user of the session's selected account, not of selectedAccount.
			string key = TradeHistory.TradeApplication.Instance.Session.SelectedAccount.User.ToString();
			if (dictionary.ContainsKey(key))
			{
				return dictionary[key];
			}
			return "-1";
		}

		public static long GetPoaId(App.Messages.OrderMessageBase pTable, Account account)
		{
			string poaStr = "-1";
			// Empty remarks become "-1", which then goes through the login lookup.
			if (!string.IsNullOrEmpty(pTable.Remarks))
			{
				poaStr = pTable.Remarks;
			}
			return GetPoaId(poaStr, account);
		}

		public static long GetPoaId(string poaStr, Account account)
		{
			poaStr = ResolveUserId(poaStr, account);
			long result;
			// Non-numeric, zero and negative ids all collapse to -1.
			if (!string.IsNullOrEmpty(poaStr) && long.TryParse(poaStr, out result) && result > 0)
			{
				return result;
			}
			return -1L;
		}

		public static long GetPoaId(ModifyOrderData mod, Account account)
		{
			if (mod == null)
			{
				return -1L;
			}
			return GetPoaId(mod.PowerOfAttorney, account);
		}
	}
}
