// The advanced-chart link of the watchlists is CommonLib.ExternalLinks.ITChartAdvancedExternalLink; the
// files reach it by its short name.
global using ITChartAdvancedExternalLink = CommonLib.ExternalLinks.ITChartAdvancedExternalLink;
