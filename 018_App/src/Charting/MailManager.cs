/*
 * Sends email through System.Net.Mail using one shared SmtpMailer whose fields hold the SMTP
 * settings. A caller fills an EmailMessage and passes it to QueueMessage, which runs SendMessage
 * on a background thread. SendMessage checks the recipients, builds plain and HTML views with
 * embedded or attached images, sets up an SmtpClient from the stored settings, and reports the
 * outcome as a Hashtable through the message's callback. SendSupportReport first collects a log
 * excerpt, the build version and the active connections, saves images to temp files, and queues
 * the result to an address taken from the branding rules. The Properties getter and callBack move
 * the settings to and from DynProperty lists, storing the password encrypted behind a "#enc#"
 * prefix.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Net.Mail;
using System.Reflection;
using com.TalnoNor;
using com.TalnoNor.Trading.cache;
using System.Net;
using System.Resources;
using com.TalnoNor.Trading.util; 
using TradeHistory;
using Connections;

namespace Charting
{
    public partial class SmtpMailer : ActionBase
    {

        /// <summary>
        /// Created on the first read of Instance. Because the constructor is private, every caller
        /// shares this one object and the settings it holds.
        /// </summary>
        private static SmtpMailer instance = null;

        public static SmtpMailer Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new SmtpMailer();
                }
                return instance;
            }
        }

        private string mailFrom;

        public string MailFrom
        {
            get { return mailFrom; }
            set { mailFrom = value; }
        }

        private string smtpServer;

        public string SmtpServer
        {
            get { return smtpServer; }
            set { smtpServer = value; }
        }

        private string smtpLogin;

        public string SmtpLogin
        {
            get { return smtpLogin; }
            set { smtpLogin = value; }
        }

        private string smtpPassword;

        public string SmtpPassword
        {
            get { return smtpPassword; }
            set { smtpPassword = value; }
        }

        private bool enableSsl;

        public bool EnableSsl
        {
            get { return enableSsl; }
            set { enableSsl = value; }
        }

        /// <summary>
        /// The backing fields for these three properties are declared further down, with their
        /// defaults: authentication on, a timeout of 20000 ms and port 25.
        /// </summary>
        public bool UseAuthentication
        {
            get { return useAuthentication; }
            set { useAuthentication = value; }
        }

        public int SendTimeout
        {
            get { return sendTimeout; }
            set { sendTimeout = value; }
        }

        public int SmtpPort
        {
            get { return smtpPort; }
            set { smtpPort = value; }
        }

        /// <summary>
        /// Matches a local part, an '@', a domain of letters, digits, dots or hyphens, then a dot
        /// and an ending of 2 to 6 letters, with word boundaries on both sides. IsMatch searches
        /// anywhere in the input, so text around a matching address still passes.
        /// </summary>
        private const string EmailPattern = "\\b[a-zA-Z0-9.!$&*-=^`|~#%'+/?_{}]+@[a-zA-Z0-9.-]+\\.[a-zA-Z]{2,6}\\b";

        private static System.Text.RegularExpressions.Regex emailRegex = new System.Text.RegularExpressions.Regex(EmailPattern);

        /// <summary>
        /// Regex.IsMatch throws ArgumentNullException on null input. SendMessage calls this only
        /// with non-null, non-empty addresses.
        /// </summary>
        public static bool IsValidEmail(string adress)
        {
            return emailRegex.IsMatch(adress);
        }

        #region Constructors
        private SmtpMailer()
        {
        }

        #endregion

        #region Methods
        #region send email
        /// <summary>
        /// Asynchronously send email
        /// </summary>
        /// <param name="obj">Message</param>
        private void SendMessage(object obj)
        {
            // Runs on the background thread started by QueueMessage, so obj must be an
            // EmailMessage. Any error that escapes the inner handlers reaches the bare catch at
            // the end, which returns without calling back. The finally block disposes the message,
            // which also releases its attachments and linked images.
            var message = new MailMessage();
            EmailMessage mailParams = (EmailMessage)obj;

            try
            {
                MailSenderCallback callback = mailParams.Callback;

                bool defaultSettings = false;
                #region Make message

                try
                {
                    //FROM
                    try
                    {
                        // A missing or malformed MailFrom does not stop the send. defaultSettings
                        // is set, a warning is logged and From stays unset. On a successful send
                        // the outcome then carries the "will use default settings" note in
                        // errorDescr.
                        message.From = new MailAddress(MailFrom);
                    }
                    catch (System.Exception ex)
                    {
                        defaultSettings = true;
                        Utils.Trace_Log(Localization2.Translate("AdditionalProperty.Error sending email"), Localization2.Translate("AdditionalProperty.An error occurred during sending mail using user settings. Will use default settings."), OrderTypes.QuoteField2.HIGH);
                    }

                    //TO
                    int counter = 0;
                    foreach (string address in mailParams.Addresses)
                    {
                        if (address != null && address != "")
                        {
                            counter++;
                            if (IsValidEmail(address))
                            {
                                message.To.Add(address);
                            }
                            else
                            {
                                throw new System.Exception(Localization2.Translate("general.Mailer.EmailFormatExceptionText"));
                            }
                        }
                        else
                        {
                            if (counter == 0)
                            {
                                throw new System.Exception(String.Format(Localization2.Translate("general.Mailer.EmailEmptyExceptionText"),Localization2.Translate("screen.email.address")));
                            }
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    // Recipient errors end the send before any SMTP work. The callback receives
                    // the same address, subject and message keys as a normal outcome, with result
                    // holding the error text. A FormatException, which is what
                    // MailAddressCollection.Add throws on a malformed address, is replaced by the
                    // translated format message.
                    Hashtable ret = new Hashtable();
                    ret["address"] = mailParams.Addresses;
                    ret["subject"] = mailParams.Subject;
                    ret["message"] = mailParams.Body;
                    if (ex is FormatException)
                    {
                        ret["result"] = Localization2.Translate("general.Mailer.EmailFormatExceptionText");
                    }
                    else
                    {
                        ret["result"] = ex.Message;
                    }
                    // Errors from logging or from the callback are swallowed, so a failing
                    // callback cannot leave the worker thread with an exception.
                    try
                    {

                        Utils.Trace_Log(Localization2.Translate("AdditionalProperty.Error sending email"), ex.Message, OrderTypes.QuoteField2.HIGH);
                        if (callback != null)
                        {
                            callback(ret);
                        }
                    }
                    catch { }
                    return;
                }

                //SUBJECT
                message.Subject = mailParams.Subject;

                //BODY
                AlternateView plainView = AlternateView.CreateAlternateViewFromString(mailParams.Body, null, "text/plain");
                // The HTML body reuses the plain text with line breaks turned into <BR>. "\r\n" is
                // replaced first, so a Windows line ending produces one <BR> rather than two.
                string htmlBody = mailParams.Body;


                if (htmlBody != null)
                {
                    htmlBody = htmlBody.Replace("\r\n", "<BR>");
                    htmlBody = htmlBody.Replace("\n", "<BR>");
                }


                // When images are given and AttachImages is false, each one is embedded. The HTML
                // gets an img tag pointing at content id companylogo0, companylogo1 and so on, and
                // a LinkedResource with the matching ContentId is added. A null path still gets a
                // tag but no resource. When AttachImages is true, only the plain view is sent and
                // each path becomes an attachment.
                if (mailParams.ImagePaths != null)
                {
                    if (!mailParams.AttachImages)
                    {
                        htmlBody += "<BR> Embedded image ";
                        for (int i = 0; i < mailParams.ImagePaths.Length; i++)
                        {
                            htmlBody += "<img src=cid:companylogo" + i + "><BR>";
                        }
                        AlternateView htmlView = AlternateView.CreateAlternateViewFromString(htmlBody, null, "text/html");

                        for (int i = 0; i < mailParams.ImagePaths.Length; i++)
                        {
                            if (mailParams.ImagePaths[i] != null)
                            {
                                LinkedResource image = new LinkedResource(mailParams.ImagePaths[i]);
                                image.ContentId = "companylogo" + i;
                                htmlView.LinkedResources.Add(image);
                            }
                        }
                        message.AlternateViews.Add(plainView);
                        message.AlternateViews.Add(htmlView);
                    }
                    else
                    {
                        message.AlternateViews.Add(plainView);
                        foreach (string path in mailParams.ImagePaths)
                        {
                            // Attachment opens the file as soon as it is built. A path that cannot
                            // be opened throws into the outer catch, which returns without
                            // invoking the callback.
                            message.Attachments.Add(new Attachment(path));
                        }
                    }
                }
                else
                {
                    // With no images, the message carries both views, so the receiving client can
                    // show plain text or HTML.
                    AlternateView htmlView = AlternateView.CreateAlternateViewFromString(htmlBody, null, "text/html");
                    message.AlternateViews.Add(plainView);
                    message.AlternateViews.Add(htmlView);
                }

                // SendSupportReport sets this to the temp copy of the log. A null or empty value
                // means no log is attached.
                if (!string.IsNullOrEmpty(mailParams.LogFilePath))
                {
                    message.Attachments.Add(new Attachment(mailParams.LogFilePath));
                }
                #endregion

                //CLIENT
                bool ServerIsCustom = this.UseCustomServer;
                //Send email using default smtp settings from *.exe.config 
                SmtpClient emailclient = new SmtpClient(this.smtpServer);

                //Use authentication only if enabled and login filled 
                if (ServerIsCustom && this.UseAuthentication && !string.IsNullOrEmpty(this.SmtpLogin))
                {
                    // Credentials are added only when a custom server is in use, authentication is
                    // on and a login is filled in. In every other case the client connects without
                    // them.
                    emailclient.Credentials = new NetworkCredential(this.SmtpLogin, this.SmtpPassword);
                }
                //Enable ssl socket if enabled
                emailclient.EnableSsl = ServerIsCustom ? this.EnableSsl : true;

                // When UseCustomServer is false, the user's SSL and port settings are ignored: SSL
                // is forced on and port 587 is used. The host still comes from smtpServer in both
                // cases. Timeout is in milliseconds and defaults to 20000.
                emailclient.Port = ServerIsCustom ? this.SmtpPort : 587;
                emailclient.Timeout = this.SendTimeout;

                // The outcome table passed to the callback. Its keys match the table built for
                // recipient errors, so one handler can read both.
                Hashtable res = new Hashtable();
                res["address"] = mailParams.Addresses;
                res["subject"] = mailParams.Subject;
                res["message"] = mailParams.Body;

                //SEND mail
                try
                {
                    // Send blocks this worker thread until it completes or the timeout expires. On
                    // success, result is "OK". If MailFrom could not be parsed, errorDescr still
                    // carries the default-settings note.
                    emailclient.Send(message);
                    if (defaultSettings)
                    {
                        res["errorDescr"] = Localization2.Translate("AdditionalProperty.An error occurred during sending mail using user settings. Will use default settings.");
                    }
                    res["result"] = "OK";
                }
                catch (System.Net.Mail.SmtpFailedRecipientException ex)
                {
                    // A rejected recipient keeps the server's text in result and a translated
                    // explanation in errorDescr.
                    res["result"] = ex.Message;
                    res["errorDescr"] = Localization2.Translate("general.Mailer.SmtpFailedException");
                    Utils.Trace_Log(Localization2.Translate("AdditionalProperty.Error sending email"), res["errorDescr"], OrderTypes.QuoteField2.HIGH);
                }
                catch (Exception ex)
                {
                    // Any other failure stores the exception text in result and logs it.
                    // defaultSettings is then updated before errorDescr is chosen, so the branch
                    // below depends on the updated flag.
                    res["result"] = ex.Message;
                    Utils.Trace_Log(Localization2.Translate("AdditionalProperty.Error sending email"), "Error:" + ex.Message, OrderTypes.QuoteField2.HIGH);

                    if (defaultSettings == false && this.UseCustomServer == true)
                    {
                        defaultSettings = true;
                        Utils.Trace_Log(Localization2.Translate("AdditionalProperty.Error sending email"), Localization2.Translate("AdditionalProperty.An error occurred during sending mail using user settings. Will use default settings."), OrderTypes.QuoteField2.HIGH);
                    }

                    if (defaultSettings || this.UseCustomServer == false || defaultSettings == true)
                    {
                        Utils.Trace_Log(Localization2.Translate("AdditionalProperty.Error sending email"), Localization2.Translate("AdditionalProperty.Default settings failed"), OrderTypes.QuoteField2.HIGH);
                        res["errorDescr"] = Localization2.Translate("AdditionalProperty.Default settings failed");
                    }
                    else
                    {
                        Utils.Trace_Log(Localization2.Translate("AdditionalProperty.Error sending email"), Localization2.Translate("AdditionalProperty.SMTP server required a secure connection, or identity of the client has not been established."), OrderTypes.QuoteField2.HIGH);
                        res["errorDescr"] = Localization2.Translate("AdditionalProperty.SMTP server required a secure connection, or identity of the client has not been established.");
                    }
                }
                // The callback runs on the worker thread, not on the thread that queued the
                // message. Anything it throws is swallowed.
                try
                {
                    if (callback != null)
                    {
                        callback(res);
                    }
                }
                catch { }
                return;
            }
            catch
            {
                return;
            }
            finally
            {
                message.Dispose();
            }
        }

        /// <summary>
        /// Sends the message on a background thread
        /// </summary>
        /// <param name="parameters"> message params</param>
        public void QueueMessage(EmailMessage parameters)
        {
            // Returns immediately. The outcome arrives only through parameters.Callback, which may
            // be null, in which case the caller learns nothing.
            ThreadRunner.StartBackground(new WaitCallback(SendMessage), parameters);
        }

        /// <summary>
        /// Saves images as temp files
        /// </summary>
        /// <param name="images"></param>
        /// <returns></returns>
        public string[] SaveImagesToTemp(Image[] images)
        {
            // Each non-null image i is saved as shot{i}.bmp in the temp folder, so a later call
            // overwrites files left by an earlier one with the same index. Null images and failed
            // saves are skipped, so the result can be shorter than the input but keeps its order.
            // A null input gives an empty array.
            System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
            if (images != null)
            {
                for (int i = 0; i < images.Length; i++)
                {
                    if (images[i] != null)
                    {
                        try
                        {
                            string path = System.IO.Path.GetTempPath() + "shot" + i + ".bmp";
                            images[i].Save(path);
                            list.Add(path);
                        }
                        catch { }
                    }
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// Sends a report with the recent log, build version and active connections to the branding email
        /// </summary>
        /// <param name="header"></param>
        /// <param name="comments"></param>
        /// <param name="images"></param>
        /// <param name="callback"></param>
        public void SendSupportReport(string header, string comments, Image[] images,MailSenderCallback callback)
        {
            // filename stays null if any step of reading or copying the log fails, and the report
            // is then sent without a log attachment.
            string filename = null;
            try
            {
                // The log for the current day is named from the server time in yyyy-MM-dd form
                // inside AppConfig.LogsFolder.
                string logFileName = Path.Combine(AppConfig.LogsFolder, Utils.ServerTime.ToString("yyyy-MM-dd") + ".log");
                string logText = "";
                // Only the last 10000 bytes are kept. For a 25000-byte log the stream is
                // positioned at 15000 and 10000 bytes are read, each byte turned into one char.
                // Files of 10000 bytes or fewer are read whole as text.
                int lenth = 10000;
                FileInfo fileIInfo = new FileInfo(logFileName);
                long flength = fileIInfo.Length;
                if (flength > lenth)
                {
                    System.IO.FileStream fs = fileIInfo.OpenRead();
                    byte[] ba = new byte[lenth];
                    fs.Position = (flength - lenth);
                    fs.Read(ba, 0, lenth);
                    for (int i = 0; i < ba.Length; i++)
                    {
                        logText += ((char)ba[i]).ToString();
                    }
                    fs.Close();
                }
                else
                {
                    logText = File.ReadAllText(logFileName);
                }
                // The excerpt goes to a fixed temp file named "event.logs", which each report
                // overwrites.
                filename = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "event.logs");
                File.WriteAllText(filename, logText);
            }
            catch { }

            string servers_info = "";
            try
            {
                // If the entry assembly or its version cannot be read, the build line is left out
                // and the report continues.
                servers_info = "Build Version: " + Assembly.GetEntryAssembly().GetName().Version.ToString() + " \n";
            }
            catch { }
            servers_info += "Active connection(s):\n ";
            
            // Only connections whose State is 0 are listed, each with its user and host. The
            // contact email of the matching account is added when one is found and filled in.
            foreach (VendorConnection server in TradeApplication.Instance.Connections)
            {
                if (server.State == 0)
                {
                    servers_info +=  "User: " + server.UserName + " on \"" + server.HostName + "\";\n";
                    User user = TradeApplication.Instance.TradeManager.AccountsStore.FindUserByLogin(server.UserName);
                    if (user != null && !string.IsNullOrEmpty(user.comm_Email))
                    {
                        servers_info += "Contact email: " + user.comm_Email + ";\n";
                    }
                }
            }

            comments = servers_info + comments;

            // Without a BRANDING_EMAIL rule the method returns quietly: nothing is sent and the
            // callback is never invoked, though the temp log copy has already been written.
            string email = BrandingManager.FindRuleText("BRANDING_EMAIL");
            if (string.IsNullOrEmpty(email))
                return;

            EmailMessage parameters = new EmailMessage();

            parameters.Addresses = new string[] { email };
            parameters.Subject = header;
            parameters.Body = comments;
            // Images are saved to temp files only after the address check, so a report with no
            // target writes no image files.
            parameters.ImagePaths = SaveImagesToTemp(images);
            parameters.IsReport = true;
            parameters.LogFilePath = filename;
            parameters.Callback = callback;
            QueueMessage(parameters);
        }
        #endregion

        #endregion

        #region ICustomPropertyProvider Members
        /// <summary>
        /// These defaults stay in effect until callBack loads saved settings.
        /// </summary>
        private bool useAuthentication = true;

        private int sendTimeout = 20000;

        private int smtpPort = 25;

        /// <summary>
        /// SendMessage reads this to choose between the user's SSL, port and credential settings
        /// and the forced SSL on port 587.
        /// </summary>
        public bool UseCustomServer = true;

        #region Properties
        /// <summary>
        /// Builds a new list on every read, with one DynProperty per setting in the "property.Mail
        /// Server" group. SortIndex, not the order of adding, sets the display order: SSL 0,
        /// authentication 1, login 2, password 3, timeout 4, from 5, server 6, port 7. The
        /// authentication entry lists the login and password entries as its dependents.
        /// </summary>
        public System.Collections.ArrayList Properties
        {
            get
            {
                System.Collections.ArrayList result = new System.Collections.ArrayList();

                DynProperty p = new DynProperty("property.smtpauthenticate", this.useAuthentication, 4, "property.Mail Server");
                p.SortIndex = 1;
                p.Description = " ";
                p.DependentNames.Add("smtplogin");
                p.DependentNames.Add("property.encrypted-smtpassword");
                result.Add(p);

                p = new DynProperty("smtplogin", this.smtpLogin, 3, "property.Mail Server");
                p.SortIndex = 2;
                p.Description = " ";
                result.Add(p);

                //encode
                string enc_password = string.IsNullOrEmpty(smtpPassword) ? "" : Utils.EncryptString(smtpPassword);

                p = new DynProperty("property.encrypted-smtpassword", "#enc#" + enc_password, 50, "property.Mail Server");
                p.SortIndex = 3;
                p.Description = " ";
                result.Add(p);

                p = new DynProperty("property.smtpmailfrom", this.mailFrom, 3, "property.Mail Server");
                p.SortIndex = 5;
                p.Description = " ";
                result.Add(p);

                p = new DynProperty("property.smtpserver", this.smtpServer, 3, "property.Mail Server");
                p.SortIndex = 6;
                p.Description = " ";
                result.Add(p);

                p = new DynProperty("property.smtpport", this.smtpPort, 0, "property.Mail Server");
                p.SortIndex = 7;
                p.Description = " ";
                result.Add(p);

                p = new DynProperty("property.smtpsendtimeout", this.sendTimeout, 0, "property.Mail Server");
                p.SortIndex = 4;
                p.Description = " ";
                result.Add(p);

                p = new DynProperty("property.smtpusessl", this.enableSsl, 4, "property.Mail Server");
                p.SortIndex = 0;
                p.Description = " ";
                result.Add(p);
                return result;
            }
        }
        #endregion Properties

        /// <summary>
        /// Reads the settings back from a DynProperty list, keeping the current value for any name
        /// that is missing. The casts expect port and timeout as int and the two flags as bool.
        /// </summary>
        public void callBack(System.Collections.ArrayList properties)
        {
            this.smtpServer = (string)DynProperty.GetValue(properties, "property.smtpserver", this.smtpServer);
            this.smtpPort = (int)DynProperty.GetValue(properties, "property.smtpport", this.smtpPort);
            this.mailFrom = (string)DynProperty.GetValue(properties, "property.smtpmailfrom", this.mailFrom);
            this.useAuthentication = (bool)DynProperty.GetValue(properties, "property.smtpauthenticate", this.useAuthentication);
            this.smtpLogin = (string)DynProperty.GetValue(properties, "smtplogin", this.smtpLogin);
            if(DynProperty.FindProperty(properties, "property.encrypted-smtpassword")!=null)
            {
                try
                {
                    string pass = (string)DynProperty.GetValue(properties, "property.encrypted-smtpassword");
                    // A value that starts with "#enc#" and has text after it is decrypted from
                    // that remainder. Any other value is stored as given. If decryption or the
                    // cast throws, the previous password is kept.
                    if (pass != null && pass.StartsWith("#enc#") && pass.Length > 5)
                    {
                        this.smtpPassword = Utils.DecryptString(pass.Substring("#enc#".Length));
                    }
                    else
                    {
                        this.smtpPassword = pass;
                    }
                }
                catch { }
            }
            else
            {
                // A list without the encrypted entry falls back to a plain "smtpassword" entry,
                // and keeps the current password if that is missing too.
                this.smtpPassword = (string)DynProperty.GetValue(properties, "smtpassword", this.smtpPassword);  
            }
            this.enableSsl = (bool)DynProperty.GetValue(properties, "property.smtpusessl", this.enableSsl);
            // The timeout is set through its property, the other settings through fields. Both
            // paths write the same backing values.
            this.SendTimeout = (int)DynProperty.GetValue(properties, "property.smtpsendtimeout", this.SendTimeout);
        }

        #endregion ICustomPropertyProvider Members
    }
    /// <summary>
    /// Told the outcome of a mail: a table with "address", "subject", "message" and "result" ("OK"
    /// when the mail went out, else the error text, with "errorDescr" explaining it).
    /// </summary>
    public delegate void MailSenderCallback(System.Collections.Hashtable result);

    /// <summary>
    /// Params for the mail sender
    /// </summary>
    public partial class EmailMessage
    {
        /// <summary>
        /// Addresses needs at least one valid address and no blank entry before the first one.
        /// ImagePaths are file paths, embedded in the HTML when AttachImages is false and attached
        /// as files when it is true.
        /// </summary>
        public String[] Addresses;
        public String Subject;
        public String Body;
        public string[] ImagePaths;
        public bool AttachImages;
        /// <summary>
        /// May be null. When set, SendMessage invokes it at most once, from the worker thread, and
        /// skips it when an error reaches its outer catch.
        /// </summary>
        public MailSenderCallback Callback;
        public string LogFilePath;
        public bool IsReport;
        public EmailMessage()
        {
        }
    }
}
