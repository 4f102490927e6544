/*
 * The smallest upright rectangle that holds a track, as PointCalculator.FindMinRect gives it.
 */
namespace ScreenSnipper.Common
{
    public class MyRect
    {
        public double left;
        public double top;
        public double right;
        public double bottom;
    }
}
