// Stand-in for the Evolv engine's keyboard helper: key edges from the keyboard state read once per
// frame by EvGamePadsManager.Update.
using System;
using Microsoft.Xna.Framework.Input;

namespace Evolv.EvInput
{
    public static class EvKeyboard
    {
        private static KeyboardState s_current;
        private static KeyboardState s_previous;

        /// <summary>
        /// True on the frame a_key goes down.
        /// </summary>
        public static bool IsJustPressed(Keys a_key)
        {
            return s_current.IsKeyDown(a_key) && s_previous.IsKeyUp(a_key);
        }

        internal static void Update(KeyboardState a_keyboard)
        {
            s_previous = s_current;
            s_current = a_keyboard;
        }
    }
}
