/*
 * Declares ILevelPresenter, which gives a Color for each level and exposes its ILevelFormatter.
 */
using System.Drawing;
using Charting;

    namespace Charting
    {
        public interface ILevelPresenter
        {
            Color GetColor(int level);

            ILevelFormatter Formatter { get;  }
        }
    }
