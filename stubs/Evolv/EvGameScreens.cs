// Stand-in for the Evolv engine's stock screens: splash (loads the save), loading screen, message
// box, background screen and the trial upsell screen. Pictures are blank placeholders.
using System;
using Microsoft.Xna.Framework;
using Evolv.EvGraphics;

namespace Evolv.EvGameState.EvGameScreens
{
    /// <summary>
    /// First screen: shows the title, asks the game to load the player's save and, once
    /// PlayerSavesLoaded is raised, leaves for the pending screens.
    /// </summary>
    public class EvSplashScreen : EvGameScreen
    {
        private static readonly TimeSpan MIN_DISPLAY_TIME = TimeSpan.FromSeconds(1);

        public static volatile bool PlayerSavesLoaded;

        private TimeSpan m_time;
        private bool m_load_asked;

        public EvSplashScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.3);
        }

        public override void Update(GameTime a_game_time, bool an_other_screen_has_focus, bool a_covered_by_another_screen)
        {
            if (IsExiting)
                return;
            m_time += a_game_time.ElapsedGameTime;
            if (!m_load_asked)
            {
                m_load_asked = true;
                if (EvEngine.m_load_player_data_delagate != null)
                    EvEngine.m_load_player_data_delagate(false);
                else
                    PlayerSavesLoaded = true;
            }
            if (PlayerSavesLoaded && m_time >= MIN_DISPLAY_TIME)
            {
                ExitScreen();
                foreach (EvGameScreen l_screen in ScreenManager.PendingScreens)
                    ScreenManager.AddScreen(l_screen);
                ScreenManager.PendingScreens.Clear();
            }
        }

        public override void Draw(GameTime a_game_time)
        {
            string l_title = EvEngine.GameTitle ?? "";
            ScreenManager.FontManager.DrawString(ref l_title, new Vector2(EvEngine.SCREEN_WIDTH / 2, EvEngine.SCREEN_HEIGHT / 2), new Color(FONT_COLOR, TransitionAlpha), EvFontManager.EvFontAlignment.Center, 0, 1.5f);
        }
    }

    /// <summary>
    /// Exits every screen, waits until they are gone, then adds the screens to load.
    /// </summary>
    public class EvLoadingScreen : EvGameScreen
    {
        private readonly bool m_loading_is_slow;
        private readonly EvGameScreen[] m_screens_to_load;
        private bool m_other_screens_are_gone;

        private EvLoadingScreen(bool a_loading_is_slow, EvGameScreen[] a_screens_to_load)
        {
            m_loading_is_slow = a_loading_is_slow;
            m_screens_to_load = a_screens_to_load;
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
        }

        public static void Load(EvEngine an_engine, EvScreenManager a_screen_manager, bool a_loading_is_slow, params EvGameScreen[] a_screens_to_load)
        {
            foreach (EvGameScreen l_screen in new System.Collections.Generic.List<EvGameScreen>(a_screen_manager.Screens))
                l_screen.ExitScreen();
            EvLoadingScreen l_loading = new EvLoadingScreen(a_loading_is_slow, a_screens_to_load);
            l_loading.Engine = an_engine;
            a_screen_manager.AddScreen(l_loading);
        }

        public override void Update(GameTime a_game_time, bool an_other_screen_has_focus, bool a_covered_by_another_screen)
        {
            if (m_other_screens_are_gone)
            {
                ScreenManager.RemoveScreen(this);
                foreach (EvGameScreen l_screen in m_screens_to_load)
                {
                    if (l_screen != null)
                        ScreenManager.AddScreen(l_screen);
                }
            }
        }

        public override void Draw(GameTime a_game_time)
        {
            // The screens are loaded on the update after the first frame in which this is the only
            // screen left, so the message is seen before the load starts.
            if (ScreenState == EvScreenState.Active && ScreenManager.Screens.Count == 1)
                m_other_screens_are_gone = true;
            if (m_loading_is_slow)
            {
                string l_text = "Loading...";
                ScreenManager.FontManager.DrawString(ref l_text, new Vector2(EvEngine.SCREEN_WIDTH / 2, EvEngine.SCREEN_HEIGHT / 2), new Color(FONT_COLOR, TransitionAlpha), EvFontManager.EvFontAlignment.Center);
            }
        }
    }

    /// <summary>
    /// Modal message: A raises m_accepted_event, B raises m_canceled_event, then it closes.
    /// </summary>
    public class EvMsgBox : EvGameScreen
    {
        private string m_message;

        public event EventHandler<EventArgs> m_accepted_event;
        public event EventHandler<EventArgs> m_canceled_event;

        public EvMsgBox(string a_message)
        {
            m_message = a_message;
            IsPopup = true;
            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
        }

        public override void UpdateInput(EvGameScreenInputState an_input_state)
        {
            if (an_input_state.MenuSelect)
            {
                if (m_accepted_event != null)
                    m_accepted_event(this, EventArgs.Empty);
                ExitScreen();
            }
            else if (an_input_state.MenuCancel)
            {
                if (m_canceled_event != null)
                    m_canceled_event(this, EventArgs.Empty);
                ExitScreen();
            }
        }

        public override void Draw(GameTime a_game_time)
        {
            Vector2 l_center = new Vector2(EvEngine.SCREEN_WIDTH / 2, EvEngine.SCREEN_HEIGHT / 2);
            ScreenManager.DrawRectangle(new Rectangle(140, 260, 1000, 200), new Color(Color.Black, TransitionAlpha * 0.8f / 255));
            ScreenManager.FontManager.DrawString(ref m_message, l_center - new Vector2(0, 30), new Color(FONT_COLOR, TransitionAlpha), EvFontManager.EvFontAlignment.Center, 0, 0.8f);
            string l_buttons = "A: OK   B: Cancel";
            ScreenManager.FontManager.DrawString(ref l_buttons, l_center + new Vector2(0, 40), new Color(FONT_COLOR, TransitionAlpha), EvFontManager.EvFontAlignment.Center, 0, 0.6f);
        }
    }

    /// <summary>A screen with a full-screen background picture (a blank placeholder here).</summary>
    public class EvBackgroundScreen : EvGameScreen
    {
        protected EvTexture m_background;
        private readonly string m_background_texture;

        public EvBackgroundScreen(string a_background_texture)
        {
            m_background_texture = a_background_texture;
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        public override void Initialize()
        {
            m_background = new EvTexture(m_background_texture, ScreenManager);
        }

        public override void Draw(GameTime a_game_time)
        {
            m_background.RenderOnScreen(Point.Zero);
        }
    }

    /// <summary>
    /// Trial upsell: there is no marketplace here, so it tells the player so and the game stays in
    /// trial.
    /// </summary>
    public class EvUpsaleScreen : EvMsgBox
    {
        public EvUpsaleScreen()
            : base("The full game cannot be bought here: the game stays in trial mode.")
        {
        }
    }
}
