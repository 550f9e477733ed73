using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using Xunit;

namespace Tests.Startup019
{
    public class StartTests
    {
        /// <summary>
        /// RREB.IntegrityMonitor in a program folder of its own: a listed file with its SHA-256
        /// passes, the same file under a changed hash fails.
        /// </summary>
        [Fact]
        public void IntegrityCheckPassesListedHashAndFailsChangedOne()
        {
            string dir = Path.Combine(Path.GetTempPath(), "startup019-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                string rreb = typeof(RREB.IntegrityMonitor).Assembly.Location;
                File.Copy(rreb, Path.Combine(dir, Path.GetFileName(rreb)));
                File.Copy(typeof(IntegrityProbe).Assembly.Location, Path.Combine(dir, Path.GetFileName(typeof(IntegrityProbe).Assembly.Location)));
                string hash;
                using (SHA256 sha = SHA256.Create())
                using (FileStream fs = File.OpenRead(rreb))
                {
                    hash = BitConverter.ToString(sha.ComputeHash(fs)).Replace("-", "");
                }

                Assert.Null(Verify(dir, Path.GetFileName(rreb), hash));
                string error = Verify(dir, Path.GetFileName(rreb), new string('0', 64));
                Assert.Contains("Integrity check failed for '" + Path.GetFileName(rreb) + "'", error);
            }
            finally
            {
                try { Directory.Delete(dir, true); } catch { }
            }
        }

        private static string Verify(string dir, string file, string hash)
        {
            string config = Path.Combine(dir, "program.config");
            File.WriteAllText(config, "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><configSections><section name=\"FileIntegrity\" type=\"System.Configuration.IgnoreSectionHandler, System, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089\" /></configSections>"
                + "<FileIntegrity><File path=\"" + file + "\" hash=\"" + hash + "\" /></FileIntegrity></configuration>");
            AppDomain domain = AppDomain.CreateDomain("integrity", null, new AppDomainSetup { ApplicationBase = dir, ConfigurationFile = config });
            try
            {
                IntegrityProbe probe = (IntegrityProbe)domain.CreateInstanceAndUnwrap(typeof(IntegrityProbe).Assembly.FullName, typeof(IntegrityProbe).FullName);
                return probe.VerifyFiles();
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }
    }

    /// <summary>
    /// Runs the monitor's file check inside the program folder's domain; VerifyIntegrity itself
    /// would end the process on a failure.
    /// </summary>
    public class IntegrityProbe : MarshalByRefObject
    {
        public string VerifyFiles()
        {
            try
            {
                typeof(RREB.IntegrityMonitor).GetMethod("VerifyFiles", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
                return null;
            }
            catch (TargetInvocationException e)
            {
                return e.InnerException.Message;
            }
        }
    }
}
