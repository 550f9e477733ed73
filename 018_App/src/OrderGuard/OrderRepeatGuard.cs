/*
 * Warns about placing the same order twice in quick succession. Settings supply an on/off flag and
 * a window in seconds. CheckOrderAllowed compares each order with the last allowed one, which is
 * kept in static fields, and SameOrderMessage gives the localized warning text with that window.
 */
using App.Localization;
using Charting;
using System;
using System.Collections;

namespace OrderGuard
{
    static class OrderRepeatGuard
    {
        private const string PARAM_WARN_IF_ORDER_REPEAT = "general.WarnIfOrderRepeat";

        private static bool _enabled;

        public static bool Enabled
        {
            get { return _enabled; }
            private set { _enabled = value; }
        }

        private static int _samePeriodInSeconds;

        private static int SamePeriodInSeconds
        {
            get { return _samePeriodInSeconds; }
            set { _samePeriodInSeconds = value; }
        }

        private static bool _disabledByDefault;
        public static bool DisabledByDefault
        {
            get { return _disabledByDefault; }
            private set { _disabledByDefault = value; }
        }

        private static OrderEntryValidator _prevOrderParamsContainer;
        private static DateTime _prevOrderParamsCreated;

        static OrderRepeatGuard()
        {
            SamePeriodInSeconds = 3; // 3 сек, если пользователь ничего другого не указал
            DisabledByDefault = !Localization2.IsHiddenLocale(PARAM_WARN_IF_ORDER_REPEAT);
        }

        /// <summary>
        /// Builds the settings entry that holds the flag and the window, limited to whole seconds
        /// from 1 to 60.
        /// </summary>
        public static DynProperty CreateSettingItem(string group, int sortIndex)
        {
            return new DynProperty(PARAM_WARN_IF_ORDER_REPEAT, new CheckedValue(Enabled, SamePeriodInSeconds), 186, group)
            {
                DecimalPlaces = 0,
                MinValue = 1,
                MaxValue = 60,
                Increment = 1,
                SortIndex = sortIndex
            };
        }

        /// <summary>
        /// Leaves the current values unchanged if the property is missing or does not hold a
        /// CheckedValue. Amount is cast to int, which drops any fraction.
        /// </summary>
        public static void LoadFrom(ArrayList properties)
        {
            var prop = DynProperty.FindProperty(properties, PARAM_WARN_IF_ORDER_REPEAT);
            if (prop == null)
                return;

            if (prop.Value is CheckedValue)
            {
                var orderValues = ((CheckedValue)prop.Value);
                Enabled = orderValues.IsChecked;
                SamePeriodInSeconds = (int)orderValues.Amount;
            }
        }

        /// <summary>
        /// Returns true when guarding is off, when there is no earlier order, when more than the
        /// window has passed, or when instrument, account, order type or operation differ.
        /// Instrument and account count as the same only if they are the same object.
        /// </summary>
        public static bool CheckOrderAllowed(OrderEntryValidator orderParamsContainer)
        {
            if (!Enabled)
                return true;

            OrderEntryValidator last = _prevOrderParamsContainer;
            OrderEntryValidator newOne = orderParamsContainer;
            DateTime lastTime = _prevOrderParamsCreated;
            DateTime now = DateTime.UtcNow;

            // The new order is saved up front, so every allowed path keeps it as the new
            // reference.
            _prevOrderParamsContainer = newOne;
            _prevOrderParamsCreated = now;

            if (last == null)
                return true;

            // Only a gap strictly longer than the window passes: with 3 seconds, a gap of exactly
            // 3.0 is still a repeat.
            double diffSec = (now - lastTime).TotalSeconds;
            if (diffSec > SamePeriodInSeconds)
                return true;

            if (!object.ReferenceEquals(newOne.Instrument, last.Instrument))
                return true;

            if (!object.ReferenceEquals(newOne.Account, last.Account))
                return true;

            if (newOne.OrderType != last.OrderType)
                return true;

            if (newOne.Operation != last.Operation)
                return true;

            // A blocked repeat puts back the earlier order and time, so the window runs from the
            // last allowed order. With a 3 s window: allowed at 0 s, blocked at 2 s, allowed again
            // at 3.5 s.
            _prevOrderParamsContainer = last;
            _prevOrderParamsCreated = lastTime;

            return false;
        }

        public static string SameOrderMessage =>
            Localization2.TranslateWithParams("general.trading.YouPlacedTheSameSecondOrder", new string[] { SamePeriodInSeconds.ToString() }, null);
    }
}
