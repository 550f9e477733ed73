namespace Visuals
{
    /// <summary>
    /// The values run without gaps from 0 to 14.
    /// </summary>
    public enum VisualStyleA:int
    {
        Style0=0,
        Style1=1,
        Style2=2,
        Style3=3,
        Style4=4,
        Style5=5,
        Style6=6,
        Style7=7,
        Style8=8,
        Style9=9,
        Style10=10,
        Style11=11,
        Style12=12,
        Style13=13,
        Style14=14,
        // Assignment operators: None = Style0, Assign (=) = Style1, then the compound ones.
        Assign=Style1
    }
}
