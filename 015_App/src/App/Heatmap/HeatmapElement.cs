/*
 * Base for heatmap parts that draw themselves against the current mouse position and can reapply
 * their settings.
 */
using System.Drawing;
using System.Windows.Forms;
using BrokerModels;
using com.TalnoNor.Trading.util;
using Theming;
using LorbeVik;
using System.Drawing.Drawing2D;

namespace App.Heatmap
{
	internal abstract class HeatmapElement
	{
		public abstract void Draw(Graphics gr, Point mousePoint);
        public abstract void ApplySettings();
	}
}
