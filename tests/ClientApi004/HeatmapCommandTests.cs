using System.Collections.Generic;
using System.Windows.Forms;
using Xunit;
using ApiResponse = ClientApi.api.ResponseModel.ApiResponse;
using Command = Model.Command;

namespace Tests.ClientApi004
{
    public class HeatmapCommandTests
    {
        /// <summary>
        /// Requests to the heatmap branch of the command tree, routed by Command.Execute as the
        /// dispatcher does, reach the gradation scale of an open window by its GUID:
        /// heatmap/set/interval toggles the interval at itemIndex on the scale itself,
        /// heatmap/get/count answers the scale's number of intervals, and a GUID no open scale has
        /// is answered with an error.
        /// </summary>
        [Fact]
        public void HeatmapRequestsReachTheScaleOfAnOpenWindow()
        {
            var scale = new GradationScale.ColorScale();
            var control = new GradationScale.GradationScaleControl(scale, new Heatmap2.HeatmapSettings());
            var form = new Form { ShowInTaskbar = false };
            form.Controls.Add(control);
            form.Show();
            try
            {
                var tree = new List<Command> { new Heatmaps.HeatmapNode() };
                string args = "({\"mapGuid\":\"" + control.Guid + "\",\"itemIndex\":2})";
                bool before = scale.GetInterval(2).IsOn();

                ApiResponse set = Command.Execute(tree, "/heatmap/set/interval" + args);
                Assert.True(set.Success, set.Message);
                Assert.NotEqual(before, scale.GetInterval(2).IsOn());

                ApiResponse count = Command.Execute(tree, "heatmap/get/count" + args);
                Assert.True(count.Success, count.Message);
                Assert.Equal(scale.Count(), ((ClientApi.api.ResponseModel.SingleValue<int>)count.Data).Value);

                ApiResponse missing = Command.Execute(tree, "heatmap/get/count({\"mapGuid\":\"no-such-scale\"})");
                Assert.False(missing.Success);
            }
            finally
            {
                form.Close();
                form.Dispose();
            }
        }
    }
}
