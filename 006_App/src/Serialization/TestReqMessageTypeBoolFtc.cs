/*
 * Seven codecs, each pairing a one-byte wire type code with a CLR type and reading or writing one
 * value of that type through BinaryBuffer. ObjectField indexes them by code for reading and by
 * exact type for writing, so codes must stay distinct and below the codec count, and each CLR type
 * may appear only once. Each class exposes its code and type publicly as TypeCode and ClrType and
 * maps them to IFieldCodec's WireCode and ValueType through explicit interface members.
 */
using System;
using App.Messaging;

namespace Serialization
{
    #region Class BoolCodec
    internal class BoolCodec : IFieldCodec
    {
        public byte TypeCode
        {
            get { return (byte)0; }
        }

        public Type ClrType
        {
            get { return typeof(bool); }
        }

        /// <summary>
        /// Explicit members are reachable only through an IFieldCodec reference, which is how
        /// ObjectField uses them.
        /// </summary>
        byte IFieldCodec.WireCode
        {
            get { return TypeCode; }
        }

        Type IFieldCodec.ValueType
        {
            get { return ClrType; }
        }

        public object Read(BinaryBuffer buffer)
        {
            return buffer.ReadBool();
        }

        public void Write(BinaryBuffer buffer, object value)
        {
            // Unboxing requires a boxed bool: any other boxed type throws InvalidCastException,
            // and null throws NullReferenceException.
            buffer.Write((bool)value);
        }
    }
    #endregion

    #region Class IntCodec
    internal class IntCodec : IFieldCodec
    {
        public byte TypeCode
        {
            get { return (byte)1; }
        }

        public Type ClrType
        {
            get { return typeof(int); }
        }

        byte IFieldCodec.WireCode
        {
            get { return TypeCode; }
        }

        Type IFieldCodec.ValueType
        {
            get { return ClrType; }
        }

        public object Read(BinaryBuffer buffer)
        {
            return buffer.ReadInt();
        }

        public void Write(BinaryBuffer buffer, object value)
        {
            // Only a boxed int works here; a boxed short or long is not converted and throws
            // InvalidCastException.
            buffer.Write((int)value);
        }
    }
    #endregion

    #region Class DoubleCodec
    internal class DoubleCodec : IFieldCodec
    {
        public byte TypeCode
        {
            get { return (byte)2; }
        }

        public Type ClrType
        {
            get { return typeof(double); }
        }

        byte IFieldCodec.WireCode
        {
            get { return TypeCode; }
        }

        Type IFieldCodec.ValueType
        {
            get { return ClrType; }
        }

        public object Read(BinaryBuffer buffer)
        {
            return buffer.ReadDouble();
        }

        public void Write(BinaryBuffer buffer, object value)
        {
            buffer.Write((double)value);
        }
    }
    #endregion

    #region Class StringCodec
    internal class StringCodec : IFieldCodec
    {
        public byte TypeCode
        {
            get { return (byte)3; }
        }

        public Type ClrType
        {
            get { return typeof(string); }
        }

        byte IFieldCodec.WireCode
        {
            get { return TypeCode; }
        }

        Type IFieldCodec.ValueType
        {
            get { return ClrType; }
        }

        public object Read(BinaryBuffer buffer)
        {
            return buffer.ReadString();
        }

        public void Write(BinaryBuffer buffer, object value)
        {
            // A reference cast, so null passes through and BinaryBuffer.Write decides how it is
            // handled.
            buffer.Write((string)value);
        }
    }
    #endregion

    #region Class DateTimeCodec
    internal class DateTimeCodec : IFieldCodec
    {
        public byte TypeCode
        {
            get { return (byte)4; }
        }

        public Type ClrType
        {
            get { return typeof(DateTime); }
        }

        byte IFieldCodec.WireCode
        {
            get { return TypeCode; }
        }

        Type IFieldCodec.ValueType
        {
            get { return ClrType; }
        }

        public object Read(BinaryBuffer buffer)
        {
            // The DateTime wire format is whatever BinaryBuffer.ReadDateTime and the matching
            // Write use.
            return buffer.ReadDateTime();
        }

        public void Write(BinaryBuffer buffer, object value)
        {
            buffer.Write((DateTime)value);
        }
    }
    #endregion

    #region Class LongCodec
    internal class LongCodec : IFieldCodec
    {
        public byte TypeCode
        {
            get { return (byte)5; }
        }

        public Type ClrType
        {
            get { return typeof(long); }
        }

        byte IFieldCodec.WireCode
        {
            get { return TypeCode; }
        }

        Type IFieldCodec.ValueType
        {
            get { return ClrType; }
        }

        public object Read(BinaryBuffer buffer)
        {
            // Code 5 values are read as 8-byte longs, the same encoding LongField uses for its
            // payload.
            return buffer.ReadLong();
        }

        public void Write(BinaryBuffer buffer, object value)
        {
            buffer.Write((long)value);
        }
    }
    #endregion

    #region Class FloatCodec
    internal class FloatCodec : IFieldCodec
    {
        public byte TypeCode
        {
            get { return (byte)6; }
        }

        public Type ClrType
        {
            get { return typeof(float); }
        }

        byte IFieldCodec.WireCode
        {
            get { return TypeCode; }
        }

        Type IFieldCodec.ValueType
        {
            get { return ClrType; }
        }

        public object Read(BinaryBuffer buffer)
        {
            return buffer.ReadFloat();
        }

        public void Write(BinaryBuffer buffer, object value)
        {
            // A float keeps code 6 and is never routed to DoubleCodec, because ObjectField matches
            // on the exact runtime type.
            buffer.Write((float)value);
        }
    }
    #endregion
}
