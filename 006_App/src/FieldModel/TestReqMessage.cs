/*
 * Defines field types for a binary message format, each keeping its data in the base class's
 * untyped Value and converting it to and from a BinaryBuffer. None of the ReadValue methods reads
 * a field id; they read only the payload, so the id must already be consumed when ReadValue runs.
 * Most WriteValue methods write the field id as a short and then the payload in the same layout
 * ReadValue expects. The typed properties unbox Value, so a value boxed as a different type throws
 * on access. ObjectField chooses a codec per value by a one-byte type code, from tables built once
 * in its static constructor, and MessageField nests a whole FieldSet in a length-prefixed block.
 */
using System;
using System.Linq;
using App.Messaging;
using com.TalnoNor.Trading.message;
using Serialization;

namespace FieldModel
{
    #region Class LongArrayField
    /// <summary>
    /// Holds an array of longs; on the wire it is the short id, an int count, then that many 8-byte
    /// longs. It starts as an empty array.
    /// </summary>
    internal class LongArrayField : FieldBase
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="LongArrayField"/>.
        /// </summary>
        public LongArrayField(short fieldId) : base(fieldId)
        {
            Value = new long[0];
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="LongArrayField"/>.
        /// </summary>
        public LongArrayField(short fieldId, BinaryBuffer buffer) : base(fieldId, buffer)
        {
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="LongArrayField"/>.
        /// </summary>
        public LongArrayField(short fieldId, byte[] value) : base(fieldId)
        {
            // Each byte passed here becomes one long element.
            Value = value == null ? null : value.Select(b => (long)b).ToArray();
        }

        /// <summary>
        /// The cast passes null through, but it throws InvalidCastException when Value holds
        /// anything other than a long[].
        /// </summary>
        public long[] LongArray
        {
            get { return (long[])Value; }
            set { Value = value; }
        }

        public override void ReadValue(BinaryBuffer buffer)
        {
            int count = buffer.ReadInt();
            // The count is a signed int, so a negative count is rejected before anything is read
            // into the list.
            if (count < 0)
            {
                throw new System.IO.InvalidDataException("Invalid array length: " + count);
            }
            System.Collections.Generic.List<long> value = new System.Collections.Generic.List<long>();
            for (int i = 0; i < count; i++)
            {
                value.Add(buffer.ReadLong());
            }
            Value = value.ToArray();
        }

        public override void WriteValue(BinaryBuffer buffer)
        {
            // When Value is null or not a long[], nothing is written, not even the field id, so
            // the field is absent from the output.
            if (!(Value is long[]))
            {
                return;
            }
            long[] value = (long[])Value;

            buffer.Write((short)FieldId);
            buffer.Write(value.Length);
            for (int i = 0; i < value.Length; i++)
            {
                buffer.Write(value[i]);
            }
        }

        /// <summary>
        /// Преобразует текущий <see cref="LongArrayField"/> в его эквивалентное строковое представление. 
        /// </summary>
        public override string ToString()
        {
            if (LongArray == null)
            {
                return "[]";
            }
            string value = LongArray != null ? string.Join(",", LongArray) : "<not set>";
            // Example: FieldId 7 holding {1, 2} gives "#7:", then the protocol's name for 7, then
            // "=[1,2]".
            string fieldName = ProtocolFields.GetFieldName(FieldId);
            return string.Format("#{0}:{1}=[{2}]", FieldId, fieldName, value);
        }
    }
    #endregion

    #region Class LongField
    /// <summary>
    /// Holds one long, written as the short id followed by the 8-byte value.
    /// </summary>
    internal class LongField : FieldBase
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="LongField"/>.
        /// </summary>
        public LongField(short fieldId) : base(fieldId)
        {
            // The literal is 0L so that a long is boxed; a boxed int would make the unboxing cast
            // in LongValue throw.
            Value = 0L;
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="LongField"/>.
        /// </summary>
        public LongField(short fieldId, BinaryBuffer buffer) : base(fieldId, buffer)
        {
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="LongField"/>.
        /// </summary>
        public LongField(short fieldId, int value) : base(fieldId)
        {
            // The int is widened before boxing for the same reason, so LongValue can unbox it as a
            // long.
            Value = (long)value;
        }

        public long LongValue
        {
            get { return (long)Value; }
            set { Value = value; }
        }

        public override void ReadValue(BinaryBuffer buffer)
        {
            Value = buffer.ReadLong();
        }

        public override void WriteValue(BinaryBuffer buffer)
        {
            buffer.Write((short)FieldId);
            buffer.Write(LongValue);
        }
    }
    #endregion

    #region Class MessageField
    /// <summary>
    /// Carries a nested FieldSet as one field, framed as the group id, a byte length and the
    /// group's serialized fields.
    /// </summary>
    internal class MessageField : GroupField
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="MessageField"/>.
        /// </summary>
        public MessageField(short fieldId) : base(fieldId)
        {
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="MessageField"/>.
        /// </summary>
        public MessageField(short fieldId, BinaryBuffer buffer) : base(fieldId, buffer)
        {
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="MessageField"/>.
        /// </summary>
        public MessageField(short fieldId, string value) : base(fieldId, value)
        {
        }

        public override void ReadValue(BinaryBuffer buffer)
        {
            // The group id comes first, then the length, and only a slice of that length is handed
            // to the nested read, so it cannot consume bytes that belong to later fields.
            FieldSet value = new FieldSet(buffer.ReadInt());
            BinaryBuffer buffer2 = buffer.ReadSlice(buffer.ReadInt());
            value.Read(buffer2);
            Group = value;
        }

        /// <summary>
        /// The group is serialized into a scratch buffer first, because its byte length must be
        /// written before its contents. The id written is the protocol's LongGroup id rather than
        /// this field's FieldId, and maxFieldNumber is passed down to group.Write.
        /// </summary>
        public override void WriteValueUpTo(BinaryBuffer buffer, int maxFieldNumber)
        {
            ProtocolFields fields = ProtocolFields.Instance;
            FieldSet group = Group;
            buffer.Write((short)fields.LongGroup);
            buffer.Write(group.GroupId);
            BinaryBuffer buffer2 = new BinaryBuffer();
            group.Write(buffer2, maxFieldNumber);
            buffer.Write(buffer2.Length);
            buffer.Write(buffer2);
        }
    }
    #endregion

    #region Class ObjectField
    /// <summary>
    /// Holds a value of any type that has a registered codec, written as the short id, a one-byte
    /// type code, then the value in that codec's format.
    /// </summary>
    internal class ObjectField : FieldBase
    {
        /// <summary>
        /// Indexed directly by wire code, so each codec's WireCode must be below the number of
        /// codecs; a larger code would throw inside the static constructor.
        /// </summary>
        private static IFieldCodec[] codecsByCode;

        /// <summary>
        /// Keyed by exact runtime type, so lookups do not match base classes or other numeric
        /// types.
        /// </summary>
        private static System.Collections.Generic.Dictionary<System.Type, IFieldCodec> codecsByType;

        static ObjectField()
        {
            // Adding a codec means giving it an unused code and a CLR type not yet listed: a
            // repeated type makes Dictionary.Add throw, and the type initializer fails, which
            // leaves ObjectField unusable.
            IFieldCodec[] array = new IFieldCodec[]
			{
				new BoolCodec(),
				new IntCodec(),
				new DoubleCodec(),
				new StringCodec(),
				new DateTimeCodec(),
				new LongCodec(),
				new FloatCodec()
			};
            codecsByCode = new IFieldCodec[array.Length];
            codecsByType = new System.Collections.Generic.Dictionary<System.Type, IFieldCodec>(array.Length);
            IFieldCodec[] array2 = array;
            int num = 0;
            IFieldCodec codec;
            while (num < array2.Length)
            {
                codec = array2[num];
                codecsByCode[(int)codec.WireCode] = codec;
                codecsByType.Add(codec.ValueType, codec);
                num++;
            }
        }



        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="ObjectField"/>.
        /// </summary>
        public ObjectField(short fieldId) : base(fieldId)
        {
            Value = null;
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="ObjectField"/>.
        /// </summary>
        public ObjectField(short fieldId, BinaryBuffer buffer) : base(fieldId, buffer)
        {
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="ObjectField"/>.
        /// </summary>
        public ObjectField(short fieldId, object value) : base(fieldId)
        {
            Value = value;
        }

        public override void ReadValue(BinaryBuffer buffer)
        {
            int code = (int)buffer.ReadByte();
            // A code at or beyond the table length, or an empty slot, is rejected; for example,
            // code 9 against seven codecs throws InvalidDataException.
            IFieldCodec codec = code < codecsByCode.Length ? codecsByCode[code] : null;
            if (codec == null)
            {
                throw new System.IO.InvalidDataException("Unknown value type code: " + code);
            }
            Value = codec.Read(buffer);
        }

        public override void WriteValue(BinaryBuffer buffer)
        {
            buffer.Write((short)FieldId);
            // GetType gives the exact type, so a boxed int finds IntCodec and writes code 1. A
            // null Value throws NullReferenceException, and an unregistered type throws
            // KeyNotFoundException.
            IFieldCodec codec = codecsByType[Value.GetType()];
            buffer.Write(codec.WireCode);
            codec.Write(buffer, Value);
        }
    }
    #endregion

    #region Class ByteBlockField
    /// <summary>
    /// Keeps a length-prefixed byte block exactly as read, header included, so it can be written
    /// back unchanged.
    /// </summary>
    internal class ByteBlockField : FieldBase
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="ByteBlockField"/>.
        /// </summary>
        public ByteBlockField(short fieldId) : base(fieldId)
        {
            Value = new byte[0];
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="ByteBlockField"/>.
        /// </summary>
        public ByteBlockField(short fieldId, BinaryBuffer buffer) : base(fieldId, buffer)
        {
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="ByteBlockField"/>.
        /// </summary>
        public ByteBlockField(short fieldId, int value) : base(fieldId)
        {
            Value = value;
        }

        public byte[] ByteBlock
        {
            get { return (byte[])Value; }
            set { Value = value; }
        }

        public override void ReadValue(BinaryBuffer buffer)
        {
            // The lead byte sets the width of the length: 3 means three length bytes, and any
            // other value means two.
            byte value = buffer.ReadByte();
            BinaryBuffer buffer2 = (value == 3) ? buffer.ReadSlice(3) : buffer.ReadSlice(2);
            int num = 0;
            // The length is little-endian, with byte i shifted left by 8*i; for example, bytes
            // 0x10 then 0x01 give 16 + 256 = 272.
            for (int i = 0; i < buffer2.Length; i++)
            {
                num += (int)buffer2.ReadByte() << 8 * i;
            }

            // The loop consumed the slice, so it is rewound so the same length bytes can be copied
            // into the result.
            buffer2.Rewind();

            // Room for the lead byte, the length bytes and the payload; with two length bytes and
            // a length of 272, that is 272 + 2 + 1 = 275.
            byte[] array = new byte[num + buffer2.Length + 1];

            array[0] = value;
            // The length bytes are copied from the rewound slice, right after the lead byte.
            buffer2.ReadBytes(buffer2.Length, array, 1);
            // The payload comes from the outer buffer and is placed just after the copied header.
            buffer.ReadBytes(num, array, buffer2.Length + 1);
            Value = array;
        }

        public override void WriteValue(BinaryBuffer buffer)
        {
            buffer.Write((short)FieldId);
            // The stored block already holds its own lead and length bytes, so writing it verbatim
            // after the id reproduces what ReadValue consumed.
            buffer.Write(new BinaryBuffer(ByteBlock));
        }
    }
    #endregion

    #region Class BlobField
    /// <summary>
    /// Holds a block read with a short length prefix and wraps it in a CertificateVerifier.
    /// </summary>
    internal class BlobField : FieldBase
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="BlobField"/>.
        /// </summary>
        public BlobField(short fieldId) : base(fieldId)
        {
            Value = null;
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="BlobField"/>.
        /// </summary>
        public BlobField(short fieldId, BinaryBuffer buffer) : base(fieldId, buffer)
        {
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="BlobField"/>.
        /// </summary>
        public BlobField(short fieldId, CertificateVerifier value) : base(fieldId)
        {
            Value = value;
        }

        public CertificateVerifier BlobValue
        {
            get { return (CertificateVerifier)Value; }
            set { Value = value; }
        }

        public override void ReadValue(BinaryBuffer buffer)
        {
            // ReadShort is signed, so lengths run from 0 to 32767, and a negative value is
            // rejected.
            int length = (int)buffer.ReadShort();
            if (length < 0)
            {
                throw new System.IO.InvalidDataException("Invalid block length: " + length);
            }
            byte[] array = new byte[length];
            buffer.ReadBytes(array.Length, array, 0);
            CertificateVerifier value = new CertificateVerifier(array);
            Value = value;
        }

        public override void WriteValue(BinaryBuffer buffer)
        {
            // The id is written before the type check, so when Value is not a CertificateVerifier
            // only the id is left in the buffer. Everything after the id is produced by
            // WriteCertificate.
            buffer.Write((short)FieldId);
            CertificateVerifier verifier = Value as CertificateVerifier;
            if (verifier == null)
            {
                return;
            }
            verifier.WriteCertificate(buffer);
        }
    }
    #endregion

    #region Class Int16Field
    /// <summary>
    /// Holds one short, written as the short id followed by the 2-byte value.
    /// </summary>
    internal class Int16Field : FieldBase
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="Int16Field"/>.
        /// </summary>
        public Int16Field(short fieldId) : base(fieldId)
        {
            // The cast makes a boxed short, which Int16Value needs in order to unbox.
            Value = (short)0;
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="Int16Field"/>.
        /// </summary>
        public Int16Field(short fieldId, BinaryBuffer buffer) : base(fieldId, buffer)
        {
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="Int16Field"/>.
        /// </summary>
        public Int16Field(short fieldId, int value) : base(fieldId)
        {
            // Out-of-range ints are truncated to the low 16 bits in the default unchecked context;
            // for example, 70000 becomes 4464.
            Value = (short)value;
        }

        public short Int16Value
        {
            get { return (short)Value; }
            set { Value = value; }
        }

        public override void ReadValue(BinaryBuffer buffer)
        {
            Value = buffer.ReadShort();
        }

        public override void WriteValue(BinaryBuffer buffer)
        {
            buffer.Write((short)FieldId);
            buffer.Write(Int16Value);
        }
    }
    #endregion

    #region Class ShortLengthBytesField
    /// <summary>
    /// Holds a byte array framed by a signed short length.
    /// </summary>
    internal class ShortLengthBytesField : FieldBase
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="ShortLengthBytesField"/>.
        /// </summary>
        public ShortLengthBytesField(short fieldId) : base(fieldId)
        {
            Value = new byte[0];
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="ShortLengthBytesField"/>.
        /// </summary>
        public ShortLengthBytesField(short fieldId, BinaryBuffer buffer) : base(fieldId, buffer)
        {
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="ShortLengthBytesField"/>.
        /// </summary>
        public ShortLengthBytesField(short fieldId, byte[] value) : base(fieldId)
        {
            Value = value;
        }

        public byte[] ShortLengthBytes
        {
            get { return (byte[])Value; }
            set { Value = value; }
        }

        public override void ReadValue(BinaryBuffer buffer)
        {
            // A negative length is rejected before any allocation.
            int num = buffer.ReadShort();
            if (num < 0)
            {
                throw new System.IO.InvalidDataException("Invalid block length: " + num);
            }
            byte[] array = new byte[num];
            buffer.ReadBytes(num, array, 0);
            Value = array;
        }

        public override void WriteValue(BinaryBuffer buffer)
        {
            buffer.Write((short)FieldId);
            byte[] array = ShortLengthBytes;
            // The length is cast to short, so arrays up to 32767 bytes round-trip. A 40000-byte
            // array would write -25536, which ReadValue rejects, and a null array throws here.
            buffer.Write((short)array.Length);
            buffer.Write(array);
        }
    }
    #endregion

    #region Class StringListField
    /// <summary>
    /// Holds a list of strings, written as the short id, an int count, then each string.
    /// </summary>
    internal class StringListField : FieldBase
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="StringListField"/>.
        /// </summary>
        public StringListField(short fieldId) : base(fieldId)
        {
            // Starts out as an empty list.
            Value = new System.Collections.Generic.List<string>();
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="StringListField"/>.
        /// </summary>
        public StringListField(short fieldId, BinaryBuffer buffer) : base(fieldId, buffer)
        {
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="StringListField"/>.
        /// </summary>
        public StringListField(short fieldId, string value) : base(fieldId)
        {
            // Builds a one-element list from the given string.
            Value = new System.Collections.Generic.List<string> { value };
        }

        public System.Collections.Generic.List<string> StringList
        {
            get { return (System.Collections.Generic.List<string>)Value; }
            set { Value = value; }
        }

        public override void ReadValue(BinaryBuffer buffer)
        {
            // A negative count is rejected instead of producing an empty list.
            int count = buffer.ReadInt();
            if (count < 0)
            {
                throw new System.IO.InvalidDataException("Invalid list length: " + count);
            }
            System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
            for (int i = 0; i < count; i++)
            {
                list.Add(buffer.ReadString());
            }

            Value = list;
        }

        public override void WriteValue(BinaryBuffer buffer)
        {
            buffer.Write((short)FieldId);
            int count = StringList.Count;
            buffer.Write(count);
            for (int i = 0; i < count; i++)
            {
                buffer.Write(StringList[i]);
            }
        }

        /// <summary>
        /// The strings are joined with commas and no escaping, so a string that itself contains a
        /// comma cannot be told apart from two strings.
        /// </summary>
        internal override string ToDisplayString()
        {
            return string.Join(",", StringList);
        }
    }

    #endregion

    #region Class StringField
    /// <summary>
    /// Holds one string, written as the short id followed by BinaryBuffer's string encoding.
    /// </summary>
    internal class StringField : FieldBase
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="StringField"/>.
        /// </summary>
        public StringField(short fieldId) : base(fieldId)
        {
            // Defaults to an empty string, not null.
            Value = string.Empty;
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="StringField"/>.
        /// </summary>
        public StringField(short fieldId, BinaryBuffer buffer) : base(fieldId, buffer)
        {
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="StringField"/>.
        /// </summary>
        public StringField(short fieldId, string value) : base(fieldId)
        {
            Value = value;
        }

        public string StringValue
        {
            get { return (string)Value; }
            set { Value = value; }
        }

        public override void ReadValue(BinaryBuffer buffer)
        {
            Value = buffer.ReadString();
        }

        public override void WriteValue(BinaryBuffer buffer)
        {
            buffer.Write((short)FieldId);
            buffer.Write(StringValue);
        }
    }
    #endregion
}
