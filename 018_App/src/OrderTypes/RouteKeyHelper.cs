/*
 * Declares a public class in OrderTypes that has no members.
 */
namespace OrderTypes
{
    public class RouteKeyHelper
    {
    }
}
