// Stand-in for the Evolv engine's game pads manager: reads the real MonoGame pads and the keyboard
// once per frame, the keyboard being mapped onto pad one.
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Evolv.EvInput
{
    /// <summary>
    /// Keeps one EvGamePad per player, updated once per frame by the engine before the screens.
    /// </summary>
    public static class EvGamePadsManager
    {
        private static readonly EvGamePad[] s_game_pads =
        {
            new EvGamePad(PlayerIndex.One),
            new EvGamePad(PlayerIndex.Two),
            new EvGamePad(PlayerIndex.Three),
            new EvGamePad(PlayerIndex.Four)
        };

        /// <summary>
        /// True when a key or button was down, or a stick or trigger was off its rest, during the
        /// last Update (the idle time-out of the trial watches this).
        /// </summary>
        public static bool InputThisFrame { get; private set; }

        /// <summary>
        /// The pad of a player, with this frame's state and the edges since the previous frame.
        /// </summary>
        public static EvGamePad GetGamePad(PlayerIndex a_player_index)
        {
            return s_game_pads[(int)a_player_index];
        }

        /// <summary>
        /// Zeroes the motors of every pad.
        /// </summary>
        public static void StopAllVibrations()
        {
            foreach (EvGamePad l_pad in s_game_pads)
            {
                l_pad.SetVibration(0.0f, 0.0f);
            }
        }

        /// <summary>
        /// Reads all the pads and the keyboard. Called once per frame.
        /// </summary>
        public static void Update()
        {
            Update(Keyboard.GetState());
        }

        /// <summary>
        /// Updates the keyboard and every pad from a_keyboard and the real pads; the keyboard only
        /// drives pad one.
        /// </summary>
        internal static void Update(KeyboardState a_keyboard)
        {
            EvKeyboard.Update(a_keyboard);

            bool l_input = a_keyboard.GetPressedKeyCount() > 0;
            foreach (EvGamePad l_pad in s_game_pads)
            {
                l_pad.Update(GamePad.GetState(l_pad.PlayerIndex), l_pad.PlayerIndex == PlayerIndex.One ? a_keyboard : new KeyboardState());
                l_input |= l_pad.HasInput;
            }
            InputThisFrame = l_input;
        }
    }
}
