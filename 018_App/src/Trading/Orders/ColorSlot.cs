/*
 * Internal enum of thirty-eight slots. None has an explicit value, so they run from 0 to 37 with
 * no gaps, and default(ColorSlot) is ColorSlotValue0. Any stored number maps straight to a slot by
 * position, so inserting a member shifts every later value. Only this assembly can use it.
 */
namespace Trading.Orders
{
    internal enum ColorSlot
    {
        ColorSlotValue0,

        ColorSlotValue1,

        ColorSlotValue2,

        ColorSlotValue3,

        ColorSlotValue4,

        ColorSlotValue5,

        ColorSlotValue6,

        ColorSlotValue7,

        ColorSlotValue8,

        ColorSlotValue9,

        ColorSlotValue10,

        ColorSlotValue11,

        ColorSlotValue12,

        ColorSlotValue13,

        ColorSlotValue14,

        ColorSlotValue15,

        ColorSlotValue16,

        ColorSlotValue17,

        ColorSlotValue18,

        ColorSlotValue19,

        ColorSlotValue20,

        ColorSlotValue21,

        ColorSlotValue22,

        ColorSlotValue23,

        ColorSlotValue24,

        ColorSlotValue25,

        ColorSlotValue26,

        ColorSlotValue27,

        ColorSlotValue28,

        ColorSlotValue29,

        ColorSlotValue30,

        ColorSlotValue31,

        ColorSlotValue32,

        ColorSlotValue33,

        ColorSlotValue34,

        ColorSlotValue35,

        ColorSlotValue36,

        ColorSlotValue37
    }
}
