/*
 * Holds a Windows Forms control together with an IInstrument descriptor through two plain get/set
 * properties; neither setter checks its value, so either may be null.
 */
using System.Windows.Forms;

using Microsoft.Extensions.Logging;

namespace AccountPerformance
{
	public class ControlHolder
	{
		private System.Windows.Forms.Control hostedControl;
		public System.Windows.Forms.Control HostedControl
		{
			get
			{
				return this.hostedControl;
			}
			set
			{
				this.hostedControl = value;
			}
		}

		private IInstrument descriptor;
		public IInstrument Descriptor
		{
			get
			{
				return this.descriptor;
			}
			set
			{
				this.descriptor = value;
			}
		}
	}

}
