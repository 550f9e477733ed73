/*
 * Wraps a field set of code 0x23 and exposes some of its schema fields under its own names:
 * StatusByte reads Type, FlagByte reads CommissionType, Cost reads Amount and SourceIndex reads
 * AssetId. ResolveSourceName turns SourceIndex into a name through the gateway and returns null
 * when no gateway is given.
 */
namespace FieldSetMessages
{
    using App.Messaging;
    using FieldModel;
    using System;

    internal class ExecutionMessage : FieldSet
    {
        public ExecutionMessage(BinaryBuffer buffer) : base(0x23, buffer)
        {
        }

        public ExecutionMessage() : base(0x23)
        {
        }

        public byte StatusByte
        {
            get
            {
                return this.GetByte(this.Schema.Type);
            }
        }

        public byte FlagByte
        {
            get
            {
                return this.GetByte(this.Schema.CommissionType);
            }
        }

        public double Cost
        {
            get
            {
                return this.GetDouble(this.Schema.Amount);
            }
        }

        public int SourceIndex
        {
            get
            {
                return this.GetInt(this.Schema.AssetId);
            }
        }

        public string ResolveSourceName(App.Trading.Gateway.ZaltalixGateway proc)
        {
            if (proc != null)
            {
                return proc.GetSourceName(this.SourceIndex);
            }
            return null;
        }
    }
}
