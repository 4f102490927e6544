/*
 * Code-behind for a user control that shows text; releasing the left or the right mouse button
 * raises CaptureEvent with the control itself as sender, and subscribers decide what the click
 * means.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ScreenSnipper.Common;


namespace ScreenSnipper.View
{
    /// <summary>
    /// ImageSnipper.xaml 的交互逻辑
    /// </summary>
    public partial class ImageSnipper : UserControl
    {
        private string txt_Content = "";

        /// <summary>
        /// Setting this also writes the value into the txtContent block, so the field and the shown
        /// text stay equal; the setter needs InitializeComponent to have run first.
        /// </summary>
        public string Txt_Content
        {
            get { return txt_Content; }
            set
            {
                txt_Content = value;
                // 修改控件的内容
                txtContent.Text = value;
            }
        }

        public delegate void CaptureEventHandler(object sender);
        public event CaptureEventHandler CaptureEvent;

        public ImageSnipper()
        {
            InitializeComponent();
        }


        private void UserControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The event is raised only when something is subscribed, which avoids calling a null
            // delegate.
            if (CaptureEvent != null)
            {
                CaptureEvent(this);
            }
        }


        private void UserControl_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (CaptureEvent != null)
            {
                CaptureEvent(this);
            }
        }
    }
}
