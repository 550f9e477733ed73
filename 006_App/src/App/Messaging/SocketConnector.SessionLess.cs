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
/// <summary>
/// The socket connector's requests outside the session: connection tests, file downloads, the
/// session-less requests and the SOAP requests that go through a socket of their own.
/// </summary>
internal partial class SocketConnector {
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
}
}
