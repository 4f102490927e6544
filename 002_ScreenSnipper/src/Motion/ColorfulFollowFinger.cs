/*
 * Colorful subclass that does not call Start when it is built; DestroyBubble passes a point on to
 * the inherited AddBigBubble.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace ScreenSnipper.Motion
{
    public class ColorfulFollowFinger : Colorful
    {
        public ColorfulFollowFinger() : base()
        {
            
        }

        public void DestroyBubble(double x, double y)
        {
            AddBigBubble(x, y);
        }
    }
}
