namespace ChartTools2 {
    public abstract partial class ColoredDrawingTool {
    }
}
