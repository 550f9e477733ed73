/*
 * Typed view over the fields of a code-51 message. Each settable property writes one field.
 * Getters that use a hard cast expect the field to hold exactly that type. Getters that use as
 * return null when the field is missing or holds another type. Items reads the groups stored under
 * id 111.
 */
using System;
using System.Collections.Generic;

using FieldModel;

namespace TalnoNor.Messages
{
  internal class TextMessage : TradeMessageBase
  {
    public int Level
    {
      get
      {
        return (int) this.GetField(this.fieldIds.TextMessageType);
      }
      set
      {
        this.SetField(this.fieldIds.TextMessageType, value);
      }
    }

    public long ReferenceId
    {
      get
      {
        // Hard unboxing cast: the Id field must hold a boxed long, so an int stored there throws
        // instead of converting.
        return (long) this.GetField(this.fieldIds.Id);
      }
    }

    public int Severity
    {
      get
      {
        return (int) this.GetField(this.fieldIds.SenderId);
      }
      set
      {
        this.SetField(this.fieldIds.SenderId, value);
      }
    }

    public int Channel
    {
      get
      {
        return (int) this.GetField(this.fieldIds.TargetId);
      }
      set
      {
        this.SetField(this.fieldIds.TargetId, value);
      }
    }

    public string Title
    {
      get
      {
        return (string) this.GetField(this.fieldIds.Text);
      }
      set
      {
        this.SetField(this.fieldIds.Text, value);
      }
    }

    public DateTime Moment
    {
      get
      {
        return (DateTime) this.GetField(this.fieldIds.Date);
      }
      set
      {
        this.SetField(this.fieldIds.Date, value);
      }
    }

    public string Comment
    {
      get
      {
        // as string gives null for an absent or non-string value instead of throwing.
        return this.GetField(this.fieldIds.Name) as string;
      }
    }

    public List<string> Tags
    {
      get
      {
        return this.GetField(this.fieldIds.FieldBrokerMessageResponseCases) as List<string>;
      }
    }

    public int? Slot
    {
      get
      {
        // as int? gives null unless the stored object is a boxed int, so a boxed long also reads
        // as null.
        return this.GetField(this.fieldIds.FieldProductId) as int?;
      }
    }

    public bool? IsActive
    {
      get
      {
        return this.GetField(this.fieldIds.FieldShowPopup) as bool?;
      }
    }

    public bool? IsEnabled
    {
      get
      {
        return this.GetField(this.fieldIds.FieldIsUnread) as bool?;
      }
    }

    public List<ServerGroupMessage> Items
    {
      get
      {
        // Groups are read under id 111, the same number as Quote2Aggregated; the result is
        // whatever GetGroups returns for that id.
        return this.Fields.GetGroups<ServerGroupMessage>(111);
      }
    }

    public TextMessage()
      : this(new FieldSet())
    {
    }

    public TextMessage(FieldSet fieldSet)
      : base(fieldSet)
    {
      this.Code = 51;
    }
  }
}
