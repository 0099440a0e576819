// Stand-in for the Evolv engine's game screen base class: transitions, exit, input hook, the trial
// buy path and the trial's idle time-out.
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Evolv.EvGameState.EvGameScreens;

namespace Evolv.EvGameState
{
    public enum EvScreenState
    {
        TransitionOn,
        Active,
        TransitionOff,
        Hidden,
    }

    public abstract class EvGameScreen
    {
        public static Color FONT_COLOR = new Color(220, 220, 220);

        /// <summary>A trial session left this long without input ends the game.</summary>
        public static readonly TimeSpan DEMO_TIME_OUT = TimeSpan.FromMinutes(3);

        protected EvEngine m_engine;
        protected ContentManager m_content;

        private float m_transition_position = 1f;

        public EvEngine Engine
        {
            get { return m_engine; }
            set { m_engine = value; }
        }

        public EvScreenManager ScreenManager { get; internal set; }

        public TimeSpan TransitionOnTime { get; set; }

        public TimeSpan TransitionOffTime { get; set; }

        public EvScreenState ScreenState { get; private set; } = EvScreenState.TransitionOn;

        /// <summary>0 while the screen is hidden, 255 once it is fully shown.</summary>
        public byte TransitionAlpha { get { return (byte)(255 - m_transition_position * 255); } }

        public bool IsExiting { get; internal set; }

        /// <summary>A pop-up leaves the screens under it uncovered.</summary>
        internal protected bool IsPopup { get; protected set; }

        private bool m_has_focus;

        public bool IsActive { get { return m_has_focus && (ScreenState == EvScreenState.TransitionOn || ScreenState == EvScreenState.Active); } }

        public virtual void Initialize() { }

        public virtual void LoadContent() { }

        public virtual void UnloadContent() { }

        internal void UpdateTransition(GameTime a_game_time, bool an_other_screen_has_focus, bool a_covered_by_another_screen)
        {
            m_has_focus = !an_other_screen_has_focus;
            if (IsExiting)
            {
                ScreenState = EvScreenState.TransitionOff;
                if (!Transition(a_game_time, TransitionOffTime, 1))
                    ScreenManager.RemoveScreen(this);
            }
            else if (a_covered_by_another_screen)
            {
                ScreenState = Transition(a_game_time, TransitionOffTime, 1) ? EvScreenState.TransitionOff : EvScreenState.Hidden;
            }
            else
            {
                ScreenState = Transition(a_game_time, TransitionOnTime, -1) ? EvScreenState.TransitionOn : EvScreenState.Active;
            }
        }

        private bool Transition(GameTime a_game_time, TimeSpan a_time, int a_direction)
        {
            float l_delta = a_time == TimeSpan.Zero ? 1 : (float)(a_game_time.ElapsedGameTime.TotalMilliseconds / a_time.TotalMilliseconds);
            m_transition_position = MathHelper.Clamp(m_transition_position + l_delta * a_direction, 0, 1);
            return a_direction < 0 ? m_transition_position > 0 : m_transition_position < 1;
        }

        public virtual void Update(GameTime a_game_time, bool an_other_screen_has_focus, bool a_covered_by_another_screen) { }

        public virtual void UpdateInput(EvGameScreenInputState an_input_state) { }

        public virtual void Draw(GameTime a_game_time) { }

        /// <summary>Starts the transition off; the screen leaves the stack once it ends.</summary>
        public void ExitScreen()
        {
            if (TransitionOffTime == TimeSpan.Zero)
                ScreenManager.RemoveScreen(this);
            IsExiting = true;
        }

        /// <summary>The buy path: there is no marketplace here, so the upsell screen only says so.</summary>
        public virtual void OnBuyGame(object a_sender, EventArgs an_args)
        {
            ScreenManager.AddScreen(new EvUpsaleScreen());
        }

        /// <summary>Ends a trial session once it has been left without input for DEMO_TIME_OUT.</summary>
        public void QuitDemoIfTimeOut(GameTime a_game_time)
        {
            if (Guide.IsTrialMode && ScreenManager.IdleTime >= DEMO_TIME_OUT)
                ScreenManager.Game.Exit();
        }

        /// <summary>The A / B hints at the bottom of the screen.</summary>
        public void DrawNavigationButtons()
        {
            string l_text = "A: Select   B: Back";
            ScreenManager.FontManager.DrawString(ref l_text, new Vector2(EvEngine.SCREEN_WIDTH / 2, 680), new Color(FONT_COLOR, TransitionAlpha), Evolv.EvGraphics.EvFontManager.EvFontAlignment.Center, 0, 0.6f);
        }
    }
}
