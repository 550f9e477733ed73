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
    public static void HandleMetadataControl(MessageProcessor2 processor, Messages3.IncomingMetadataMessage message)
    {
      Messages2.MetadataReader reader = message.__n835b0f13ce2024e91a87ef70();

      MetadataControlMessage control = new MetadataControlMessage();
      control.MetadataType = (int) reader.__n4392dea55f5c5166caa2282f();
      control.MetadataId = reader.__n13220318b42ec0fe82c278b3();
      control.MetadataFlag = (byte) reader.__n593b1f2c636fb7f506cdc408();
      control.MetadataName = reader.__n3380de1e14647482ebcbfe6f();
      control.MetadataPayload = reader.__ndb4eecd5905f2b67808b66b8();
      processor.OrderCache.Register(new OrderMatcher() { ReferenceId = reader.__n13220318b42ec0fe82c278b3() });
      processor.SendRequest(control);
    }
    }
}
