/*
 * Four paper states, with explicit values 0 to 3.
 */
namespace Trading.Orders
{
    public enum PaperState
    {
        PaperStateValue0 = 0,

        PaperStateValue1 = 1,

        PaperStateValue2 = 2,

        PaperStateValue3 = 3
    }
}
