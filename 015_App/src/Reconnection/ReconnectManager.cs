/*
 * Detects a dropped broker connection and drives repeated reconnect attempts for it. Each call to
 * CheckConnection hands the first listed connection to TryStartReconnect. That method keeps one
 * ReconnectState per lost connection, counts its wait down by half a second per call, and queues
 * ReconnectWorker on a pool thread when the wait reaches zero. On failure the worker sets the next
 * try five seconds out; a bad verification password or a blocked user stops retrying, and an
 * expired password opens the change-password dialog. The passwordDialogOpen flag pauses polling
 * while that dialog is up.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using App.ConnectionSetup;
using App.Sounds;
using App.Trading.Ui;
using BrokerModels;
using BrokerResponses;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.util;
using ControlLayout;
using __nace610bb5dc23c8bbc321a66;
using ConnectionList = Connections.ConnectionList;
using ConnectionStatus = Connections.ConnectionState;
using ChangePasswordForm = Screens.ChangePasswordDialog;
using ServerConnection = Connections.TradeSession;
using AccountSession = TradeHistory.DataCache2;
using ConnectionError = Connections.ErrorResponse;

namespace Reconnection
{
	internal partial class ReconnectManager
	{
		public Dictionary<Connections.VendorConnection, ReconnectState> StatesByConnection
		{
			get 
			{ 
				return statesByConnection; 
			}
		}

		public bool IsReconnecting
		{
			get
			{
				return isReconnecting;
			}
			set
			{
				isReconnecting = value;
			}
		}

		/// <summary>
		/// Created on first access; the constructor captures the app context's baskets and the main
		/// invoke control once, at that moment.
		/// </summary>
		public static ReconnectManager Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new ReconnectManager();
				}

				return instance;
			}
		}

		private ReconnectManager()
		{
			this.statesByConnection = new Dictionary<Connections.VendorConnection, ReconnectState>();
			Charting.AppContext context = Charting.AppContext.Instance;
			this.sessions = context.Baskets;
			this.mainControl = UiHelper.MainInvokeControl;
		}

		public void TryStartReconnect(Connections.VendorConnection activeConnection, ConnectionList list)
		{
			try
			{
				bool connectionLost = false;
				bool newlyLost = false;
				// Polling does nothing while suspended, while the program shuts down, or while the
				// change-password dialog is showing, so no login runs alongside the dialog.
				if (this.isSuspended || this.isClosing || this.passwordDialogOpen)
				{
					return;
				}
				if (activeConnection == null)
				{
					return;
				}
				if (activeConnection.GetState() == ConnectionStatus.Disconnected)
				{
					// The account's session is marked logged out as soon as the drop is seen.
					AccountSession session = this.sessions.FindByAccount(activeConnection.Name);
					if (session != null && session.isLoggedIn)
					{
						session.isLoggedIn = false;
					}
					connectionLost = true;
					ReconnectState state = null;
					// First sight of the drop creates the state with CountdownSeconds at 0, so the
					// first attempt is queued on this same call. Later calls subtract 0.5: after a
					// failed try resets it to 5.0, ten more calls bring it back to 0.
					if (!this.statesByConnection.ContainsKey(activeConnection))
					{
						this.statesByConnection[activeConnection] = state = new ReconnectState(activeConnection);
						newlyLost = true;
					}
					else
					{
						state = this.statesByConnection[activeConnection];
						state.CountdownSeconds -= 0.5;
						if (state.CountdownSeconds < 0.0)
						{
							state.CountdownSeconds = 0.0;
						}
					}
					// A worker is queued only when none is running and the countdown is exactly 0,
					// which the clamp above makes reachable; forceReconnect bypasses both tests.
					if ((!activeConnection.IsReconnectInProgress() && this.statesByConnection[activeConnection].CountdownSeconds == 0.0) || this.forceReconnect)
					{
						this.IsReconnecting = true;
						// Marked before the worker is queued: a worker that starts later than the next
						// half-second check would otherwise be queued again and log in twice.
						activeConnection.SetReconnectInProgress(true);
						Core2.ThreadPool2.QueueUserWorkItem(new WaitCallback(this.ReconnectWorker), state);
					}
				}
				else if (activeConnection.GetState() == ConnectionStatus.Connecting || activeConnection.IsReconnectInProgress())
				{
					// A connection that is still connecting, or has a worker running, counts as
					// lost, so its state and countdown are kept.
					connectionLost = true;
				}
				else if (this.statesByConnection.ContainsKey(activeConnection))
				{
					// Once connected again its retry state is dropped, so a later drop counts as
					// new and plays the lost-connection sound again.
					this.statesByConnection.Remove(activeConnection);
				}
				if (!connectionLost && this.statesByConnection.Count > 0)
				{
					// When the active connection is fine, states left over from any other
					// connection are cleared too.
					this.statesByConnection.Clear();
				}
				if (newlyLost)
				{
					SoundManager.QueueSound("sound.lostConnection");
				}
			}
			catch
			{
			}
		}

		private void ReconnectWorker(object obj)
		{
			// Clearing the force flag here makes one force request trigger only one attempt.
			this.forceReconnect = false;
			ReconnectState state = obj as ReconnectState;
			state.Connection.SetReconnectInProgress(true);
			try
			{
				try
				{
					if (this.sessions != null)
					{
						// Session connection state is reset before logging in; a failure there is
						// ignored so the attempt still runs.
						this.sessions.ResetConnectionState();
					}
				}
				catch
				{
				}
				string text = (state.Connection == null) ? null : state.Connection.Reconnect();
				// Both of these results end the attempt without scheduling another; any other
				// result is handled as a failure below.
				if (!(text == "connected.ok") && !(text == "server.rejected"))
				{
					if (state.Connection.StatusMessage == "Verification password not valid.")
					{
						this.ShowErrorAndStop(state, state.Connection.StatusMessage);
						return;
					}
					// The flag is set here, before the dialog is posted to the UI thread, so
					// TryStartReconnect cannot queue another worker in between. Execution falls
					// through, so the countdown below is still set to 5.
					if (state.Connection.StatusMessage == "password.expired")
					{
						this.passwordDialogOpen = true;
						if (this.mainControl != null)
						{
							this.mainControl.BeginInvoke(new WaitCallback(this.ShowPasswordExpiredDialog), new object[]
							{
								state
							});
						}
					}
					else if (state.Connection.IsReconnectForbidden())
					{
						// A forbidden reconnect is stopped on the UI thread, yet the code below
						// still sets a new countdown.
						Utils.Log("Stop reconnect", "Unable to connect: reconnect is forbidden", OrderTypes.QuoteField2.Warning);
						if (this.mainControl != null)
						{
							this.mainControl.BeginInvoke(new WaitCallback(this.StopReconnect), new object[]
							{
								state
							});
						}
					}
					ConnectionError connectionError = state.Connection.LastErrorResponse;
					// Error code 214 stops retrying with a blocked-user message.
					if (connectionError != null && connectionError.GetCode() == 214)
					{
						this.ShowErrorAndStop(state, Charting.Localization2.Translate("User is blocked. Please contact support."));
						return;
					}
					// A plain failure waits 5.0 seconds, which is ten half-second decrements in
					// TryStartReconnect, before the next try.
					state.Attempts++;
					state.CountdownSeconds = 5.0;
					state.Connection.ResetConnection();
				}
			}
			catch (Exception ex)
			{
				Utils.Log("Reconnect failed", ex.Message, OrderTypes.QuoteField2.Warning);
				state.CountdownSeconds = 5.0;
			}
			finally
			{
				// Runs on every exit, including the early returns above, so the in-progress flag
				// never stays set after the worker ends.
				state.Connection.SetReconnectInProgress(false);
			}
			// Reached only when the worker did not leave through ShowErrorAndStop.
			this.OnReconnectCompleted(state);
		}

		/// <summary>
		/// Runs on the UI thread through BeginInvoke; ShowDialog blocks there until the form
		/// closes, and the flag stays set the whole time.
		/// </summary>
		private void ShowPasswordExpiredDialog(object info)
		{
			this.passwordDialogOpen = true;
			try
			{
				Connections.VendorConnection connection = ((ReconnectState)info).Connection;
				var arrayList = connection.Properties;
				ServerConnection server;
				// The live session is used when it is connected; otherwise the connection's
				// default server is used.
				if (connection.VendorConnectionObject == null || !connection.VendorConnectionObject.Connected)
				{
					server = connection.GetDefaultServer();
				}
				else
				{
					server = connection.VendorConnectionObject;
				}
				ChangePasswordForm form = new ChangePasswordForm(arrayList, server);
				if (form.ShowDialog() == DialogResult.OK)
				{
					// A successful password change clears the stored error text.
					connection.SetLastError(string.Empty);
				}
				Control control = this.mainControl;
				if (control == null)
				{
					return;
				}
				// Retrying is stopped after the dialog, whatever its result.
				control.BeginInvoke(new WaitCallback(this.StopReconnect), new object[]
				{
					info
				});
			}
			finally
			{
				this.passwordDialogOpen = false;
			}
		}

		/// <summary>
		/// Aborts the shared connect thread if there is one, then disconnects and clears the
		/// in-progress flag; every exception is swallowed, and an argument that is not a
		/// ReconnectState does nothing.
		/// </summary>
		private void StopReconnect(object obj)
		{
			try
			{
				ReconnectState state = obj as ReconnectState;
				if (state == null)
				{
					return;
				}
				try
				{
					if (Utils.ConnectThread != null)
					{
						Utils.ConnectThread.Abort();
					}
				}
				catch
				{
				}
				state.Connection.Disconnect(null);
				state.Connection.SetReconnectInProgress(false);
			}
			catch
			{
			}
		}

		public void OnReconnectCompleted(object obj)
		{
			// When called from the worker thread, it re-posts itself to the UI thread and returns,
			// so the state changes below happen there.
			if (this.mainControl != null && this.mainControl.InvokeRequired)
			{
				this.mainControl.BeginInvoke(new WaitCallback(this.OnReconnectCompleted), new object[]
				{
					obj
				});
				return;
			}
			ReconnectState state = obj as ReconnectState;
			if (state == null)
			{
				return;
			}
			state.WorkerThread = null;
			// IsReconnecting is cleared only when the connection is still not connected after the
			// attempt.
			if (state.Connection.GetState() == ConnectionStatus.Connected)
			{
				Utils.Log("Connection resumed", Array.Empty<object>());
				return;
			}
			this.IsReconnecting = false;
		}

		/// <summary>
		/// StopReconnect is posted to the UI thread, while the message box is shown on the calling
		/// thread; the error text is translated here.
		/// </summary>
		private void ShowErrorAndStop(ReconnectState info, string error)
		{
			if (this.mainControl != null)
			{
				this.mainControl.BeginInvoke(new WaitCallback(this.StopReconnect), new object[]
				{
					info
				});
			}
			string text = Charting.Localization2.Translate(error);
			string title = Charting.Localization2.Translate("Error");
			OrderEntry2.AdvancedMessageBox.ShowWithFocus(text, title, MessageBoxButtons.OK, AdvancedMessageBoxIcon.Error, true, null, null, true, "", OrderEntry2.MessageBoxOptions.None);
		}

		/// <summary>
		/// Only the first connection in the list is checked; an empty list passes null, which
		/// TryStartReconnect ignores.
		/// </summary>
		public void CheckConnection()
		{
			ConnectionList connections = Charting.AppContext.Instance.GetConnections();
			Connections.VendorConnection activeConnection = null;
			if (connections.Items.Count > 0)
			{
				activeConnection = connections.Items[0];
			}
			this.TryStartReconnect(activeConnection, connections);
		}

		private Control mainControl;

		private bool isSuspended;

		/// <summary>
		/// The program is closing (the main window saves and logs out): a connection it drops is not
		/// reconnected.
		/// </summary>
		private bool isClosing => TalnoNor.Workspaces.WorkspaceManager.IsShuttingDown;

		private bool passwordDialogOpen;

		/// <summary>
		/// When true, the next disconnected check queues a worker regardless of the countdown or a
		/// running worker.
		/// </summary>
		private bool forceReconnect;

		private static ReconnectManager instance;

		private bool isReconnecting;
	}
}
