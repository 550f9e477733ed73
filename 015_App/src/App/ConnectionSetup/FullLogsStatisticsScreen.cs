/*
 * Displays a pie chart of per-message-type statistics taken from a concurrent dictionary keyed by
 * message type id. ShowScreen creates the form, assigns Logs, calls RefreshChart and shows the
 * form without blocking; any exception is logged instead of being thrown. RefreshChart rebuilds
 * the single series each time, sizing slices by either SecondaryCount or TertiaryCount depending
 * on the combo box, and changing the selection triggers a rebuild. Logs must be set before
 * RefreshChart runs, since it is enumerated directly.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using AccountPerformance;

namespace App.ConnectionSetup
{
    using Docking = System.Windows.Forms.DataVisualization.Charting.Docking;
	public class FullLogsStatisticsScreen : AdvancedForm
	{
		private Chart chart;

		private AdvancedComboBox sortComboBox;

		/// <summary>
		/// Keys are message type ids resolved through MessageTypes.GetTypeName; values supply the
		/// count (SecondaryCount) and length (TertiaryCount) figures.
		/// </summary>
		private ConcurrentDictionary<int, ValueTriplet> logs;

		public ConcurrentDictionary<int, ValueTriplet> Logs
		{
			get
			{
				return logs;
			}
			set
			{
				logs = value;
			}
		}

		/// <summary>
		/// Builds everything in code; the chart fills the form and the combo box is brought to
		/// front so it overlays the chart's top-left corner.
		/// </summary>
		public FullLogsStatisticsScreen()
		{
			MinimumSize = new Size(700, 500);
			ChartArea chartArea = new ChartArea();
			Legend legend = new Legend();
			Title title = new Title();
			chart = new Chart();
			chart.BackColor = Color.WhiteSmoke;
			chart.BackGradientStyle = GradientStyle.TopBottom;
			chart.BackSecondaryColor = Color.White;
			chart.BorderlineColor = Color.FromArgb(26, 59, 105);
			chart.BorderlineDashStyle = ChartDashStyle.Solid;
			chart.BorderlineWidth = 2;
			chart.BorderSkin.SkinStyle = BorderSkinStyle.Emboss;
			chart.Dock = DockStyle.Fill;
			chartArea.Area3DStyle.IsClustered = true;
			chartArea.Area3DStyle.IsRightAngleAxes = false;
			chartArea.Area3DStyle.Perspective = 10;
			chartArea.Area3DStyle.PointGapDepth = 0;
			chartArea.Area3DStyle.Rotation = 0;
			chartArea.Area3DStyle.WallWidth = 0;
			chartArea.AxisX.LabelStyle.Font = new Font("Trebuchet MS", 8.25f, FontStyle.Bold);
			chartArea.AxisX.LineColor = Color.FromArgb(64, 64, 64, 64);
			chartArea.AxisX.MajorGrid.LineColor = Color.FromArgb(64, 64, 64, 64);
			chartArea.AxisY.LabelStyle.Font = new Font("Trebuchet MS", 8.25f, FontStyle.Bold);
			chartArea.AxisY.LineColor = Color.FromArgb(64, 64, 64, 64);
			chartArea.AxisY.MajorGrid.LineColor = Color.FromArgb(64, 64, 64, 64);
			chartArea.BackColor = Color.Transparent;
			chartArea.BackSecondaryColor = Color.Transparent;
			chartArea.BorderColor = Color.FromArgb(64, 64, 64, 64);
			chartArea.BorderWidth = 0;
			chartArea.Name = "Default";
			chartArea.ShadowColor = Color.Transparent;
			chart.ChartAreas.Add(chartArea);
			legend.Alignment = StringAlignment.Center;
			legend.BackColor = Color.Transparent;
			legend.Docking = Docking.Bottom;
			legend.Enabled = true;
			legend.Font = new Font("Trebuchet MS", 8.25f, FontStyle.Bold);
			legend.IsTextAutoFit = false;
			legend.Name = "Default";
			chart.Legends.Add(legend);
			chart.Location = new Point(16, 40);
			chart.Name = "chart";
			chart.Size = new Size(412, 296);
			chart.TabIndex = 0;
			title.Font = new Font("Trebuchet MS", 14.25f, FontStyle.Bold);
			title.ForeColor = Color.FromArgb(26, 59, 105);
			title.ShadowColor = Color.FromArgb(32, 0, 0, 0);
			title.ShadowOffset = 3;
			title.Text = "Input Messages Statistics";
			chart.Titles.Add(title);
			base.Controls.Add(chart);
			sortComboBox = new AdvancedComboBox();
			sortComboBox.Location = new Point(10, 10);
			sortComboBox.Width = 100;
			sortComboBox.Items.Add(new Utils.ComboItem("Sort by Count", 0));
			sortComboBox.Items.Add(new Utils.ComboItem("Sort by Length", 1));
			// The index is set before the handler is attached, so construction never calls
			// RefreshChart while Logs is still null.
			sortComboBox.SelectedIndex = 0;
			sortComboBox.SelectedIndexChanged += SortComboBoxSelectedIndexChanged;
			base.Controls.Add(sortComboBox);
			sortComboBox.BringToFront();
		}

		private void SortComboBoxSelectedIndexChanged(object sender, EventArgs e)
		{
			RefreshChart();
		}

		public void RefreshChart()
		{
			// Clearing first keeps repeated refreshes from stacking extra series.
			chart.Series.Clear();
			Series series = new Series();
			series.BorderColor = Color.FromArgb(180, 26, 59, 105);
			series.ChartArea = "Default";
			series.ChartType = SeriesChartType.Pie;
			series.Color = Color.FromArgb(220, 65, 140, 240);
			series.CustomProperties = "DoughnutRadius=60, PieLabelStyle=Disabled, PieDrawingStyle=SoftEdge";
			series.Legend = "Default";
			series.Name = "Default";
			series.XValueType = ChartValueType.String;
			series.YValueType = ChartValueType.Double;
			// Sorting and iterating a list snapshot leaves the live dictionary free for concurrent
			// writers.
			List<KeyValuePair<int, ValueTriplet>> list = Logs.ToList();
			// Index 0, or no combo box, means sort by count; any other index means sort by length.
			bool flag = sortComboBox == null || sortComboBox.SelectedIndex == 0;
			if (flag)
			{
				list.Sort((KeyValuePair<int, ValueTriplet> pair1, KeyValuePair<int, ValueTriplet> pair2) => pair1.Value.SecondaryCount.CompareTo(pair2.Value.SecondaryCount));
			}
			else
			{
				list.Sort((KeyValuePair<int, ValueTriplet> pair1, KeyValuePair<int, ValueTriplet> pair2) => pair1.Value.TertiaryCount.CompareTo(pair2.Value.TertiaryCount));
			}
			// An ascending sort then Reverse gives descending order, largest slice first; counts
			// 5, 2, 9 become 9, 5, 2. Ties may come out in any order.
			list.Reverse();
			foreach (KeyValuePair<int, ValueTriplet> item in list)
			{
				// Slice size follows the selected metric, while the label always shows both count
				// and length.
				DataPoint dataPoint = new DataPoint(0.0, flag ? item.Value.SecondaryCount : item.Value.TertiaryCount);
				dataPoint.CustomProperties = "Exploded=false";
				dataPoint.Label = MessageTypes.GetTypeName(item.Key) + " (" + item.Key.ToString() + ") Count: " + item.Value.SecondaryCount.ToString() + " Length: " + item.Value.TertiaryCount.ToString();
				series.Points.Add(dataPoint);
			}
			chart.Series.Add(series);
			// A start angle of 270 places the first, largest slice at the top.
			chart.Series[0]["PieStartAngle"] = "270";
		}

		/// <summary>
		/// The form is shown non-modally and keeps the caller's dictionary reference, so a later
		/// sort change redraws from its current values.
		/// </summary>
		public static void ShowScreen(ConcurrentDictionary<int, ValueTriplet> fls)
		{
			try
			{
				FullLogsStatisticsScreen screen = new FullLogsStatisticsScreen();
				screen.Logs = fls;
				screen.RefreshChart();
				screen.Show();
			}
			catch (Exception e)
			{
				Utils.LogException(e, "FullLogsStatisticsScreen::ShowScreen");
			}
		}
	}
}
