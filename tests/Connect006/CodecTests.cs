using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using App.Messaging;
using App.Trading.Gateway;
using FieldModel;
using Utilities;
using Xunit;

namespace Tests.Connect006
{
    public class CodecTests
    {
        /// <summary>
        /// A logon and a subscription written by FieldSet into BinaryBuffer, each framed with its
        /// 4-byte big-endian length, reach the plug-in's socket reader (SocketConnection) in pieces
        /// that cut the second frame's header and body: it hands on exactly the two bodies, and
        /// FieldSet reads back the same values, groups included.
        /// </summary>
        [Fact]
        public void FramesCutAcrossReadsDecodeToTheSameFields()
        {
            ProtocolFields f = ProtocolFields.Instance;
            DateTime time = new DateTime(2026, 12, 13, 15, 0, 1, 250, DateTimeKind.Utc);

            FieldSet logon = new FieldSet();
            logon.SetShort(f.MsgType, 42);
            logon.SetLong(f.SequenceId, 7);
            logon.SetString(f.Login, "démo");
            logon.SetString(f.Password, "pass word");

            FieldSet subscribe = new FieldSet();
            subscribe.SetShort(f.MsgType, 71);
            subscribe.SetDouble(f.Bid, 1.08517);
            subscribe.SetDateTime(f.Date, time);
            foreach (long tradable in new long[] { 1001, 1003 })
            {
                FieldSet item = new FieldSet(2);
                item.SetLong(f.TradableInstrumentId, tradable);
                item.SetInt(f.RouteId, 1);
                subscribe.AddGroup(item);
            }

            byte[] first = Frame(logon);
            byte[] second = Frame(subscribe);

            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                using (Socket sender = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
                {
                    sender.NoDelay = true;
                    sender.Connect((IPEndPoint)listener.LocalEndpoint);
                    Socket accepted = listener.AcceptSocket();
                    Bodies bodies = new Bodies();
                    using (SocketConnection reader = new SocketConnection(accepted, new NetworkStream(accepted, true), "codec"))
                    {
                        reader.Proc = bodies;
                        // The first frame and two bytes of the second one's header; then the rest
                        // of the header and part of the body; then the end.
                        sender.Send(Concat(first, Slice(second, 0, 2)));
                        Thread.Sleep(150);
                        sender.Send(Slice(second, 2, 5));
                        Thread.Sleep(150);
                        sender.Send(Slice(second, 7, second.Length - 7));

                        Assert.True(bodies.Received.TryTake(out byte[] a, 5000));
                        Assert.True(bodies.Received.TryTake(out byte[] b, 5000));
                        Assert.False(bodies.Received.TryTake(out byte[] _, 300));

                        FieldSet readLogon = new FieldSet();
                        readLogon.Read(new BinaryBuffer(a));
                        Assert.Equal(42, readLogon.GetShort(f.MsgType));
                        Assert.Equal(7, readLogon.GetLong(f.SequenceId));
                        Assert.Equal("démo", readLogon.GetString(f.Login));
                        Assert.Equal("pass word", readLogon.GetString(f.Password));

                        FieldSet readSubscribe = new FieldSet();
                        readSubscribe.Read(new BinaryBuffer(b));
                        Assert.Equal(71, readSubscribe.GetShort(f.MsgType));
                        Assert.Equal(1.08517, readSubscribe.GetDouble(f.Bid));
                        Assert.Equal(time, readSubscribe.GetDateTime(f.Date));
                        List<FieldSet> items = readSubscribe.GetGroups(2);
                        Assert.Equal(2, items.Count);
                        Assert.Equal(1001, items[0].GetLong(f.TradableInstrumentId));
                        Assert.Equal(1003, items[1].GetLong(f.TradableInstrumentId));
                        Assert.Equal(1, items[1].GetInt(f.RouteId));
                    }
                }
            }
            finally
            {
                listener.Stop();
            }
        }

        /// <summary>
        /// A trading calendar (85) whose session period allows operations by a list of two parts ("1;0",
        /// opening allowed, modifying not) decodes, and its period allows opening only.
        /// </summary>
        [Fact]
        public void CalendarPeriodWithTwoAllowedOperationsDecodes()
        {
            ProtocolFields f = ProtocolFields.Instance;
            FieldSet calendar = new FieldSet();
            calendar.SetShort(f.MsgType, 85);
            calendar.SetLong(f.Id, 1);
            FieldSet period = new FieldSet(20);
            period.SetLong(f.Id, 2);
            period.SetString(f.SessionAllowedOperations, "1;0");
            calendar.AddGroup(period);

            var message = (App.Alerts.SessionCalendarMessage)new App.Decoders.TradingCalendarDecoder().ConvertFields(calendar)[0];
            Assert.Equal(com.TalnoNor.Trading.cache.SessionOpeartions.Open, message.Periods[0].AllowedOperations);
        }

        /// <summary>
        /// A byte block (tag 2) written ahead of another field reads back as it was written: its
        /// lead byte, its two length bytes and its payload; and the field after it keeps its value.
        /// </summary>
        [Fact]
        public void ByteBlockReadsBackWithItsHeaderAndTheFieldAfterIt()
        {
            ProtocolFields f = ProtocolFields.Instance;
            // Lead byte 2: a two-byte length follows (little-endian, 3), then the 3 payload bytes.
            byte[] block = { 2, 3, 0, 0xA1, 0xA2, 0xA3 };
            FieldSet message = new FieldSet();
            message.SetValue(f.GarrivikMessage, block);
            message.SetString(f.Login, "demo");

            BinaryBuffer buffer = new BinaryBuffer();
            message.Write(buffer, int.MaxValue);
            FieldSet read = new FieldSet();
            read.Read(new BinaryBuffer(buffer.ToArray()));

            Assert.Equal(block, (byte[])read.GetValue(f.GarrivikMessage));
            Assert.Equal("demo", read.GetString(f.Login));
        }

        /// <summary>
        /// An alert command message reads back the command it was given, which it keeps as a byte field.
        /// </summary>
        [Fact]
        public void AlertCommandReadsBackTheCommandSet()
        {
            var message = new TalnoNor.Messages.AlertCommandMessage { AlertId = 7, Command = com.TalnoNor.Trading.Alerts.AlertCommand.Stop };
            Assert.Equal(com.TalnoNor.Trading.Alerts.AlertCommand.Stop, message.Command);
        }

        /// <summary>
        /// The plug-in's socket reader reports the connection lost as soon as the server closes it
        /// (a read of no bytes), without waiting for a ping to fail.
        /// </summary>
        [Fact]
        public void ReaderReportsTheLossWhenTheServerCloses()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                Socket client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                client.Connect((IPEndPoint)listener.LocalEndpoint);
                Socket server = listener.AcceptSocket();
                using (ManualResetEventSlim lost = new ManualResetEventSlim())
                using (SocketConnection reader = new SocketConnection(client, new NetworkStream(client, true), "codec"))
                {
                    reader.Proc = new Bodies();
                    reader.ConnectionLost += sender => lost.Set();
                    server.Shutdown(SocketShutdown.Both);
                    server.Close();
                    Assert.True(lost.Wait(5000));
                }
            }
            finally
            {
                listener.Stop();
            }
        }

        private static byte[] Frame(FieldSet message)
        {
            BinaryBuffer buffer = new BinaryBuffer();
            message.Write(buffer, int.MaxValue);
            byte[] body = buffer.ToArray();
            byte[] frame = new byte[body.Length + 4];
            frame[0] = (byte)(body.Length >> 24);
            frame[1] = (byte)(body.Length >> 16);
            frame[2] = (byte)(body.Length >> 8);
            frame[3] = (byte)body.Length;
            Array.Copy(body, 0, frame, 4, body.Length);
            return frame;
        }

        private static byte[] Slice(byte[] data, int start, int count)
        {
            byte[] part = new byte[count];
            Array.Copy(data, start, part, 0, count);
            return part;
        }

        private static byte[] Concat(byte[] a, byte[] b)
        {
            byte[] both = new byte[a.Length + b.Length];
            a.CopyTo(both, 0);
            b.CopyTo(both, a.Length);
            return both;
        }

        /// <summary>
        /// The reader's processor: keeps the message bodies it is handed.
        /// </summary>
        private sealed class Bodies : IMessageStream<byte[]>
        {
            public readonly BlockingCollection<byte[]> Received = new BlockingCollection<byte[]>();

            public bool Enabled { get; set; } = true;

            public void ClearBuffer()
            {
            }

            public int Push(byte[] what)
            {
                Received.Add(what);
                return 1;
            }

            public event StreamHandler<byte[]> Process { add { } remove { } }

            public void Dispose()
            {
            }
        }
    }
}
