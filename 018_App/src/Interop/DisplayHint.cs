/*
 * Single-member enum; its Default value carries a Description attribute.
 */
using System.ComponentModel;

namespace Interop
{
    internal enum DisplayHint
    {
        [Description("bp")]
        Default,
    }
}
