/*
 * Small, medium and large icon images, each paired with a read-write name property.
 */
using System.Drawing;

namespace Charting
{
	public interface IIconSet
	{
		Image SmallIcon
		{
			set;
			get;
		}

		Image MediumIcon
		{
			set;
			get;
		}

		Image LargeIcon
		{
			set;
			get;
		}

		string SmallIconName
		{
			set;
			get;
		}

		string MediumIconName
		{
			set;
			get;
		}

		string LargeIconName
		{
			set;
			get;
		}
	}
}
