using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;

namespace GradationScale
{
    /// <summary>
    /// The heatmap's instrument logos: registering the loaded stocks fetches their logos (the instrument image cache: the
    /// logo file is downloaded when missing) ahead of need, in the background; the info strip then asks for a stock's
    /// logo at its size and gets the one kept (or loads it then). A stock with no logo file gets its letter badge.
    /// </summary>
    internal static class UiDispatcher
    {
        private const int DefaultLogoSize = 32;
        private static readonly ConcurrentDictionary<(LorbeVik.Cache.Instruments.InstrumentDescription, int), Image> logos =
            new ConcurrentDictionary<(LorbeVik.Cache.Instruments.InstrumentDescription, int), Image>();

        /// <summary>Fetches the logos of the stocks (at the info strip's size) that are not kept yet.</summary>
        public static void RegisterInstruments(List<InstrumentInfo> instruments)
        {
            if (instruments == null)
                return;
            foreach (InstrumentInfo instrument in instruments)
                GetIndexLogo(instrument, DefaultLogoSize);
        }

        /// <summary>The stock's logo at the size (square), kept once loaded (the letter badge without a logo file).</summary>
        public static Image GetIndexLogo(InstrumentInfo instrument, int size)
        {
            if (instrument == null || instrument.Instrument == null || instrument.InstrumentDescription == null)
                return null;
            var key = (instrument.InstrumentDescription, size);
            Image logo;
            if (logos.TryGetValue(key, out logo))
                return logo;
            logo = App.Rendering.InstrumentImageCache.GetInstrumentLogoOfSize(instrument.Instrument, new Size(size, size));
            if (logo != null)
                logos[key] = logo;
            return logo;
        }
    }
}
