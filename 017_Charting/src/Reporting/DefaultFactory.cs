/*
 * Gives the default image loader, a new SizedBitmapLoader on each call.
 */
namespace Reporting
{
    public static class DefaultFactory
    {
        public static IImageLoader Create()
        {
            return new SizedBitmapLoader();
        }
    }
}
