/*
 * Decides which order type and side a chart click produces, from the mouse button, the clicked
 * zone and, for a second click, the first click's result. The order types permitted for the
 * instrument and account are collected first, and each returned ClickOrderResult carries whether
 * its choice is allowed. A first click returns a result only when its type is permitted and null
 * otherwise; a second click returns a result for every known first-click pair, often marked not
 * allowed. Unknown first-click pairs and unmatched buttons or zones give null.
 */
using __n3008c09e64ffbb286ccb09ac;
using __nace610bb5dc23c8bbc321a66;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace App.Charting
{
	public class ClickOrderResult
	{
		//в этом свитч-кейсе выбираем из условий допустимое действие.
		public static ClickOrderResult ResolveClick(Instrument instrument, com.TalnoNor.Trading.cache.Account account, ExportSource position, MouseButtons buttons, ClickOrderResult firstClickResult = null)
		{
			// Collects the order type code of every entry whose check accepts this instrument and
			// account; the codes below are tested against this list.
			List<int> possibleOrderTypes =
				MarketContext.__ncd865580ab3b00c93068d711()
					.__n01dfe710683c3796b364e396.__n42a92882b181d4851530c0ce
					.__nf718843ca5f8b0c6b381250e()
					.Where(kvp => kvp.Value.__nc6528990b70d423f803bbfc9(
						new __n3008c09e64ffbb286ccb09ac.__nb2af21f11ac89fdd91d2ffd8 { __n3b101231da91e4c8eb1145b9 = instrument, __nd28f5b20a4c048ef685b4325 = account }))
					.Select(p => p.Value.__n13220318b42ec0fe82c278b3())
					.ToList();

			//если первого клика не было - сразу вернуть результат
			if (firstClickResult == null)
			{
				if (buttons == MouseButtons.Left)
				{
					switch (position)
					{
						case ExportSource.Near:
							// Left-click near prefers 10073; 10033 is offered only when 10073 is
							// missing and the Utils flag is set. Right-click far mirrors this with
							// side 10001.
							if (possibleOrderTypes.Contains(10073))
								return new ClickOrderResult(true, 10073, 10000);
							if (possibleOrderTypes.Contains(10033) && com.TalnoNor.Trading.util.Utils.__nd2ddbe100e51d5a646e15268)
								return new ClickOrderResult(true, 10033, 10000);
							return null;
						case ExportSource.Center:
							if (!possibleOrderTypes.Contains(10030))
								return null;
							return new ClickOrderResult(true, 10030, 10000);
						case ExportSource.Far:
							if (!possibleOrderTypes.Contains(10030))
								return null;
							return new ClickOrderResult(true, 10030, 10000);
					}
					return null;
				}
				if (buttons == MouseButtons.Right)
				{
					switch (position)
					{
						case ExportSource.Near:
							if (!possibleOrderTypes.Contains(10030))
								return null;
							return new ClickOrderResult(true, 10030, 10001);
						case ExportSource.Center:
							if (!possibleOrderTypes.Contains(10030))
								return null;
							return new ClickOrderResult(true, 10030, 10001);
						case ExportSource.Far:
							if (possibleOrderTypes.Contains(10073))
								return new ClickOrderResult(true, 10073, 10001);
							if (possibleOrderTypes.Contains(10033) && com.TalnoNor.Trading.util.Utils.__nd2ddbe100e51d5a646e15268)
								return new ClickOrderResult(true, 10033, 10001);
							return null;
					}
				}
				// Buttons other than Left and Right give no result on a first click.
				return null;
			}
			// In second-click branches any button except Left takes the second return. The tables
			// for (10073, 10000) and (10030, 10001) are identical, as are those for (10073, 10001)
			// and (10030, 10000).
			if (firstClickResult.OrderType == 10073 && firstClickResult.BuySell == 10000)
			{
				switch (position)
				{
					case ExportSource.Near:
						if (buttons == MouseButtons.Left)
							return new ClickOrderResult(false, 10030, 10000);
						return new ClickOrderResult(false, 10073, 10001);
					case ExportSource.Center:
						if (buttons == MouseButtons.Left)
							return new ClickOrderResult(possibleOrderTypes.Contains(10030), 10030, 10000);
						return new ClickOrderResult(false, 10073, 10001);
					case ExportSource.Far:
						if (buttons == MouseButtons.Left)
							return new ClickOrderResult(possibleOrderTypes.Contains(10030), 10030, 10000);
						return new ClickOrderResult(possibleOrderTypes.Contains(10073), 10073, 10001);
				}
				return null;
			}
			if (firstClickResult.OrderType == 10073 && firstClickResult.BuySell == 10001)
			{
				switch (position)
				{
					case ExportSource.Near:
						if (buttons == MouseButtons.Left)
							return new ClickOrderResult(possibleOrderTypes.Contains(10073), 10073, 10000);
						return new ClickOrderResult(possibleOrderTypes.Contains(10030), 10030, 10001);
					case ExportSource.Center:
						if (buttons == MouseButtons.Left)
							return new ClickOrderResult(false, 10073, 10000);
						return new ClickOrderResult(possibleOrderTypes.Contains(10030), 10030, 10001);
					case ExportSource.Far:
						if (buttons == MouseButtons.Left)
							return new ClickOrderResult(false, 10073, 10000);
						return new ClickOrderResult(false, 10030, 10001);
				}
				return null;
			}
			if (firstClickResult.OrderType == 10030 && firstClickResult.BuySell == 10000)
			{
				switch (position)
				{
					case ExportSource.Near:
						if (buttons == MouseButtons.Left)
							return new ClickOrderResult(possibleOrderTypes.Contains(10073), 10073, 10000);
						return new ClickOrderResult(possibleOrderTypes.Contains(10030), 10030, 10001);
					case ExportSource.Center:
						if (buttons == MouseButtons.Left)
							return new ClickOrderResult(false, 10073, 10000);
						return new ClickOrderResult(possibleOrderTypes.Contains(10030), 10030, 10001);
					case ExportSource.Far:
						if (buttons == MouseButtons.Left)
							return new ClickOrderResult(false, 10073, 10000);
						return new ClickOrderResult(false, 10030, 10001);
				}
				return null;
			}
			if (firstClickResult.OrderType == 10030 && firstClickResult.BuySell == 10001)
			{
				switch (position)
				{
					case ExportSource.Near:
						if (buttons == MouseButtons.Left)
							return new ClickOrderResult(false, 10030, 10000);
						return new ClickOrderResult(false, 10073, 10001);
					case ExportSource.Center:
						if (buttons == MouseButtons.Left)
							return new ClickOrderResult(possibleOrderTypes.Contains(10030), 10030, 10000);
						return new ClickOrderResult(false, 10073, 10001);
					case ExportSource.Far:
						if (buttons == MouseButtons.Left)
							return new ClickOrderResult(possibleOrderTypes.Contains(10030), 10030, 10000);
						return new ClickOrderResult(possibleOrderTypes.Contains(10073), 10073, 10001);
				}
			}
			// Also reached when the first result's pair matches none of the four branches.
			return null;
		}

		/// <summary>
		/// Results built with false still name the type and side, so callers must check this flag.
		/// </summary>
		public bool IsAllowed;
		public int OrderType;
		public int BuySell;

		public ClickOrderResult(bool Allowed, int OrderType, int BuySell)
		{
			this.IsAllowed = Allowed;
			this.OrderType = OrderType;
			this.BuySell = BuySell;
		}
	}
}
