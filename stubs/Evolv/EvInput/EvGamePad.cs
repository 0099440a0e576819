// Stand-in for the Evolv engine's game pad wrapper: the real MonoGame pad state merged with the
// keyboard (for pad one), with edges taken against the previous frame.
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Evolv.EvInput
{
    /// <summary>
    /// One player's pad. The d-pad members are the d-pad only; the sticks and triggers also set
    /// the matching virtual buttons (LeftThumbstickUp, LeftTrigger, ...) past their thresholds.
    /// </summary>
    public class EvGamePad
    {
        /// <summary>Trigger travel from which the trigger counts as pressed.</summary>
        private const float TRIGGER_THRESHOLD = 0.12f;
        /// <summary>Stick travel from which a stick direction counts as pressed.</summary>
        private const float STICK_THRESHOLD = 0.5f;

        private static readonly Buttons[] s_pad_buttons =
        {
            Buttons.A, Buttons.B, Buttons.X, Buttons.Y, Buttons.Start, Buttons.Back,
            Buttons.LeftShoulder, Buttons.RightShoulder,
            Buttons.DPadUp, Buttons.DPadDown, Buttons.DPadLeft, Buttons.DPadRight
        };

        /// <summary>Keys mapped onto pad one's buttons (the arrows also move the left stick).</summary>
        private static readonly Keys[] s_keys =
        {
            Keys.Enter, Keys.A, Keys.Escape, Keys.B, Keys.X, Keys.Y, Keys.P, Keys.Back,
            Keys.Q, Keys.E, Keys.Up, Keys.Down, Keys.Left, Keys.Right
        };
        private static readonly Buttons[] s_key_buttons =
        {
            Buttons.A, Buttons.A, Buttons.B, Buttons.B, Buttons.X, Buttons.Y, Buttons.Start, Buttons.Back,
            Buttons.LeftShoulder, Buttons.RightShoulder, Buttons.DPadUp, Buttons.DPadDown, Buttons.DPadLeft, Buttons.DPadRight
        };

        private struct State
        {
            public Buttons m_buttons;
            public Vector2 m_left_stick;
            public Vector2 m_right_stick;
            public float m_left_trigger;
            public float m_right_trigger;
        }

        private State m_current;
        private State m_previous;

        internal EvGamePad(PlayerIndex a_player_index)
        {
            PlayerIndex = a_player_index;
        }

        internal PlayerIndex PlayerIndex { get; private set; }

        /// <summary>A button or key is down, or a stick or trigger is off its rest.</summary>
        internal bool HasInput
        {
            get
            {
                return m_current.m_buttons != 0 || m_current.m_left_stick != Vector2.Zero || m_current.m_right_stick != Vector2.Zero
                    || m_current.m_left_trigger != 0.0f || m_current.m_right_trigger != 0.0f;
            }
        }

        internal bool IsDown(Buttons a_button)
        {
            return (m_current.m_buttons & a_button) != 0;
        }

        internal bool IsJustPressed(Buttons a_button)
        {
            return (m_current.m_buttons & a_button) != 0 && (m_previous.m_buttons & a_button) == 0;
        }

        internal bool IsJustReleased(Buttons a_button)
        {
            return (m_current.m_buttons & a_button) == 0 && (m_previous.m_buttons & a_button) != 0;
        }

        /// <summary>
        /// Keeps the last state as the previous one and builds the new one from a_pad and the keys.
        /// </summary>
        internal void Update(GamePadState a_pad, KeyboardState a_keyboard)
        {
            m_previous = m_current;

            State l_state = new State();
            foreach (Buttons l_button in s_pad_buttons)
            {
                if (a_pad.IsButtonDown(l_button))
                {
                    l_state.m_buttons |= l_button;
                }
            }
            l_state.m_left_stick = a_pad.ThumbSticks.Left;
            l_state.m_right_stick = a_pad.ThumbSticks.Right;
            l_state.m_left_trigger = a_pad.Triggers.Left;
            l_state.m_right_trigger = a_pad.Triggers.Right;

            for (int i = 0; i < s_keys.Length; ++i)
            {
                if (a_keyboard.IsKeyDown(s_keys[i]))
                {
                    l_state.m_buttons |= s_key_buttons[i];
                }
            }
            if (a_keyboard.IsKeyDown(Keys.Left))
            {
                l_state.m_left_stick.X = -1.0f;
            }
            if (a_keyboard.IsKeyDown(Keys.Right))
            {
                l_state.m_left_stick.X = 1.0f;
            }
            if (a_keyboard.IsKeyDown(Keys.Up))
            {
                l_state.m_left_stick.Y = 1.0f;
            }
            if (a_keyboard.IsKeyDown(Keys.Down))
            {
                l_state.m_left_stick.Y = -1.0f;
            }
            if (a_keyboard.IsKeyDown(Keys.J))
            {
                l_state.m_right_stick.X = -1.0f;
            }
            if (a_keyboard.IsKeyDown(Keys.L))
            {
                l_state.m_right_stick.X = 1.0f;
            }
            if (a_keyboard.IsKeyDown(Keys.Z))
            {
                l_state.m_left_trigger = 1.0f;
            }
            if (a_keyboard.IsKeyDown(Keys.C))
            {
                l_state.m_right_trigger = 1.0f;
            }

            if (l_state.m_left_stick.X <= -STICK_THRESHOLD) l_state.m_buttons |= Buttons.LeftThumbstickLeft;
            if (l_state.m_left_stick.X >= STICK_THRESHOLD) l_state.m_buttons |= Buttons.LeftThumbstickRight;
            if (l_state.m_left_stick.Y >= STICK_THRESHOLD) l_state.m_buttons |= Buttons.LeftThumbstickUp;
            if (l_state.m_left_stick.Y <= -STICK_THRESHOLD) l_state.m_buttons |= Buttons.LeftThumbstickDown;
            if (l_state.m_right_stick.X <= -STICK_THRESHOLD) l_state.m_buttons |= Buttons.RightThumbstickLeft;
            if (l_state.m_right_stick.X >= STICK_THRESHOLD) l_state.m_buttons |= Buttons.RightThumbstickRight;
            if (l_state.m_left_trigger >= TRIGGER_THRESHOLD) l_state.m_buttons |= Buttons.LeftTrigger;
            if (l_state.m_right_trigger >= TRIGGER_THRESHOLD) l_state.m_buttons |= Buttons.RightTrigger;

            m_current = l_state;
        }

        /// <summary>
        /// Sets the rumble motors (0..1) of the real pad; without a pad it has no effect.
        /// </summary>
        public void SetVibration(float a_left_motor, float a_right_motor)
        {
            GamePad.SetVibration(PlayerIndex, MathHelper.Clamp(a_left_motor, 0.0f, 1.0f), MathHelper.Clamp(a_right_motor, 0.0f, 1.0f));
        }

        #region Held

        public bool APressed { get { return IsDown(Buttons.A); } }
        public bool BPressed { get { return IsDown(Buttons.B); } }
        public bool UpPressed { get { return IsDown(Buttons.DPadUp); } }
        public bool DownPressed { get { return IsDown(Buttons.DPadDown); } }
        public bool LeftPressed { get { return IsDown(Buttons.DPadLeft); } }
        public bool RightPressed { get { return IsDown(Buttons.DPadRight); } }
        public bool LeftShoulderPressed { get { return IsDown(Buttons.LeftShoulder); } }
        public bool RightShoulderPressed { get { return IsDown(Buttons.RightShoulder); } }
        public bool LeftTriggerPressed { get { return IsDown(Buttons.LeftTrigger); } }
        public bool RightTriggerPressed { get { return IsDown(Buttons.RightTrigger); } }

        #endregion

        #region Values

        /// <summary>Left trigger travel, 0..1.</summary>
        public float LeftTriggerValue { get { return m_current.m_left_trigger; } }
        /// <summary>Right trigger travel, 0..1.</summary>
        public float RightTriggerValue { get { return m_current.m_right_trigger; } }
        /// <summary>Left stick X, -1..1; 0 inside the dead zone.</summary>
        public float StickLeftX { get { return m_current.m_left_stick.X; } }

        #endregion

        #region Edges

        public bool AJustPressed { get { return IsJustPressed(Buttons.A); } }
        public bool BJustPressed { get { return IsJustPressed(Buttons.B); } }
        public bool XJustPressed { get { return IsJustPressed(Buttons.X); } }
        public bool YJustPressed { get { return IsJustPressed(Buttons.Y); } }
        public bool StartJustPressed { get { return IsJustPressed(Buttons.Start); } }
        public bool BackJustPressed { get { return IsJustPressed(Buttons.Back); } }
        public bool UpJustPressed { get { return IsJustPressed(Buttons.DPadUp); } }
        public bool DownJustPressed { get { return IsJustPressed(Buttons.DPadDown); } }
        public bool LeftJustPressed { get { return IsJustPressed(Buttons.DPadLeft); } }
        public bool RightJustPressed { get { return IsJustPressed(Buttons.DPadRight); } }
        public bool LeftShoulderJustPressed { get { return IsJustPressed(Buttons.LeftShoulder); } }
        public bool RightShoulderJustPressed { get { return IsJustPressed(Buttons.RightShoulder); } }
        public bool RightStickLeftJustPressed { get { return IsJustPressed(Buttons.RightThumbstickLeft); } }
        public bool RightStickRightJustPressed { get { return IsJustPressed(Buttons.RightThumbstickRight); } }
        public bool BJustReleased { get { return IsJustReleased(Buttons.B); } }
        public bool DownJustReleased { get { return IsJustReleased(Buttons.DPadDown); } }

        #endregion
    }
}
