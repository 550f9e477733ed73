/*
 * Pairs an optimization target with a use flag and an integer weight; Default is Profit, in use,
 * with weight 1.
 */
using System.Runtime.InteropServices;
using com.TalnoNor.Trading.controls.builder.cache;

namespace DebugVisualization
{
    [StructLayout(LayoutKind.Sequential)]
    public struct TargetWeight
    {
        public Target Target;
        public bool Use;
        public int Weight;
        public TargetWeight(Target name, bool use, int weight)
        {
            this.Target = name;
            this.Use = use;
            this.Weight = weight;
        }

        public static TargetWeight Default => new TargetWeight(Target.Profit, use: true, 1);
    }
}
