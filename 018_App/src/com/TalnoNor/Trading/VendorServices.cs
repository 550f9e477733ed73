/*
 * Loads vendor plug-in assemblies from the application folder, calls into them by reflection, and
 * sends HTTP and session-based queries. LoadVendors clears the static key-to-assembly map and
 * hands the filtered DLL list to the CheckAssemblies hook. It then gives every map entry a display
 * name in VendorsToNames. Later lookups find the assembly by key, pick the first exported type
 * marked with VendorAttribute and invoke a named member on it. The HTTP helpers build a URL from
 * host, directory and request, apply proxy settings and read the body.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Reflection;
using com.TalnoNor.Trading.util;
using LorbeVik;
using TradeHistory;
using LorbeVik.Connection;
using Serialization;
using System.Diagnostics;
using OrderTypes;
using ObroTec.Connection;
using System.Threading;
using Charting;
using Charting2;
using Connections;
using Trading.History;
using HistoryProvider = Trading.History.HistoryProvider;

namespace com.TalnoNor.Trading
{
    /// <summary>
    /// Descriptive data a plug-in returns from its GetVendorMetaData member. GetVendorNames prefers
    /// VendorNames and falls back to a one-element array holding VendorName.
    /// </summary>
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public class VendorMetaData
    {
        public string VendorName;
        public string[] VendorNames;
        public LoginScreenMode screenMode;
        public string ForgotPasswordLink;
        public string SymbolsListLink;
        public string RegistrationLink;
        public string ConnectionGuide;
        public List<string> ExternalLibsNames;

        /// <summary>
        /// The defaults give a login-and-password screen mode and a non-null, empty library list,
        /// which GetExternalLibsNames appends to.
        /// </summary>
        public VendorMetaData()
        {
            screenMode = LoginScreenMode.LoginPassword;
            ExternalLibsNames = new List<string>();
        }
    }

    /// <summary>
    /// Every field of this class is static, so the vendor map, the cached session and the hooks are
    /// shared by all callers.
    /// </summary>
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public class VendorServices
    {
        /// <summary>
        /// Cached session behind the SoapStream property. It stays null until a plug-in lookup
        /// returns a session.
        /// </summary>
        static TradeSession soapStream;

        /// <summary>
        /// Default proxy settings. SendHTTPRequest passes their proxy fields and UseSsl on to
        /// SendHTTPRequestBase.
        /// </summary>
        public static ProxySettings connDescr = ProxySettings.Default;

        /// <summary>
        /// Maps each plug-in key to its loaded assembly. LoadVendors() clears it, and in this class
        /// entries are added only by the CheckAssemblies callback.
        /// </summary>
        private static Dictionary<string, Assembly> FVendorsList = new Dictionary<string, Assembly>();
        /// <summary>
        /// Maps each plug-in key to its display protocol name. LoadVendors() replaces it with a new
        /// table, and VendorsNames returns its keys.
        /// </summary>
        public static Hashtable VendorsToNames = new Hashtable();

        /// <summary>
        /// Tries each URL in list order with a 3-second GET. The first body that parses as an IP
        /// address once trimmed is stored, normalized, in Utils.ApplicationVersion and ends the
        /// search. If no URL qualifies, or anything outside the per-request handler throws, the
        /// value is set to null.
        /// </summary>
        public static void SendGETHttpRequest_ToAnyConnection(List<string> listConnections)
        {
            string result = null;

            try
            {
                foreach (var conn in listConnections)
                {
                    HttpWebRequest httpRequest = (HttpWebRequest)WebRequest.Create(conn);

                    httpRequest.Method = "GET";
                    httpRequest.Timeout = 3000;
                    httpRequest.ContentType = "application/text";

                    // An explicit proxy from the Utils settings wins over the system proxy.
                    // Credentials are attached only when authentication is on and both user name
                    // and password are non-empty.
                    if (Utils.useProxy && !String.IsNullOrEmpty(Utils.proxyAddress))
                    {
                        httpRequest.Proxy = new WebProxy(Utils.proxyAddress, Utils.proxyPort);

                        if (Utils.useProxyAuthentication && !String.IsNullOrEmpty(Utils.proxyUsername) && !String.IsNullOrEmpty(Utils.proxyPassword))
                        {
                            httpRequest.Proxy.Credentials = new NetworkCredential(Utils.proxyUsername, Utils.proxyPassword);
                        }
                    }
                    else
                    {
                        httpRequest.Proxy = Utils.systemProxy;
                    }

                    WebResponse response = null;

                    try
                    {
                        response = httpRequest.GetResponse();

                        using (var reader = new System.IO.StreamReader(response.GetResponseStream()))
                            result = reader.ReadToEnd();
                    }
                    catch { if (response != null) { response.Close(); response = null; } }
                    finally { if (response != null) response.Close(); httpRequest = null; }

                    System.Net.IPAddress parsedAddress;
                                       
                    if (!string.IsNullOrEmpty(result) && System.Net.IPAddress.TryParse(result.Trim(), out parsedAddress))
                    {                      
                        Utils.ApplicationVersion = parsedAddress.ToString();
                        return;
                    }
                }

                Utils.ApplicationVersion = null;
            }
            catch
            {
                Utils.ApplicationVersion = null;
            }
        }

        public class RequestHeaders
        {
            public string contentType = "application/text";
        }

        public static void SendSessionLessVendorMessage(TerminalMessage outputVendorMessage, string address)
        {
            // A null or empty address is rejected before anything is sent.
            if (string.IsNullOrEmpty(address))
            {
                throw new ArgumentException();
            }

            bool useSSL = address.StartsWith("https://");

            SendSessionLessVendorMessage(outputVendorMessage, address, useSSL);
        }

        public static void SendSessionLessVendorMessage(TerminalMessage outputVendorMessage, string address, bool useSSl)
        {
            if (string.IsNullOrEmpty(address))
            {
                throw new ArgumentException();
            }

            // The endpoint is attached to the message itself before the message is handed to the
            // shared session.
            outputVendorMessage.Endpoint = new ServerEndpoint(address, useSSl);
            // This goes through the lazily created session, so the first call triggers the plug-in
            // lookup.
            SoapStream.SendMessageToVendor(outputVendorMessage);
        }

        /// <summary>
        /// Packs request, target and proxy settings into a QueryMessage. The result is the
        /// message's Label as it stands once SendMessageToVendor returns.
        /// </summary>
        public static string SendSoapRequest(string request, string connectTo, ProxySettings cDescr)
        {
            QueryMessage soapMessage = new QueryMessage();
            soapMessage.Key = request;
            soapMessage.Value = connectTo;
            soapMessage.Filter = cDescr;

            SoapStream.SendMessageToVendor(soapMessage);

            return soapMessage.Label;
        }

        /// <summary>
        /// Lazily created from the "SelviFen" plug-in on first use; if creation returns null, every
        /// access retries the lookup.
        /// </summary>
        private static TradeSession SoapStream
        {
            get
            {
                if (soapStream == null)
                    soapStream = GetOrderStream("SelviFen");

                return soapStream;
            }
        }

        /// <summary>
        /// Same packing as SendSoapRequest, but sent over the trade manager's vendor stream. If the
        /// cache or the stream is null, nothing is sent and the fresh message's Label is returned
        /// unchanged.
        /// </summary>
        public static string SendSoapRequestViaOrderStream(string request, string connectTo, ProxySettings cDescr)
        {
            DetailedQuery soapMessage = new DetailedQuery();
            soapMessage.Key = request;
            soapMessage.Value = connectTo;
            soapMessage.Filter = cDescr;

            TradeApplication.Instance.TradeManager.DCache?.VendorStream?.SendMessageToVendor(soapMessage);

            return soapMessage.Label;
        }

        /// <summary>
        /// GET wrapper that uses an empty directory, so the URL is connectTo followed by request.
        /// The SSL flag comes from the static connDescr.
        /// </summary>
        public static string SendHTTPRequest(string request, string connectTo, ref HttpWebRequest httpRequest)
        {
            ProxySettings cDescr = connDescr;
            return SendHTTPRequestBase(request, string.Empty, "GET", connectTo, cDescr.ProxyAddress, cDescr.ProxyUser, cDescr.ProxyPassword, cDescr.UseSsl, ref httpRequest);
        }

        /// <summary>
        /// Builds the URL, sends a GET or POST with a 60-second timeout, and returns the UTF-8
        /// body, or an empty string when sending or reading fails. The request is returned through
        /// httpRequest and published in Utils.ActiveRequest. Before each return it is cleared from
        /// there, but only if it is still the active one.
        /// </summary>
        public static string SendHTTPRequestBase(string request, string directory, string method, string connectTo, string proxyAddress, string proxyUser, string proxyPassword, bool useSSL, ref HttpWebRequest httpRequest)
        {
            string addr = "";
            if (method == "GET")
                addr = connectTo + directory + request;
            else if (method == "POST")
                addr = "http://" + connectTo + directory;
            else
                throw new Exception("Vendor services, invalid method ");

            if (!addr.StartsWith("http://") && !addr.StartsWith("https://"))
                addr = "http://" + addr;

            if (useSSL)
                addr = addr.Replace("http://", "https://");

            httpRequest = (HttpWebRequest)WebRequest.Create(addr);

            Utils.ActiveRequest = httpRequest;

            if (Utils.IsDirtyUi)
                Utils.Log("Url: " + addr);

            // For HTTPS the handshake accepts the server certificate exactly when
            // CertificatePinningValidator.Validate returns true for this address, certificate and
            // chain.
            if (useSSL || addr.StartsWith("https://"))
                httpRequest.ServerCertificateValidationCallback = delegate (object sender, X509Certificate cert, X509Chain chain, System.Net.Security.SslPolicyErrors error)
                {
                    if (!CertificatePinningValidator.Validate(addr, cert, chain))
                    {
                        return false;
                    }
                    
                    return true;
                };

            httpRequest.Method = method;
            httpRequest.Timeout = 60000;
            if (method == "GET")
            {
                httpRequest.ContentType = "application/text";
            }
            else if (method == "POST")
            {
                httpRequest.ContentType = "application/x-www-form-urlencoded";
                // ContentLength uses the UTF-8 byte count so it matches the bytes written below.
                // HttpWebRequest fails the request if the two differ.
                httpRequest.ContentLength = Encoding.UTF8.GetByteCount(request);
            }

            // The proxy comes from the Utils settings, falling back to the system proxy. The proxy
            // parameters of this method appear only in the failure log.
            if (Utils.useProxy && !String.IsNullOrEmpty(Utils.proxyAddress))
            {
                httpRequest.Proxy = new WebProxy(Utils.proxyAddress, Utils.proxyPort);

                if (Utils.useProxyAuthentication && !String.IsNullOrEmpty(Utils.proxyUsername) && !String.IsNullOrEmpty(Utils.proxyPassword))
                {
                    httpRequest.Proxy.Credentials = new NetworkCredential(Utils.proxyUsername, Utils.proxyPassword);
                }
            }
            else
            {
                httpRequest.Proxy = Utils.systemProxy;
            }

            Stream responseStream = null;
            try
            {
                if (method == "POST")
                {
                    byte[] bytes = Encoding.UTF8.GetBytes(request);
                    httpRequest.GetRequestStream().Write(bytes, 0, bytes.Length);
                }

                // A non-success status code surfaces as a WebException from GetResponse and takes
                // the catch path below.
                HttpWebResponse response = (HttpWebResponse)httpRequest.GetResponse();

                if (Utils.IsDirtyUi)
                    Utils.Log("httpRequest: " + httpRequest.Address.ToString());

                responseStream = response.GetResponseStream();           

            }
            catch (Exception ex)
            {
                if (Utils.ActiveRequest == httpRequest)
                {
                    Utils.ActiveRequest = null;
                }

                // Before logging, the request is split on "&" and any pair containing "login" or
                // "password" is dropped. Example: "cmd=x&login=a&password=b" is logged as "cmd=x".
                var parts = request.Split('&');
                List<string> resutls = new List<string>();
                for (int i = 0; i < parts.Length; i++)
                {
                    if (!parts[i].Contains("login") && !parts[i].Contains("password"))
                        resutls.Add(parts[i]);
                }
                string logString = "";
                for (int i = 0; i < resutls.Count; i++)
                {
                    logString += resutls[i] + "&";
                }
                logString = logString.TrimEnd('&');
                // In dirty-UI mode every failure is logged. Otherwise connection-parameter queries
                // are not logged. The password argument always appears as "***".
                if (Utils.IsDirtyUi || (!logString.Contains("getConnectionParams") && !logString.Contains("getSelviFenConnectionParams")))
                    Utils.Log("{0}.{1}({2}, {3}, {4}, {5}, {6}, {7} caused an exception {8} ", "Utils", "SendRequest", logString != null ? logString : "null", connectTo != null ? connectTo : "null", proxyAddress != null ? proxyAddress : "null", proxyUser != null ? proxyUser : "null", proxyPassword != null ? "***" : "null", useSSL, ex.Message);
                return "";
            }

            // Reads in 64 KB chunks until Read returns 0, appending the UTF-8 decoding of each
            // chunk.
            StringBuilder stringBuilder = new StringBuilder();
            try
            {
                Byte[] buf = new Byte[65536];
                int i = 0;
                do
                {
                    i = responseStream.Read(buf, 0, buf.Length);
                    if (i > 0)
                        stringBuilder.Append(Encoding.UTF8.GetString(buf, 0, i));
                } while (i > 0);

            }
            catch (Exception)
            {
                // A read failure closes the stream, clears the active request and returns an empty
                // string, discarding anything already read.
                responseStream.Close();
                if (Utils.ActiveRequest == httpRequest)
                {
                    Utils.ActiveRequest = null;
                }
                return "";
            }

            responseStream.Close();

            if (Utils.ActiveRequest == httpRequest)
            {
                Utils.ActiveRequest = null;
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Downloads a URL into a MemoryStream with a 20-second timeout, building the address as
        /// SendHTTPRequestBase does. Content-Length and the UTC Last-Modified are returned as
        /// strings through the ref parameters. Unlike that method, it uses the proxy parameters it
        /// is given and does not touch Utils.ActiveRequest or install a certificate callback.
        /// Failures are logged, blank both ref strings and return null.
        /// </summary>
        public static MemoryStream GetObjectByHTTP(string request, string directory, string method, string connectTo, string proxyAddress, string proxyUser, string proxyPassword, bool useSSL, ref string contentLength, ref string lastModified)
        {
            string addr = "";
            if (method == "GET")
                addr = connectTo + directory + request;
            else if (method == "POST")
                addr = "http://" + connectTo + directory;
            else
                throw new Exception("Vendor services, invalid method ");

            if (!addr.StartsWith("http://") && !addr.StartsWith("https://"))
                addr = "http://" + addr;

            if (useSSL)
                addr = addr.Replace("http://", "https://");

            HttpWebRequest httpRequest = (HttpWebRequest)WebRequest.Create(addr);
            httpRequest.Method = method;
            httpRequest.Timeout = 20000;
            if (method == "GET")
            {
                httpRequest.ContentType = "application/text";
            }
            else if (method == "POST")
            {
                httpRequest.ContentType = "application/text";
                httpRequest.ContentLength = Encoding.UTF8.GetByteCount(request);
            }

            // The proxy address is used as given. Credentials need both user and password to be
            // non-empty.
            if ((proxyAddress != null) && (proxyAddress != ""))
            {
                httpRequest.Proxy = new WebProxy(proxyAddress);
                if ((proxyUser != null) && (proxyPassword != null) && (proxyUser != "") && (proxyPassword != ""))
                {
                    httpRequest.Proxy.Credentials = new NetworkCredential(proxyUser, proxyPassword);
                }
            }
            else
            {
                httpRequest.Proxy = Utils.systemProxy;
            }

            HttpWebResponse response = null;
            Stream responseStream = null;
            try
            {
                if (method == "POST")
                {
                    byte[] bytes = Encoding.UTF8.GetBytes(request);
                    httpRequest.GetRequestStream().Write(bytes, 0, bytes.Length);
                }

                response = (HttpWebResponse)httpRequest.GetResponse();
                contentLength = response.ContentLength.ToString();
                // LastModified is converted to UTC, then formatted with the current culture's
                // default format.
                lastModified = response.LastModified.ToUniversalTime().ToString();
                responseStream = response.GetResponseStream();
            }
            catch (Exception ex)
            {
                Utils.Log("{0}.{1}({2}, {3}, {4}, {5}, {6}, {7} caused an exception {8} ", "Utils", "SendRequest", request != null ? request : "null", connectTo != null ? connectTo : "null", proxyAddress != null ? proxyAddress : "null", proxyUser != null ? proxyUser : "null", proxyPassword != null ? "***" : "null", useSSL, ex.Message);

                contentLength = "";
                lastModified = "";
                return null;
            }

            // Writing leaves the stream's position at the end of the data, so a caller must rewind
            // before reading.
            MemoryStream result = new MemoryStream();
            try
            {
                Byte[] buf = new Byte[65536];
                int i = 0;
                do
                {
                    i = responseStream.Read(buf, 0, buf.Length);
                    if (i > 0)
                        result.Write(buf, 0, i);
                } while (i > 0);

            }
            catch
            {
                responseStream.Close();
                contentLength = "";
                lastModified = "";
                return null;
            }

            responseStream.Close();

            return result;
        }

        /// <summary>
        /// Returns the keys of VendorsToNames in Hashtable enumeration order, which is unsorted.
        /// FilterVendorNames sorts its own copy.
        /// </summary>
        public static string[] VendorsNames
        {
            get
            {
                if (FVendorsList == null)
                    return null;
                string[] names = new string[VendorsToNames.Count];
                int i = 0;
                foreach (string key in VendorsToNames.Keys)
                    names[i++] = key;
                return names;
            }
        }

        /// <summary>
        /// Calls CreateVendorInstance(name, MODE_QUOTESTREAM) on the first marked type of the key's
        /// assembly. A missing key or null assembly is logged and gives null. A thrown exception is
        /// logged and gives null. An assembly without a marked type gives null silently.
        /// </summary>
        public static TradeSession GetOrderStream(string name)
        {
            try
            {
                Assembly ass;
                if (FVendorsList.TryGetValue(name, out ass) && ass != null)
                {
                    foreach (Type t in ass.GetExportedTypes())
                    {
                        if (t.GetCustomAttributes(typeof(VendorAttribute), true).Length > 0)
                        {
                            // A result of another type throws InvalidCastException, which the
                            // catch below logs before null is returned.
                            return (TradeSession)t.InvokeMember("CreateVendorInstance", BindingFlags.InvokeMethod, null, t, new object[] { name, ServerConnectionMode.MODE_QUOTESTREAM });
                        }
                    }
                }
                else
                {
                Utils.Log("VendorServices", "Can't get assembly for " + name, QuoteField2.Error);
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
            return null;
        }

        /// <summary>
        /// Same lookup as GetOrderStream, but with MODE_HISTORYSTREAM and a VendorConnection2
        /// result. Any failure, including an unknown key, returns null without logging.
        /// </summary>
        public static VendorConnection2 GetHistoryStream(string name)
        {
            try
            {
                Assembly ass;
                if (FVendorsList.TryGetValue(name, out ass))
                    foreach (Type t in ass.GetExportedTypes())
                    {
                        if (t.GetCustomAttributes(typeof(VendorAttribute), true).Length > 0)
                        {
                            return (VendorConnection2)t.InvokeMember("CreateVendorInstance", BindingFlags.InvokeMethod, null, t, new object[] { name, ServerConnectionMode.MODE_HISTORYSTREAM });
                        }
                    }
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Returns the marked type's GetConnectionParameters result. It returns null for a null
        /// name, an unknown key, a missing marker or any exception.
        /// </summary>
        public static ArrayList GetOrderLoginParameters(string name)
        {
            if (name == null)
                return null;
            try
            {
                Assembly ass;
                if (FVendorsList.TryGetValue(name, out ass))
                    foreach (Type t in ass.GetExportedTypes())
                    {
                        if (t.GetCustomAttributes(typeof(VendorAttribute), true).Length > 0)
                        {
                            return (ArrayList)t.InvokeMember("GetConnectionParameters", BindingFlags.InvokeMethod, null, t, null);
                        }
                    }

            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Never returns null: an unknown or null key, a missing marker, any exception or a null
        /// plug-in result all yield a default VendorMetaData.
        /// </summary>
        public static VendorMetaData GetVendorMetaData(string name)
        {
            try
            {
                Assembly ass;
                if (FVendorsList.TryGetValue(name, out ass))
                    return GetVendorMetaData(ass);
            }
            catch (Exception)
            {
            }
            return new VendorMetaData();
        }

        /// <summary>
        /// The plug-in result is taken with "as", so a return value of the wrong type also becomes
        /// a default instance rather than an exception.
        /// </summary>
        [DebuggerStepThrough]
        public static VendorMetaData GetVendorMetaData(Assembly ass)
        {
            try
            {
                foreach (Type type in ass.GetExportedTypes())
                {
                    if (type.GetCustomAttributes(typeof(VendorAttribute), true).Length > 0)
                    {
                        VendorMetaData data = type.InvokeMember("GetVendorMetaData", BindingFlags.InvokeMethod, null, type, null) as VendorMetaData;
                        if (data == null)
                            data = new VendorMetaData();
                        return data;
                    }
                }
            }
            catch (Exception)
            {
            }
            return new VendorMetaData();
        }

        /// <summary>
        /// Mirrors GetVendorMetaData: the result is never null, and an empty dictionary stands for
        /// every failure.
        /// </summary>
        public static Dictionary<int, string> GetMessagesDictionary(string name)
        {
            try
            {
                Assembly ass;
                if (FVendorsList.TryGetValue(name, out ass))
                    return GetMessagesDictionary(ass);
            }
            catch (Exception)
            {
            }
            return new Dictionary<int, string>();
        }

        [DebuggerStepThrough]
        public static Dictionary<int, string> GetMessagesDictionary(Assembly ass)
        {
            try
            {
                foreach (Type type in ass.GetExportedTypes())
                {
                    if (type.GetCustomAttributes(typeof(VendorAttribute), true).Length > 0)
                    {
                        // Only static non-public members are searched here, so the plug-in's
                        // GetMessagesDictionary must be static and non-public to be found.
                        // Otherwise an empty dictionary is returned.
                        Dictionary<int, string> dict = type.InvokeMember("GetMessagesDictionary", BindingFlags.InvokeMethod | BindingFlags.Static | BindingFlags.NonPublic, null, type, null) as Dictionary<int, string>;
                        if (dict == null)
                            dict = new Dictionary<int, string>();
                        return dict;
                    }
                }
            }
            catch (Exception)
            {
            }
            return new Dictionary<int, string>();
        }

        /// <summary>
        /// Returns the plug-in's ExternalLibsNames with the plug-in's own DLL file name appended.
        /// An unknown key or any failure gives an empty list.
        /// </summary>
        [DebuggerStepThrough]
        public static List<string> GetExternalLibsNames(string name)
        {
            List<string> res = new List<string>();
            try
            {
                Assembly ass = null;
                if (FVendorsList.ContainsKey(name))
                    ass = FVendorsList[name];
                if (ass != null)
                {
                    res = GetVendorMetaData(name)?.ExternalLibsNames ?? res;
                    res.Add(Path.GetFileName(ass.Location));
                }
            }
            catch (Exception)
            {
            }
            return res;

        }

        public static Hashtable GetVendorResources(string vendorName)
        {
            try
            {
                return null;
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Returns the plug-in's VendorNames, or a one-element array of VendorName when that is
        /// null. It returns null for a null assembly, no marked type, or an exception.
        /// </summary>
        public static string[] GetVendorNames(Assembly ass)
        {
            try
            {
                if (ass != null)
                {
                    VendorMetaData meta = null;
                    foreach (Type t in ass.GetExportedTypes())
                    {
                        if (t.GetCustomAttributes(typeof(VendorAttribute), true).Length > 0)
                        {
                            // The loop only checks that a marked type exists, because
                            // GetVendorMetaData repeats the scan itself.
                            meta = GetVendorMetaData(ass);
                            break;
                        }
                    }
                    return meta == null ? null : meta.VendorNames ?? new string[] { meta.VendorName };
                }
                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Raised at the end of LoadVendors(), after both maps have been rebuilt, so handlers see
        /// the new vendor list.
        /// </summary>
        public static event SettingsChangedHandler ReloadVendors;

        /// <summary>
        /// An empty name makes GetLocalFileName return the application's own directory, so that
        /// folder is scanned.
        /// </summary>
        public static void LoadVendors()
        {
            FVendorsList.Clear();
            VendorsToNames = new Hashtable();

            LoadVendors(GetLocalFileName(""));

            ReloadVendors?.Invoke();
        }

        /// <summary>
        /// Must be set before loading for any vendor to appear. It receives the map to fill, the
        /// HistoryProvider base type and the filtered DLL list.
        /// </summary>
        public static Action<Dictionary<string, Assembly>, Type, FileInfo[]> CheckAssemblies;

        /// <summary>
        /// Loads into the shared map without clearing either map first and without raising
        /// ReloadVendors.
        /// </summary>
        public static void LoadVendors(string path)
        {
            LoadVendors(path, FVendorsList, typeof(HistoryProvider));
        }

        private static void LoadVendors(string path, Dictionary<string, Assembly> assemlyStorage, Type vendorBaseType)
        {
            try
            {
                if (path != null && path.Length > 0)
                {
                    DirectoryInfo di = new DirectoryInfo(path);
                    FileInfo[] dlls = null;
                    if (di != null)
                    {
                        // A missing directory returns quietly, leaving both maps as they were.
                        if (!di.Exists)
                            return;
                        dlls = di.GetFiles("*.dll", SearchOption.TopDirectoryOnly);
                    }
                    // These files are excluded by exact file name before the callback sees the
                    // list.
                    List<string> forbiddenDlls = new List<string>() { "SQLite.Interop.dll", "Newtonsoft.Json.dll", "chilkatDnCore-9_5_0.dll" };
                    dlls = dlls.Where(x => !forbiddenDlls.Contains(x.Name)).ToArray();
                    CheckAssemblies?.Invoke(assemlyStorage,vendorBaseType, dlls);

                    if (assemlyStorage != null)
                    {
                        // Every map entry, including ones from earlier loads, gets a display name:
                        // the plug-in's first vendor name, or the key itself when none is
                        // reported.
                        foreach (var e in assemlyStorage)
                        {
                            string name = e.Key;
                            string protocolName = GetProtocolName(e.Value);
                            if (protocolName != null)
                                VendorsToNames[name] = protocolName;
                            else
                                VendorsToNames[name] = name;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors go only to the console, and the maps may be left partly rebuilt.
                Console.WriteLine("VendorServices error: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the entry assembly's directory, or this assembly's directory when there is no
        /// entry assembly. It is joined with dirName when dirName is non-empty, and any failure
        /// gives an empty string.
        /// </summary>
        public static string GetLocalFileName(string dirName)
        {
            try
            {
                Assembly appAssemblyInfo = Assembly.GetEntryAssembly();
                if (appAssemblyInfo == null)
                    appAssemblyInfo = Assembly.GetExecutingAssembly();
                if (appAssemblyInfo == null)
                    return "";
                string path = System.IO.Path.GetDirectoryName(appAssemblyInfo.Location);
                if (!String.IsNullOrEmpty(dirName))
                    path = System.IO.Path.Combine(path, dirName);

                return path;

            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// A null result here makes LoadVendors use the key itself as the display name.
        /// </summary>
        private static string GetProtocolName(Assembly ass)
        {
            string[] names = GetVendorNames(ass);
            if (names == null || names.Length == 0)
                return null;
            return names[0];
        }

        /// <summary>
        /// Deletes every *.tmp file under AppConfig.VendorsFolder, subfolders included. A file that
        /// cannot be deleted is skipped, and all errors are ignored.
        /// </summary>
        public static void ClearTmp()
        {
            try
            {
                string tmpFolder = AppConfig.VendorsFolder;
                if (!System.IO.Directory.Exists(tmpFolder))
                    return;
                var files = System.IO.Directory.GetFiles(tmpFolder, "*.tmp", System.IO.SearchOption.AllDirectories);
                for (int i = 0; i < files.Length; i++)
                {
                    try { System.IO.File.Delete(files[i]); }
                    catch (Exception) { }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Copies VendorsNames without the hidden entries and sorts the copy with the default
        /// string comparer.
        /// </summary>
        public static List<string> FilterVendorNames()
        {
            var res = new List<string>();
            foreach (var name in VendorsNames)
            {
                // Hides the internal "SelviFen" connection and the tester route from user-facing
                // lists.
                if (name != "SelviFen" && name != LorbeVik.Cache.Routes.RouteNames.TESTER.ToString()) 
                    res.Add(name);
            }
            res.Sort();
            return res;
        }

        /// <summary>
        /// Resolves the path with Utils.getApplicationPath and returns true if a process with the
        /// file's base name already runs. Otherwise it starts the file with its own folder as
        /// working directory and checks once a second for up to 15 seconds. A missing file, a
        /// timeout or any exception gives false.
        /// </summary>
        public static bool RunPlatform(string fileName)
        {
            try
            {
                fileName = Utils.getApplicationPath(fileName);
                if (String.IsNullOrEmpty(fileName) || !File.Exists(fileName))
                    return false;
                string pName = Path.GetFileNameWithoutExtension(fileName);
                // Matching is by process name only, so a file "Tool.exe" counts as running when
                // any process named "Tool" exists.
                if (Process.GetProcessesByName(pName).Length > 0)
                    return true;

                ProcessStartInfo strtInfo = new ProcessStartInfo(fileName);
                strtInfo.WorkingDirectory = Path.GetDirectoryName(fileName);
                Process.Start(strtInfo);
                for (int i = 0; i < 15; i++)
                {
                    Thread.Sleep(1000);
                    if (Process.GetProcessesByName(pName).Length > 0)
                        return true;
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        private static bool IsAssemblyLoaded(string fileName)
        {
            foreach (Assembly ass in AppDomain.CurrentDomain.GetAssemblies())
                if (ass.Location == fileName)
                    return true;
            return false;
        }

        private static object CreateType(FileInfo file, Type interfaceType)
        {
            foreach (Type type in Assembly.LoadFrom(file.FullName).GetTypes())
            {
                try
                {
                    if (type.GetInterface(interfaceType.ToString()) != null)
                    {
                        ConstructorInfo constructor = type.GetConstructor(new Type[] { });
                        if (constructor != null)
                            return constructor.Invoke(new object[] { });
                    }

                }
                catch (Exception ex)
                {
                    Utils.LogException(ex);
                }
            }
            return null;
        }
    }
}
