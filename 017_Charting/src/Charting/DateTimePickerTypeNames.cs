using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace Charting
{
    /// <summary>
    /// The volume profile's custom period offers the from-to range picker under the name
    /// KeepDateRange (its date range settings keep the range): the range picker.
    /// </summary>
    public static class DateTimePickerTypeNames
    {
        extension(DateTimePickerType)
        {
            public static DateTimePickerType KeepDateRange => DateTimePickerType.Range;
        }
    }
}
