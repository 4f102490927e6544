/*
 * Shared constants: a format string for a temporary capture file path whose {0} callers fill in, a
 * path-like key for message tips, three first-use flag names, and a named log4net logger.
 */
using log4net;

namespace ScreenSnipper.Common
{
    public class ConstVar
    {
        public const string tempPicPath = @"C:\ProgramData\Comms\PCManager\capture_{0}.bmp";

        public const string MessageTipItem = @"\Software\PCManager\MessageTips";

        public const string FirstMouseSniperTouch = "FirstMouseSniperTouch";
        public const string FirstTouchSniper = "FirstTouchSniper";
        public const string FirstMouseSniperUnTouch = "FirstMouseSniperUnTouch";


        public static log4net.ILog logger = LogManager.GetLogger("ScreenSnipper");
    }
}
