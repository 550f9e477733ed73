// Names that mean ChartActionToolStrip everywhere in the terminal and are declared nowhere under that name.
global using ChartActionToolStrip = ChartTools.ChartActionToolStrip;
