/*
 * Attaches a volume profile to a rectangle drawing tool and keeps it in step with the tool's two
 * anchor points. Move start and finish are routed through the tool's events back into this
 * handler. While a move is in progress, the profile is not drawn, and at the end a refresh is
 * flagged if the points changed. TickAsync turns that flag into a refresh at most every other
 * tick, and each draw maps the anchors to a pixel rectangle for the profile. Dispose undoes the
 * subscriptions and child registrations made in Initialize.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ChartTools;
using Charting;
using RectangleTool = global::Charting.RectangleTool;

namespace App.Drawing
{
	internal partial class ChartToolHandler : RectangleTool
	{
		public ChartToolHandler(DrawingTool tool, AdvancedChartControl chart)
			: base(tool)
		{
			profileTool = tool as ChartTools2.CustomVolumeProfile;
			this.chart = chart;
			Initialize();
		}

		/// <summary>
		/// Runs only when there is a chart. If the tool has no profile properties, it adopts the
		/// new profile's. Then the shared properties and the first existing child's properties are
		/// passed to callBack in that order, so the child's values are applied last.
		/// </summary>
		private void Initialize()
		{
			if (chart != null)
			{
				profileTool.MoveStarted += OnMoveStarted;
				profileTool.MoveFinished += OnMoveFinished;
				profileTool.SettingsChanged += OnSettingsChanged;
				volumeProfile = new CustomVolumeProfile(chart);
				if (profileTool.ProfileProperties == null)
				{
					profileTool.ProfileProperties = volumeProfile.Properties;
				}
				if (profileTool.SharedProperties != null)
				{
					volumeProfile.callBack(profileTool.SharedProperties);
				}
				if (profileTool.childTools.Count > 0)
				{
					volumeProfile.callBack(profileTool.childTools[0].Properties);
				}
				profileTool.childTools.Add(volumeProfile);
				profileTool.childRenderers.Add(volumeProfile);
				UpdateScreenPoints(chart.MainWindow, chart.CurrentSeries);
				Refresh();
			}
		}

		/// <summary>
		/// The profile is drawn only when no move is in progress and no refresh is waiting. Between
		/// the end of a move and the next refresh, only the rectangle appears.
		/// </summary>
		public override void Draw(Graphics gr, ChartWindow ww, DrawParams param)
		{
			UpdateProfileRectangle();
			if (!isMoving && !needRefresh)
			{
				volumeProfile?.Draw(gr, ww, null, param);
			}
			base.Draw(gr, ww, param);
		}

		/// <summary>
		/// Finds which side the grabbed anchor is on: left when its X is below the other anchor's.
		/// When that side matches the profile's docking, or when no anchor is grabbed and the
		/// profile docking is None, the activation becomes a completed move with no point held,
		/// starting at (x, y), and is reported as handled.
		/// </summary>
		public override bool ProcessActivate(int x, int y, Rectangle screenRect)
		{
			bool result = base.ProcessActivate(x, y, screenRect);
			DockStyle dock;
			if (moveState.MovingPointIndex > -1)
			{
				int index = moveState.MovingPointIndex;
				int otherIndex = moveState.MovingPointIndex == 0 ? 1 : 0;
				dock = screenPoints[index][0] < screenPoints[otherIndex][0] ? DockStyle.Left : DockStyle.Right;
			}
			else
			{
				dock = DockStyle.None;
			}
			if (volumeProfile != null && volumeProfile.Docking == dock)
			{
				moveState.StartX = x;
				moveState.StartY = y;
				moveState.MovingPointIndex = -1;
				moveState.CurrentPoint = null;
				moveState.IsCompleted = true;
				return true;
			}
			return result;
		}

		/// <summary>
		/// Start and finish are raised through the tool's events rather than handled directly, so
		/// every subscriber to that tool sees them; the base behaviour runs inside the handlers.
		/// </summary>
		public override void ProcessMoveFinish()
		{
			profileTool.RaiseMoveFinished();
		}

		private void OnMoveFinished()
		{
			base.ProcessMoveFinish();
			if (PointsChanged())
			{
				needRefresh = true;
			}
			isMoving = false;
			lastScreenPoints = drawingTool.ClonePoints();
		}

		public override void ProcessMoveStart(int x, int y)
		{
			profileTool.RaiseMoveStarted(x, y);
		}

		/// <summary>
		/// The snapshot is taken before the base starts the move, so PointsChanged compares against
		/// the anchors as they were before the move.
		/// </summary>
		private void OnMoveStarted(int x, int y)
		{
			lastScreenPoints = drawingTool.ClonePoints();
			base.ProcessMoveStart(x, y);
			isMoving = true;
		}

		private void OnSettingsChanged()
		{
			needRefresh = true;
		}

		/// <summary>
		/// Alternates between counting and acting. From 0, the first tick only raises the count to
		/// 1; the next one refreshes if a refresh is flagged and resets the count to 0. The profile
		/// frame advances on every tick.
		/// </summary>
		public override void TickAsync()
		{
			if (refreshWaitTicks > 0)
			{
				if (needRefresh)
				{
					Refresh();
				}
				refreshWaitTicks = 0;
			}
			else
			{
				refreshWaitTicks++;
			}
			if (volumeProfile != null)
			{
				volumeProfile.AdvanceIndicatorFrame();
			}
		}

		/// <summary>
		/// Unsubscribes and unregisters from the tool before clearing profileTool, because the
		/// reference is needed for both; only then is the profile disposed.
		/// </summary>
		public override void Dispose()
		{
			profileTool.MoveStarted -= OnMoveStarted;
			profileTool.MoveFinished -= OnMoveFinished;
			profileTool.SettingsChanged -= OnSettingsChanged;
			profileTool.childTools.Remove(volumeProfile);
			profileTool.childRenderers.Remove(volumeProfile);
			profileTool = null;
			if (volumeProfile != null)
			{
				volumeProfile.Dispose();
				volumeProfile = null;
			}
			base.Dispose();
		}

		public void Refresh()
		{
			if (volumeProfile != null)
			{
				UpdateProfileRectangle();
				volumeProfile.UpdateTimeRange();
			}
			needRefresh = false;
		}

		/// <summary>
		/// Maps both anchors to pixels: times go through TimeToPixel, and prices first go through
		/// ConvertToScreenY. The edge on the docked side is moved inward by 2; anchor times mapping
		/// to 300 and 100 give 102..300 when docked left and 100..298 otherwise.
		/// </summary>
		private void UpdateProfileRectangle()
		{
			if (volumeProfile == null)
			{
				return;
			}
			profileTool.UpdateProfileBounds(chart.CurrentSeries, volumeProfile);
			double[][] points = drawingTool.ClonePoints();
			int value = (int)volumeProfile.Window.Converter.TimeToPixel((decimal)points[0][0], null);
			int value2 = (int)volumeProfile.Window.Converter.TimeToPixel((decimal)points[1][0], null);
			int num = (int)volumeProfile.Window.Converter.PriceToValue(ConvertToScreenY(points[0][1]));
			int num2 = (int)volumeProfile.Window.Converter.PriceToValue(ConvertToScreenY(points[1][1]));
			int num3 = Math.Min(value, value2);
			int num4 = Math.Max(value, value2);
			int num5 = Math.Min(num, num2);
			int y = Math.Max(num, num2);
			if (volumeProfile.Docking == DockStyle.Left)
			{
				num3 += 2;
			}
			else
			{
				num4 -= 2;
			}
			volumeProfile.SetRectangle(num3, num4, num5, y);
		}

		/// <summary>
		/// Returns the value unchanged when there is no chart or no settings, and for any scale
		/// type other than percent or logarithmic.
		/// </summary>
		public double ConvertToScreenY(double absDataY)
		{
			CashItemSettings settings = chart?.ScaleSettings;
			if (settings == null)
			{
				return absDataY;
			}
			switch (settings.ScaleType)
			{
			case DataMode.Percent:
				return settings.RelativeScale.ToScale(absDataY);
			case DataMode.Logarithmic:
				return settings.LogScale.ToScale(absDataY);
			default:
				return absDataY;
			}
		}

		/// <summary>
		/// Compares the first two coordinates of each of the 4 snapshot points with the tool's
		/// current points. With no snapshot, or a snapshot of another length, it reports no change,
		/// so no refresh is flagged.
		/// </summary>
		private bool PointsChanged()
		{
			if (lastScreenPoints == null || lastScreenPoints.Length != 4)
			{
				return false;
			}
			for (int i = 0; i < 4; i++)
			{
				for (int j = 0; j < 2; j++)
				{
					if (lastScreenPoints[i][j] != drawingTool.Points[i][j])
					{
						return true;
					}
				}
			}
			return false;
		}

        #region Fields the code above uses

        protected internal AdvancedChartControl chart;
        protected internal bool isMoving;
        protected internal double[][] lastScreenPoints;
        protected internal bool needRefresh;
        protected internal ChartTools2.CustomVolumeProfile profileTool;
        protected internal int refreshWaitTicks;
        protected internal CustomVolumeProfile volumeProfile;

        #endregion
    }
}
