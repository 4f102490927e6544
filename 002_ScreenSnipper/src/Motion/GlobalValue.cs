/*
 * Shared tuning constants and one random generator for the particle effects; Dot reads random and
 * OpacityInc.
 */
using System;

namespace ScreenSnipper.Motion
{
    class GlobalValue
    {
        public const double OPACITY = 1;
        public const double FIREWORK_NUM = 3;
        public const double BUBBLE_CHILD_NUM = 3;
        public const double GRAVITY = 0.1;
        public const double X_VELOCITY = 5;
        public const double Y_VELOCITY = 5;
        public const int SIZE_MIN = 1;
        public const int SIZE_MAX = 10;
        /// <summary>
        /// Negative, so adding it on each step fades a particle.
        /// </summary>
        public const double OpacityInc = -0.02;
        /// <summary>
        /// Seeded from the clock ticks, cast to int.
        /// </summary>
        public static Random random = new Random((int)DateTime.Now.Ticks);
    }
}
