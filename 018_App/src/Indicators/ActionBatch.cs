namespace Indicators
{
    /// <summary>
    /// Trade actions a strategy sends together (CustomColumnFactory.actionBatches).
    /// </summary>
    internal class ActionBatch
    {
    }
}
