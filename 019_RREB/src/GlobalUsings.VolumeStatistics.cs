// Names that mean the volume statistics of a bar or a price level (Charting3.VolumeStatistics) in the chart, declared nowhere under that name.
global using BarStatisticsData = Charting3.VolumeStatistics;
