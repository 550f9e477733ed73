// the program tooltips under the name the panels use.
global using ToolTipService = Forms2.ToolTipService;
