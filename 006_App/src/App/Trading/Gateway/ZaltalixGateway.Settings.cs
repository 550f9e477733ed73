using FieldModel;

namespace App.Trading.Gateway
{
    /// <summary>
    /// What the message handlers ask the processor about its session: the field table it encodes with,
    /// the highest field number the server takes, the settings it connected with and the names of the
    /// assets the server's answers give by id.
    /// </summary>
    public partial class ZaltalixGateway
    {
        /// <summary>
        /// The session's field table.
        /// </summary>
        internal ProtocolFields FieldIds
        {
            get { return this.session.FieldIds; }
        }

        /// <summary>
        /// The highest field number the server announced in its hello answer.
        /// </summary>
        internal int ServerMaxFieldNumber
        {
            get { return this.session.ProtocolVersion; }
        }

        /// <summary>
        /// The settings of the last Connect (null before it); their Timeout bounds the waits for answers.
        /// </summary>
        internal App.Trading.Gateway.ConnectionSettings Settings
        {
            get { return this.lastParameters as App.Trading.Gateway.ConnectionSettings; }
        }

        /// <summary>
        /// The name of the asset with the id (a margin leg's currency), from the terminal's data cache;
        /// null when the cache has no such asset.
        /// </summary>
        internal string GetSourceName(int assetId)
        {
            var asset = global::Charting.UserSession.Current.DCache.FindAsset(assetId);
            return asset != null ? asset.Name : null;
        }
    }
}
