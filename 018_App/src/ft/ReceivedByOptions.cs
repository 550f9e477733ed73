/*
 * Supplies the received-by choices for a combo box and resolves a received-by value. Each combo
 * item pairs the text bad.ubb gives for an lQAB value with an integer. pQAB reads the value from a
 * bva table or a dAEB object. When that value is absent and the current user has
 * FUNCTION_DEALER_ADMIN, pgAB returns 8 instead.
 */
using ap;
using au;
using hh;
using System.Collections.Generic;

namespace ft
{
	public class ReceivedByOptions
	{
		public static bool aqsm()
		{
			return bah.axmr.ucb.vkw("FUNCTION_DEALER_ADMIN");
		}

		public static List<com.TalnoNor.Trading.util.Utils.ComboItem> pAAB()
		{
			// Entries are listed in display order, which is not numeric order: -1 comes first, 6
			// comes between 3 and 4, and 7 and 8 are not offered.
			return new List<com.TalnoNor.Trading.util.Utils.ComboItem>
			{
				new com.TalnoNor.Trading.util.Utils.ComboItem(aqsn(lQAB.lgAB), -1),
				new com.TalnoNor.Trading.util.Utils.ComboItem(aqsn(lQAB.lwAB), 0),
				new com.TalnoNor.Trading.util.Utils.ComboItem(aqsn(lQAB.mAAB), 1),
				new com.TalnoNor.Trading.util.Utils.ComboItem(aqsn((lQAB)2), 2),
				new com.TalnoNor.Trading.util.Utils.ComboItem(aqsn(lQAB.mQAB), 3),
				new com.TalnoNor.Trading.util.Utils.ComboItem(aqsn(lQAB.nAAB), 6),
				new com.TalnoNor.Trading.util.Utils.ComboItem(aqsn(lQAB.mgAB), 4),
				new com.TalnoNor.Trading.util.Utils.ComboItem(aqsn(lQAB.mwAB), 5),
				new com.TalnoNor.Trading.util.Utils.ComboItem(aqsn(lQAB.nwAB), 9),
				new com.TalnoNor.Trading.util.Utils.ComboItem(aqsn(lQAB.oAAB), 10),
				new com.TalnoNor.Trading.util.Utils.ComboItem(aqsn(lQAB.oQAB), 11),
				new com.TalnoNor.Trading.util.Utils.ComboItem(aqsn((lQAB)12), 12),
				new com.TalnoNor.Trading.util.Utils.ComboItem(aqsn(lQAB.ogAB), 13)
			};
		}

		public static string aqsn(lQAB choice)
		{
			return bad.ubb(choice);
		}

		public static int? pQAB(bva pTable)
		{
			return pgAB(pTable.ayxo);
		}

		/// <summary>
		/// A null mod returns null without checking the admin function.
		/// </summary>
		public static int? pQAB(dAEB mod)
		{
			if (mod == null)
			{
				return null;
			}
			return pgAB(mod.bbms);
		}

		private static int? pgAB(int? inputReceivedBy)
		{
			// An explicit value, including 0, is returned unchanged. Only a missing value can
			// become 8.
			if (!inputReceivedBy.HasValue && aqsm())
			{
				return 8;
			}
			return inputReceivedBy;
		}
	}
}
