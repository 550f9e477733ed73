using System.Collections.Generic;

namespace Navigation
{
    /// <summary>
    /// The script editors' back/forward history of caret places. A new place after the current one drops the
    /// places ahead; moves within one line of one file replace the last place rather than add one.
    /// </summary>
    public static class NavigationHistory
    {
        private static readonly List<INavigationPoint> points = new List<INavigationPoint>();
        private static int current = -1;
        private static bool navigating;

        public static void AddLocation(INavigationPoint point)
        {
            if (point == null || navigating)
                return;
            if (current >= 0 && current < points.Count - 1)
                points.RemoveRange(current + 1, points.Count - current - 1);
            if (current >= 0 && points[current].FileName == point.FileName && points[current].Line == point.Line)
            {
                points[current] = point;
                return;
            }
            points.Add(point);
            current = points.Count - 1;
        }

        public static bool CanGoBack()
        {
            return current > 0;
        }

        public static bool CanGoForward()
        {
            return current >= 0 && current < points.Count - 1;
        }

        /// <summary>Moves by delta places (-1 back, 1 forward) and puts the caret there.</summary>
        public static void Navigate(int delta)
        {
            int target = current + delta;
            if (target < 0 || target >= points.Count)
                return;
            current = target;
            navigating = true;
            try { points[current].JumpTo(); }
            finally { navigating = false; }
        }
    }
}
