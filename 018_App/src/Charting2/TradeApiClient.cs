/*
 * Sends account-management requests to a trading server and returns the text of the reply element.
 * Most public calls read the broker login and password from an account's DataCache and find the
 * VendorConnection by route name in the application's Connections. They build ProxySettings from
 * its SSL flag and a server address from its host name, then fill a query template with
 * BuildQuery, hashing the password through CryptoHelper.HashText and encoding user values through
 * EncodeValue. The request goes through VendorServices to the server's ProTrader.jws endpoint, and
 * ParseSoapReponse extracts the named return element. A missing account, user or connection yields
 * String.Empty without any request.
 */
using System;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using System.Web;
using System.Xml;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.commons;
using com.TalnoNor.Trading.util;
using System.Text;
using TradeHistory;
using Connections;
using App.Security;
using App.Operations;

namespace Charting2
{
    //TradeApiClient via ProTrader.jws
    public class TradeApiClient
    {
        /// <summary>
        /// Source of Connections and TradeManager; the account methods dereference it, so the
        /// constructor must receive a non-null application.
        /// </summary>
        TradeApplication appContext;
        /// <summary>
        /// Replaces each "{i}" placeholder with values[i], in index order, and prefixes "?". Values
        /// go in raw, so callers encode them first, and a value containing "{1}" inserted at index
        /// 0 would itself be replaced at index 1. Example: "a={0}&amp;b={1}" with "x" and "y" gives
        /// "?a=x&amp;b=y"; with no values, the template is only prefixed.
        /// </summary>
        protected string BuildQuery(String sheme, params String[] values)
        {
            for (int i = 0; i < values.Length; i++)
            {
                sheme = sheme.Replace("{" + i + "}", values[i]);
            }
            return "?" + sheme;
        }
        private static string EncodeValue(string value)
        {
            return HttpUtility.UrlEncode(value, Encoding.UTF8);
        }
        /// <summary>
        /// Both senders append "/ProTrader.jws" to the server address. This one serves the account
        /// operation, create and remove calls, while the funding and import calls use the
        /// order-stream variant below.
        /// </summary>
        protected string SendRequest(string request, string server, ProxySettings connDescr)
        {
            string serverURI = server + "/ProTrader.jws";
            return com.TalnoNor.Trading.VendorServices.SendSoapRequest(request, serverURI, connDescr);
        }
        private string SendSoapRequestViaOrderStream(string request, string server, ProxySettings connDescr)
        {
            return com.TalnoNor.Trading.VendorServices.SendSoapRequestViaOrderStream(request, server + "/ProTrader.jws", connDescr);
        }
        /// <summary>
        /// Returns the text between the first tag whose name starts with nodeName and the next
        /// "&lt;". So "error" also matches "&lt;errors", and only the text before any child element
        /// is taken. Example: "&lt;r a='1'&gt;ok&lt;/r&gt;" with nodeName "r" gives "ok". Null
        /// input, a missing tag or an out-of-range index gives String.Empty.
        /// </summary>
        private string ParseSoapReponse(string soapString, string nodeName)
        {
            if (soapString == null || nodeName == null)
            {
                return String.Empty;
            }
            try
            {
                int tagStart = soapString.IndexOf("<" + nodeName);
                if (tagStart >= 0)
                {
                    tagStart = soapString.IndexOf('>', tagStart); //Нашли конец открывающего тега
                    if (tagStart != -1 && tagStart < soapString.Length - 1) tagStart++;//Смещение на конец - второго символа
                    if (tagStart >= 0)
                    {
                        int tagEnd = soapString.IndexOf('<', tagStart);
                        string result = tagEnd >= 0 ? soapString.Substring(tagStart, tagEnd - tagStart) : soapString.Substring(tagStart);

                        // Only these three entities are unescaped. "&amp;" and numeric entities
                        // stay as they are, so a doubly escaped payload can still be searched for
                        // nested tags.
                        return result
                                .Replace("&lt;", "<")
                                .Replace("&gt;", ">")
                                .Replace("&quot;", "\"");
                    }
                }
                return String.Empty;
            }
            catch (System.ArgumentOutOfRangeException)
            { return String.Empty; }
        }
        //Используется когда ожидается несколько тегов с одинаковым названием внутри
        private string ParseSoapReponseMultiTag(string soapString, string nodeName, Char separator = ';')
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, external DTDs and entities named in the reply are not fetched.
            doc.XmlResolver = null;
            doc.LoadXml(soapString);
            var xNodes = doc.GetElementsByTagName(nodeName);
            StringBuilder strBuilder = new StringBuilder();
            for (int i = 0; i < xNodes.Count; i++)
            {
                strBuilder.Append(xNodes[i].InnerText + separator);
            }
            return strBuilder.ToString();
        }
        /// <summary>
        /// Omits createdAt by passing default(DateTime), whose year 1 fails the year check below.
        /// </summary>
        public string AccountOperation(String server, String brokerLogin, String brokerPassword, ChartPeriodKind accountOperation, String userLogin, String sum, String basis, ProxySettings connDescr, String ContrAccount)
        {
            return AccountOperation(server, brokerLogin, brokerPassword, accountOperation, userLogin, sum, basis, connDescr, ContrAccount, default(DateTime));
        }
        /// <summary>
        /// brokerLogin is inserted unencoded, and typeId is the numeric value of accountOperation.
        /// counterAccount is added only for a non-null ContrAccount. Returns the
        /// accountOperationReturn text, or String.Empty when that element is absent.
        /// </summary>
        public string AccountOperation(String server, String brokerLogin, String brokerPassword, ChartPeriodKind accountOperation, String userLogin, String sum, String basis, ProxySettings connDescr, String ContrAccount, DateTime createAt)
        {
            String request = "";
            basis = HttpUtility.UrlEncode(basis, Encoding.UTF8);
            userLogin = EncodeValue(userLogin);
            sum = EncodeValue(sum);
            if (ContrAccount == null)
            {
                request = BuildQuery("method=accountOperation&login={0}&password={1}&typeId={2}&sum={3}&userLogin={4}&basis={5}",
                                      brokerLogin, CryptoHelper.HashText(brokerPassword), ((int)accountOperation).ToString(), sum, userLogin, basis);
            }
            else
            {
                request = BuildQuery("method=accountOperation&login={0}&password={1}&typeId={2}&sum={3}&userLogin={4}&basis={5}&counterAccount={6}",
                                      brokerLogin, CryptoHelper.HashText(brokerPassword), ((int)accountOperation).ToString(), sum, userLogin, basis, EncodeValue(ContrAccount));
            }
            // Any year of 1970 or earlier counts as unset. Later values are appended as
            // day-month-year hour:minute in invariant culture, then URL-encoded.
            if (createAt.Year > 1970)
                request += "&createdAt=" + EncodeValue(createAt.ToString("dd-MM-yyyy HH:mm", System.Globalization.CultureInfo.InvariantCulture));
            string result = SendRequest(request, server, connDescr);
            result = ParseSoapReponse(result, "accountOperationReturn");
            return result;
        }
        /// <summary>
        /// comment must be non-null, since its character 160 is replaced by a space before any null
        /// check. Uses the account's own connection, the user's Id and the account currency with a
        /// zero balance string, and returns the createAccountReturn text.
        /// </summary>
        public string CreateAccount(Account currentAccount, String newAccountName, string comment)
        {
            comment = comment.Replace(((Char)(160)).ToString(), " ");
            if (currentAccount == null || currentAccount.DataCache == null)
            {
                return String.Empty;
            }
            User user = currentAccount.User;
            if (user != null)
            {
                String brokerLogin = currentAccount.DataCache.LoginInfo.Login;
                String brokerPass = currentAccount.DataCache.LoginInfo.Password;
                VendorConnection ourEl = appContext.Connections[currentAccount.DataCache.RouteName];
                if (ourEl != null)
                {

                    ProxySettings connDescr = new ProxySettings(ourEl.UseSsl);
                    String serverAddress = Utils.ConvertServerToHttpInvariant(ourEl.HostName);
                    String request = BuildQuery("method=createAccount&login={0}&password={1}&userID={2}&accountName={3}&currency={4}&balanceStr={5}&type={6}&balanceStr={5}&type={6}&status={7}&description={8}&extAccFields={9}",
                                                 brokerLogin, CryptoHelper.HashText(brokerPass), user.Id, EncodeValue(newAccountName), currentAccount.Currency, "0", "1", "0", EncodeValue(comment), "");
                    string result = SendRequest(request, serverAddress, connDescr);
                    result = ParseSoapReponse(result, "createAccountReturn");
                    return result;
                }
            }
            return String.Empty;
        }


        /// <summary>
        /// Follows the same lookup path as CreateAccount. accountToRemove is encoded, user.Id is
        /// not, and the removeAccountReturn text is returned.
        /// </summary>
        public string RemoveAccount(Account currentAccount, String accountToRemove)
        {

            if (currentAccount == null || currentAccount.DataCache == null)
            {
                return String.Empty;
            }
            User user = currentAccount.User;
            if (user != null)
            {
                String brokerLogin = currentAccount.DataCache.LoginInfo.Login;
                String brokerPass = currentAccount.DataCache.LoginInfo.Password;
                VendorConnection ourEl = appContext.Connections[currentAccount.DataCache.RouteName];
                if (ourEl != null)
                {

                    ProxySettings connDescr = new ProxySettings(ourEl.UseSsl);
                    String serverAddress = Utils.ConvertServerToHttpInvariant(ourEl.HostName);
                    String request = BuildQuery("method=removeAccount&login={0}&password={1}&accountName={2}&userID={3}",
                                                 brokerLogin, CryptoHelper.HashText(brokerPass), EncodeValue(accountToRemove), user.Id);

                    string result = SendRequest(request, serverAddress, connDescr);
                    result = ParseSoapReponse(result, "removeAccountReturn");
                    return result;
                }
            }
            return String.Empty;
        }

        /// <summary>
        /// Works on the current user of TradeManager rather than a passed account, and sends
        /// through the order-stream path.
        /// </summary>
        public String GetVisibleFundingOperations()
        {
            User user = appContext.TradeManager.CurrentUser;
            if (user != null && user.Account != null && user.Account.DataCache != null)
            {
                String brokerLogin = user.Account.DataCache.LoginInfo.Login;
                String brokerPass = user.Account.DataCache.LoginInfo.Password;
                VendorConnection ourEl = appContext.Connections[user.Account.DataCache.RouteName];
                if (ourEl != null)
                {

                    ProxySettings connDescr = new ProxySettings(ourEl.UseSsl);
                    String serverAddress = Utils.ConvertServerToHttpInvariant(ourEl.HostName);
                    String request = BuildQuery("method=getVisibleFundingOperations&login={0}&password={1}",
                                                 brokerLogin, CryptoHelper.HashText(brokerPass));

                    string result = SendSoapRequestViaOrderStream(request, serverAddress, connDescr);
                    result = ParseSoapReponse(result, "getVisibleFundingOperationsReturn");
                    return result;
                }
            }
            return String.Empty;
        }
        /// <summary>
        /// Fields of AccountOperationItem are always sent as they stand: Subtitle as typeId,
        /// Category as sum, Title as userLogin, Comment as basis, Owner as createdAt, Note as
        /// counterAccount, Reference as counterSumm and Prefix as settlementSystem. Status, Source,
        /// Target, Suffix and Remark go as valueDate, orderId, tradeId, sessionId and positionId
        /// only when non-empty. Returns the server's error text, "OK" when there is none, or
        /// String.Empty when the user or connection is missing.
        /// </summary>
        public String ImportAccountOperation(AccountOperationItem accountOperationImportItemData)
        {
            User user = appContext.TradeManager.CurrentUser;
            if (user != null && user.Account != null && user.Account.DataCache != null)
            {
                String brokerLogin = user.Account.DataCache.LoginInfo.Login;
                String brokerPass = user.Account.DataCache.LoginInfo.Password;
                VendorConnection ourEl = appContext.Connections[user.Account.DataCache.RouteName];
                if (ourEl != null)
                {

                    ProxySettings connDescr = new ProxySettings(ourEl.UseSsl);
                    String serverAddress = Utils.ConvertServerToHttpInvariant(ourEl.HostName);
                    String formatDate = "dd-MM-yyyy HH:mm";
                    // An empty Owner falls back to the server time. An Owner that
                    // DateTime.TryParse accepts under the current culture is reformatted to
                    // dd-MM-yyyy HH:mm, and any other Owner is sent as typed.
                    String createdAt = string.IsNullOrEmpty(accountOperationImportItemData.Owner) ? Utils.ServerTime.ToString(formatDate) : accountOperationImportItemData.Owner;
                    DateTime createdAtDate;
                    if (DateTime.TryParse(accountOperationImportItemData.Owner, out createdAtDate)) createdAt = createdAtDate.ToString(formatDate);
                    // valueDate follows the same reformatting rule, but is sent only when Status
                    // is non-empty.
                    String valueDate = accountOperationImportItemData.Status;
                    DateTime valueDateDate;
                    if (DateTime.TryParse(accountOperationImportItemData.Status, out valueDateDate)) valueDate = valueDateDate.ToString(formatDate);
                    StringBuilder strBuilder = new StringBuilder();
                    strBuilder.Append("method=importAccountOperation");
                    strBuilder.Append("&login=" + brokerLogin);
                    strBuilder.Append("&password=" + CryptoHelper.HashText(brokerPass));
                    strBuilder.Append("&typeId=" + EncodeValue(accountOperationImportItemData.Subtitle));
                    strBuilder.Append("&sum=" + EncodeValue(accountOperationImportItemData.Category));
                    strBuilder.Append("&userLogin=" + EncodeValue(accountOperationImportItemData.Title));
                    strBuilder.Append("&basis=" + EncodeValue(accountOperationImportItemData.Comment));
                    strBuilder.Append("&createdAt=" + EncodeValue(createdAt));
                    strBuilder.Append("&counterAccount=" + EncodeValue(accountOperationImportItemData.Note));
                    strBuilder.Append("&counterSumm=" + EncodeValue(accountOperationImportItemData.Reference));
                    if (!string.IsNullOrEmpty(accountOperationImportItemData.Status))
                    {
                        strBuilder.Append("&valueDate=" + EncodeValue(valueDate));
                    }
                    if (!string.IsNullOrEmpty(accountOperationImportItemData.Source))
                    {
                        strBuilder.Append("&orderId=" + EncodeValue(accountOperationImportItemData.Source));
                    }
                    if (!string.IsNullOrEmpty(accountOperationImportItemData.Target))
                    {
                        strBuilder.Append("&tradeId=" + EncodeValue(accountOperationImportItemData.Target));
                    }
                    strBuilder.Append("&settlementSystem=" + EncodeValue(accountOperationImportItemData.Prefix));
                    if (!string.IsNullOrEmpty(accountOperationImportItemData.Suffix))
                    {
                        strBuilder.Append("&sessionId=" + EncodeValue(accountOperationImportItemData.Suffix));
                    }
                    if (!string.IsNullOrEmpty(accountOperationImportItemData.Remark))
                    {
                        strBuilder.Append("&positionId=" + EncodeValue(accountOperationImportItemData.Remark));
                    }
                    // The built string has no placeholders, so BuildQuery only adds the "?"
                    // prefix.
                    String request = BuildQuery(strBuilder.ToString());
                    string result = SendSoapRequestViaOrderStream(request, serverAddress, connDescr);
                    // The unescaping in ParseSoapReponse turns an escaped inner payload into real
                    // tags, which the checks below search. A reply with several errors is read as
                    // XML and joined with ';'; otherwise the first tag starting with "error" is
                    // read. A missing or empty return element therefore also ends as "OK".
                    result = ParseSoapReponse(result, "importAccountOperationReturn");
                    if (result.Contains("<errors>"))
                    {
                        result = ParseSoapReponseMultiTag(result, "error");  // несколько errors
                    }
                    else
                    {
                        result = ParseSoapReponse(result, "error"); // обычных error
                    }
                    if (!string.IsNullOrEmpty(result))
                    {
                        return result;
                    }
                    return "OK";
                }
            }
            return String.Empty;
        }
        /// <summary>
        /// comment must be non-null, as in CreateAccount. Sends an ACCOUNT_VTRANS operation under
        /// the first account's credentials and connection, with the first account's login as
        /// userLogin and the second's as counterAccount; createdAt is left out.
        /// </summary>
        public string TransferBetweenAccounts(Account account, Account account2, String sum, string comment)
        {
            comment = comment.Replace(((Char)(160)).ToString(), " ");
            if (account == null || account.DataCache == null || account2 == null || account2.DataCache == null)
            {
                return String.Empty;
            }
            User user = account.User;
            if (user != null)
            {
                String brokerLogin = account.DataCache.LoginInfo.Login;
                String brokerPass = account.DataCache.LoginInfo.Password;
                String accountName = account.AccountLogin;
                // Normalizes the amount to a dot decimal with no spaces, so "1 234,5" becomes
                // "1234.5"; character 160 is removed as well. A null sum throws here.
                sum = sum.Replace(",", ".").Replace(" ", "").Replace(((Char)(160)).ToString(), "");
                VendorConnection ourEl = appContext.Connections[account.DataCache.RouteName];
                if (ourEl != null)
                {

                    ProxySettings connDescr = new ProxySettings(ourEl.UseSsl);
                    String serverAddress = Utils.ConvertServerToHttpInvariant(ourEl.HostName);
                    return AccountOperation(serverAddress, brokerLogin, brokerPass, ChartPeriodKind.ACCOUNT_VTRANS,
                        accountName, sum.ToString(), comment, connDescr, account2.AccountLogin);

                }
            }
            return String.Empty;
        }
        public TradeApiClient(TradeApplication app)
        {
            appContext = app;
        }
    }
}
