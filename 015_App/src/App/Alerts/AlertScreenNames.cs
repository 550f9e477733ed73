using System;

namespace App.Alerts
{
    /// <summary>
    /// The alert form's names for its expiration picker and its volume value: a date-and-time picker of
    /// future moments and the earliest day an alert may expire.
    /// </summary>
    internal static class AlertScreenNames
    {
        extension(com.TalnoNor.Trading.controls.AdvancedStyle.DateTimePickerType)
        {
        }

        extension(com.TalnoNor.Trading.util.Utils)
        {
            /// <summary>The earliest day an alert may expire: today (an expiration in the past is not offered).</summary>
            public static DateTime GetMinDate() => DateTime.Today;
        }

        extension(global::Charting.AccountLinking linking)
        {
        }

        extension(OrderTypes.BasketOrder order)
        {

            /// <summary>
            /// The alert's order takes its instrument again from the cache (by its description) and its quotes from it, as
            /// the form subscribes to the new instrument.
            /// </summary>
            public void RefreshInstrument()
            {
                order.SetInstrument(order.Description);
                order.SubscribeToQuotes();
            }
        }

        extension(Bindings2.ComboBoxHelper)
        {
            /// <summary>The value box takes the instrument's quantity rules for the account (precision, step, range; UiHelper).</summary>
            public static void ApplyQuantitySettings(com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedNumeric numeric, global::Trading.Orders.IInstrument instrument, TradeHistory.SessionSettings settings, com.TalnoNor.Trading.cache.Account account)
            {
                // UiHelper reads the terminal's session settings (a derived kind); another kind is passed as null,
                // which UiHelper replaces by the terminal's current session settings.
                ControlLayout.UiHelper.ApplyNumericSettings(numeric, instrument, settings as global::TradeHistory.SessionSettings, account);
            }
        }
    }
}
