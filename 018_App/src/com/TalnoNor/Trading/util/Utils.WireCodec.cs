using System;
using System.IO;
using System.IO.Compression;

namespace com.TalnoNor.Trading.util
{
    /// <summary>
    /// Helpers of the wire codec (times, compression), of files and of the start.
    /// </summary>
    public partial class Utils
    {
        /// <summary>
        /// .NET ticks of the Unix epoch (1970-01-01 UTC).
        /// </summary>
        private const long UnixEpochTicks = 621355968000000000L;

        #region wire times: milliseconds since 1970-01-01 UTC

        /// <summary>
        /// A DateTime's ticks as the wire carries them: milliseconds since the Unix epoch.
        /// </summary>
        public static long toTicks(long dotNetTicks)
        {
            return (dotNetTicks - Utils.UnixEpochTicks) / 10000L;
        }

        /// <summary>
        /// Wire milliseconds back to .NET ticks (for new DateTime(ticks, DateTimeKind.Utc)).
        /// </summary>
        public static long tomilliseconds(long unixMilliseconds)
        {
            return unixMilliseconds * 10000L + Utils.UnixEpochTicks;
        }

        #endregion

        #region compression of wire fields

        public static byte[] Compress(byte[] data)
        {
            using (MemoryStream output = new MemoryStream())
            {
                using (GZipStream zip = new GZipStream(output, CompressionMode.Compress, true))
                {
                    zip.Write(data, 0, data.Length);
                }
                return output.ToArray();
            }
        }

        public static byte[] Decompress(byte[] data)
        {
            using (MemoryStream input = new MemoryStream(data))
            using (GZipStream zip = new GZipStream(input, CompressionMode.Decompress))
            using (MemoryStream output = new MemoryStream())
            {
                zip.CopyTo(output);
                return output.ToArray();
            }
        }

        #endregion

        #region wire log

        /// <summary>
        /// Message types whose " in:"/" out:" lines are not written while IsDebug is on (the pings,
        /// which would flood the log).
        /// </summary>
        public static short[] UnloggedMessageTypes = new short[] { 57 };

        public static bool IsLoggedMessageType(short messageType)
        {
            return Array.IndexOf(Utils.UnloggedMessageTypes, messageType) < 0;
        }

        #endregion

        #region files and start

        /// <summary>
        /// Copies a folder's files to another (with its subfolders when recursive); existing files are
        /// replaced only with overwrite.
        /// </summary>
        public static void CopyDirectory(string source, string destination, bool recursive, bool overwrite)
        {
            DirectoryInfo dir = new DirectoryInfo(source);
            Directory.CreateDirectory(destination);
            foreach (FileInfo file in dir.GetFiles())
            {
                string target = Path.Combine(destination, file.Name);
                if (overwrite || !File.Exists(target))
                {
                    file.CopyTo(target, true);
                }
            }
            if (recursive)
            {
                foreach (DirectoryInfo sub in dir.GetDirectories())
                {
                    Utils.CopyDirectory(sub.FullName, Path.Combine(destination, sub.Name), true, overwrite);
                }
            }
        }

        #endregion

        #region program-wide switches

        /// <summary>
        /// New orders are confirmed before they are sent: the user's setting property.oe.confirmOrderCreate,
        /// which the confirmation dialog's "show next time" box turns off.
        /// </summary>
        public static bool SilentConfirmation = true;

        /// <summary>
        /// The product type of an instrument that names none.
        /// </summary>
        public static com.TalnoNor.Trading.cache.ProductType DefaultProductType = com.TalnoNor.Trading.cache.ProductType.General;

        /// <summary>
        /// The program's version as shown and reported (the entry assembly's).
        /// </summary>
        public static string GetVersionLabel()
        {
            System.Reflection.Assembly entry = System.Reflection.Assembly.GetEntryAssembly() ?? typeof(Utils).Assembly;
            return entry.GetName().Version.ToString();
        }

        /// <summary>
        /// When the running program's file was last written (the about screen shows it as the build date).
        /// </summary>
        public static DateTime GetRuntimeExecuteFileEditingTime()
        {
            System.Reflection.Assembly entry = System.Reflection.Assembly.GetEntryAssembly() ?? typeof(Utils).Assembly;
            return File.GetLastWriteTime(entry.Location);
        }

        /// <summary>
        /// The key the login logo was last transformed for (Localization2 re-transforms it when
        /// this changes); null: the logo is shown as it is.
        /// </summary>
        public static string aaca;

        #endregion
    }
}
