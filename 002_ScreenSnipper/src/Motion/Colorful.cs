/*
 * The canvas of the sparks that follow the mouse or the finger while a track is drawn.
 * MoveWithFinger throws a few Dots from a point and AddBigBubble leaves a fading BigBubble there
 * with Dots bursting from it. Start runs the timer that moves the Dots (Dot.RunFirework) and takes
 * away what has faded.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace ScreenSnipper.Motion
{
    public class Colorful : Canvas
    {
        private const int IntervalTime = 20;

        DispatcherTimer _timer = null;

        protected void Start()
        {
            this._timer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(IntervalTime)
            };
            this._timer.Tick += new EventHandler(LoopTimerTick);
            this._timer.Start();
        }

        public void MoveWithFinger(double x, double y)
        {
            AddDots(x, y, GlobalValue.FIREWORK_NUM);
        }

        protected void AddBigBubble(double x, double y)
        {
            BigBubble bubble = new BigBubble(x, y);
            bubble.X = x;
            bubble.Y = y;
            this.Children.Add(bubble);
            AddDots(x, y, GlobalValue.BUBBLE_CHILD_NUM);
        }

        private void AddDots(double x, double y, double count)
        {
            for (int i = 0; i < count; ++i)
            {
                Dot dot = new Dot(GlobalValue.SIZE_MAX);
                dot.X = x;
                dot.Y = y;
                dot.Opacity = GlobalValue.OPACITY;
                dot.XVelocity = (GlobalValue.random.NextDouble() * 2 - 1) * GlobalValue.X_VELOCITY;
                dot.YVelocity = (GlobalValue.random.NextDouble() * 2 - 1) * GlobalValue.Y_VELOCITY;
                dot.Gravity = GlobalValue.GRAVITY;
                this.Children.Add(dot);
            }
        }

        private void LoopTimerTick(object sender, EventArgs e)
        {
            foreach (UIElement child in this.Children.Cast<UIElement>().ToList())
            {
                Dot dot = child as Dot;
                if (dot != null)
                {
                    dot.RunFirework();
                }
                if (child.Opacity <= 0)
                {
                    this.Children.Remove(child);
                }
            }
        }
    }
}
