/*
 * Holds five Chinese capture-mode labels in a private instance array.
 */
namespace ScreenSnipper.Common
{
    public class HintConst
    {
         private string[] snipperType = { "矩形截图", "窗体截图", "自由截图", "全屏截图", "重新截图" };
    }
}
