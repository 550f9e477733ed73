/*
 * Declares IToolCacheController, with Reset by DataCacheToolToolType and a Cancel that returns a
 * bool.
 */
using com.TalnoNor.Trading.cache.Tools;

namespace Charting
{
    public interface IToolCacheController
    {
        void Reset(DataCacheToolToolType type);

        bool Cancel();
    }
}
