/*
 * Field value types for the binary protocol. Each FieldBase subclass holds one boxed value and
 * sets a default of the matching type, so the FieldSet getters can unbox it. ReadValue reads only
 * the value bytes, because FieldSet.Read has already consumed the short field id, and WriteValue
 * writes the short id followed by the value. GroupField nests a whole FieldSet behind a group id
 * and a length prefix, CompressedBytesField adds a compression flag, and PackedDateField packs
 * four small numbers into one int.
 */
namespace FieldModel
{
    using App.Messaging;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using com.TalnoNor.Trading.util;

    internal class BoolField : FieldBase
    {
        /// <summary>
        /// The false default lets Flag and FieldSet.GetBool unbox without a null value.
        /// </summary>
        public BoolField(short fieldId) : base(fieldId)
        {
            this.Value = false;
        }

        public BoolField(short fieldId, BinaryBuffer buffer) : base(fieldId, buffer)
        {
        }

        public BoolField(short fieldId, bool value) : base(fieldId)
        {
            this.Value = value;
        }

        public bool Flag
        {
            get { return (bool)Value; }
            set { this.Value = value; }
        }

        public override void ReadValue(BinaryBuffer buffer)
        {
            Value = buffer.ReadBool();
        }

        public override void WriteValue(BinaryBuffer buffer)
        {
            buffer.Write((short)FieldId);

            buffer.Write(Flag);
        }
    }

    internal class BytesField : FieldBase
    {
        public BytesField(short fieldId) : base(fieldId)
        {
            this.Value = new byte[0];
        }

        public BytesField(short fieldId, BinaryBuffer buffer) : base(fieldId, buffer)
        {
        }

        public BytesField(short fieldId, byte[] value) : base(fieldId)
        {
            this.Value = value;
        }

        public byte[] Bytes
        {
            get { return (byte[])Value; }
            set { this.Value = value; }
        }

        /// <summary>
        /// An int length prefix followed by exactly that many bytes, mirrored by WriteValue; a zero
        /// length gives an empty array.
        /// </summary>
        public override void ReadValue(BinaryBuffer buffer)
        {
            int length = buffer.ReadInt();

            Value = buffer.ReadSlice(length).ToArray();
        }

        public override void WriteValue(BinaryBuffer buffer)
        {
            buffer.Write((short)FieldId);

            int length = Bytes.Length;

            buffer.Write(length);

            buffer.Write(Bytes);
        }

        internal override string ToDisplayString()
        {
            // Hex pairs separated by dashes, e.g. bytes {1, 171} give "01-AB".
            return BitConverter.ToString(Bytes);
        }
    }

    internal class ByteField : FieldBase
    {
        public ByteField(short fieldId) : base(fieldId)
        {
            Value = (byte)0;
        }

        public ByteField(short fieldId, BinaryBuffer buffer) : base(fieldId, buffer)
        {
        }

        public ByteField(short fieldId, byte value) : base(fieldId)
        {
            this.Value = value;
        }

        public byte ByteValue
        {
            get { return (byte)Value; }
            set { this.Value = value; }
        }

        public override void ReadValue(BinaryBuffer buffer)
        {
            Value = buffer.ReadByte();
        }

        public override void WriteValue(BinaryBuffer buffer)
        {
            buffer.Write((short)FieldId);

            buffer.Write(ByteValue);
        }
    }

    internal class CompressedBytesField : FieldBase
    {
        public CompressedBytesField(short fieldId) : base(fieldId)
        {
            this.Value = new byte[0];
        }

        public CompressedBytesField(short fieldId, BinaryBuffer buffer) : base(fieldId, buffer)
        {
        }

        public CompressedBytesField(short fieldId, byte[] value) : base(fieldId)
        {
            this.Value = value;
        }

        public byte[] CompressedBytes
        {
            get { return (byte[])Value; }
            set { this.Value = value; }
        }

        /// <summary>
        /// Layout is an int length, a flag byte, then length data bytes; a flag of 0 sends the data
        /// through Utils.Decompress, and any other flag keeps the bytes as they are. The length
        /// counts only the data after the flag.
        /// </summary>
        public override void ReadValue(BinaryBuffer buffer)
        {
            int length = buffer.ReadInt();

            byte isCompressed = buffer.ReadByte();

            byte[] data = buffer.ReadSlice(length).ToArray();

            if (isCompressed == 0)
            {
                Value = Utils.Decompress(data);
            }
            else
            {
                Value = data;
            }
        }

        public override void WriteValue(BinaryBuffer buffer)
        {
            // Always compresses and writes flag 0, so ReadValue takes the decompress path; the
            // length prefix is that of the compressed bytes, not the original.
            byte[] compressedData = Utils.Compress(CompressedBytes);

            int length = compressedData.Length;

            buffer.Write((short)FieldId);

            buffer.Write(length);

            buffer.Write((byte)0);

            buffer.Write(compressedData);
        }
    }

    internal class DateTimeField : FieldBase
    {
        public DateTimeField(short fieldId) : base(fieldId)
        {
            Value = new DateTime(0L);
        }

        public DateTimeField(short fieldId, BinaryBuffer buffer) : base(fieldId, buffer)
        {
        }

        public DateTimeField(short fieldId, int value) : base(fieldId)
        {
            this.Value = value;
        }

        public DateTime Timestamp
        {
            get { return (DateTime)Value; }
            set { this.Value = value; }
        }

        public override void ReadValue(BinaryBuffer buffer)
        {
            Value = buffer.ReadDateTime();
        }

        public override void WriteValue(BinaryBuffer buffer)
        {
            buffer.Write((short)FieldId);

            buffer.Write(Timestamp);
        }

        internal override string ToDisplayString()
        {
            // Without a millisecond part the culture's default format is used; otherwise a fixed
            // day-first format with three fraction digits, so sub-second values are not lost in
            // logs.
            DateTime time = Timestamp;

            if (time.Millisecond <= 0)
            {
                return time.ToString();
            }

            return time.ToString("dd.MM.yyyy HH:mm:ss.fff");
        }
    }

    /// <summary>
    /// One int carries year in the upper 16 bits, kind in bits 9 to 15, day in bits 4 to 8 and
    /// month in bits 0 to 3.
    /// </summary>
    internal class PackedDateField : FieldBase
    {
        static int _shiftedKindMask;

        static int _shiftedDayMask;

        static int _shiftedMonthMask;

        static PackedDateField()
        {
            // Masks of 7, 5 and 4 low bits, applied after each part has been shifted down to bit
            // 0.
            _shiftedKindMask = Convert.ToInt32("01111111", 2);

            _shiftedDayMask = Convert.ToInt32("00011111", 2);

            _shiftedMonthMask = Convert.ToInt32("00001111", 2);
        }

        public PackedDateField(short fieldId) : base(fieldId)
        {
            Value = new PackedDate(0, 0, 0, 0);
        }

        public PackedDateField(short fieldId, BinaryBuffer buffer) : base(fieldId, buffer)
        {
        }

        public PackedDateField(short fieldId, int value) : base(fieldId)
        {
            // Worked value: (3 << 16) | (2 << 9) | (9 << 4) | 11 = 197787 gives Year 3, Kind 2,
            // Day 9, Month 11.
            this.Value = new PackedDate((short)(value >> 16), (byte)((value >> 9) & _shiftedKindMask), (byte)((value >> 4) & _shiftedDayMask), (byte)(value & _shiftedMonthMask));
        }

        public override void ReadValue(BinaryBuffer buffer)
        {
            int shiftedData = buffer.ReadInt();

            // The cast to short keeps just the upper 16 bits left after the shift.
            short year = (short)(shiftedData >> 16);

            byte type = (byte)((shiftedData >> 9) & _shiftedKindMask);

            byte day = (byte)((shiftedData >> 4) & _shiftedDayMask);

            byte month = (byte)(shiftedData & _shiftedMonthMask);

            Value = new PackedDate(year, type, day, month);
        }

        public override void WriteValue(BinaryBuffer buffer)
        {
            // When Value is not a PackedDate nothing is written, not even the id, so the field is
            // absent from the output. Kind must fit 7 bits, Day 5 and Month 4 for the value to
            // round-trip, since wider values would overlap neighbouring bits.
            PackedDate data = Value as PackedDate;

            if (data != null)
            {
                buffer.Write((short)FieldId);

                buffer.Write((data.Year << 16) | (data.Kind << 9) | (data.Day << 4) | data.Month);
            }
        }
    }

    internal class PackedDate
    {
        public short Year;

        public byte Kind;

        public byte Day;

        public byte Month;

        public PackedDate(short year, byte type, byte day, byte month)
        {
            Year = year;

            Kind = type;

            Day = day;

            Month = month;
        }

        public override string ToString()
        {
            // E.g. "Y: 3; T: 2; D: 9; M: 11" for the worked value above.
            return string.Format("Y: {0}; T: {1}; D: {2}; M: {3}", Year, Kind, Day, Month);
        }
    }

    internal class DoubleField : FieldBase
    {
        public DoubleField(short fieldId) : base(fieldId)
        {
            Value = 0.0;
        }

        public DoubleField(short fieldId, BinaryBuffer buffer) : base(fieldId, buffer)
        {
        }

        public DoubleField(short fieldId, int value) : base(fieldId)
        {
            // Stored as a double so Number and FieldSet.GetDouble can unbox it.
            this.Value = (double)value;
        }

        public double Number
        {
            get { return (double)Value; }
            set { this.Value = value; }
        }

        public override void ReadValue(BinaryBuffer buffer)
        {
            Value = buffer.ReadDouble();
        }

        public override void WriteValue(BinaryBuffer buffer)
        {
            buffer.Write((short)FieldId);

            buffer.Write(Number);
        }
    }

    /// <summary>
    /// Base of all field types: Value is a boxed object whose runtime type each subclass decides,
    /// and FieldSet's typed getters cast it to that exact type.
    /// </summary>
    internal abstract class FieldBase
    {
        internal object Value;

        public readonly int FieldId = -1;

        public abstract void ReadValue(BinaryBuffer buffer);

        public abstract void WriteValue(BinaryBuffer buffer);

        public FieldBase(short fieldId)
        {
            this.FieldId = fieldId;
        }

        /// <summary>
        /// ReadValue is virtual and runs here, before the derived constructor body, so the buffer
        /// constructors of the subclasses have empty bodies, and ReadValue cannot rely on anything
        /// a derived constructor would set.
        /// </summary>
        public FieldBase(short fieldId, BinaryBuffer buffer)
        {
            this.FieldId = fieldId;

            ReadValue(buffer);
        }

        public override string ToString()
        {
            // "<empty>" for an unset id or a null value; otherwise "#id:name=display", e.g.
            // "#12:<name>=abc".
            if (FieldId == -1 || Value == null)
            {
                return "<empty>";
            }

            string result = ProtocolFields.GetFieldName(FieldId);

            return string.Format(
                "#{0}:{1}={2}",
                FieldId,
                result,
                ToDisplayString());
        }

        internal virtual string ToDisplayString()
        {
            // Subclasses override this for bytes and timestamps; callers check Value for null
            // before calling it.
            return Value.ToString();
        }
    }

    internal class FloatField : FieldBase
    {
        public FloatField(short fieldId) : base(fieldId)
        {
            Value = 0f;
        }

        public FloatField(short fieldId, BinaryBuffer buffer) : base(fieldId, buffer)
        {
        }

        public FloatField(short fieldId, int value) : base(fieldId)
        {
            this.Value = (float)value;
        }

        public float FloatValue
        {
            get { return (float)Value; }
            set { this.Value = value; }
        }

        public override void ReadValue(BinaryBuffer buffer)
        {
            Value = buffer.ReadFloat();
        }

        public override void WriteValue(BinaryBuffer buffer)
        {
            buffer.Write((short)FieldId);

            buffer.Write(FloatValue);
        }
    }

    internal class GroupField : FieldBase
    {
        public GroupField(short fieldId) : base(fieldId)
        {
            this.Value = new FieldSet();
        }

        public GroupField(short fieldId, BinaryBuffer buffer) : base(fieldId, buffer)
        {
        }

        public GroupField(short fieldId, string value) : base(fieldId)
        {
            this.Value = value;
        }

        /// <summary>
        /// The value is a nested FieldSet whose GroupId is the key FieldSet uses in its Groups
        /// dictionary.
        /// </summary>
        internal FieldSet Group
        {
            get { return (FieldSet)Value; }
            set { this.Value = value; }
        }

        public override void ReadValue(BinaryBuffer buffer)
        {
            // Layout is an int group id, a short body length, then the body; reading the body from
            // a slice makes the nested Read stop at the body's end instead of the outer buffer's
            // end.
            FieldSet tmpvalue = new FieldSet(buffer.ReadInt());

            short dataLength = buffer.ReadShort();

            BinaryBuffer collByteBuffer = buffer.ReadSlice(dataLength);

            tmpvalue.Read(collByteBuffer);

            Value = tmpvalue;
        }

        [Obsolete]
        public override void WriteValue(BinaryBuffer buffer)
        {
            // int.MaxValue lifts the field id limit, so every nested field is written.
            WriteValueUpTo(buffer, int.MaxValue);
        }

        public virtual void WriteValueUpTo(BinaryBuffer buffer, int maxFieldNumber)
        {
            FieldSet item = Group;

            buffer.Write((short)FieldId);

            buffer.Write(item.GroupId);

            // The body goes into a separate buffer first because its length has to precede it; the
            // short prefix matches the ReadShort in ReadValue.
            BinaryBuffer innerBuffer = new BinaryBuffer();

            item.Write(innerBuffer, maxFieldNumber);

            buffer.Write((short)innerBuffer.Length);

            buffer.Write(innerBuffer);
        }
    }

    internal class IntArrayField : FieldBase
    {
        public IntArrayField(short fieldId) : base(fieldId)
        {
            this.Value = new int[0];
        }

        public IntArrayField(short fieldId, BinaryBuffer buffer) : base(fieldId, buffer)
        {
        }

        public IntArrayField(short fieldId, byte[] value) : base(fieldId)
        {
            // Widens each byte to an int, e.g. {1, 255} gives {1, 255}; null stays null.
            this.Value = value == null ? null : Array.ConvertAll(value, b => (int)b);
        }

        public int[] Ints
        {
            get { return (int[])Value; }
            set { this.Value = value; }
        }

        public override void ReadValue(BinaryBuffer buffer)
        {
            int length = buffer.ReadInt();

            // A negative count and a count longer than the data both fail with
            // InvalidDataException, because EndOfBuffer is checked before each element is read.
            if (length < 0)
            {
                throw new InvalidDataException("Invalid array length: " + length);
            }

            List<int> values = new List<int>();

            for (int i = 0; i < length; i++)
            {
                if (buffer.EndOfBuffer)
                {
                    throw new InvalidDataException("Array length exceeds buffer: " + length);
                }

                values.Add(buffer.ReadInt());
            }

            Value = values.ToArray();
        }

        public override void WriteValue(BinaryBuffer buffer)
        {
            // Anything other than an int array, null included, writes nothing, not even the id.
            if (!(Value is int[]))
            {
                return;
            }

            int[] arr = (int[])Value;

            buffer.Write((short)FieldId);

            buffer.Write(arr.Length);

            for (int i = 0; i < arr.Length; i++)
            {
                buffer.Write(arr[i]);
            }
        }

        /// <summary>
        /// "[]" when unset; otherwise "#id:name=[1,2,3]" with the elements joined by commas.
        /// </summary>
        public override string ToString()
        {
            if (Ints == null)
            {
                return "[]";
            }

            string str = "";

            if (Ints != null)
            {
                str = string.Join(",", Ints);
            }
            else
            {
                str = "<not set>";
            }

            string result = ProtocolFields.GetFieldName(FieldId);

            return string.Format(
                "#{0}:{1}=[{2}]",
                FieldId,
                result,
                str);
        }
    }

    internal class IntField : FieldBase
    {
        public IntField(short fieldId) : base(fieldId)
        {
            // The 0 default lets IntValue and FieldSet.GetInt unbox without a null value.
            Value = 0;
        }

        public IntField(short fieldId, BinaryBuffer buffer) : base(fieldId, buffer)
        {
        }

        public IntField(short fieldId, int value) : base(fieldId)
        {
            this.Value = value;
        }

        public int IntValue
        {
            get { return (int)Value; }
            set { this.Value = value; }
        }

        public override void ReadValue(BinaryBuffer buffer)
        {
            Value = buffer.ReadInt();
        }

        public override void WriteValue(BinaryBuffer buffer)
        {
            buffer.Write((short)FieldId);

            buffer.Write(IntValue);
        }
    }
}
