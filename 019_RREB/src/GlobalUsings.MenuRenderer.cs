// the themed menu renderer under the names 015 uses (Core2.MenuRenderer: ThemedMenuRenderer's instance).
global using MenuRenderer = Core2.MenuRenderer;
global using MenuRenderers = Core2.MenuRenderer;
global using RendererFactory = Core2.MenuRenderer;
global using ToolStripRenderers = Core2.MenuRenderer;
