
/*
 * Adds nothing to the base overlay's empty behaviour beyond keeping the grid settings it is given.
 */
namespace Charting
{
    public class SettingsIndicator : ChartIndicatorBase
    {
        #region Constructor
        public SettingsIndicator(GridSettings settings)
        {
            m_Settings = settings;
        }
        #endregion

        private GridSettings m_Settings;
    }
}
