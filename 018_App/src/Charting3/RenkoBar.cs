/*
 * A Renko brick: a BaseInterval with an IsClosed flag, true by default, that separates finished
 * bricks from the open one. ForcedClosed reads true when the brick is closed or was forced.
 */
using com.TalnoNor.Trading.cache;

namespace Charting3
{
  public class RenkoBar : BaseInterval
  {
    private bool _forcedClosed;
    public bool IsClosed = true;

    public bool ForcedClosed
    {
      set => this._forcedClosed = value;
      get => this.IsClosed || this._forcedClosed;
    }

    public RenkoBar(BaseInterval bi)
      : base(bi)
    {
      this.Session = bi.Session;
      this.Values = bi.Values;
      this.Volume = bi.Volume;
      this.TickCount = bi.TickCount;
    }

    public RenkoBar()
    {
    }

    public RenkoBar(double[] valueRec, int period, int serverOffset)
      : base(valueRec, period, serverOffset)
    {
    }
  }
}
