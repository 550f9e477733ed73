/*
 * Edits order parameters of type OrderTypes.SeriesStyle, together with an XML settings template,
 * an account, a duration and an expiry time.
 */
using System.Xml;
using com.TalnoNor.Trading.cache;

namespace Charting
{
	public interface IOrderParamsEditor
	{
		void ApplyParams(OrderTypes.SeriesStyle param);

		OrderTypes.SeriesStyle OrderParams
		{
			get;
		}

		XmlElement XmlSettingsTemplate
		{
			set;
			get;
		}

		void UpdateSettings();

		void SetAccount(Account acc);

		int Duration
		{
			set;
			get;
		}

		System.DateTime ExpireTime
		{
			set;
			get;
		}
	}
}
