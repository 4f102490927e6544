/*
 * Draws a cyan disc, 50 units across and centred on the canvas origin, that starts fading as soon
 * as it is built. A DispatcherTimer lowers the canvas opacity on each tick and stops when it is
 * gone. X and Y move the canvas through Canvas.Left and Canvas.Top, so they place the centre of
 * the disc.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace ScreenSnipper.Motion
{
    public class BigBubble : Canvas
    {
        private const double size = 50;

        private const int IntervalTime = 20;
        /// <summary>
        /// At 0.05 per 20 ms tick, opacity falls from 1 to 0 in 20 ticks, which takes about 400 ms.
        /// </summary>
        private const double opacDec = 0.05;

        DispatcherTimer _timer = null;
        public BigBubble(double x, double y)
        {
            Ellipse dot = new Ellipse();
            dot.Width = size;
            dot.Height = size;
            dot.Fill = new SolidColorBrush(Color.FromArgb(255, 54, 201, 217));

            
            dot.Opacity = 1;
            // Offsetting by half the size puts the centre of the disc at the canvas origin.
            dot.SetValue(LeftProperty, -dot.Width / 2);
            dot.SetValue(TopProperty, -dot.Height / 2);

            this.Children.Add(dot);
            Start();
        }

        public double X
        {
            get { return (double)GetValue(LeftProperty); }
            set { SetValue(LeftProperty, value); }
        }
        public double Y
        {
            get { return (double)GetValue(TopProperty); }
            set { SetValue(TopProperty, value); }
        }

        private void Start()
        {
            this._timer = new System.Windows.Threading.DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(IntervalTime)
            };
            this._timer.Tick += new EventHandler(LoopTimerTick);
            this._timer.Start();
        }

        private void LoopTimerTick(object sender, EventArgs e)
        {
            // This lowers the canvas's own Opacity, which fades the child disc with it; the disc's
            // own opacity stays at 1.
            Opacity = Opacity - opacDec;
            if (Opacity <= 0)
            {
                this._timer.Stop();
            }
        }
    }
}
