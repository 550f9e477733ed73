/*
 * Holds two labelled rectangles as plain fields, with no logic of its own.
 */
namespace App.Trading.Ui {
    using System.Drawing;

    internal class LayoutSnapshot
    {
        internal Rectangle FirstBounds;
        internal string FirstLabel;
        internal Rectangle SecondBounds;
        internal string SecondLabel;
        public LayoutSnapshot()
        {
        }
    }
}
