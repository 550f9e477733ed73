using System.Runtime.CompilerServices;
using InfoBarSettings = global::Trading.Orders.InfoBarSettingsCollection;

namespace BlotterRenderers
{
    /// <summary>
    /// The info bar strip's hashed names. hAEB / hQEB are the two sides of one flag of a settings object: it is
    /// still to be applied (true for every new settings object that has groups, a copy from the settings screen too; an
    /// empty one, as the strip's constructor assigns before it adds the groups, has nothing to apply), and applying
    /// it clears it, so handing the strip the settings it already shows (the screen cancelled) rebuilds nothing.
    /// The flag is kept beside the settings object (the collection stores none); a null object throws on the check.
    /// </summary>
    internal static class InfoBarStripNames
    {
        private sealed class Applied
        {
        }

        private static readonly ConditionalWeakTable<InfoBarSettings, Applied> applied = new ConditionalWeakTable<InfoBarSettings, Applied>();

        extension(InfoBarSettings settings)
        {
            public bool hAEB()
            {
                Applied marker;
                return settings.Items.Count > 0 && !applied.TryGetValue(settings, out marker);
            }

            public void hQEB(bool pending)
            {
                if (pending)
                {
                    applied.Remove(settings);
                }
                else
                {
                    applied.GetOrCreateValue(settings);
                }
            }
        }
    }
}
