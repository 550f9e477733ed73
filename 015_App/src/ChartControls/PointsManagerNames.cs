namespace ChartControls
{
    /// <summary>
    /// The points manager's names: a point row's table row (the table item's Row, whose columns are refreshed after an
    /// edit) and a point property's value as the price column reads it (a bool false there shows no price).
    /// </summary>
    internal static class PointsManagerNames
    {
        extension(PointTableItem item)
        {
            public QuickTableControls.TableRow DataTable => item.Row;
        }

        extension(ChartStyles.PropertyItem property)
        {
            public object Prop => property.Value;
        }
    }
}
