using System.Drawing;

namespace Charting
{
    /// <summary>
    /// Loads an instrument's logo for the watermark: the logo file is downloaded from the
    /// instrument's logo address into the logos folder when it is not there yet (as the
    /// instrument image cache does) and drawn at the size asked through the program's image
    /// loader (SVG or image file). Null when the instrument has no logo address, the size is
    /// empty, or the file cannot be had.
    /// </summary>
    public static class LogoLoader
    {
        private static readonly LogoFiles.FileLogoProvider logosProvider = new LogoFiles.FileLogoProvider();

        public static Image LoadLogo(Trading.Orders.IInstrument instrument, Size size)
        {
            if (instrument == null || string.IsNullOrEmpty(instrument.LogoAddress) || size.Width <= 0 || size.Height <= 0)
                return null;

            try
            {
                if (!LogoFiles.LogoFileHelper.HasLogo(logosProvider, instrument))
                    LogoFiles.LogoFileHelper.RefreshLogo(logosProvider, instrument);

                string path = LogoFiles.LogoFileHelper.GetLogoPath(logosProvider, instrument);
                if (string.IsNullOrEmpty(path) || !System.IO.File.Exists(path))
                    return null;

                var loader = global::Charting.Localization2.ImageOrSvgLoader;
                return loader != null ? loader(path, size) : null;
            }
            catch (System.Exception ex)
            {
                com.TalnoNor.Trading.util.Utils.LogError(ex);
                return null;
            }
        }
    }
}
