/*
 * Models a tooltip response with two ToolTipInfo entries, a regular tooltip and an info tooltip,
 * each holding text plus the target control's guid and name.
 */
using System.Reflection;

namespace ClientApi.api.ResponseModel
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class ApiToolTipsInfoResponse
    {
        public ToolTipInfo Tooltip { get; set; }
        public ToolTipInfo InfoTooltip { get; set; }
    }

    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class ToolTipInfo
    {
        public string Text { get; set; }
        public string ControlGuid { get; set; }
        public string ControlName { get; set; }
    }
}
