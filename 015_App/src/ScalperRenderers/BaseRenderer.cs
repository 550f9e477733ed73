/*
 * Abstract renderer bases: one stores the ladder model it is given, and the other also stores the
 * general settings and passes the model up.
 */
using System.Windows.Forms;

namespace ScalperRenderers
{
	abstract partial class ScalperRendererBase : RendererBase
	{
		public ScalperRendererBase (Scalper2.ScalperLadder model)
		{
			this.Model = model;
		}

	}

	abstract partial class SettingsRendererBase : ScalperRendererBase
	{
		public SettingsRendererBase (Scalper2.ScalperGeneralSettings settings, Scalper2.ScalperLadder model) : base (model)
		{
			this.Settings = settings;
		}
	}
}
