/*
 * Narrows a selection of orders and positions to those whose accounts the user agrees to act on.
 * Each entry point turns its input into a list of PositionBase: the string overload by looking up
 * open, then closed, items by id, and the ArrayList overload by type filtering. Each then passes
 * that list to the generic FilterAccessibleItems. That method asks ConfirmForeignAccount about
 * each distinct account once per call and keeps items in input order.
 */
using BrokerModels;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using com.TalnoNor.Trading.cache;
using System.Windows.Forms;
using com.TalnoNor.Trading.manager;
using PositionRecord = OrderTypes.PositionBase;
using CachedOrder = OrderTypes.PositionBase;
using ClosedPosition = OrderTypes.Position2;

namespace Trading.Orders2
{
    internal partial class OrderFilter
    {
        /// <summary>
        /// Returns true without prompting unless the phone-dealer application is active, the user
        /// can administer users, and the account belongs to a login other than the session's. Only
        /// in that case does the Yes/No answer decide.
        /// </summary>
        public static bool ConfirmForeignAccount(Account acc)
        {
            bool result = true;
            bool flag = LogInManager.Instance.IsApplicationActivated("FUNCTION_PHONEDEALER") && LogInManager.Instance.CanAccessFunc("FUNCTION_USERSADMIN", null) && acc != null && acc.UserLogin != acc.DataCache.getUserSessionLogin();
            if (flag)
            {
                result = (ForeignAccountPrompt.Show(acc.UserLogin) == DialogResult.Yes);
            }
            return result;
        }

        /// <summary>
        /// Ids found neither as open orders or positions nor as closed positions are dropped
        /// silently. The result holds the ids of the kept items, in input order.
        /// </summary>
        public static List<string> FilterAccessibleItems(List<string> PosIds)
        {
            List<PositionRecord> list = new List<PositionRecord>();
            int i = 0;
            while (i < PosIds.Count)
            {
                // Open items are looked up first, so an id that exists in both caches resolves to
                // the open record.
                CachedOrder obj = LogInManager.Instance.DCache.OpenOrdersCache.getBaseOrderPosition(PosIds[i]);
                bool flag = obj != null;
                if (flag)
                {
                    list.Add(obj);
                }
                else
                {
                    ClosedPosition obj2 = LogInManager.Instance.DCache.OpenOrdersCache.getClosedPosition(PosIds[i]);
                    bool flag2 = obj2 != null;
                    if (flag2)
                    {
                        list.Add(obj2);
                    }
                }
                i++;
            }
            list = OrderFilter.FilterAccessibleItems<PositionRecord>(list);
            List<string> list2 = new List<string>();
            bool flag3 = list != null;
            if (flag3)
            {
                for (int j = 0; j < list.Count; j++)
                {
                    list2.Add(list[j].GetId());
                }
            }
            return list2;
        }

        /// <summary>
        /// Elements that are not PositionBase, including nulls, are dropped before filtering.
        /// </summary>
        public static ArrayList FilterOrdersOrPositions(ArrayList ordersOrPositions)
        {
            List<PositionRecord> list = new List<PositionRecord>();
            for (int i = 0; i < ordersOrPositions.Count; i++)
            {
                PositionRecord obj = ordersOrPositions[i] as PositionRecord;
                bool flag = obj != null;
                if (flag)
                {
                    list.Add(obj);
                }
            }
            list = OrderFilter.FilterAccessibleItems<PositionRecord>(list);
            ArrayList arrayList = new ArrayList();
            bool flag2 = list != null;
            if (flag2)
            {
                arrayList.AddRange(list);
            }
            return arrayList;
        }

        /// <summary>
        /// Items with a null entry or null account, or any item while DCache is null, are excluded.
        /// Decisions are cached per account, so for items on accounts A, A, B, the user is prompted
        /// once for A and once for B. Declining B while confirming A keeps the first two items.
        /// </summary>
        public static List<T> FilterAccessibleItems<T>(List<T> selectedBaseOrdersPositions) where T : PositionRecord
        {
            Dictionary<Account, bool> dictionary = new Dictionary<Account, bool>();
            List<T> list = new List<T>();
            for (int i = 0; i < selectedBaseOrdersPositions.Count; i++)
            {
                bool flag = selectedBaseOrdersPositions[i] != null && selectedBaseOrdersPositions[i].GetAccount() != null && LogInManager.Instance.DCache != null;
                if (flag)
                {
                    // The first item of an account triggers the prompt. Later items reuse the
                    // stored answer, so a declined account costs only one prompt.
                    bool flag2 = !dictionary.ContainsKey(selectedBaseOrdersPositions[i].GetAccount());
                    if (flag2)
                    {
                        bool flag3 = OrderFilter.ConfirmForeignAccount(selectedBaseOrdersPositions[i].GetAccount());
                        if (flag3)
                        {
                            dictionary.Add(selectedBaseOrdersPositions[i].GetAccount(), true);
                            list.Add(selectedBaseOrdersPositions[i]);
                        }
                        else
                        {
                            dictionary.Add(selectedBaseOrdersPositions[i].GetAccount(), false);
                        }
                    }
                    else
                    {
                        bool flag4 = false;
                        bool flag5 = dictionary.TryGetValue(selectedBaseOrdersPositions[i].GetAccount(), out flag4);
                        if (flag5)
                        {
                            bool flag6 = flag4;
                            if (flag6)
                            {
                                list.Add(selectedBaseOrdersPositions[i]);
                            }
                        }
                    }
                }
            }
            return list;
        }
    }
}
