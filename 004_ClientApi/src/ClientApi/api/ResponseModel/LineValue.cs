using System.Reflection;

namespace ClientApi.api.ResponseModel
{
    /// <summary>
    /// The value of one line of an indicator.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class LineValue<TLine, TValue>
    {
        public LineValue(TLine line, TValue value)
        {
            Line = line;
            Value = value;
        }

        public TLine Line { get; }
        public TValue Value { get; }
    }
}
