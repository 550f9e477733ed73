/*
 * Declares the internal interface IColored, with a read-only Color property.
 */
using System.Drawing;
using Charting;

    namespace Charting
    {
        internal interface IColored
        {
            Color Color { get; }
        }
    }
