/*
 * Lists the position figures an info control can show; None is 0, so default(PositionInfoTypeEnum)
 * is None.
 */
using System.Reflection;

namespace com.TalnoNor.Trading.controls.element.PositionInfoControl
{
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum PositionInfoTypeEnum
    {
        None,
        PLByCurrency,
        PLByTicks,
        AverageOpenPrice,
        BreakEven,
        NetQTY,
        LongShortQty
    }
}
