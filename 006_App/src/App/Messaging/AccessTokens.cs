using System;
using FieldModel;
using TalnoNor.Messages;

namespace App.Messaging
{
    /// <summary>
    /// Holds tokens from one server message. Expiry times are measured from the moment this object
    /// is built, not from when the server sent the message.
    /// </summary>
    internal class AccessTokens
    {
        #region Properties

        public string AccessToken { get; }

        public long? AccessTokenExpirySeconds { get; }

        public string RefreshToken { get; }

        public long? RefreshTokenExpirySeconds { get; }

        readonly DateTime earlierTime;

        /// <summary>
        /// Throws if the lifetime field was absent; check HasValidTokens first.
        /// </summary>
        public DateTime AccessTokenExpiry => earlierTime.AddSeconds(AccessTokenExpirySeconds.Value);

        public DateTime RefreshTokenExpiry => earlierTime.AddSeconds(RefreshTokenExpirySeconds.Value);

        /// <summary>
        /// Becomes negative once the access token has expired.
        /// </summary>
        public long SecondsUntilExpiry => (long)(AccessTokenExpiry - DateTime.UtcNow).TotalSeconds;

        public bool HasValidTokens => !string.IsNullOrEmpty(AccessToken) && !string.IsNullOrEmpty(RefreshToken)
                                      && AccessTokenExpirySeconds != null && RefreshTokenExpirySeconds != null;

        #endregion

        #region Constructor / Destructor

        public AccessTokens(TradeMessageBase messageWithTokens)
        {
            earlierTime = DateTime.UtcNow;

            ProtocolFields fields = ProtocolFields.Instance;

            AccessToken = (string)messageWithTokens.GetField(fields.AccessToken);
            AccessTokenExpirySeconds = (long?)messageWithTokens.GetField(fields.FieldAccessTokenLifeTime);

            RefreshToken = (string)messageWithTokens.GetField(fields.FieldRefreshToken);
            RefreshTokenExpirySeconds = (long?)messageWithTokens.GetField(fields.FieldRefreshTokenLifeTime);
        }

        #endregion
    }
}
