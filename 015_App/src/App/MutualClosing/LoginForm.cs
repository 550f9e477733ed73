/*
 * Keeps the shared connection list for a login screen. On creation it takes a new identifier and
 * removes the tester route from the list. If no connection is active yet and the session does not
 * allow multiple connections, it makes the first connection the active one. Its window procedure
 * also drops one system command.
 */
using System.ComponentModel;
using System.Windows.Forms;
using ConnectList = Connections.ConnectionList;
using TradingAccount = Connections.VendorConnection;
using Infrastructure;
using Controls2;
using Screens;
using Bindings2;

namespace App.MutualClosing;

[ScreenName("LoginScreenBase")]
public class LoginForm : Form, CellBase
{
    protected ConnectList connections;

    private IContainer components;

    public string Guid { get; private set; }

    public LoginForm(ConnectList connList)
    {
        Guid = GuidFactory.NewGuid();
        InitializeComponent();
        try
        {
            connections = connList;
            connections.RemoveTesterRoute();
            // For example, with three connections, none active and multi-connection not allowed,
            // Connections[0] becomes the only active one. Any exception during this setup is
            // caught and ignored.
            if (connections.ActiveConnections.Count == 0 && connections.Count > 0 && !global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_MULTI_CONNECTION", null))
            {
                connections.ActiveConnections.Add((TradingAccount)connections.Connections[0]);
            }
        }
        catch
        {
        }
    }

    protected override void WndProc(ref Message m)
    {
        // A matching message returns before base.WndProc, so the default handling of that command
        // never runs. The 0xFFF0 mask ignores the low four bits of WParam, so values that differ
        // only there still match.
        if (m.Msg == 274 && (m.WParam.ToInt32() & 0xFFF0) == 61488)
        {
            return;
        }
        base.WndProc(ref m);
    }

    protected void LogLogin()
    {
        ComboBoxHelper.ShowHelp(MainForm.Instance, "loggin");
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
        Text = "LoginScreenBase";
    }
}
