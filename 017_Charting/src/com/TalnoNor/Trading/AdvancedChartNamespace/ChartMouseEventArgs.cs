using System.Windows.Forms;

namespace com.TalnoNor.Trading.AdvancedChartNamespace
{
    /// <summary>
    /// Represents an extended mouse, which contains more info 
    /// </summary>
    [global::System.Reflection.Obfuscation(Exclude =true, ApplyToMembers =true)]
    public class ChartMouseEventArgs : MouseEventArgs
    {
        /// <summary>
        /// Indicated whether event was handled by a tool. 
        /// </summary>
        public bool Handled { get; set; }

        /// <summary>
        /// Constuctor with base parameters
        /// </summary>
        /// <param name="buttons"></param>
        /// <param name="clicks"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="delta"></param>
        public ChartMouseEventArgs(MouseButtons buttons, int clicks, int x, int y, int delta)
            : base(buttons, clicks, x, y, delta)
        {
        }
    }
}
