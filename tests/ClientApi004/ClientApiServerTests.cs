using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.ClientApi004
{
    public class ClientApiServerTests
    {
        /// <summary>
        /// ClientApi.Init, as the program's loader calls it, reads the port from settings.xml beside
        /// ClientApi.dll and answers HTTP requests on 127.0.0.1 through the request dispatcher:
        /// "help" lists the command tree (one "/path (description)" line a leaf), and a command the tree
        /// has answers as its leaf does (here its answer to missing parameters).
        /// </summary>
        [Fact]
        public void HttpRequestsAreAnsweredByTheCommandTree()
        {
            string folder = Path.GetDirectoryName(typeof(ClientApi.ClientApi).Assembly.Location);
            string settings = Path.Combine(folder, "settings.xml");
            int port = FreePort();
            File.WriteAllText(settings, "<settings><port>" + port + "</port></settings>");
            try
            {
                ClientApi.ClientApi.Init();
                try
                {
                    using (var web = new WebClient())
                    {
                        JObject help = JObject.Parse(web.DownloadString("http://127.0.0.1:" + port + "/help"));
                        Assert.True((bool)help["Success"]);
                        string list = help["Data"].ToString();
                        Assert.Contains("/heatmap/get/count", list);
                        Assert.Contains("/charts/set/timeframe", list);

                        JObject missing = JObject.Parse(web.UploadString("http://127.0.0.1:" + port + "/", "heatmap/get/count({})"));
                        Assert.False((bool)missing["Success"]);
                        Assert.Equal("Use correct parameters", (string)missing["Message"]);
                    }
                }
                finally
                {
                    var listener = (HttpListener)typeof(ClientApi.ClientApi).GetField("listener", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                    listener.Close();
                }
            }
            finally
            {
                File.Delete(settings);
            }
        }

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }
}
