using System.Reflection;

namespace ClientApi.api.ResponseModel
{
    /// <summary>
    /// A state asked for, as a value of its own.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class StatusValue<TStatus>
    {
        public StatusValue(TStatus status)
        {
            Status = status;
        }

        public TStatus Status { get; }
    }
}
