namespace App.Panels
{
    /// <summary>
    /// Bindings2.ComboBoxHelper.BindOrderPriceEditor as the chart's inline order editor calls it: the price box takes
    /// the instrument's price format - its decimals and one tick (the smallest price step) per arrow press.
    /// The session settings and the account are taken as the caller passes them; the price format depends on neither.
    /// </summary>
    public static class ComboBoxHelperPriceNames
    {
        extension(global::Bindings2.ComboBoxHelper)
        {
            public static void BindOrderPriceEditor(global::com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedNumeric editor, object instrument, object settings, object account)
            {
                global::Trading.Orders.IInstrument inst = instrument as global::Trading.Orders.IInstrument;
                if (editor == null || inst == null)
                {
                    return;
                }
                int decimals = System.Math.Max(0, System.Math.Min(28, inst.getPrecision()));
                editor.DecimalPlaces = decimals;
                editor.Increment = (decimal)System.Math.Pow(10, -decimals);
            }
        }
    }
}
