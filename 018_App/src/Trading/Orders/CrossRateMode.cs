/*
 * Two cross-rate modes, 0 and 1; IInstrument.CrossRateForPositionsType holds one.
 */
namespace Trading.Orders
{
    public enum CrossRateMode
    {
        CrossRateModeValue0,

        CrossRateModeValue1
    }
}
