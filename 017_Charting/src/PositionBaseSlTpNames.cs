/// <summary>
/// The SL/TP settings of an order or position (OrderTypes.PositionBase.SlTpHolder) as the chart's
/// trading tools and the order panels read them. Declared outside any namespace so the order
/// panels that do not import the chart's namespace reach it too (it stood in Charting.OrderNames).
/// </summary>
public static class PositionBaseSlTpNames
{
    extension(OrderTypes.PositionBase p)
    {
        public Charting.OrderSlTp SlTpHolder => new Charting.OrderSlTp(p);
    }
}
