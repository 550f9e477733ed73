/*
 * Terminal message with Code acc_operation. It carries a required int plus a nullable int and a
 * nullable float as plain properties.
 */
using System;

namespace Connections
{
    public class ValueRecord : TerminalMessage
    {
        public override MessageType2 Code { get { return MessageType2.acc_operation; } }

        private int number;

        public int Number
        {
            get { return number; }
            set { number = value; }
        }

        /// <summary>
        /// Null here means no value is set, which is distinct from zero.
        /// </summary>
        private Nullable<int> optionalNumber;
        public Nullable<int> OptionalNumber
        {
            get { return optionalNumber; }
            set { optionalNumber = value; }
        }

        private Nullable<float> optionalRatio;

        public Nullable<float> OptionalRatio
        {
            get { return optionalRatio; }
            set { optionalRatio = value; }
        }
    }
}
