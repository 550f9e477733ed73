/*
 * A chart tool anchored by one point and typed as a trading tool; it allocates one point and
 * requires at least one.
 */
using System.Windows.Forms;

using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.cache.Tools;

using App.Charts.Drawings;

namespace ChartTools{
	public class SinglePointTool: ChartDrawingTool{
		public SinglePointTool(){
			type=DataCacheToolToolType.TradingTool;
			AllocatePoints(1);
		}

		public override int MinPointsCount{
			get{return 1;}
		}
	}
}
