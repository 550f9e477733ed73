/*
 * Describes the outcome of a connection attempt as mutable flags: whether it connected, a failure
 * reason, a timeout flag, an optional error code and whether the failure is final. The read-only
 * aliases are computed from these flags, so Succeeded, Success and IsConnected always agree.
 */
using App.Alerts;

namespace Connections
{
    public class ConnectionResult : StatusBase
    {
        private bool isConnected;
        private string failReason;
        private bool isTimedOut;
        private ConnectionErrorCode? errorCode;
        private bool isFinal;

        public ConnectionResult(bool connected)
        {
            IsConnected = connected;
        }

        public ConnectionResult(bool connected, string failReason) : this(connected)
        {
            FailReason = failReason;
        }

        public bool IsConnected
        {
            get => isConnected;
            set => isConnected = value;
        }

        public string FailReason
        {
            get => failReason;
            set => failReason = value;
        }

        public bool IsTimedOut
        {
            get => isTimedOut;
            set => isTimedOut = value;
        }

        public ConnectionErrorCode? ErrorCode
        {
            get => errorCode;
            set => errorCode = value;
        }

        public bool IsFinal
        {
            get => isFinal;
            set => isFinal = value;
        }

        public bool Succeeded => IsConnected;

        public bool Success => IsConnected;

        /// <summary>
        /// Whether to retry depends on the timeout flag alone, regardless of IsConnected or
        /// IsFinal.
        /// </summary>
        public bool IsRetryable => IsTimedOut;

        public string ErrorMessage => FailReason;

        /// <summary>
        /// A rejection needs both a failed connect and IsFinal; a connected result is never
        /// rejected, even when IsFinal is set.
        /// </summary>
        public bool IsRejected => !IsConnected && IsFinal;
    }
}
