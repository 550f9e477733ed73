/*
 * Int enum of 27 members, Style0 to Style26, each value equal to its suffix, so Style26 is 26 and
 * default(VisualStyleB) is Style0.
 */
using Trading.Parser;

namespace Visuals
{
    public enum VisualStyleB:int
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
        Style15=15,
        Style16=16,
        Style17=17,
        Style18=18,
        Style19=19,
        Style20=20,
        Style21=21,
        Style22=22,
        Style23=23,
        Style24=24,
        Style25=25,
        Style26=26
    }
}
