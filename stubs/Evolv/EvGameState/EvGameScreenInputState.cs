// Stand-in for the Evolv engine's menu input state: the menu actions of the default player's pad
// for this frame.
using System;
using Microsoft.Xna.Framework.Input;
using Evolv.EvInput;

namespace Evolv.EvGameState
{
    /// <summary>
    /// Menu actions read from pad EvEngine.DefaultPlayerIndex; a direction is the d-pad or the
    /// left stick.
    /// </summary>
    public class EvGameScreenInputState
    {
        private readonly EvGamePad m_pad;

        public EvGameScreenInputState()
        {
            m_pad = EvGamePadsManager.GetGamePad(EvEngine.DefaultPlayerIndex);
        }

        /// <summary>A or Start just pressed.</summary>
        public bool MenuSelect { get { return m_pad.IsJustPressed(Buttons.A) || m_pad.IsJustPressed(Buttons.Start); } }
        /// <summary>B or Back just pressed.</summary>
        public bool MenuCancel { get { return m_pad.IsJustPressed(Buttons.B) || m_pad.IsJustPressed(Buttons.Back); } }

        public bool MenuUp { get { return m_pad.IsJustPressed(Buttons.DPadUp) || m_pad.IsJustPressed(Buttons.LeftThumbstickUp); } }
        public bool MenuDown { get { return m_pad.IsJustPressed(Buttons.DPadDown) || m_pad.IsJustPressed(Buttons.LeftThumbstickDown); } }
        public bool MenuLeft { get { return m_pad.IsJustPressed(Buttons.DPadLeft) || m_pad.IsJustPressed(Buttons.LeftThumbstickLeft); } }
        public bool MenuRight { get { return m_pad.IsJustPressed(Buttons.DPadRight) || m_pad.IsJustPressed(Buttons.LeftThumbstickRight); } }

        public bool MenuUpPressed { get { return m_pad.IsDown(Buttons.DPadUp | Buttons.LeftThumbstickUp); } }
        public bool MenuDownPressed { get { return m_pad.IsDown(Buttons.DPadDown | Buttons.LeftThumbstickDown); } }
        public bool MenuLeftPressed { get { return m_pad.IsDown(Buttons.DPadLeft | Buttons.LeftThumbstickLeft); } }
        public bool MenuRightPressed { get { return m_pad.IsDown(Buttons.DPadRight | Buttons.LeftThumbstickRight); } }
    }
}
