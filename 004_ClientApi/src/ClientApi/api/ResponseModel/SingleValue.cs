using System.Reflection;

namespace ClientApi.api.ResponseModel
{
    /// <summary>
    /// A single value asked for.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class SingleValue<TValue>
    {
        public SingleValue(TValue value)
        {
            Value = value;
        }

        public TValue Value { get; }
    }
}
