/*
 * Holds one protocol message or nested group as two maps: scalar fields keyed by field id, and
 * lists of group fields keyed by the inner group's id. Read decodes a buffer of id-prefixed values
 * through the schema's field factory. It routes the schema's group id into Groups and every other
 * id into Fields. Write emits them back with two fields in front and an id ceiling. Typed getters
 * and setters wrap the same dictionaries, and the group accessors can rewrap nested sets as
 * subclasses that share their dictionaries. ToString, Describe and DescribeList render the
 * contents for logs, masking password-like fields.
 */
namespace FieldModel
{
    using App.Messaging;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Text;
    using com.TalnoNor.Trading.util;

    /// <summary>
    /// A field container; nested groups are themselves FieldSet instances held by GroupField
    /// values, so reading, writing and describing all recurse through this class.
    /// </summary>
    internal class FieldSet
    {
        /// <summary>
        /// Each tag constant equals its own number; the list skips 24, 61, 62, 72, 89, 90 and 94,
        /// and 97, 98, 116 and 117 are declared out of order.
        /// </summary>
        public const int FieldTag1 = 1;
        public const int FieldTag2 = 2;
        public const int FieldTag3 = 3;
        public const int FieldTag4 = 4;
        public const int FieldTag5 = 5;
        public const int FieldTag6 = 6;
        public const int FieldTag7 = 7;
        public const int FieldTag8 = 8;
        public const int FieldTag9 = 9;
        public const int FieldTag10 = 10;
        public const int FieldTag11 = 11;
        public const int FieldTag12 = 12;
        public const int FieldTag13 = 13;
        public const int FieldTag14 = 14;
        public const int FieldTag15 = 15;
        public const int FieldTag16 = 16;
        public const int FieldTag17 = 17;
        public const int FieldTag18 = 18;
        public const int FieldTag19 = 19;
        public const int FieldTag20 = 20;
        public const int FieldTag21 = 21;
        public const int FieldTag22 = 22;
        public const int FieldTag23 = 23;
        public const int FieldTag25 = 25;
        public const int FieldTag26 = 26;
        public const int FieldTag27 = 27;
        public const int FieldTag28 = 28;
        public const int FieldTag29 = 29;
        public const int FieldTag30 = 30;
        public const int FieldTag31 = 31;
        public const int FieldTag32 = 32;
        public const int FieldTag33 = 33;
        public const int FieldTag34 = 34;
        public const int FieldTag35 = 35;
        public const int FieldTag36 = 36;
        public const int FieldTag37 = 37;
        public const int FieldTag38 = 38;
        public const int FieldTag39 = 39;
        public const int FieldTag40 = 40;
        public const int FieldTag41 = 41;
        public const int FieldTag42 = 42;
        public const int FieldTag43 = 43;
        public const int FieldTag44 = 44;
        public const int FieldTag45 = 45;
        public const int FieldTag46 = 46;
        public const int FieldTag47 = 47;
        public const int FieldTag48 = 48;
        public const int FieldTag49 = 49;
        public const int FieldTag50 = 50;
        public const int FieldTag51 = 51;
        public const int FieldTag52 = 52;
        public const int FieldTag53 = 53;
        public const int FieldTag54 = 54;
        public const int FieldTag55 = 55;
        public const int FieldTag56 = 56;
        public const int FieldTag57 = 57;
        public const int FieldTag58 = 58;
        public const int FieldTag59 = 59;
        public const int FieldTag60 = 60;
        public const int FieldTag63 = 63;
        public const int FieldTag64 = 64;
        public const int FieldTag65 = 65;
        public const int FieldTag66 = 66;
        public const int FieldTag67 = 67;
        public const int FieldTag68 = 68;
        public const int FieldTag69 = 69;
        public const int FieldTag70 = 70;
        public const int FieldTag71 = 71;
        public const int FieldTag73 = 73;
        public const int FieldTag74 = 74;
        public const int FieldTag75 = 75;
        public const int FieldTag76 = 76;
        public const int FieldTag77 = 77;
        public const int FieldTag78 = 78;
        public const int FieldTag79 = 79;
        public const int FieldTag80 = 80;
        public const int FieldTag81 = 81;
        public const int FieldTag82 = 82;
        public const int FieldTag83 = 83;
        public const int FieldTag84 = 84;
        public const int FieldTag85 = 85;
        public const int FieldTag86 = 86;
        public const int FieldTag87 = 87;
        public const int FieldTag88 = 88;
        public const int FieldTag91 = 91;
        public const int FieldTag92 = 92;
        public const int FieldTag93 = 93;
        public const int FieldTag95 = 95;
        public const int FieldTag96 = 96;
        public const int FieldTag99 = 99;
        public const int FieldTag100 = 100;
        public const int FieldTag101 = 101;
        public const int FieldTag102 = 102;
        public const int FieldTag103 = 103;
        public const int FieldTag104 = 104;
        public const int FieldTag105 = 105;
        public const int FieldTag106 = 106;
        public const int FieldTag117 = 117;
        public const int FieldTag116 = 116;
        /// <summary>
        /// -1 is also the initial value of groupId below and of FieldBase.FieldId, where it marks
        /// an id that was never set.
        /// </summary>
        public const int NoTag = -1;
        public const int FieldTag107 = 107;
        public const int FieldTag108 = 108;
        public const int FieldTag109 = 109;
        public const int FieldTag110 = 110;
        public const int FieldTag111 = 111;
        public const int FieldTag112 = 112;
        public const int FieldTag113 = 113;
        public const int FieldTag114 = 114;
        public const int FieldTag115 = 115;
        public const int FieldTag118 = 118;
        public const int FieldTag119 = 119;
        public const int FieldTag120 = 120;
        public const int FieldTag121 = 121;
        public const int FieldTag122 = 122;
        public const int FieldTag123 = 123;
        public const int FieldTag124 = 124;
        public const int FieldTag125 = 125;
        public const int FieldTag126 = 126;
        public const int FieldTag127 = 127;
        public const int FieldTag128 = 128;
        public const int FieldTag129 = 129;
        public const int FieldTag97 = 97;
        public const int FieldTag98 = 98;

        /// <summary>
        /// Appended after each field in ToString and followed by a space, giving text such as "1=x|
        /// 2=y| ".
        /// </summary>
        private const string _delimeter = "|";

        /// <summary>
        /// Field factory and id catalogue: CreateField builds the FieldBase subtype for an id, and
        /// properties such as Group, ProtocolId and MsgType name the ids this class treats
        /// specially. The parameterless constructor sets it to ProtocolFields.Instance.
        /// </summary>
        protected ProtocolFields Schema;

        /// <summary>
        /// Scalar fields by id, one entry per id, so a later Read or SetValue of the same id
        /// replaces or updates the earlier one.
        /// </summary>
        public Dictionary<int, FieldBase> Fields;

        /// <summary>
        /// Keyed by the nested set's GroupId rather than by field id; groups with the same GroupId
        /// append to one list in arrival order.
        /// </summary>
        public Dictionary<int, List<GroupField>> Groups;

        /// <summary>
        /// True only when both dictionaries are empty; a set that holds only groups is not empty.
        /// </summary>
        public bool IsEmpty => Fields.Count == 0 && Groups.Count == 0;

        /// <summary>
        /// Assigns only GroupId and leaves Fields, Groups and Schema null; ToString and Describe
        /// return "[Empty]" for such an instance.
        /// </summary>
        public FieldSet(bool isEmpty, int groupId)
        {
            GroupId = groupId;
        }

        /// <summary>
        /// The other constructors that take parameters chain here, so they start with empty
        /// dictionaries and the shared ProtocolFields.Instance schema before their own bodies run.
        /// </summary>
        public FieldSet()
        {
            Fields = new Dictionary<int, FieldBase>();

            Groups = new Dictionary<int, List<GroupField>>();

            Schema = ProtocolFields.Instance;
        }

        /// <summary>
        /// Replaces the schema after this(), so CreateField and the special ids come from the given
        /// instance.
        /// </summary>
        public FieldSet(ProtocolFields instance) : this()
        {
            this.Schema = instance;
        }

        public FieldSet(int groupId) : this()
        {
            this.GroupId = groupId;
        }

        /// <summary>
        /// Same as FieldSet(groupId) followed by Read(buffer), so the set is fully decoded when
        /// construction returns.
        /// </summary>
        public FieldSet(int groupId, BinaryBuffer buffer) : this(groupId)
        {
            Read(buffer);
        }

        /// <summary>
        /// Shares the other set's dictionary instances rather than copying them, so adding or
        /// changing a field through either instance is seen by both; this lets a derived type wrap
        /// an existing set.
        /// </summary>
        protected FieldSet(int groupId, FieldSet fields) : this(groupId)
        {
            this.Fields = fields.Fields;

            this.Groups = fields.Groups;
        }

        /// <summary>
        /// Id of this set when it is a nested group; the parent's Groups dictionary files it under
        /// this value, and GroupField.WriteValueUpTo writes it before the group body.
        /// </summary>
        public int GroupId
        {
            get { return groupId; }
            set { groupId = value; }
        }

        private int groupId = -1;

        /// <summary>
        /// Consumes the buffer until EndOfBuffer as a sequence of short field ids, each followed by
        /// a value whose layout only the created field's ReadValue knows. Entries already in the
        /// set stay unless the same scalar id is read again.
        /// </summary>
        public void Read(BinaryBuffer buffer)
        {
            for (; !buffer.EndOfBuffer;)
            {
                int fieldNumber = buffer.ReadShort();

                // Returns null for an id the schema does not know, which the else branch handles.
                FieldBase field = Schema.CreateField(fieldNumber);

                if (field != null)
                {
                    field.ReadValue(buffer);

                    // Group values go to Groups so several groups can coexist; ordinary fields go
                    // to Fields, where a repeated id overwrites, e.g. reading id 5 twice leaves
                    // only the second value.
                    if (field.FieldId != Schema.Group)
                    {
                        Fields[field.FieldId] = field;
                    }
                    else
                    {
                        GroupField groupField = (GroupField)field;

                        // The key is the id held by the nested set, which GroupField.ReadValue
                        // reads from the buffer, not the group field's own id.
                        if (!Groups.TryGetValue(groupField.Group.GroupId, out List<GroupField> groupList))
                        {
                            groupList = new List<GroupField>();

                            Groups[groupField.Group.GroupId] = groupList;
                        }

                        groupList.Add(groupField);
                    }
                }
                else
                {
                    // The length of an unknown field's value cannot be known, so reading stops
                    // here and the remaining bytes stay unread; fields decoded before this point
                    // remain in the set.
                    Utils.Log("UNKNOWN FIELD#" + fieldNumber);

                    break;
                }
            }
        }

        /// <summary>
        /// Writes the field with id Schema.MaxSelvifenFieldIndex first, Schema.ProtocolId second,
        /// then the other scalar fields in dictionary enumeration order, then every group.
        /// maxServerNumber drops scalar fields with a higher id, e.g. with 100 a field with id 120
        /// is skipped. The two leading fields are written whatever their ids. Groups are written
        /// whatever the group field's id is, and they pass the limit down to their contents.
        /// </summary>
        public virtual void Write(BinaryBuffer buffer, int maxServerNumber)
        {
            if (Fields.TryGetValue(Schema.MaxSelvifenFieldIndex, out FieldBase actionsField))
            {
                actionsField.WriteValue(buffer);
            }

            if (Fields.TryGetValue(Schema.ProtocolId, out FieldBase idField))
            {
                idField.WriteValue(buffer);
            }

            foreach (FieldBase field in Fields.Values)
            {
                // Excludes the two fields already written so they are not emitted twice.
                if (field.FieldId != Schema.MaxSelvifenFieldIndex &&
                    field.FieldId != Schema.ProtocolId &&
                    field.FieldId <= maxServerNumber)
                {
                    field.WriteValue(buffer);
                }
            }

            foreach (List<GroupField> groupedFields in Groups.Values)
            {
                foreach (GroupField field in groupedFields)
                {
                    // Each group writes its field id, group id, length and body, applying the same
                    // id limit inside the body.
                    field.WriteValueUpTo(buffer, maxServerNumber);
                }
            }
        }

        /// <summary>
        /// Returns null when absent, unlike the typed getters below, which return a default.
        /// </summary>
        public FieldBase GetField(int field)
        {
            Fields.TryGetValue(field, out FieldBase item);

            return item;
        }

        public bool HasField(int field)
        {
            return Fields.ContainsKey(field);
        }

        /// <summary>
        /// Null both when the field is absent and when it holds null; callers cannot tell the two
        /// apart from the result.
        /// </summary>
        public object GetValue(int field)
        {
            Fields.TryGetValue(field, out FieldBase item);

            return item?.Value;
        }

        /// <summary>
        /// Uses a type test instead of a cast, so a missing field and a value of another type both
        /// yield default(T), e.g. GetValueAs&lt;string&gt; on an int field gives null without
        /// throwing.
        /// </summary>
        public T GetValueAs<T>(int field)
        {
            object value = GetValue(field);

            if (value is T item)
            {
                return item;
            }

            return default(T);
        }

        /// <summary>
        /// The typed getters share one pattern: an absent field gives a fixed default (0, empty
        /// string, empty array, false, zero-tick DateTime), while a present field is cast to the
        /// exact type. Unboxing does not convert, so GetInt on a field whose Value is a boxed short
        /// throws InvalidCastException, and a present value-type field holding null throws as well.
        /// </summary>
        public int GetInt(int field)
        {
            Fields.TryGetValue(field, out FieldBase item);

            return item == null ? 0 : (int)item.Value;
        }

        public string GetString(int field)
        {
            Fields.TryGetValue(field, out FieldBase item);

            return item == null ? string.Empty : (string)item.Value;
        }

        /// <summary>
        /// A new empty array on each call for an absent field, so a caller may modify it without
        /// affecting the set or other callers.
        /// </summary>
        public byte[] GetBytes(int field)
        {
            Fields.TryGetValue(field, out FieldBase item);

            return item == null ? new byte[0] : (byte[])item.Value;
        }

        public int[] GetInts(int field)
        {
            Fields.TryGetValue(field, out FieldBase item);

            return item == null ? new int[0] : (int[])item.Value;
        }

        public long[] GetLongs(int field)
        {
            Fields.TryGetValue(field, out FieldBase item);

            return item == null ? new long[0] : (long[])item.Value;
        }

        public long GetLong(int field)
        {
            Fields.TryGetValue(field, out FieldBase item);

            return item == null ? 0L : (long)item.Value;
        }

        public bool GetBool(int field)
        {
            Fields.TryGetValue(field, out FieldBase item);

            return item == null ? false : (bool)item.Value;
        }

        public double GetDouble(int field)
        {
            Fields.TryGetValue(field, out FieldBase item);

            return item == null ? 0.0 : (double)item.Value;
        }

        public float GetFloat(int field)
        {
            Fields.TryGetValue(field, out FieldBase item);

            return item == null ? 0f : (float)item.Value;
        }

        public byte GetByte(int field)
        {
            Fields.TryGetValue(field, out FieldBase item);

            return item == null ? (byte)0 : (byte)item.Value;
        }

        public short GetShort(int field)
        {
            Fields.TryGetValue(field, out FieldBase item);

            return item == null ? (short)0 : (short)item.Value;
        }

        /// <summary>
        /// An absent field gives the zero-tick DateTime, which is also the DateTimeField default,
        /// so absence and an unset field read the same.
        /// </summary>
        public DateTime GetDateTime(int field)
        {
            Fields.TryGetValue(field, out FieldBase item);

            return item == null ? new DateTime(0L) : (DateTime)item.Value;
        }

        /// <summary>
        /// The nullable getters give null for an absent field and also for a present field holding
        /// null, since unboxing null to a nullable type is allowed; a value of another type still
        /// throws.
        /// </summary>
        public int? GetNullableInt(int field)
        {
            Fields.TryGetValue(field, out FieldBase item);

            return item == null ? (int?)null : (int?)item.Value;
        }

        /// <summary>
        /// Like GetString except that absence yields null, which separates a missing field from one
        /// holding an empty string.
        /// </summary>
        public string GetStringOrNull(int field)
        {
            Fields.TryGetValue(field, out FieldBase item);

            return item == null ? null : (string)item.Value;
        }

        public long? GetNullableLong(int field)
        {
            Fields.TryGetValue(field, out FieldBase item);

            return item == null ? (long?)null : (long?)item.Value;
        }

        public bool? GetNullableBool(int field)
        {
            Fields.TryGetValue(field, out FieldBase item);

            return item == null ? (bool?)null : (bool?)item.Value;
        }

        public double? GetNullableDouble(int field)
        {
            Fields.TryGetValue(field, out FieldBase item);

            return item == null ? (double?)null : (double?)item.Value;
        }

        public float? GetNullableFloat(int field)
        {
            Fields.TryGetValue(field, out FieldBase item);

            return item == null ? (float?)null : (float?)item.Value;
        }

        public byte? GetNullableByte(int field)
        {
            Fields.TryGetValue(field, out FieldBase item);

            return item == null ? (byte?)null : (byte?)item.Value;
        }

        public short? GetNullableShort(int field)
        {
            Fields.TryGetValue(field, out FieldBase item);

            return item == null ? (short?)null : (short?)item.Value;
        }

        public DateTime? GetNullableDateTime(int field)
        {
            Fields.TryGetValue(field, out FieldBase item);

            return item == null ? (DateTime?)null : (DateTime?)item.Value;
        }

        /// <summary>
        /// An existing scalar field is updated in place: it keeps its FieldBase subtype and only
        /// Value is replaced, so the value's type is not checked against the field. A new id gets a
        /// field from Schema.CreateField. For the group id, value must be a GroupField, and it is
        /// appended to Groups rather than replacing anything.
        /// </summary>
        public void SetValue(int field, object value)
        {
            // The group id skips the Fields lookup, so each call with it adds a group and never
            // overwrites one.
            FieldBase item = field == Schema.Group ? null : GetField(field);

            if (item != null)
            {
                item.Value = value;

                return;
            }

            if (field != Schema.Group)
            {
                item = Schema.CreateField(field);
                item.Value = value;
                Fields[field] = item;
            }
            else
            {
                // A bare FieldSet is rejected here; AddGroup wraps one in a GroupField first.
                GroupField groupField = value as GroupField;

                if (groupField == null)
                {
                    throw new Exception("You can't use only group threre");
                }

                if (!Groups.TryGetValue(groupField.Group.GroupId, out List<GroupField> groupList))
                {
                    groupList = new List<GroupField>();

                    Groups[groupField.Group.GroupId] = groupList;
                }

                groupList.Add(groupField);
            }
        }

        /// <summary>
        /// The typed setters only box the value and call SetValue; an existing field keeps its
        /// subtype, so SetInt on an id whose field holds a long stores a boxed int that GetLong
        /// then cannot unbox.
        /// </summary>
        public void SetInt(int field, int value)
        {
            SetValue(field, value);
        }

        public void SetString(int field, string value)
        {
            SetValue(field, value);
        }

        public void SetLong(int field, long value)
        {
            SetValue(field, value);
        }

        public void SetBool(int field, bool value)
        {
            SetValue(field, value);
        }

        public void SetDouble(int field, double value)
        {
            SetValue(field, value);
        }

        public void SetFloat(int field, float value)
        {
            SetValue(field, value);
        }

        public void SetByte(int field, byte value)
        {
            SetValue(field, value);
        }

        public void SetShort(int field, short value)
        {
            SetValue(field, value);
        }

        public void SetDateTime(int field, DateTime value)
        {
            SetValue(field, value);
        }

        /// <summary>
        /// Wraps value in a new group field and files it under value.GroupId, so that id must be
        /// set beforehand. The same instance is returned and stored by reference, so fields the
        /// caller adds to it afterwards appear in this set and in its Write output.
        /// </summary>
        public FieldSet AddGroup(FieldSet value)
        {
            GroupField item = (GroupField)Schema.CreateField(Schema.Group);

            item.Group = value;

            SetValue(Schema.Group, item);

            return value;
        }

        /// <summary>
        /// The field is created for Schema.LongGroup and cast to MessageField, but it is passed to
        /// SetValue under Schema.Group, so it lands in Groups keyed by value.GroupId exactly as
        /// AddGroup does.
        /// </summary>
        public FieldSet AddSecondaryGroup(FieldSet value)
        {
            GroupField item = (MessageField)Schema.CreateField(Schema.LongGroup);

            item.Group = value;

            SetValue(Schema.Group, item);

            return value;
        }

        /// <summary>
        /// Возвращает первый элемент из массива групп GroupField с соответствующим идентификатором groupID.
        /// Если в массиве нет такого элемента, то возвращается null.
        /// </summary>
        /// <param name="groupId">Идентификатор групы</param>
        public FieldSet GetFirstGroup(int groupId)
        {
            if (Groups.TryGetValue(groupId, out List<GroupField> group))
            {
                if (group.Count > 0)
                {
                    // The stored instance itself is returned, so edits through it change this set.
                    FieldSet result = group[0].Group;

                    return result;
                }
            }

            return null;
        }

        /// <summary>
        /// Возвращает List всех элементов из массива групп GroupField с соответствующим идентификатором groupID.
        /// Если в массиве нет такого элемента, то возвращается пустой List.
        /// </summary>
        /// <param name="groupId">Идентификатор групы</param>
        public List<FieldSet> GetGroups(int groupId)
        {
            // Created before the lookup so an unknown id returns an empty list rather than null;
            // the list holds the stored instances themselves.
            List<FieldSet> result = new List<FieldSet>();

            if (Groups.TryGetValue(groupId, out List<GroupField> group))
            {
                for (int i = 0; i < group.Count; i++)
                {
                    result.Add(group[i].Group);
                }
            }

            return result;
        }

        /// <summary>
        /// Возвращает первый элемент из массива групп GroupField с соответствующим идентификатором groupID, и преобразует к типу T.
        /// Если в массиве нет такого элемента, то возвращается null.
        /// </summary>
        /// <typeparam name="T">Тип группы</typeparam>
        /// <param name="groupId">Идентификатор групы</param>
        public T GetFirstGroup<T>(int groupId) where T : FieldSet, new()
        {
            if (Groups.TryGetValue(groupId, out List<GroupField> group))
            {
                if (group.Count > 0)
                {
                    FieldSet result = group[0].Group;

                    // The new T gets the stored group's Fields and Groups dictionaries, so it is a
                    // typed view that shares data with the stored group. Its own constructor
                    // dictionaries are discarded, and GroupId matches the stored one because
                    // Groups is keyed by it.
                    T result2 = new T();

                    result2.GroupId = groupId;

                    result2.Fields = result.Fields;

                    result2.Groups = result.Groups;

                    return result2;
                }
            }

            return null;
        }

        /// <summary>
        /// Возвращает List всех элементов из массива групп GroupField с соответствующим идентификатором groupId, и преобразует в List с типом T.
        /// Если в массиве нет такого элемента, то возвращается пустой List.
        /// </summary>
        /// <typeparam name="T">Тип элементов в результирующей коллекции</typeparam>
        /// <param name="groupId">Идентификатор групп в коллекции групп</param>
        public List<T> GetGroups<T>(int groupId) where T : FieldSet, new()
        {
            if (Groups.TryGetValue(groupId, out List<GroupField> group))
            {
                // Wraps each stored group the same way as GetFirstGroup<T>, keeping arrival order;
                // each wrapper shares its dictionaries with the group it wraps.
                List<T> result = new List<T>();

                for (int i = 0; i < group.Count; i++)
                {
                    FieldSet item = group[i].Group;

                    T item2 = new T();

                    item2.GroupId = groupId;

                    item2.Fields = item.Fields;

                    item2.Groups = item.Groups;

                    result.Add(item2);
                }

                return result;
            }

            return new List<T>();
        }

        /// <summary>
        /// Produces "id=value| " for each scalar field, then "{[groupId]...}" for each group. A
        /// group's text comes from FieldBase.ToString, whose display of the nested set recurses
        /// into this method. Any exception while formatting is logged and turned into "[Empty]", so
        /// logging callers never see it thrown.
        /// </summary>
        public override string ToString()
        {
            try
            {
                if (Fields == null)
                {
                    return "[Empty]";
                }

                StringBuilder sb = new StringBuilder();

                foreach (FieldBase field in Fields.Values)
                {
                    sb.Append(field.FieldId);

                    sb.Append('=');

                    // A null Value prints as nothing after the equals sign, e.g. "7=| ".
                    sb.Append(field.Value != null ? field.ToDisplayString() : "");

                    sb.Append(_delimeter);

                    sb.Append(' ');
                }

                foreach (List<GroupField> gr in Groups.Values)
                {
                    foreach (GroupField field in gr)
                    {
                        sb.Append('{');

                        sb.Append(string.Format("[{0}]{1}", field.Group.GroupId, field.ToString()));

                        sb.Append('}');
                    }
                }

                return sb.ToString();
            }
            catch (Exception ex)
            {
                Utils.LogException(ex, "Critical error in FieldSet::ToString");

                return "[Empty]";
            }
        }

        /// <summary>
        /// Возвращает строковое представление объекта FieldSet с именами полей и скрытыми паролями.
        /// </summary>
        public string Describe()
        {
            try
            {
                if (Fields == null)
                {
                    return "[Empty]";
                }

                StringBuilder sbres = new StringBuilder();

                // GetShort gives 0 when MsgType is absent; the code is printed once up front, and
                // MsgType is skipped in the loop below.
                int code = GetShort(Schema.MsgType);

                sbres.Append(string.Format("Code='{0}' ", ProtocolFields.GetResponseCodeName(code)));

                foreach (FieldBase field in Fields.Values)
                {
                    if (field.FieldId != Schema.MsgType)
                    {
                        sbres.Append(ProtocolFields.GetFieldName(field.FieldId));

                        sbres.Append('=');

                        // Only a field stored under the group id in Fields reaches this branch;
                        // its nested set is described recursively inside braces.
                        if (field.FieldId == Schema.Group)
                        {
                            sbres.Append('{');
                            sbres.Append(((FieldSet)field.Value).Describe());
                            sbres.Append('}');
                        }
                        else if (field.FieldId == Schema.Password || field.FieldId == Schema.VerificationPassword || field.FieldId == Schema.BrandingKey)
                        {
                            // Only the length of the secret survives, e.g. a six-character value
                            // prints as '******'; a null value prints as 'null'.
                            sbres.Append('\'');
                            sbres.Append(field.Value != null ? new string('*', field.Value.ToString().Length) : "null");
                            sbres.Append('\'');
                        }
                        else if (field.FieldId == Schema.ClientPanelId)
                        {
                            sbres.Append('\'');
                            // Enum.GetName maps the value to a PlacedFrom member name, and the
                            // localized text for "AdditionalProperty." plus that name is shown.
                            sbres.Append(field.Value != null ? Charting.Localization2.Translate("AdditionalProperty." + Enum.GetName(typeof(com.TalnoNor.Trading.util.PlacedFrom), field.Value)) : "");
                            sbres.Append('\'');
                        }
                        else if (field.FieldId == Schema.Timestamp || field.FieldId == Schema.FieldBrokerMessageResponseCases)
                        {
                            sbres.Append('\'');
                            sbres.Append(field.Value != null ? field.ToDisplayString() : string.Empty);
                            sbres.Append('\'');
                        }
                        else
                        {
                            sbres.Append('\'');
                            // Other values use their default ToString, so doubles can show
                            // exponent notation here, unlike in DescribeFields.
                            sbres.Append(field.Value);
                            sbres.Append('\'');
                        }

                        sbres.Append(' ');
                    }
                }

                return sbres.ToString();
            }
            catch (Exception ex)
            {
                // Same fallback as ToString: the exception is logged and "[Empty]" is returned.
                Utils.LogException(ex, "Critical error in FieldSet::ToString");

                return "[Empty]";
            }
        }

        /// <summary>
        /// Сериализует FieldSet в объект ArrayList.
        /// </summary>
        public ArrayList DescribeList()
        {
            // The result always has two entries: the code string and the nested ArrayList from
            // DescribeFields, whose group entries nest further lists, giving a tree rather than
            // flat text.
            ArrayList sbres = new ArrayList();

            int code = GetShort(Schema.MsgType);

            sbres.Add(string.Format("Code='{0}' ", ProtocolFields.GetResponseCodeName(code)));

            sbres.Add(this.DescribeFields());

            return sbres;
        }

        /// <summary>
        /// Сериализует поля и группы FieldSet в объект ArrayList.
        /// </summary>
        private ArrayList DescribeFields()
        {
            // Unlike Describe, this renders groups too, each as a "Group='name' " string followed
            // by that group's own nested list, and it formats more ids specially. It has no catch,
            // so a formatting exception reaches the caller.
            ArrayList sbres = new ArrayList();

            foreach (FieldBase field in Fields.Values)
            {
                if (field.FieldId != Schema.MsgType)
                {
                    string item = string.Concat(ProtocolFields.GetFieldName(field.FieldId), "=");

                    if (field.FieldId == Schema.Password || field.FieldId == Schema.VerificationPassword || field.FieldId == Schema.BrandingKey)
                    {
                        item += string.Format("'{0}'", field.Value != null ? new string('*', field.Value.ToString().Length) : "null");
                    }
                    else if (field.FieldId == Schema.ClientPanelId)
                    {
                        item += string.Format("'{0}'", field.Value != null ? Charting.Localization2.Translate("AdditionalProperty." + Enum.GetName(typeof(com.TalnoNor.Trading.util.PlacedFrom), field.Value)) : "");
                    }
                    else if (field.FieldId == Schema.Timestamp || field.FieldId == Schema.FieldBrokerMessageResponseCases || field.FieldId == Schema.Content || field.FieldId == Schema.FieldTradingExchanges)
                    {
                        // These ids rely on the field type's ToDisplayString, e.g. hex for byte
                        // arrays or millisecond time for timestamps.
                        item += string.Format("'{0}'", field.Value != null ? field.ToDisplayString() : string.Empty);
                    }
                    else if (field.FieldId == Schema.MessageCode)
                    {
                        // Uses the field's full ToString, so the value shows as "#id:name=value"
                        // inside the quotes.
                        item += string.Format("'{0}'", field.Value != null ? field.ToString() : string.Empty);
                    }
                    else if (field.FieldId == Schema.RouteIds || field.FieldId == Schema.TradeRouteIds || field.FieldId == Schema.FieldInstrumentGroupIds)
                    {
                        // These ids hold int arrays, joined with commas, e.g. {3, 7} gives '3,7'.
                        item += string.Format("'{0}'", field.Value != null ? string.Join(",", (int[])field.Value) : string.Empty);
                    }
                    else if (field.FieldId == Schema.FieldTradableInstrumentIds)
                    {
                        item += string.Format("'{0}'", field.Value != null ? string.Join(",", (long[])field.Value) : string.Empty);
                    }
                    else if (field.FieldId == Schema.FieldTimeOffset)
                    {
                        item += string.Format("'{0}'", field.Value != null ? field.ToDisplayString() : string.Empty);
                    }
                    else if (field.Value is double)
                    {
                        double doubleVal = Convert.ToDouble(field.Value);

                        // NaN and the infinities print as they are, because Convert.ToDecimal
                        // throws OverflowException for them.
                        if (double.IsNaN(doubleVal) || double.IsInfinity(doubleVal))
                        {
                            item += string.Format("'{0}'", field.Value);
                        }
                        else
                        {
                            // Going through decimal prints without exponent notation, e.g. 0.00001
                            // shows as '0.00001' rather than '1E-05'.
                            decimal decimalVal = Convert.ToDecimal(doubleVal);

                            item += string.Format("'{0}'", decimalVal.ToString());
                        }
                    }
                    else
                    {
                        item += string.Format("'{0}'", field.Value);
                    }

                    sbres.Add(item);
                }
            }

            foreach (List<GroupField> gr in Groups.Values)
            {
                foreach (GroupField field in gr)
                {
                    FieldSet entity = field.Group;

                    // GetTableFieldName turns the group id into a display name, and the group's
                    // own fields follow as a nested list.
                    sbres.Add(string.Format("Group='{0}' ", ProtocolFields.GetTableFieldName(entity.GroupId)));

                    sbres.Add(entity.DescribeFields());
                }
            }

            return sbres;
        }
    }
}
