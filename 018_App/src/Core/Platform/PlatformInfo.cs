/*
 * Reports whether the process runs on Linux or Windows. It checks once in the static constructor
 * and caches both answers; on any other OS, such as macOS, both are false.
 */
using System.Runtime.InteropServices;

namespace Core.Platform
{
    public static class PlatformInfo
    {
        private static readonly bool isLinux;
        private static readonly bool isWindows;

        static PlatformInfo() {
            isLinux = RuntimeInformation.IsOSPlatform(OSPlatform.Linux);
            isWindows = RuntimeInformation.IsOSPlatform(OSPlatform.Windows);
        }

        public static bool IsLinux => isLinux;

        public static bool IsWindows => isWindows;
    }
}
