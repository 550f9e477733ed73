using System;

using App.Messaging;
using FieldModel;

namespace TalnoNor.Messages
{
  /// <summary>
  /// Code 482 message that carries owner type, id, flag, key and a binary payload.
  /// </summary>
  internal class MetadataControlMessage : TradeMessageBase
  {
    public int MetadataType
    {
      get
      {
        return (int) this.GetField(this.fieldIds.OwnerType);
      }
      set
      {
        this.SetField(this.fieldIds.OwnerType, (object) value);
      }
    }

    public long MetadataId
    {
      get
      {
        return (long) this.GetField(this.fieldIds.Id);
      }
      set
      {
        this.SetField(this.fieldIds.Id, (object) value);
      }
    }

    public Nullable<byte> MetadataFlag
    {
      get
      {
        // A missing Type field reads as 0, so the getter never returns null.
        return new Nullable<byte>(this.HasField(this.fieldIds.Type) ? (byte) this.GetField(this.fieldIds.Type) : (byte) 0);
      }
      set
      {
        // Assigning null stores a null value rather than removing the field.
        this.SetField(this.fieldIds.Type, (object) value);
      }
    }

    public string MetadataName
    {
      get
      {
        return (string) this.GetField(this.fieldIds.Key);
      }
      set
      {
        this.SetField(this.fieldIds.Key, (object) value);
      }
    }

    public byte[] MetadataPayload
    {
      get
      {
        return (byte[]) this.GetField(this.fieldIds.RawBytes);
      }
      set
      {
        this.SetField(this.fieldIds.RawBytes, (object) value);
      }
    }

    public MetadataControlMessage()
      : this(new FieldSet())
    {
    }

    public MetadataControlMessage(FieldSet fieldSet)
      : base(fieldSet)
    {
      this.Code = 482;
    }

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
