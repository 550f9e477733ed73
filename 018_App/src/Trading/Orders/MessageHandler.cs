/*
 * Callback receiving one TextMessageItem.
 */
using com.TalnoNor.Trading.message;

namespace Trading.Orders
{
    public delegate void MessageHandler(TextMessageItem message);
}
