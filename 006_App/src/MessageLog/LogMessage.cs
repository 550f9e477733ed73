using System.Collections.Generic;
using FieldModel;

namespace MessageLog
{
    /// <summary>
    /// A protocol message as the full log keeps it: its field set and code, and what the extra
    /// button of its row offers (label, kind of content, and the content made of the selected
    /// messages of the same kind).
    /// </summary>
    internal abstract class LogMessage
    {
        protected int messageCode;

        public FieldSet Fields { get; protected set; }

        public abstract bool DisplayAdditionalButton { get; }

        public abstract string AdditionalButtionText { get; }

        public abstract ContentKind ContentType { get; }

        public abstract object GetContent(List<LogMessage> inputList);
    }
}
