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
using DataStream = App.Trading.Gateway.SocketConnection;
using MessageBuffer = Messaging.MessageBuffer;

namespace App.Messaging {
/// <summary>
/// History requests, each over a socket of its own.
/// </summary>
internal partial class SocketConnector {
	public PositionFilter LoadHistory(TradeRecord message) {
		InstrumentUpdateRequest request = InstrumentUpdateRequest.FromMessage(message, this.owner);
		int filledQuantity = message.FilledQuantity;
		// The answer holds the server's history type that was asked for (a mid or spread chart asks for bid ticks).
		int decimals = InstrumentMessage.GetLocalHistoryType(message.Precision);
		PositionFilter bf = new PositionFilter();
		List<Charting3.BaseInterval> list = new List<Charting3.BaseInterval>();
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
			MessageBuffer processor = new MessageBuffer(socket, this.owner.MessageSink);
			socket.Proc = processor;
			processor.MessageReceived += this.OnMessageArrived;
			TraceLog.Write("End create socket msg processor");
			BinaryBuffer buffer = new BinaryBuffer();
			FieldSet fields = request.Fields;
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
				Message received = processor.DequeueMessage();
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
			processor.MessageReceived -= this.OnMessageArrived;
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
				Utils.DebugPrint(global::Charting.Localization2.Translate("general.HistoryLoadError"), global::Charting.Localization2.Translate("general.HistoryLoadError.LimitReached"),
					cr.MessageKind.Warning);
			}
		}

		return bf;
	}
}
}
