// The protocol's shared contracts and enums (field codec, socket connection, route directory, link state),
// which the codec and the session use. They stood at the end of Reports.cs, beside the full log's report
// views; here they compile without those views.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using App.Messaging;
namespace TalnoNor.Messages
{
    internal enum ReportLevel
    {
        /// <summary>
        /// Info message - description for example instrunemt descriptions
        /// </summary>
        [Description("info")]
        Info,
        /// <summary>
        /// Error report - for example instrunemt params
        /// </summary>
        [Description("error report")]
        ErrorReport
    }

    /// <summary>
    /// The numeric values do not follow the order of the names: Neutral is 0 and None is -1.
    /// </summary>
    public enum TradeDirection
    {
        None = -1,
        Buy = 1,
        Neutral = 0,
        Sell = 2,
        Cancel = 3
    }

    public enum FieldCode
    {
        Value00,
        Value01,
        Value02,
        Value03,
        Value04,
        Value05,
        Value06,
        Value07,
        Value08,
        Value09,
        Value10,
        Value11,
        Value12,
        Value13,
        Value14,
        Value15,
        Value16,
        Value17,
        Value18,
        Value19,
    }

    public enum Switch
    {
        Disabled,
        Enabled
    }
}
namespace App.Messaging
{
    /// <summary>
    /// Bit flags; Read | Write gives 3.
    /// </summary>
    [Flags]
    internal enum AccessFlags
    {
        None = 0,
        Read = 1,
        Write = 2
    }

    internal interface ISocketConnection:IDisposable
    {
        bool SendData(byte[] message);
        void Disconnect();
        bool Connected { get; }

        /// <summary>
        /// Where the frames read from the socket go.
        /// </summary>
        Utilities.IMessageStream<byte[]> Proc { get; set; }

        event ConnectionLostHandler ConnectionLost;
    }

}
namespace Serialization
{
    internal interface IFieldCodec
    {
        byte WireCode { get; }

        Type ValueType { get; }

        Object Read(BinaryBuffer buffer);

        void Write(BinaryBuffer buffer, object value);
    }
}
namespace SelviFen.Messages
{
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    internal enum PercentAbsoluteDayType : byte
    {
        Worst,
        Best,
    }
}
namespace Gateway
{
    public interface IRouteDirectory
    {

        com.TalnoNor.Trading.message.Message[] ParseMessages(byte[] msg);

        void Reset();

        Hashtable LegacyTable { get; }

        Dictionary<int, string> NameById { get; }

        string LookupName(int id);

        System.Collections.Concurrent.ConcurrentDictionary<int, string> IdToName { get; }

        System.Collections.Concurrent.ConcurrentDictionary<string, int> NameToId { get; }

        Dictionary<int, Dictionary<int, string>> RouteTable { get; }

        string GetRouteName(int routeId, int sourceId);

        int MaxRetries { get; set; }

        string SessionId { get; set; }

    }

}
namespace Connectivity
{
    internal enum LinkState
    {
        Disconnected = 0,
        Connected = 1
    }
}
