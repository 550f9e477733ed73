/*
 * Declares three event delegates of the (sender, args) shape for value, status and data events,
 * and a five-member UpdateKind enum numbered 0 to 4.
 */
using App.Portfolio;
using LorbeVik.Cache.Instruments;

namespace Events2
{
    public delegate void ValueChangedHandler(object sender, ValueChangedEventArgs args);

    public delegate void StatusChangedHandler(object sender, StatusChangedEventArgs args);

    public delegate void DataReceivedHandler(object sender, DataReceivedEventArgs args);

    public enum UpdateKind : int
    {
        Kind0 = 0,
        Kind1 = 1,
        Kind2 = 2,
        Kind3 = 3,
        Kind4 = 4
    }
}
