namespace Accounts
{
  using com.TalnoNor.Trading.cache;

  /// <summary>The closed position a row of the closed-positions table shows (null once the row is disposed).</summary>
  public partial class ClosedPositionModel
  {
    private ClosedPosition closedPosition;
  }
}
