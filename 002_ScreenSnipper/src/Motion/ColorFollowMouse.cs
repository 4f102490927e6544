/*
 * Colorful subclass that calls Start from its constructor, so its behaviour begins as soon as it
 * is created.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace ScreenSnipper.Motion
{
    public class ColorFollowMouse : Colorful
    {
        public ColorFollowMouse() : base()
        {   
            Start();    
        }

    }
}
