/*
 * Delegate type that opens and returns a Stream for a given name.
 */
using System.IO;

namespace App.Runtime
{
    public delegate Stream StreamLoader(string name);
}
