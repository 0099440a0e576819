using System;

namespace Evolv.EvHelpers
{
    class EvRandom
    {
        #region Variables
        /// <summary>
        /// One generator shared by every read, so reads in quick succession differ
        /// </summary>
        private static Random rnd = new Random();

        /// <summary>
        /// Current Random Value from RNG
        /// </summary>
        public static double RandomColor
        {
            get
            {
                // NextDouble yields a value from zero up to, but never reaching, one.
                return rnd.NextDouble();
            }
        }
        #endregion
    }
}
