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
using AccountMessages;
using CertificateChecks;
using com.TalnoNor.Trading.commons.connection;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using ConnectionSettings;
using FieldModel;
using FileSystem;
using Formatting;
using Gateway;
using HistoryData;
using InstrumentModels;
using Logging;
using Messages3;
using Responses;
using RuntimeInfo;
using Tracing;
using LorbeVik.Connection;
using TalnoNor.Messages;
using EndpointInfo = Connections.HostEndpoint;

namespace App.Messaging {
internal class SocketConnector {
	public string ConnectedTo {
		get { return this.connectedTo; }
	}

	private ProtocolFields FieldIds {
		get { return this.owner.FieldIds; }
	}

	public SocketConnector(MessageProcessor parent) { this.owner = parent; }

	public ISocketConnection CreateConnection(string connectTo, bool useSsl, out EndpointInfo streamParam) {
		ConnectionParameters parameters = this.CreateParameters(connectTo, useSsl);
		return this.CreateStream(parameters, out streamParam).Target;
	}

	public bool Connect(ConnectionParameters connectionsParameters) {
		EndpointInfo streamParam;
		connection = CreateStream(connectionsParameters, out streamParam).Target;
		if (this.connection == null || streamParam == null) {
			return false;
		}
		this.connection.Proc = this.owner.ParentConnection.SocketProcessor;
		this.connection.ConnectionLost += this.OnConnectionLost;
		return true;
	}

	private LinkedItem CreateStream(ConnectionParameters connectionsParameters, out EndpointInfo streamParam) {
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
		usessl = connectionsParameters.GetUseSsl();
		if (Utils.IsDebug == true) {
			Utils.DebugPrint(string.Concat("connecting to ", streamParam.Endpoint));
		}
		connectedTo = streamParam.Endpoint;
		try {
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
				certificateHost = targetAddressDefaultPort;
				SslStream sslStream = new SslStream(this.tcpClient.GetStream(), false, ValidateServerCertificate, null);
				if (Utils.IsDebug == true) {
					Utils.DebugPrint("SSlStream created. Trying to auth");
				}
				SslProtocols sslProtocols = SslProtocols.Tls | SslProtocols.Tls11 | SslProtocols.Tls12;
				if (Platform.IsMono()) {
					sslProtocols |= SslProtocols.Ssl3;
				}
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
			result.Label = AdditionalProperties.Localizer.GetString("connect.connection.connect.SslCerificateError");
			return result;
		} catch (Exception ex) {
			Utils.DebugPrint(ex);
			return result;
		}
		return result;
	}

	public static (string targetAddress, int? port, string targetAddressDefaultPort) ParseEndpoint(ConnectionParameters connectionsParameters) {
		bool useSsl = connectionsParameters.GetUseSsl();
		string[] array = connectionsParameters.GetAddress()
			.Split(new char[] { ' ', ';', ',' }, StringSplitOptions.RemoveEmptyEntries);
		if (array.Length == 0) return (string.Empty, null, string.Empty);
		return Connections.WebSocketUrl.ParseAddress(array[0], useSsl);
	}

	private bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors) {
		if (!CertificateValidator.Check(this.certificateHost, certificate, chain)) return false;
		return true;
	}

	internal void ProcessMessage(ConnectionTestMessage message) {
		EndpointInfo endpoint = null;
		ISocketConnection socket = null;
		try {
			ArrayList arrayList = message.GetParameters();
			ConnectionSettingsParser settings = new ConnectionSettingsParser();
			settings.callBack(arrayList);
			ConnectionParameters builtParameters = new ConnectionParameters();
			builtParameters.SetAddress(settings.GetAddress());
			builtParameters.SetUseSsl(settings.GetUseSsl());
			ConnectionParameters connectionParameters = builtParameters;
			LinkedItem item = CreateStream(connectionParameters, out endpoint);
			socket = item.Target;
			if (socket == null) {
				message.SetSuccess(false);
				message.SetError(item.Label);
			} else {
				message.SetSuccess(true);
			}
		} catch (Exception) {
			message.SetSuccess(false);
		} finally {
			if (socket != null) {
				socket.Disconnect();
				socket.Dispose();
			}
		}
	}

	private ConnectionParameters CreateParameters(string connectTo, bool useSsl) {
		ConnectionParameters parameters = new ConnectionParameters();
		if (useSsl && this.owner.SessionHolder != null && !this.owner.SessionHolder.UseSsl) {
			useSsl = false;
		}
		parameters.SetUseSsl(useSsl);
		parameters.SetAddress(connectTo);
		return parameters;
	}

	private void OnConnectionLost(object sender) { this.owner.HandleDisconnect(DisconnectReason.idle); }

	public void Disconnect() {
		if (this.connection.Connected) {
			this.connection.Disconnect();
		}
	}

	public void ResetConnection() {
		object obj = this.syncRoot;
		lock (obj) {
			if (this.connection != null) {
				this.connection.ConnectionLost -= this.OnConnectionLost;
				this.connection.Dispose();
				this.connection = null;
			}
		}
		this.CloseTcpClient();
	}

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

	public bool DownloadFile(HeartbeatRequest message, string connectTo, string fileName, AdditionalProperties.ProgressHandler loadingPercent, CancelEventArgs cea, ConnectionDescriptor cDescr, long startByte, Utils.BytesLoadedHandler loadingHandler) {
		if (string.IsNullOrEmpty(fileName)) {
			return false;
		}
		FileStream fileStream = null;
		ISocketConnection socket = null;
		try {
			socket = this.CreateConnection(connectTo, cDescr.UseSsl, out var pr);
			if (socket == null || string.IsNullOrEmpty(fileName)) {
				return false;
			}
			long num = -1L;
			long num2 = startByte;
			bool flag = false;
			App.Decoders.MessageProcessor processor = new App.Decoders.MessageProcessor(socket, this.owner.MessageSink);
			socket.Proc = processor;
			processor.MessageArrived += this.OnMessageArrived;
			BinaryBuffer buffer = new BinaryBuffer();
			FieldSet fields = message.Fields;
			fields.Write(buffer, this.owner.ProtocolVersion);
			if (Utils.IsDebug == true && Utils.IsLoggedMessageType(fields.GetShort(this.FieldIds.MsgType))) {
				Utils.DebugPrint(" out: " + fields);
			}
			if (FullLogSettings.Listener != null) {
				this.owner.RaiseFullLog(fields, fields.GetShort(this.FieldIds.MsgType), true, buffer.Length);
			}
			int length = buffer.Length;
			byte[] array = new byte[length + 4];
			byte[] bytes = BitConverter.GetBytes(length);
			for (int i = 0; i < 4; i++) {
				array[3 - i] = bytes[i];
			}
			buffer.ReadBytes(length, array, 4);
			ManualResetEvent manualResetEvent = new ManualResetEvent(initialState: false);
			lock (this.waitHandles) {
				this.waitHandles[socket] = manualResetEvent;
			}
			if (socket != null) {
				socket.SendData(array);
			}
			int num3 = 0;
			try {
				FileGuard.Acquire(fileName);
				if (startByte == 0L) {
					fileStream = new FileStream(fileName, FileMode.Create, FileAccess.Write);
				} else {
					fileStream = new FileStream(fileName, FileMode.Open, FileAccess.ReadWrite);
				}
				do {
					if (processor.NextMessage() is SecurityDataResponse response) {
						num3 = 0;
						if (num == -1) {
							num = response.GetTradableId();
						}
						byte[] array2 = response.GetPayload();
						long num4 = response.GetInstrumentId();
						int num5 = array2.Length;
						if (num5 > 0 && num4 < num) {
							fileStream.Seek(num4, SeekOrigin.Begin);
							fileStream.Write(array2, 0, num5);
						}
						if (loadingPercent != null) {
							loadingPercent(Math.Round(num2 / (double)num * 100.0, 2));
						}
						num2 += num5;
						flag = num2 >= num;
						if (loadingHandler != null) {
							loadingHandler(num5);
						}
					} else {
						manualResetEvent.Reset();
						manualResetEvent.WaitOne(150, exitContext: true);
						if (num3 == 30) {
							flag = true;
						} else {
							num3++;
						}
					}
				} while (!flag && (cea == null || !cea.Cancel));
			} catch {
			} finally {
				FileGuard.Release(fileName);
				if (fileStream != null) {
					fileStream.Flush();
					fileStream.Close();
					fileStream = null;
				}
			}
			if ((cea != null && cea.Cancel) || num3 == 30) {
				try {
					File.Delete(fileName);
				} catch {
					// ignored
				}
				return false;
			}
			processor.MessageArrived -= this.OnMessageArrived;
			lock (this.waitHandles) {
				this.waitHandles.Remove(socket);
			}
			return true;
		} finally {
			if (socket != null) {
				socket.Disconnect();
				socket.Dispose();
			}
		}
	}

	public static void ProcessSessionLessMessage(ConnectionTestMessage message) {
		using (SessionLessContext context = new SessionLessContext("SessionLessProcessor", ServerConnectionMode.Socket, null)) {
			context.Processor.StreamManager.ProcessMessage(message);
		}
	}

	public static void SendSessionLessRequest(ClientInfoMessage message) {
		message.SetStatus(ResponseStatus.Unknown);
		StatusData status = SendSessionLess(new ClientInfoRequest {
			UserName = message.GetLogin(),
			Password = message.GetPassword(),
			Token = message.GetToken()
		}, ((BrokerResponseWriter) message).GetConnection().GetConnectTo(),
			((BrokerResponseWriter) message).GetConnection().GetUseSsl()) as StatusData;
		if (status != null) {
			message.SetStatus((ResponseStatus)(short) status.GetStatus());
			if (status.GetErrorCode() != 0)
				message.SetErrorCode(status.GetErrorCode());
		}
		message.SetStatusText(EnumText.Describe<ResponseStatus>(message.GetStatus()));
	}

	public static void SendSimpleRequest(AccountDetailsMessage message) {
		message.SetStatus(ResponseStatus.Unknown);
		StatusData status = SendSessionLess(new AccountDetailsRequest {
			Login = message.GetLogin(),
			AccountCode = message.GetAccountCode()
		}, ((BrokerResponseWriter) message).GetConnection().GetConnectTo(),
			((BrokerResponseWriter) message).GetConnection().GetUseSsl()) as StatusData;
		if (status != null) {
			message.SetStatus((ResponseStatus)(short) status.GetStatus());
		}
		message.SetStatusText(EnumText.Describe<ResponseStatus>(message.GetStatus()));
	}

	public static Message SendSessionLess(TradeMessageBase msg, string connectTo, bool useSsl) {
		using (SessionLessContext context = new SessionLessContext("SessionLessProcessor", ServerConnectionMode.Socket, null)) {
			return context.Processor.StreamManager.SendMessageAndWait(msg, connectTo, useSsl);
		}
	}

	private static string SendSoapRequest(TextMessage2 msg, string connectTo, ConnectionDescriptor connDescr) {
		if (Utils.IsDebug == true) {
			Utils.DebugPrint("sending soap request message to " + connectTo);
		}
		return ParseSoapAnswer(SendSessionLess(msg, connectTo, connDescr?.UseSsl == true));
	}

	public static string ParseSoapAnswer(Message soapAnswer) {
		string text = string.Empty;
		if (soapAnswer == null) {
			return text;
		}
		switch (soapAnswer.Code) {
			case 49:
				text = ((BusinessReject) soapAnswer).GetComment();
				if (Utils.IsDebug == true) {
					Utils.DebugPrint("soap rejected: " + text);
				}
				break;
			case 402:
				text = TextChunk.JoinContent(((TextMessageAck) soapAnswer).Fields);
				if (Utils.IsDebug == true) {
					Utils.DebugPrint("soap answer recieved: " + text);
				}
				break;
			default:
				text = "error";
				if (Utils.IsDebug == true) {
					Utils.DebugPrint("soap failed by timeout");
				}
				break;
		}
		return text;
	}

	public PositionFilter LoadHistory(TradeRecord message) {
		InstrumentUpdateRequest request = InstrumentUpdateRequest.FromMessage(message, this.owner);
		int filledQuantity = message.FilledQuantity;
		int decimals = message.Decimals;
		PositionFilter bf = new PositionFilter();
		List<HistoryBar> list = new List<HistoryBar>();
		bool flag = false;
		bool isClosed = message.IsClosed;
		try {
			SessionInfo session = this.owner?.SessionHolder;
			if (session == null) {
				return bf;
			}
			TraceLog.Write("Start create valid socket");
			ISocketConnection socket = this.CreateConnection(session.ConnectedTo, session.UseSsl, out var pr);
			TraceLog.Write("End create valid socket");
			if (socket == null) {
				return bf;
			}
			TraceLog.Write("Start create socket msg processor");
			App.Decoders.MessageProcessor processor = new App.Decoders.MessageProcessor(socket, this.owner.MessageSink);
			socket.Proc = processor;
			processor.MessageArrived += this.OnMessageArrived;
			TraceLog.Write("End create socket msg processor");
			BinaryBuffer buffer = new BinaryBuffer();
			FieldSet fields = request.Fields;
			fields.Write(buffer, this.owner.ProtocolVersion);
			if (Utils.IsDebug == true && Utils.IsLoggedMessageType(fields.GetShort(this.FieldIds.MsgType))) {
				Utils.DebugPrint(" out: " + fields);
			}
			if (FullLogSettings.Listener != null) {
				this.owner.RaiseFullLog(fields, fields.GetShort(this.FieldIds.MsgType), true, buffer.Length);
			}
			int length = buffer.Length;
			byte[] array = new byte[length + 4];
			byte[] bytes = BitConverter.GetBytes(length);
			for (int i = 0; i < 4; i++) {
				array[3 - i] = bytes[i];
			}
			buffer.ReadBytes(length, array, 4);
			ManualResetEvent manualResetEvent = new ManualResetEvent(initialState: false);
			lock (this.waitHandles) {
				this.waitHandles[socket] = manualResetEvent;
			}
			TraceLog.Write("Start send request");
			if (socket != null) {
				socket.SendData(array);
			}
			TraceLog.Write("End send request");
			bool flag2 = false;
			bool flag3 = false;
			int num = 0;
			TraceLog.Write("Wait message from server started");
			while (true) {
				Message received = processor.NextMessage();
				if (received is QuoteHistoryRequest history) {
					num = 0;
					list.AddRange(history.GetBars(filledQuantity, decimals, false));
					flag2 = history.IsTradable();
					flag = history.IsActive();
					flag3 = true;
				} else {
					manualResetEvent.Reset();
					manualResetEvent.WaitOne(150, exitContext: true);
					if (!flag3 && num == 1200) {
						flag2 = true;
					} else if (num == 8000) {
						flag2 = true;
					} else {
						if (received is BusinessReject reject) {
							flag2 = true;
							if (reject.GetRejectReason() == BusinessReject.RejectReason.MaxHistoryDepth) {
								list = null;
								bf.IsVisible = true;
							}
						} else {
							num++;
						}
					}
				}
				if (flag2) {
					break;
				}
			}
			processor.MessageArrived -= this.OnMessageArrived;
			lock (this.waitHandles) {
				this.waitHandles.Remove(socket);
			}
			if (socket != null) {
				socket.Dispose();
			}
		} catch (Exception ex) {
			Utils.DebugPrint(ex);
		}
		TraceLog.Write("Wait message from server completed");
		if (list != null && list.Count > 0) {
			bf.Items = list;
			bf.IsConfirmed = flag;
			if (flag == true && isClosed == false) {
				Utils.DebugPrint(AdditionalProperties.Localizer.GetString("general.HistoryLoadError"), AdditionalProperties.Localizer.GetString("general.HistoryLoadError.LimitReached"),
					NoticeLevel.Warning);
			}
		}

		return bf;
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
				App.Decoders.MessageProcessor processor = new App.Decoders.MessageProcessor(socket, this.owner.MessageSink);
				socket.Proc = processor;
				processor.MessageArrived += this.OnMessageArrived;
				BinaryBuffer buffer = new BinaryBuffer();
				FieldSet fields = msg.Fields;
				fields.Write(buffer, this.owner.ProtocolVersion);
				if (Utils.IsDebug == true && Utils.IsLoggedMessageType(fields.GetShort(this.FieldIds.MsgType))) {
					Utils.DebugPrint(" out: " + fields);
				}
				if (FullLogSettings.Listener != null) {
					this.owner.RaiseFullLog(fields, fields.GetShort(this.FieldIds.MsgType), true, buffer.Length);
				}
				int length = buffer.Length;
				byte[] array = new byte[length + 4];
				byte[] bytes = BitConverter.GetBytes(length);
				for (int i = 0; i < 4; i++) {
					array[3 - i] = bytes[i];
				}
				buffer.ReadBytes(length, array, 4);
				ManualResetEvent manualResetEvent = new ManualResetEvent(initialState: false);
				manualResetEvent.Reset();
				lock (this.waitHandles) {
					this.waitHandles[socket] = manualResetEvent;
				}
				if (socket != null) {
					socket.SendData(array);
				}
				int num = 50000;
				if (msg.SequenceNumber != -1) {
					num = msg.SequenceNumber;
				}
				manualResetEvent.WaitOne(num, exitContext: true);
				processor.MessageArrived -= this.OnMessageArrived;
				lock (this.waitHandles) {
					this.waitHandles.Remove(socket);
				}
				result = processor.NextMessage();
			}
		} finally {
			if (socket != null) {
				socket.Disconnect();
				socket.Dispose();
			}
		}
		return result;
	}

	public void SendMessage(TradeMessageBase msg) {
		BinaryBuffer buffer = new BinaryBuffer();
		FieldSet fields = msg.Fields;
		fields.Write(buffer, this.owner.ProtocolVersion);
		short num = fields.GetShort(this.FieldIds.MsgType);
		if (Utils.IsDebug == true && Utils.IsLoggedMessageType(num)) {
			Utils.DebugPrint(" out: " + fields);
		}
		if (FullLogSettings.Listener != null) {
			this.owner.RaiseFullLog(fields, num, true, buffer.Length);
		}
		this.WriteLengthPrefixed(buffer);
	}

	private void OnMessageArrived(ISocketConnection socket) {
		lock (this.waitHandles) {
			if (this.waitHandles.ContainsKey(socket)) {
				this.waitHandles[socket].Set();
			}
		}
	}

	public static void ProcessSoapMessage(SoapRequestMessage message) {
		ConnectionDescriptor c = message.GetConnectionDescriptor() ?? com.TalnoNor.Trading.VendorServices.connDescr;
		string requestUrl = message.GetUrl();
		TextMessage2 request = ParseSoapRequest(message);
		string text = SendSoapRequest(request, requestUrl, c);
		message.SetAnswer(text);
	}

	public static TextMessage2 ParseSoapRequest(SoapRequestMessage message) {
		string text = message.GetUrl();
		string text2 = string.Empty;
		int num = text.IndexOf("proftrading/");
		if (num != -1) {
			text2 = text.Substring(num + 12);
		}
		TextMessage2 request = new TextMessage2();
		request.SetText(text2);
		string[] array = message.GetQuery().TrimStart(new char[] { '?' }).Split(new char[] { '&' }, StringSplitOptions.RemoveEmptyEntries);
		if (array != null && array.Length != 0) {
			for (int i = 0; i < array.Length; i++) {
				string text3 = HttpUtility.UrlDecode(array[i]);
				int num2 = text3.IndexOf("=");
				if (num2 >= 0) {
					string command = text3.Substring(0, num2);
					string text4 = HttpUtility.HtmlEncode(text3.Substring(num2 + 1, text3.Length - (num2 + 1)).Replace("_AMPERSAND_", "&"));
					do {
						TagValueEntry entry = new TagValueEntry();
						entry.SetTag(command);
						if (text4.Length <= 10000) {
							entry.SetText(text4);
							text4 = null;
						} else {
							string text5 = text4.Substring(0, 10000);
							entry.SetText(text5);
							text4 = text4.Substring(10000, text4.Length - 10000);
						}

						request.Fields.AddGroup(entry);
					} while (!string.IsNullOrEmpty(text4));
				}
			}
		}
		return request;
	}

	private readonly MessageProcessor owner;

	private ISocketConnection connection;

	private TcpClient tcpClient;

	private string certificateHost;

	private string connectedTo = "";

	private readonly Dictionary<ISocketConnection, ManualResetEvent> waitHandles = new Dictionary<ISocketConnection, ManualResetEvent>();

	private object syncRoot = new object();
}
}
