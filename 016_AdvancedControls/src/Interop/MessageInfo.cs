/*
 * Window-message record: target handle, message id, two parameters, time and a point.
 */
using System;

namespace Interop
{
    public struct MessageInfo
    {
        public IntPtr Handle;
        public int Message;
        public IntPtr WParam;
        public IntPtr LParam;
        public int Time;
        public int PointX;
        public int PointY;
    }
}
