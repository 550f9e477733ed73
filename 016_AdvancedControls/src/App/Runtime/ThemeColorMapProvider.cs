/*
 * Parameterless delegate type returning a map from string keys to integers.
 */
using System.Collections.Generic;

namespace App.Runtime
{
    public delegate Dictionary<string, int> ThemeColorMapProvider();
}
