/*
 * Holds the outcome of a connection attempt: authentication and readiness flags, requests,
 * configuration, mode and an optional error code. Both constructors create an empty request list
 * and a new configuration, so neither starts out null.
 */
using System.Collections.Generic;
using Connectivity;
using ProviderMessages;
using LorbeVik.Connection;

namespace App.Messaging
{
internal sealed class ConnectionResult : ConnectionResultBase
{
public bool IsAuthenticated { get; set; }

public bool IsConnectionReady { get; set; }

    public List<RequestInfo> Requests { get; set; }

    public ConnectionConfiguration Settings { get; set; }

    public ServerConnectionMode Mode { get; set; }

    public int? ErrorCode { get; set; }

    public ConnectionResult()
    {
        Requests = new List<RequestInfo>();
        Settings = new ConnectionConfiguration();
    }

    /// <summary>
    /// The failure reason and error type go to the base; the error type defaults to NONE when
    /// omitted.
    /// </summary>
    public ConnectionResult(string failReason, ConnectionErrorType connectionErrorType = ConnectionErrorType.NONE) : base(failReason, connectionErrorType)
    {
        Requests = new List<RequestInfo>();
        Settings = new ConnectionConfiguration();
    }
}
}
