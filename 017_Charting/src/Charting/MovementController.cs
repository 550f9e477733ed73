using System.Drawing;

namespace Charting
{
    /// <summary>
    /// How a drawing is being moved with the mouse: one handle (MovingPointIndex) or the whole
    /// drawing (IsMovingWhole), from where (StartX, StartY) and with which points at the start.
    /// </summary>
    public class MovementController
    {
        public bool ShowAllPoints;
        public int MovingPointIndex = -1;
        public bool IsMoving;
        public bool IsMovingWhole;
        public Point LastMouseLocation;
        public int StartX;
        public int StartY;
        public double[][] InitialPoints;
        public double[] CurrentPoint;
        public bool IsCompleted { get { return !IsMoving; } set { IsMoving = !value; } }
        /// <summary>A layout of the drawing's points waits for the next paint.</summary>
        public bool IsLayoutPending;

        #region Fields the code above uses

        protected internal int fsp;

        #endregion
    }
}
