using System;

namespace Evolv.EvHelpers
{
    public static class EvDisplayHelper
    {
        /// <summary>
        /// Formats a race time as minutes, seconds and hundredths: 83.456 s gives "01:23:45".
        /// </summary>
        public static string DisplayTimeSpan(ref TimeSpan a_time)
        {
            return string.Format("{0:00}:{1:00}:{2:00}", (int)a_time.TotalMinutes, a_time.Seconds, a_time.Milliseconds / 10);
        }
    }
}
