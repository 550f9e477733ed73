using System;

namespace EnumHelper
{
    /// <summary>
    /// The enum helpers the callers name (the descriptor attribute of an enum value, GetDescriptor).
    /// </summary>
    public static class EnumText
    {
    }
}
