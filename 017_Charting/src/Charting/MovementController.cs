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

        /// <summary>
        /// The drawing's body is being dragged.
        /// </summary>
        public bool BodyDragged => IsMovingWhole;
        public bool fsq { get { return IsMoving; } set { IsMoving = value; } }
        public int fss { get { return StartY; } set { StartY = value; } }
        /// <summary>The handle being moved (-1: none), the point it started from, and whether the move is over.</summary>
        public int PointIndex { get { return MovingPointIndex; } set { MovingPointIndex = value; } }
        public double[] CurrentPoint;
        public double[] StartPoint { get { return CurrentPoint; } set { CurrentPoint = value; } }
        public bool IsCompleted { get { return !IsMoving; } set { IsMoving = !value; } }
        /// <summary>Where the mouse last went down or moved over the drawing (the position drawing's click point).</summary>
        public Point ClickPoint => LastMouseLocation;
        /// <summary>A layout of the drawing's points waits for the next paint.</summary>
        public bool IsLayoutPending;

        #region Fields the code above uses

        protected internal int fsp;

        #endregion
    }
}
