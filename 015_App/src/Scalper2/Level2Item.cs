namespace Scalper2
{
    /// <summary>
    /// One row of the ladder: its price (amgt), the size quoted there (amgu), its kind (amgv) and its marks (amgw).
    /// </summary>
    internal class Level2Item
    {
        public double amgt;
        public double amgu;
        public LevelKind amgv;
        public LevelFlags amgw;
    }
}
