/*
 * Supplies the order-entry choices for execution algorithm and on-behalf-of user, builds them as
 * DynProperty entries and checks them. CreateOrderProperties and ValidateOrderProperties share the
 * two property keys, and NotSelectedValue (-1) marks "no user" in the combo, in the default
 * property value and in the check. The user list comes from the VALUE_ON_BEHALF_OF_USERS rule
 * value, decoded from JSON by ExecutionUser.Parse. The dealer-admin function permission decides
 * whether a user must be picked.
 */
using com.TalnoNor.Trading.cache;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TradeHistory;
using Charting;
using Dialogs;
using com.TalnoNor.Trading.util;
using Core.Json;
using Core.Enums;
using OrderTypes;

namespace OrderTypes
{
    public static partial class OrderExecutionHelper
    {
        /// <summary>
        /// An ExecutionUser whose id is -1 would look the same as no selection.
        /// </summary>
        public const int NotSelectedValue = -1;
        public static bool IsDealerAdmin
            => TradeApplication.Instance.TradeManager.IsFunctionAllowed("FUNCTION_DEALER_ADMIN");
        /// <summary>
        /// The order entry offers the owner (on-behalf-of user) combo to a dealer admin, the one
        /// ValidateOrderProperties asks to name that user.
        /// </summary>
        public static bool IsOwnerSelectionAvailable()
            => IsDealerAdmin;
        /// <summary>
        /// Null when no user is logged in or the user's Id is not an integer.
        /// </summary>
        public static int? CurrentUserPin
        {
            get
            {
                var user = TradeApplication.Instance.TradeManager.CurrentUser;
                if (user == null || !int.TryParse(user.Id, out var pin))
                    return null;
                return pin;
            }
        }

        public static List<Utils.ComboItem> GetAlgorithmItems()
            => new List<Utils.ComboItem>()
            {
                new Utils.ComboItem(GetAlgorithmName(ExecutionForManualAlgorithm.Manual), ExecutionForManualAlgorithm.Manual),
                new Utils.ComboItem(GetAlgorithmName(ExecutionForManualAlgorithm.Auto), ExecutionForManualAlgorithm.Auto),
                new Utils.ComboItem(GetAlgorithmName(ExecutionForManualAlgorithm.VWAP), ExecutionForManualAlgorithm.VWAP),
                new Utils.ComboItem(GetAlgorithmName(ExecutionForManualAlgorithm.TWAP), ExecutionForManualAlgorithm.TWAP),
                new Utils.ComboItem(GetAlgorithmName(ExecutionForManualAlgorithm.DARK_POOL_TRADING), ExecutionForManualAlgorithm.DARK_POOL_TRADING),
                new Utils.ComboItem(GetAlgorithmName(ExecutionForManualAlgorithm.PERCENTAGE_OF_VOLUME), ExecutionForManualAlgorithm.PERCENTAGE_OF_VOLUME)
            };

        /// <summary>
        /// The not-selected entry goes first, ahead of the users, each shown by login with its id
        /// as value.
        /// </summary>
        public static List<Utils.ComboItem> GetOnBehalfOfItems()
        {
            var result = GetOnBehalfOfUsers().Select(x => new Utils.ComboItem(x.login, x.id)).ToList();
            result.Insert(0, new Utils.ComboItem(Localization2.Translate("controls.ExecutionControl.NotSelected"), NotSelectedValue));
            return result;
        }
        /// <summary>
        /// Fetches the rule value and parses it again on each call.
        /// </summary>
        public static List<ExecutionUser> GetOnBehalfOfUsers()
            => ExecutionUser.Parse(TradeApplication.Instance.TradeManager.GetRuleValue("VALUE_ON_BEHALF_OF_USERS", null));

        public static ArrayList CreateOrderProperties(ExecutionForManualAlgorithm? executionAlgorithm, int? executionSelectedUser)
        {
            var props = new ArrayList();
            // Missing inputs fall back to Manual and NotSelectedValue, so a new property set fails
            // validation for a dealer admin until a user is chosen.
            var algo = executionAlgorithm ?? ExecutionForManualAlgorithm.Manual;
            int pin = executionSelectedUser ?? NotSelectedValue;
            props.Add(new DynProperty("controls.ExecutionControl.OrderAlgorithm", algo,
                185, "property.Order Entry"));
            props.Add(new DynProperty("controls.ExecutionControl.OnBehalfOf", pin,
                185, "property.Order Entry"));
            return props;
        }
        /// <summary>
        /// Check if Execution Algorithm and Execution for(pin) properties are valid
        /// </summary>
        /// <param name="props">Set of Order properties to check</param>
        /// <returns>True if properties are valid</returns>
        public static bool ValidateOrderProperties(ArrayList props)
        {
            var algorithm = DynProperty.FindProperty(props, "controls.ExecutionControl.OrderAlgorithm");
            // Only a dealer admin with the Manual algorithm must name a user; any other algorithm,
            // or a set without the algorithm property, passes.
            if (IsDealerAdmin && algorithm != null && (ExecutionForManualAlgorithm)algorithm.Value == ExecutionForManualAlgorithm.Manual)
            {
                var pin = DynProperty.FindProperty(props, "controls.ExecutionControl.OnBehalfOf");
                // A missing OnBehalfOf property passes; only the -1 marker shows the message and
                // returns false.
                if (pin != null && (int)pin.Value == NotSelectedValue)
                {
                    MessageBoxes.ShowMessage(Localization2.Translate("panels.visualTrading.OnBehalfOfNotSupported"), null);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The text comes from the enum member's description through EnumDescriptionExtensions.
        /// </summary>
        public static string GetAlgorithmName(com.TalnoNor.Trading.cache.ExecutionForManualAlgorithm algorithm)
            => EnumDescriptionExtensions.GetDescription(algorithm);
    }
}

namespace com.TalnoNor.Trading.cache
{
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class ExecutionUser
    {
        public string login;
        public int id;
        /// <summary>
        /// A null or empty string, and text that fails to deserialize, both give an empty list; the
        /// failure is logged with the raw text and the error message.
        /// </summary>
        public static List<ExecutionUser> Parse(string json)
        {
            if (string.IsNullOrEmpty(json))
                return new List<ExecutionUser>();
            try
            {
                return JsonHelper.Deserialize<List<ExecutionUser>>(json);
            }
            catch (Exception e)
            {
                Utils.Log("ExecutionUser", $"Can't parse json {json} ::{e.Message}", QuoteField2.Logic);
                return new List<ExecutionUser>();
            }
        }
    }
}
