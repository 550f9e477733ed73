/*
 * Delegate type that returns an Icon for a given name string.
 */
using System.Drawing;

namespace App.Runtime
{
    public delegate Icon IconLoader(string name);
}
