/*
 * Declares a two-value order side; Side0 is zero, so it is the default.
 */
namespace App.Messages
{
    public enum OrderSide
    {
        Side0 = 0,
        Side1 = 1,
    }
}
