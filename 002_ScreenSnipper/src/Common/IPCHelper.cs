/*
 * Messages from the capture program to the host service, over the pipe that the context menu of
 * 001 uses.
 */
using HwShellMenu;

namespace ScreenSnipper.Common
{
    public class IPCHelper
    {
        public const string UI_CLOSE_MSG = "SCREENSNIPPER_UI_CLOSE";

        public static void SendUICloseMsg()
        {
            new PipeClient().Send(UI_CLOSE_MSG, Settings.SYSNERGY_HWSHARE_PIPENAME);
        }
    }
}
