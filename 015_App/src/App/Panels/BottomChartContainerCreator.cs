using System.Collections.Generic;

namespace App.Panels
{
    /// <summary>The lower panes shown under the charts, one list for the terminal.</summary>
    internal class BottomChartContainerCreator
    {
        private static readonly BottomChartContainerCreator instance = new BottomChartContainerCreator();

        public static BottomChartContainerCreator GetInstance() => instance;

        public List<BottomContainer> Displayers { get; } = new List<BottomContainer>();

        public void AddBottomContainer(BottomContainer container)
        {
            if (container != null)
                Displayers.Add(container);
        }
    }
}
