/*
 * Collects a session's connection details into one object and provides a build date derived from
 * assembly version data. Create cuts the configured address down to a bare host part, and it takes
 * the session id, user id, login, client type and extra info from the logon reply when one is
 * given, falling back to the caller's values otherwise. Identity fields are set only inside the
 * class, while Password and TimeOut can be changed by callers. GetBuildDate caches a successful
 * result in a static field.
 */
using System;
using System.Collections.Generic;
using App.Messaging;
using FieldModel;
using TalnoNor.Messages;

namespace Gateway
{
    internal class SessionInfo
    {
        private string sessionId;
        private int? pin;
        private string connectedTo;
        private string login;
        private string password;
        private int timeOut;
        private bool useSsl;
        private int clientType;
        private string extraInfo;
        /// <summary>
        /// Shared cache for the computed build date; MinValue means it has not been computed.
        /// </summary>
        private static DateTime buildDate = DateTime.MinValue;

        /// <summary>
        /// 300000 ms is five minutes.
        /// </summary>
        internal const int DefaultTimeoutMs = 300000;

        public string SessionId { get => sessionId; private set => sessionId = value; }

        public int? Pin { get => pin; private set => pin = value; }

        public string ConnectedTo { get => connectedTo; private set => connectedTo = value; }

        public string Login { get => login; private set => login = value; }

        public string Password { get => password; set => password = value; }

        public int TimeOut { get => timeOut; set => timeOut = value; }

        public bool UseSsl { get => useSsl; private set => useSsl = value; }

        internal int ClientType { get => clientType; private set => clientType = value; }

        internal string ExtraInfo { get => extraInfo; private set => extraInfo = value; }

        private SessionInfo(string sessionId, string connectedTo, string login, string password, int timeOut, bool useSSL, int? pin)
        {
            this.SessionId = sessionId;
            this.ConnectedTo = connectedTo;
            this.Login = login;
            this.Password = password;
            this.TimeOut = timeOut;
            this.UseSsl = useSSL;
            this.Pin = pin;
        }

        /// <summary>
        /// The date comes from the entry assembly, or, when there is none, from a loaded assembly
        /// with the specific name in the filter. If neither exists or anything throws, MinValue is
        /// returned and nothing is cached, so the next call tries again.
        /// </summary>
        private static DateTime GetBuildDate()
        {
            if (buildDate != DateTime.MinValue)
            {
                return buildDate;
            }
            try
            {
                System.Reflection.Assembly executingAssembly = System.Reflection.Assembly.GetEntryAssembly();
                if (executingAssembly == null)
                {
                    System.Collections.Generic.IEnumerable<System.Reflection.Assembly> currentDomainAssemblies = AppDomain.CurrentDomain.GetAssemblies();
                    executingAssembly = System.Linq.Enumerable.FirstOrDefault<System.Reflection.Assembly>(System.Linq.Enumerable.Where(currentDomainAssemblies, (System.Reflection.Assembly x) => x.GetName().Name == "ScriptRuntime"));
                    if (executingAssembly == null)
                    {
                        return DateTime.MinValue;
                    }
                }
                var assemblyVersion = executingAssembly.GetName().Version;
                // Получаем количество дней от базовой даты до даты сборки
                var timeSpanFromBaseDate = new TimeSpan(assemblyVersion.Build, 0, 0, 0);
                buildDate = new DateTime(2000, 1, 1, 0, 0, 0).Add(timeSpanFromBaseDate);
                return buildDate;
            }
            catch (System.Exception)
            {
                return DateTime.MinValue;
            }
        }

        internal static string GetBuildDateString()
        {
            var compilationDate = GetBuildDate();

            var date = "";
            // Year > 2000 excludes MinValue and any date inside the base year, so Build values
            // below 366 produce an empty string.
            if (compilationDate.Year > 2000)
            {
                date = compilationDate.ToString("dd.MM.yyyy");
            }
            return date;
        }

        internal static SessionInfo Create(LoginSession logon, string login, string password, int timeOut, int reqTimeout, int clientType, bool useSSL, LorbeVik.Connection.ServerConnectionMode mode, App.Trading.Gateway.ConnectionSettings connectionsParameters)
        {
            string server = string.Empty;
            if (!string.IsNullOrWhiteSpace(connectionsParameters.GetAddress()))
            {
                // разделители: пробел, точка с запятой, запятая
                var split = connectionsParameters.GetAddress().Split(new[] { ' ', ';', ',' },
                                                           StringSplitOptions.RemoveEmptyEntries);
                if (split.Length > 0)
                {
                    server = split[0];
                }

                if (!string.IsNullOrEmpty(server))
                {
                    // A scheme prefix is removed, then everything from the first slash onward,
                    // leaving only the host part.
                    if (server.StartsWith("https://"))
                    {
                        server = server.Remove(0, 8);
                    }
                    else if (server.StartsWith("http://"))
                    {
                        server = server.Remove(0, 7);
                    }
                    int first_slash = server.IndexOf('/');

                    if (first_slash > -1)
                    {
                        server = server.Substring(0, first_slash);
                    }
                }
            }
            else
            {
                // A null or whitespace address is passed through unchanged, so ConnectedTo can be
                // null or blank.
                server = connectionsParameters.GetAddress();
            }
            // Without a logon reply, the session id, pin and ExtraInfo are null and ClientType is
            // 0.
            var sessionId = logon?.GetSessionId();

            var pin = logon?.GetUserId();
            var realUserLogin = login;
            // The login from the reply replaces the caller's login only when the reply's field set
            // contains the Login field.
            if (logon != null && logon.Fields.HasField(ProtocolFields.Instance.Login))
            {
                realUserLogin = logon.GetLogin();
            }
            return new SessionInfo(sessionId, server, realUserLogin, password, timeOut, useSSL, pin)
            {
                ClientType = logon?.GetOffset() ?? 0,
                ExtraInfo = logon?.GetIdentifier()
            };
        }
    }

    /// <summary>
    /// Plain holder for a text and two ids, with both ids starting at -1 until assigned.
    /// </summary>
    internal class RequestState
    {
        public string Text;

        public int FirstId = -1;

        public int LastId = -1;
    }
}
