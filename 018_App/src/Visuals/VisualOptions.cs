using System;

namespace Visuals
{
    /// <summary>
    /// The flags combine; None is 0 and means no option is set.
    /// </summary>
    [Flags]
    public enum VisualOptions:int
    {
        None=0,
        Option1=1,
        Option2=2,
        Option4=4,
        Option8=8,
        Option16=16,
        // Parameter modifiers: In = Option1, Out = Option2, Ref = Option4, Params = Option8,
        // Optional = Option16.
        Out=Option2,
        Ref=Option4
    }
}
