/*
 * Opens TCP connections to a trading server, either through ProxyConnector or directly, and wraps
 * each one as an ISocketConnection over a plain NetworkStream or a TLS SslStream whose certificate
 * is checked by pinning. Connect keeps one such connection as the session link, and SendMessage
 * serialises FieldSets onto it as frames with a 4-byte length prefix. SendMessageAndWait opens a
 * separate socket for a single request, sends one frame, and blocks on a per-socket event that
 * OnMessageArrived sets. The shared state is the session connection, the TcpClient it sits on, the
 * host used for certificate checks and the wait-handle table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Web;
using com.TalnoNor.Trading.commons.connection;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using FieldModel;
using Gateway;
using LorbeVik.Connection;
using TalnoNor.Messages;
using EndpointInfo = Connections.HostEndpoint;
using DataStream = App.Trading.Gateway.SocketConnection;
using MessageBuffer = Messaging.MessageBuffer;

namespace App.Messaging {
internal partial class SocketConnector {
	public string ConnectedTo {
		get { return this.connectedTo; }
	}

	private ProtocolFields FieldIds {
		get { return this.owner.FieldIds; }
	}

	public SocketConnector(MessageProcessor parent) { this.owner = parent; }

	/// <summary>
	/// A socket of its own beside the session's (history, downloads, single requests): made by a
	/// connector of its own, so opening it does not close the session's client.
	/// </summary>
	public ISocketConnection CreateConnection(string connectTo, bool useSsl, out EndpointInfo streamParam) {
		App.Trading.Gateway.ConnectionSettings parameters = this.CreateParameters(connectTo, useSsl);
		return new SocketConnector(this.owner).CreateStream(parameters, out streamParam).Target;
	}

	public bool Connect(App.Trading.Gateway.ConnectionSettings connectionsParameters) {
		EndpointInfo streamParam;
		// Succeeds only when a stream and an endpoint were both produced; on the proxy path the
		// endpoint comes from ProxyConnector.
		connection = CreateStream(connectionsParameters, out streamParam).Target;
		if (this.connection == null || streamParam == null) {
			return false;
		}
		// The session link delivers into the quote cache, and losing it is reported to the owner
		// as a ping disconnect.
		this.connection.Proc = this.owner.ParentConnection.QuoteCache;
		this.connection.ConnectionLost += this.OnConnectionLost;
		return true;
	}

	/// <summary>
	/// On failure this returns an item with a null Target, whose Label holds a localized
	/// certificate error when the TLS handshake is rejected; it returns null itself when no
	/// settings are given.
	/// </summary>
	private LinkedItem CreateStream(App.Trading.Gateway.ConnectionSettings connectionsParameters, out EndpointInfo streamParam) {
		LinkedItem result = new LinkedItem();
		streamParam = null;
		if (connectionsParameters == null) {
			return null;
		}
		if (ProxyConnector.IsProxyRequired(connectionsParameters)) {
			return ProxyConnector.Connect(connectionsParameters, out streamParam, new ProxyOptions());
		}
		(string targetAddress, int? port, string targetAddressDefaultPort) = ParseEndpoint(connectionsParameters);
		bool usessl = false;
		ISocketConnection stream;
		streamParam = new EndpointInfo(targetAddress, port);
		usessl = connectionsParameters.IsUseSsl();
		if (Utils.IsDebug == true) {
			Utils.DebugPrint(string.Concat("connecting to ", streamParam.Endpoint));
		}
		// Set before connecting, so it still names the last attempted endpoint when the connect
		// fails.
		connectedTo = streamParam.Endpoint;
		try {
			// Closes any TcpClient this connector already owns, which is why side connections are
			// made by a new connector.
			this.CloseTcpClient();
			try {
				this.tcpClient = new TcpClient(streamParam.Host, streamParam.Port);
			} catch (Exception ex) {
				string address = streamParam == null ? "UNKNOWN" : streamParam.Endpoint ?? "";
				string mode = this.owner?.ParentConnection != null ? this.owner.ParentConnection.Mode.ToString() : "UNKNOWN";
				Utils.DebugPrint("Cannot create TcpClient; Address: " + address + "; Mode: " + mode + "; Error: " + ex.Message);
				return result;
			}
			if (Utils.IsDebug == true) {
				Utils.DebugPrint("TcpClient created");
			}
			try {
				Socket socket = this.tcpClient.Client;
				// NoDelay turns off Nagle batching so small frames go out at once; if setting
				// either option fails, this is only logged and the connection continues.
				socket.NoDelay = true;
				socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, true);
				if (Utils.IsDebug == true) {
					Utils.DebugPrint("NoDelay enabled");
				}
			} catch (Exception) {
				Utils.DebugPrint("Cannot set NoDelay to true");
			}
			if (usessl == false) {
				NetworkStream networkStream = new NetworkStream(this.tcpClient.Client);
				if (Utils.IsDebug == true) {
					Utils.DebugPrint("NetworkStream wrapper created");
				}
				stream = new DataStream(this.tcpClient.Client, networkStream, "DualDataStream");
			} else {
				// Must be set before the handshake, because ValidateServerCertificate reads it
				// during AuthenticateAsClient.
				certificateHost = targetAddressDefaultPort;
				SslStream sslStream = new SslStream(this.tcpClient.GetStream(), false, ValidateServerCertificate, null);
				if (Utils.IsDebug == true) {
					Utils.DebugPrint("SSlStream created. Trying to auth");
				}
				SslProtocols sslProtocols = SslProtocols.Tls | SslProtocols.Tls11 | SslProtocols.Tls12;
				// Uses targetAddress as the server name, with no client certificates and no
				// revocation check; a rejected certificate raises AuthenticationException, which
				// is caught below.
				sslStream.AuthenticateAsClient(targetAddress, null, sslProtocols, false);
				if (Utils.IsDebug == true) {
					Utils.DebugPrint("AuthenticateAsClient suceess");
				}
				stream = new DataStream(this.tcpClient.Client, sslStream, "SecureSocketStream");
			}
			result.Target = stream;
			if (Utils.IsDebug == true) {
				Utils.DebugPrint("DataStream suceess");
			}
		} catch (AuthenticationException) {
			result.Label = global::Charting.Localization2.Translate("connect.connection.connect.SslCerificateError");
			return result;
		} catch (Exception ex) {
			Utils.DebugPrint(ex);
			return result;
		}
		return result;
	}

	/// <summary>
	/// Only the first address is used: "hostA;hostB" or "hostA, hostB" both resolve to hostA, and
	/// blank input returns an empty host with a null port.
	/// </summary>
	public static (string targetAddress, int? port, string targetAddressDefaultPort) ParseEndpoint(App.Trading.Gateway.ConnectionSettings connectionsParameters) {
		bool useSsl = connectionsParameters.IsUseSsl();
		string[] array = connectionsParameters.GetAddress()
			.Split(new char[] { ' ', ';', ',' }, StringSplitOptions.RemoveEmptyEntries);
		if (array.Length == 0) return (string.Empty, null, string.Empty);
		return global::Connections.WebSocketUrl.ParseAddress(array[0], useSsl);
	}

	/// <summary>
	/// Accepts the certificate only when the pinning validator accepts it for the host recorded in
	/// certificateHost.
	/// </summary>
	private bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors) {
		if (!Serialization.CertificatePinningValidator.Validate(this.certificateHost, certificate, chain)) return false;
		return true;
	}

	private App.Trading.Gateway.ConnectionSettings CreateParameters(string connectTo, bool useSsl) {
		App.Trading.Gateway.ConnectionSettings parameters = new App.Trading.Gateway.ConnectionSettings();
		// SSL can only be switched off here, when the session itself does not use it; it is never
		// switched on.
		if (useSsl && this.owner.SessionHolder != null && !this.owner.SessionHolder.UseSsl) {
			useSsl = false;
		}
		parameters.SetUseSsl(useSsl);
		parameters.SetAddress(connectTo);
		return parameters;
	}

	private void OnConnectionLost(object sender) { this.owner.HandleDisconnect(DisconnectReason.ByPing); }

	public void Disconnect() {
		if (this.connection.Connected) {
			this.connection.Disconnect();
		}
	}

	/// <summary>
	/// The handler is detached before Dispose, so a loss event from the discarded connection cannot
	/// reach HandleDisconnect.
	/// </summary>
	public void ResetConnection() {
		lock (this.syncRoot) {
			if (this.connection != null) {
				this.connection.ConnectionLost -= this.OnConnectionLost;
				this.connection.Dispose();
				this.connection = null;
			}
		}
		this.CloseTcpClient();
	}

	/// <summary>
	/// The field is not cleared, so later calls close the same client again; any exception is
	/// discarded.
	/// </summary>
	private void CloseTcpClient() {
		if (this.tcpClient == null) {
			return;
		}
		try {
			this.tcpClient.Close();
			this.tcpClient.Dispose();
		} catch {
			// ignored
		}
	}

	/// <summary>
	/// Frames are a 4-byte big-endian length followed by the payload: on a little-endian host a
	/// length of 300 gives BitConverter bytes 2C 01 00 00, which the loop reverses to 00 00 01 2C.
	/// Nothing is sent when there is no session connection.
	/// </summary>
	internal void WriteLengthPrefixed(BinaryBuffer buffer) {
		int length = buffer.Length;
		byte[] array = new byte[length + 4];
		byte[] bytes = BitConverter.GetBytes(length);
		for (int i = 0; i < 4; i++) {
			array[3 - i] = bytes[i];
		}
		buffer.ReadBytes(length, array, 4);
		if (this.connection != null) {
			this.connection.SendData(array);
		}
	}

	/// <summary>
	/// Creates a temporary socket-mode gateway only to borrow its stream manager; the gateway is
	/// disposed once the reply or timeout returns.
	/// </summary>
	public static Message SendSessionLess(TradeMessageBase msg, string connectTo, bool useSsl) {
		using (App.Trading.Gateway.ZaltalixGateway context = new App.Trading.Gateway.ZaltalixGateway("SessionLessProcessor", ServerConnectionMode.Socket, null)) {
			return context.Session.StreamManager.SendMessageAndWait(msg, connectTo, useSsl);
		}
	}

	internal Message SendMessageAndWait(TradeMessageBase msg, string connectTo, bool useSSL) {
		EndpointInfo endpoint;
		ISocketConnection socket = null;
		Message result;
		try {
			socket = this.CreateConnection(connectTo, useSSL, out endpoint);
			if (socket == null) {
				result = null;
			} else {
				MessageBuffer processor = new MessageBuffer(socket, this.owner.MessageSink);
				socket.Proc = processor;
				processor.MessageReceived += this.OnMessageArrived;
				BinaryBuffer buffer = new BinaryBuffer();
				FieldSet fields = msg.Fields;
				fields.Write(buffer, this.owner.ProtocolVersion);
				if (Utils.IsDebug == true && Utils.IsLoggedMessageType(fields.GetShort(this.FieldIds.MsgType))) {
					Utils.DebugPrint(" out: " + fields);
				}
				if (App.Content2.ContentRegistry.ContentCreated != null) {
					this.owner.RaiseFullLog(fields, fields.GetShort(this.FieldIds.MsgType), true, buffer.Length);
				}
				int length = buffer.Length;
				byte[] array = new byte[length + 4];
				byte[] bytes = BitConverter.GetBytes(length);
				for (int i = 0; i < 4; i++) {
					array[3 - i] = bytes[i];
				}
				buffer.ReadBytes(length, array, 4);
				// The event is registered before sending, so a reply that arrives immediately
				// still finds its handle.
				ManualResetEvent manualResetEvent = new ManualResetEvent(initialState: false);
				manualResetEvent.Reset();
				lock (this.waitHandles) {
					this.waitHandles[socket] = manualResetEvent;
				}
				if (socket != null) {
					socket.SendData(array);
				}
				// The wait is in milliseconds: 50000 by default, or the message's SequenceNumber
				// whenever that is not -1.
				int num = 50000;
				if (msg.SequenceNumber != -1) {
					num = msg.SequenceNumber;
				}
				// The result of the wait is not checked, so after a timeout the dequeue returns
				// whatever the buffer holds at that point.
				manualResetEvent.WaitOne(num, exitContext: true);
				processor.MessageReceived -= this.OnMessageArrived;
				lock (this.waitHandles) {
					this.waitHandles.Remove(socket);
				}
				result = processor.DequeueMessage();
			}
		} finally {
			// The one-off socket is always closed here, even when sending or waiting throws.
			if (socket != null) {
				socket.Disconnect();
				socket.Dispose();
			}
		}
		return result;
	}

	/// <summary>
	/// Uses the same framing as WriteLengthPrefixed, but over the session connection rather than a
	/// one-off socket.
	/// </summary>
	public void SendMessage(TradeMessageBase msg) {
		BinaryBuffer buffer = new BinaryBuffer();
		FieldSet fields = msg.Fields;
		fields.Write(buffer, this.owner.ProtocolVersion);
		short num = fields.GetShort(this.FieldIds.MsgType);
		if (Utils.IsDebug == true && Utils.IsLoggedMessageType(num)) {
			Utils.DebugPrint(" out: " + fields);
		}
		if (App.Content2.ContentRegistry.ContentCreated != null) {
			this.owner.RaiseFullLog(fields, num, true, buffer.Length);
		}
		this.WriteLengthPrefixed(buffer);
	}

	/// <summary>
	/// Runs on the receive side and wakes only a sender that has registered this socket.
	/// </summary>
	private void OnMessageArrived(ISocketConnection socket) {
		lock (this.waitHandles) {
			if (this.waitHandles.ContainsKey(socket)) {
				this.waitHandles[socket].Set();
			}
		}
	}

	private readonly MessageProcessor owner;

	private ISocketConnection connection;

	private TcpClient tcpClient;

	private string certificateHost;

	private string connectedTo = "";

	/// <summary>
	/// Shared between waiting senders and the receive callback, so every access locks the
	/// dictionary.
	/// </summary>
	private readonly Dictionary<ISocketConnection, ManualResetEvent> waitHandles = new Dictionary<ISocketConnection, ManualResetEvent>();

	/// <summary>
	/// Guards only the swap-out of the session connection in ResetConnection.
	/// </summary>
	private object syncRoot = new object();
}
}
