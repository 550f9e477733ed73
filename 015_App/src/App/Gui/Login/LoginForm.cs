/*
 * Provides a base login window that connects a ConnectionList, reports progress and errors, and
 * saves login settings as XML. The constructor takes the Image route out of the list and may pick
 * a default route. Enter or a subclass then calls Connect, which closes the form with
 * DialogResult.OK on success and keeps it open after an error. Login, Password, SaveUser,
 * WaitMode, ConnectionProgress, Localize and ShowConnectionManager are empty or return defaults
 * here, and GetXmlSettings and SetXmlSettings read and write the saved user through them.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using AppSettings;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.util;
using Dispatch;
using Localization;
using NetTrader;
using OrderEntry;
using Theming;
using LorbeVik.Cache.Routes;
using Ui2;

namespace App.Gui.Login
{
    [ControlName("LoginScreenBase")]
    public class LoginForm : Form, IContentControl
    {
        /// <summary>
        /// Unique id assigned once in the constructor through IDGenerator.
        /// </summary>
        public string Guid
        {
            get
            {
                return this.localID;
            }
            private set
            {
                this.localID = value;
            }
        }

        /// <summary>
        /// The base returns null and discards assignments, so the saved user carries no values
        /// unless a subclass overrides Login, Password and SaveUser.
        /// </summary>
        protected virtual string Login
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        protected virtual string Password
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        protected virtual bool SaveUser
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        public LoginForm(ConnectionList connList, DataCache2 dataCache)
        {
            this.encoding = new UTF8Encoding();
            this.Guid = IDGenerator.NewID();
            this.InitializeComponent();
            try
            {
                // Everything below runs inside a catch-all, so a failure anywhere, including the
                // route lookups, is swallowed and leaves later fields such as dataCache
                // unassigned.
                this.connList = connList;
                this.imageConn = null;
                // The Image connection is taken out of the list before any route is chosen, and is
                // kept in imageConn.
                if (this.connList.Contains(RouteNames.Image.ToString()))
                {
                    this.imageConn = this.connList.Get(RouteNames.Image.ToString());
                    this.connList.Remove(RouteNames.Image.ToString());
                }
                try
                {
                    // Separately searches the selected routes by name, so an Image route held in
                    // GetRoutes is removed as well; errors during the search are ignored.
                    for (int i = 0; i < this.connList.GetRoutes().Count; i++)
                    {
                        if (this.connList.GetRoutes()[i].RouteName == RouteNames.Image.ToString())
                        {
                            this.imageConn = this.connList.GetRoutes()[i];
                            break;
                        }
                    }
                }
                catch
                {
                }
                if (this.imageConn != null && this.connList.GetRoutes().Contains(this.imageConn))
                {
                    this.connList.GetRoutes().Remove(this.imageConn);
                }
                // With no route selected but at least one connection, outside demo mode and
                // without the FUNCTION_MULTI_CONNECTION right, the first connection key becomes
                // the single selected route.
                if (this.connList.GetRoutes().Count == 0 && this.connList.GetCount() > 0 && !Utils.IsDemoMode && !AppContext2.AppContext.CurrentUser().Settings.CheckAction("FUNCTION_MULTI_CONNECTION", null))
                {
                    this.connList.GetRoutes().Add((Connection2)this.connList.keys[0]);
                }
                this.dataCache = dataCache;
            }
            catch
            {
            }
        }

        protected override void WndProc(ref Message m)
        {
            // Drops message 274 when its WParam, with the low four bits masked off, equals 61488,
            // so the base handler never sees that command; all other messages pass through.
            if (m.Msg == 274)
            {
                int num = m.WParam.ToInt32();
                if ((num & 0xFFF0) == 61488)
                {
                    return;
                }
            }
            base.WndProc(ref m);
        }

        /// <summary>
        /// Enters wait mode and disconnects before connecting. A null result from connect is
        /// treated like success and also closes the form with OK; a route with an error leaves the
        /// form open after showing a message.
        /// </summary>
        protected virtual void Connect()
        {
            this.WaitMode(true);
            this.connList.disconnect();
            this.ConnectionProgress("Start connecting...");
            Connection2 connRoute = this.connList.connect();
            if (connRoute != null)
            {
                if (connRoute.GetConnectError() == AccountLevel.ConnectOk)
                {
                    this.ConnectionProgress("Connecting finished succefully");
                    this.connList.save();
                }
                else
                {
					this.WaitMode(false);
                    string errorMessage = connRoute.GetErrorMessage();
                    // An expired password opens ChangePasswordDialog and then clears Password,
                    // returning without the generic error box.
                    if (errorMessage == "password.expired")
                    {
                        AdvancedMessageBox.ShowWithOptions(Localizer.GetString("The password has been reset or expired and needs to be changed."), Localizer.GetString("Connection " + connRoute.RouteName), MessageBoxButtons.OK, AdvancedMessageBoxIcon.None, true, null, null, true);
                        using (ChangePasswordDialog changePasswordDialog = new ChangePasswordDialog(connRoute))
                        {
                            changePasswordDialog.ShowDialog();
                        }
                        this.Password = "";
                        return;
                    }
                    string message = Localizer.GetString(errorMessage != null ? errorMessage : "Unknown Reason");
                    // Errors containing "User not found" get a fixed message; those containing
                    // "contact support" are shown with an Information title and an exclamation
                    // icon instead of as errors.
                    if (errorMessage != null && errorMessage.IndexOf("User not found") > -1)
                    {
                        message = Localizer.GetString("User not found or invalid password");
                    }
                    string title = Localizer.GetString("general.MessageBox.error");
                    AdvancedMessageBoxIcon messageBoxIcon = AdvancedMessageBoxIcon.Hand;
                    if (errorMessage != null && errorMessage.IndexOf("contact support") > -1)
                    {
                        title = Localizer.GetString("Information");
                        messageBoxIcon = AdvancedMessageBoxIcon.Exclamation;
                    }
                    AdvancedMessageBox.ShowWithOptions(message, title, MessageBoxButtons.OK, messageBoxIcon, true, null, null, true);
                    return;
                }
            }
            this.WaitMode(false);
            base.DialogResult = DialogResult.OK;
            base.Close();
        }

        protected virtual void WaitMode(bool state)
        {
        }

        protected virtual void ShowHelp()
        {
            ComboHelper.OpenHelp(MainForm.Instance, "loggin");
        }

        protected virtual void ShowConnectionManager()
        {
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // Enter starts Connect and is not passed on to the base handler.
            if (e.KeyChar == '\r')
            {
                this.Connect();
                return;
            }
            base.OnKeyPress(e);
        }

        public virtual void Localize()
        {
        }

        /// <summary>
        /// XORs each byte of the UTF-8 form with 85. For ASCII text the bytes stay valid and
        /// calling it twice returns the original, which is how the saved pass attribute is read
        /// back.
        /// </summary>
        protected string XorText(string what)
        {
            byte b = 85;
            byte[] bytes = this.encoding.GetBytes(what);
            for (int i = 0; i < what.Length; i++)
            {
                bytes[i] = (byte)(bytes[i] ^ b);
            }
            return this.encoding.GetString(bytes);
        }

        /// <summary>
        /// Always writes savelogin as "True" or "False". The user element gets name and the XorText
        /// form of Password only when SaveUser is true; otherwise it is written empty.
        /// </summary>
        public virtual XmlNode GetXmlSettings()
        {
            XmlElement xmlElement = XmlDocumentFactory.XmlConfig.CreateElement("login");
            xmlElement.Attributes.Append(XmlDocumentFactory.XmlConfig.CreateAttribute("savelogin"));
            string text = this.SaveUser.ToString();
            xmlElement.Attributes["savelogin"].Value = text;
            XmlElement xmlElement2 = XmlDocumentFactory.XmlConfig.CreateElement("user");
            if (this.SaveUser)
            {
                xmlElement2.Attributes.Append(XmlDocumentFactory.XmlConfig.CreateAttribute("name"));
                xmlElement2.Attributes["name"].Value = this.Login;
                xmlElement2.Attributes.Append(XmlDocumentFactory.XmlConfig.CreateAttribute("pass"));
                xmlElement2.Attributes["pass"].Value = this.XorText(this.Password);
            }
            xmlElement.AppendChild(XmlDocumentFactory.XmlConfig.ImportNode(xmlElement2, true));
            return xmlElement;
        }

        /// <summary>
        /// A null node changes nothing, and a missing savelogin attribute leaves SaveUser as it
        /// was. The comparison ignores case, so the "True" written by GetXmlSettings reads back as
        /// true. With several user elements the last one wins.
        /// </summary>
        public virtual void SetXmlSettings(XmlNode what)
        {
            if (what == null)
            {
                return;
            }
            try
            {
                this.SaveUser = (what.Attributes["savelogin"].Value.Trim().ToLower() == "true");
            }
            catch
            {
            }
            for (int i = 0; i < what.ChildNodes.Count; i++)
            {
                XmlNode xmlNode = what.ChildNodes[i];
                if (xmlNode.NodeType == XmlNodeType.Element && xmlNode.Name == "user")
                {
                    try
                    {
                        if (xmlNode.Attributes["name"] != null)
                        {
                            this.Login = xmlNode.Attributes["name"].Value.Trim();
                        }
                        if (xmlNode.Attributes["pass"] != null)
                        {
                            this.Password = this.XorText(xmlNode.Attributes["pass"].Value);
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }

        protected virtual void ConnectionProgress(string message)
        {
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the container created in InitializeComponent along with the form.
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Text = "LoginScreenBase";
        }

        private ConnectionList connList;

        private DataCache2 dataCache;

        private string localID;

        private UTF8Encoding encoding;

        /// <summary>
        /// Holds the Image route that the constructor takes out of connList.
        /// </summary>
        private Connection2 imageConn;

        private System.ComponentModel.IContainer components;
    }
}
