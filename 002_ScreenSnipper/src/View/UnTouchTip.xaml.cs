/*
 * Small first-use hint for mouse users without touch; its hyperlink hides it, stores that it was
 * seen and re-enables the main window's closeWindow control.
 */
using System.Windows;
using System.Windows.Controls;
using Forms = System.Windows.Forms;

using ScreenSnipper.Common;

namespace ScreenSnipper.View
{
    /// <summary>
    /// UnTouchTip.xaml 的交互逻辑
    /// </summary>
    public partial class UnTouchTip : BaseHint
    {
        public UnTouchTip() : base()
        {
            InitializeComponent();
            // Same sizing rule as the other hints: a 306/1500 share of the DPI-adjusted screen
            // width and 9.2% of the adjusted height.
            this.Width = screenWidth / dpi_x_scale * 306 / 1500;
            this.Height = screenHeight / dpi_y_scale * 0.092;
            bkimg = img;
        }

        private void hyperlink0_Click(object sender, RoutedEventArgs e)
        {
            this.Visibility = Visibility.Hidden;
            Util.SetNotFirstMouseUnTouch();
            MainWindow.Global_MainWindow.closeWindow.IsEnabled = true; 
        }
    }
}
