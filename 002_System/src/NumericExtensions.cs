/*
 * Rounds a double up to the given number of decimal places; for example, 2.341 with precision 2
 * gives ceiling(234.1) / 100 = 2.35.
 */
using System;

namespace System
{
    public static class NumericExtensions
    {
        public static double RoundUp(this double value, int precision)
        {
            double mod = Math.Pow(10.0, precision);
            return Math.Ceiling(value * mod) / mod;
        }
    }
}
