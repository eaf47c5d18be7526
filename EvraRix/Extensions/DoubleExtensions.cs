/*
 * Clamps a double into [min, max]; for example, 5.Clamp(0, 3) gives 3.
 */
using System;

namespace EvraRix.Extensions
{
    public static class DoubleExtensions
    {
        public static double Clamp(this double self, double min, double max)
        {
            return Math.Min(max, Math.Max(self, min));
        }
    }
}
