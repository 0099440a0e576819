// Stand-in for the Evolv engine's math helpers.
using System;

namespace Evolv.EvMath
{
    public static class EvMathHelper
    {
        /// <summary>
        /// True when a and b differ by a_epsilon at most.
        /// </summary>
        public static bool IsEqualWithSpecifiedEpsilon(float a, float b, float a_epsilon)
        {
            return Math.Abs(a - b) <= a_epsilon;
        }
    }
}
