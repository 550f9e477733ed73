using System;

using App.Messaging;
using FieldModel;

namespace TalnoNor.Messages
{
    internal partial class MetadataControlMessage
    {
    /// <summary>
    /// Registers a matcher keyed by the metadata id before sending, so a reply that arrives quickly
    /// is not missed. The request is sent without waiting.
    /// </summary>
    public static void HandleMetadataControl(App.Trading.Gateway.ZaltalixGateway processor, global::Connections.OutputEnvelope message)
    {
      App.Alerts.MetadataControlMessage reader = message.OutputMessage;

      MetadataControlMessage control = new MetadataControlMessage();
      control.MetadataType = (int) reader.MetadataKey;
      control.MetadataId = reader.MetadataId;
      control.MetadataFlag = (byte) reader.MetadataCategory;
      control.MetadataName = reader.MetadataName;
      control.MetadataPayload = reader.MetadataData;
      processor.OrderCache.Register(new OrderMatcher() { ReferenceId = reader.MetadataId });
      processor.SendRequest(control);
    }
    }
}
