/*
 * Callback that receives a single string id.
 */
namespace Trading.Orders
{
    public delegate void TextHandler(string id);
}
