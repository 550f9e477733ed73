using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;
using Dispatch;
using Newtonsoft.Json;

namespace ClientApi
{
    /// <summary>
    /// Entry of the client API, called by the terminal when ClientApi.dll and settings.xml lie
    /// beside it: answers requests of a test client over HTTP on this computer. The path of a
    /// request is the command ("/charts/get/bars({"GUID":"..."})"), or the body of a POST; the
    /// answer is the ApiResponse as JSON. settings.xml may name the port:
    /// &lt;settings&gt;&lt;port&gt;8910&lt;/port&gt;&lt;/settings&gt;.
    /// </summary>
    public static class ClientApi
    {
        private const int DefaultPort = 8910;

        private static HttpListener listener;

        public static void Init()
        {
            lock (typeof(ClientApi))
            {
                if (listener != null)
                    return;
                listener = new HttpListener();
                listener.Prefixes.Add("http://127.0.0.1:" + ReadPort() + "/");
                listener.Start();
            }
            var thread = new Thread(Listen) { IsBackground = true, Name = "ClientApi" };
            thread.Start();
        }

        private static int ReadPort()
        {
            try
            {
                string path = Path.Combine(Path.GetDirectoryName(typeof(ClientApi).Assembly.Location), "settings.xml");
                var doc = new XmlDocument();
                doc.Load(path);
                var node = doc.SelectSingleNode("//port");
                if (node != null && int.TryParse(node.InnerText.Trim(), out int port))
                    return port;
            }
            catch (Exception ex)
            {
                Parameters.JsonHelper.tp("ClientApi: settings.xml: " + ex.Message);
            }
            return DefaultPort;
        }

        private static void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        private static void Answer(HttpListenerContext context)
        {
            try
            {
                string request = Uri.UnescapeDataString(context.Request.Url.AbsolutePath);
                if (context.Request.HasEntityBody)
                {
                    // The request stream stays open: closing the response reads what is left of it.
                    string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                    if (!string.IsNullOrWhiteSpace(body))
                        request = body.Trim();
                }
                var response = RequestDispatcher.Instance.ProcessRequest(request);
                byte[] bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(response));
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            catch (Exception ex)
            {
                Parameters.JsonHelper.tp("ClientApi: " + ex.Message);
            }
            finally
            {
                context.Response.Close();
            }
        }
    }
}
