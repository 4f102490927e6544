/*
 * One firework particle: a small cyan disc centred on the canvas origin. Each RunFirework step
 * moves it by its velocities, fades it and adds gravity to its downward speed. Callers set the
 * velocities and gravity, then call RunFirework repeatedly.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace ScreenSnipper.Motion
{
    public class Dot : Canvas
    {
        public double Gravity = 1;
        public double XVelocity = 1;
        public double YVelocity = 1;

        public Dot(double size)
        {
            // The argument is overwritten: Random.Next(SIZE_MIN, SIZE_MAX) gives a diameter from 1 to 9,
            // because the upper bound is exclusive.
            size = GlobalValue.random.Next(GlobalValue.SIZE_MIN, GlobalValue.SIZE_MAX);
            Ellipse dot = new Ellipse();
            dot.Width = size;
            dot.Height = size;
            dot.Fill = new SolidColorBrush(Color.FromArgb(255, 54, 201, 217));

            dot.Opacity = 1;
            dot.SetValue(LeftProperty, -dot.Width / 2);
            dot.SetValue(TopProperty, -dot.Height / 2);

            this.Children.Add(dot);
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

        /// <summary>
        /// With the defaults of 1, the first call moves the dot by (1, 1) and raises YVelocity to
        /// 2, so the second call moves Y by 2. An OpacityInc of -0.02 takes opacity from 1 to 0 in
        /// 50 calls.
        /// </summary>
        public void RunFirework()
        {
            X += XVelocity;
            Y += YVelocity;
            this.Opacity += GlobalValue.OpacityInc;
            YVelocity += Gravity;
        }
    }
}
