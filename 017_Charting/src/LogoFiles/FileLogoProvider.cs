/*
 * Keeps instrument logos as SVG files named {id}.svg in the program's logos folder, and downloads
 * them with WebClient. The constructor creates the folder. Exists, GetInstrumentLogoPath and
 * GetAddress only build or test that path. Download and delete errors are logged and not rethrown,
 * so callers never receive an exception from them.
 */
using com.TalnoNor.Trading.util;
using System;
using System.IO;
using System.Net;

namespace LogoFiles
{
    // The program's folders, not 015's namespace AppPaths.
    using AppPaths = Charting.AppConfig;

    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    internal class FileLogoProvider : IAddressRegistry
    {
        public FileLogoProvider()
        {
            AppPaths.EnsureDirectoryExists(AppPaths.GetLogosFolderPath());
        }

        public bool Exists(string id)
        {
            var p = Path.Combine(AppPaths.GetLogosFolderPath(), $"{id}.svg");
            return File.Exists(p);
        }

        public void SetAddress(string id, string address)
        {
            try
            {
                using (var client = new WebClient())
                {
                    client.DownloadFile(address, Path.Combine(AppPaths.GetLogosFolderPath(), $"{id}.svg"));
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        public void RemoveByPrefix(string prefix)
        {
            try
            {
                // The pattern matches every file whose name begins with the prefix; LogoFileHelper
                // passes TradableId followed by an underscore. An exception ends the loop, leaving
                // any remaining matches in place.
                foreach (var filePath in Directory.GetFiles(AppPaths.GetLogosFolderPath(), $"{prefix}*"))
                {
                    File.Delete(filePath);
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        public string GetInstrumentLogoPath(string id)
        {
            return Path.Combine(AppPaths.GetLogosFolderPath(), $"{id}.svg");
        }

        /// <summary>The local file of the logo of that id.</summary>
        public string GetAddress(string id)
        {
            return GetInstrumentLogoPath(id);
        }
    }
}
