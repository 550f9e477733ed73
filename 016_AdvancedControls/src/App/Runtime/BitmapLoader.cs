/*
 * Delegate type that returns a Bitmap for a given name string.
 */
using System.Drawing;

namespace App.Runtime
{
    public delegate Bitmap BitmapLoader(string name);
}
