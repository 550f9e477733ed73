using System.Drawing;

namespace Assets
{
    public static class Shapes
    {
    }
}
