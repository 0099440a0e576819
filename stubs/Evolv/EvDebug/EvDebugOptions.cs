// Stand-in for the Evolv engine's debug options (switches for debug-only drawing aids such as
// "Track.DrawCheckPoints"). None is switched on here.
using System;

namespace Evolv.EvDebug
{
    public static class EvDebugOptions
    {
        /// <summary>
        /// Whether the debug option a_name is on: no option is set in this stand-in.
        /// </summary>
        public static bool GetOption(string a_name)
        {
            return false;
        }
    }
}
