using System;

namespace Evolv.EvHelpers
{
    class EvRandom
    {
        #region Variables
        /// <summary>
        /// Current Random Value from RNG
        /// </summary>
        public static double RandomColor
        {
            // Each read builds its own Random instead of reusing one.
            get
            {
                Random rnd = new Random();
                // NextDouble yields a value from zero up to, but never reaching, one.
                return rnd.NextDouble();
            }
        }
        #endregion
    }
}
