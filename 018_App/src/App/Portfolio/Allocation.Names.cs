namespace App.Portfolio
{
    public sealed partial class Allocation
    {
        /// <summary>The target weight (= Weight).</summary>
        public double GetWeight()
        {
            return Weight;
        }
    }
}
