/*
 * Internal; two modes, 0 and 1, usable only inside this assembly.
 */
namespace Trading.Orders
{
    internal enum ThreadMode
    {
        ThreadModeValue0,

        ThreadModeValue1
    }
}
