namespace Scalper2
{
    /// <summary>
    /// One row of the ladder: its price, the size quoted there, its kind and its marks. The ladder fills the hashed
    /// fields (amgt, amgu, amgv, amgw); the renderers read the same as Price, Size, Kind and Flags.
    /// </summary>
    internal class Level2Item
    {
        public double amgt;
        public double amgu;
        public LevelKind amgv;
        public LevelFlags amgw;

        public double Price => amgt;
        public double Size => amgu;
    }
}
