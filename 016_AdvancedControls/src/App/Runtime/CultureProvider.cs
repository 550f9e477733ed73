/*
 * Parameterless delegate type that supplies a CultureInfo to its caller.
 */
using System.Globalization;

namespace App.Runtime
{
    public delegate CultureInfo CultureProvider();
}
