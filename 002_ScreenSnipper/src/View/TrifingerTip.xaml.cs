/*
 * Mouse-and-touch first-use hint. It is sized like the other hints and moves its text lower for
 * the Chinese UI. When it is dismissed in window-capture mode, it asks the main window to show the
 * window snipper so capture goes on.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ScreenSnipper.Common;
using Forms = System.Windows.Forms;

namespace ScreenSnipper.View
{
    /// <summary>
    /// TrifingerTip.xaml 的交互逻辑
    /// </summary>
    public partial class TrifingerTip : BaseHint
    {
        public TrifingerTip()
            : base()
        {
            InitializeComponent();            
            this.Width = screenWidth / dpi_x_scale * 480 / 1500;
            this.Height = screenHeight / dpi_y_scale * 0.48;
            bkimg = img;
            // Swapping underscores for dashes and upper-casing means "zh_CN", "zh-cn" and "ZH-CN"
            // all match.
            if ((Util.GetCurrentLanguage().Replace('_', '-').ToUpper() == "ZH-CN"))
            {
                tip1.Margin = new Thickness(0, 233, 0, 0);
            }
        }

        public override void closeHint_Click(object sender, RoutedEventArgs e)
        {
            base.closeHint_Click(sender, e);
            if (App.capture_type == App.CAPTURE_TYPE.WINDOW)
            {
                MainWindow.Global_MainWindow.ShowWindowSnipper();
            }
        }

        /// <summary>
        /// Unlike the close button, this path also stores the seen flag through Util, so only this
        /// button records that the hint was seen.
        /// </summary>
        public override void IKnow_Click(object sender, RoutedEventArgs e)
        {
            base.IKnow_Click(sender, e);
            Util.SetNotFirstMouseTouch();
            if (App.capture_type == App.CAPTURE_TYPE.WINDOW)
            {
                MainWindow.Global_MainWindow.ShowWindowSnipper();
            }
        }
    }
}
