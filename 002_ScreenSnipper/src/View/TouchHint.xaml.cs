/*
 * Touch first-use hint sized from the base class screen metrics; confirming it also records
 * through Util that the touch hint has been seen.
 */
using System.Windows;
using System.Windows.Controls;
using Forms = System.Windows.Forms;

using ScreenSnipper.Common;

namespace ScreenSnipper.View
{
    public partial class TouchHint : BaseHint
    {
        public TouchHint() : base()
        {
            InitializeComponent();
            // For 1920 pixels at scale 1.5 the width is 1920 / 1.5 * 500 / 1500, which is about
            // 426.7 units.
            this.Width = screenWidth / dpi_x_scale * 500 / 1500;
            this.Height = screenHeight / dpi_y_scale * 0.653;
            bkimg = img;
        }

        public override void IKnow_Click(object sender, RoutedEventArgs e)
        {
            base.IKnow_Click(sender, e);
            Util.SetNotFirstTrifnger();
        }
    }
}
