/*
 * Typed accessors over the fields of a code-482 message: an owner type, a long id, an optional
 * flag byte, a key string and a raw byte payload. Each property reads or writes one field of the
 * FieldSet through the base helpers, so a getter's hard cast expects the stored value to be
 * exactly that type.
 */
using System;

using App.Messaging;
using FieldModel;

namespace TalnoNor.Messages
{
  internal partial class MetadataControlMessage : TradeMessageBase
  {
    public int MetadataType
    {
      get
      {
        return (int) this.GetField(this.fieldIds.OwnerType);
      }
      set
      {
        this.SetField(this.fieldIds.OwnerType, value);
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
        this.SetField(this.fieldIds.Id, value);
      }
    }

    public Nullable<byte> MetadataFlag
    {
      get
      {
        // Never yields null: an absent field and a stored null both read as 0, so a caller cannot
        // tell a missing flag from a zero one.
        return new Nullable<byte>(this.HasField(this.fieldIds.Type) ? ((byte?) this.GetField(this.fieldIds.Type) ?? (byte) 0) : (byte) 0);
      }
      set
      {
        this.SetField(this.fieldIds.Type, value);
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
        this.SetField(this.fieldIds.Key, value);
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
        this.SetField(this.fieldIds.RawBytes, value);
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

  }
}
