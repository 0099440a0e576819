// Stand-in for the Evolv engine's screen manager: the stack of game screens, their input and the
// 2D drawing queue flushed once per frame (the screens draw from Update as well as Draw).
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Evolv.EvGraphics;
using Evolv.EvInput;

namespace Evolv.EvGameState
{
    public class EvScreenManager
    {
        private readonly EvEngine m_engine;
        private readonly List<EvGameScreen> m_screens = new List<EvGameScreen>();
        /// <summary>Drawings with their layer: each screen's pictures, then its text, screen above screen.</summary>
        private readonly List<KeyValuePair<int, Action<SpriteBatch>>> m_draw_queue = new List<KeyValuePair<int, Action<SpriteBatch>>>();
        private int m_layer;
        private SpriteBatch m_sprite_batch;
        private Texture2D m_blank;
        private float m_fade_time;
        private float m_fade_duration;
        private bool m_content_loaded;

        /// <summary>Screens queued before start-up, shown after the splash screen.</summary>
        internal readonly List<EvGameScreen> PendingScreens = new List<EvGameScreen>();

        /// <summary>Game time since the last button or key was pressed (the demo idle time-out).</summary>
        internal TimeSpan IdleTime { get; private set; }

        private static readonly Color CLEAR_COLOR = new Color(16, 24, 40);

        public EvScreenManager(EvEngine an_engine)
        {
            m_engine = an_engine;
            GlobalResources = new EvGlobalResources();
        }

        public Game Game { get { return m_engine.Game; } }

        public EvFontManager FontManager { get { return m_engine.FontManager; } }

        public EvGlobalResources GlobalResources { get; private set; }

        internal EvEngine Engine { get { return m_engine; } }

        internal IList<EvGameScreen> Screens { get { return m_screens; } }

        public void AddScreen(EvGameScreen a_screen)
        {
            a_screen.ScreenManager = this;
            if (a_screen.Engine == null)
                a_screen.Engine = m_engine;
            a_screen.IsExiting = false;
            a_screen.Initialize();
            if (m_content_loaded)
                a_screen.LoadContent();
            m_screens.Add(a_screen);
        }

        public void RemoveScreen(EvGameScreen a_screen)
        {
            if (m_screens.Remove(a_screen) && m_content_loaded)
                a_screen.UnloadContent();
        }

        /// <summary>A full-screen fade to black and back over a_duration seconds.</summary>
        public void StartFadeTransitionScreen(float a_duration)
        {
            m_fade_duration = a_duration;
            m_fade_time = a_duration;
        }

        internal void LoadContent()
        {
            m_sprite_batch = new SpriteBatch(Game.GraphicsDevice);
            m_blank = new Texture2D(Game.GraphicsDevice, 1, 1);
            m_blank.SetData(new[] { Color.White });
            m_content_loaded = true;
            foreach (EvGameScreen l_screen in m_screens.ToArray())
                l_screen.LoadContent();
        }

        public void Update(GameTime a_game_time)
        {
            IdleTime = EvGamePadsManager.InputThisFrame ? TimeSpan.Zero : IdleTime + a_game_time.ElapsedGameTime;
            if (m_fade_time > 0)
                m_fade_time = Math.Max(0, m_fade_time - (float)a_game_time.ElapsedGameTime.TotalSeconds);

            EvGameScreenInputState l_input = new EvGameScreenInputState();
            List<EvGameScreen> l_to_update = new List<EvGameScreen>(m_screens);
            bool l_other_screen_has_focus = false;
            bool l_covered = false;

            // The top screen updates first and takes the input; the ones under it are covered
            // unless it is a pop-up.
            for (int i = l_to_update.Count - 1; i >= 0; i--)
            {
                EvGameScreen l_screen = l_to_update[i];
                if (!m_screens.Contains(l_screen))
                    continue;
                m_layer = 2 * i;
                l_screen.UpdateTransition(a_game_time, l_other_screen_has_focus, l_covered);
                l_screen.Update(a_game_time, l_other_screen_has_focus, l_covered);
                if (l_screen.ScreenState == EvScreenState.TransitionOn || l_screen.ScreenState == EvScreenState.Active)
                {
                    if (!l_other_screen_has_focus)
                    {
                        l_other_screen_has_focus = true;
                        // A screen that has just asked to leave keeps the focus but takes no more input.
                        if (!l_screen.IsExiting)
                            l_screen.UpdateInput(l_input);
                    }
                    if (!l_screen.IsPopup)
                        l_covered = true;
                }
            }
        }

        public void Draw(GameTime a_game_time)
        {
            Game.GraphicsDevice.Clear(CLEAR_COLOR);
            EvGameScreen[] l_screens = m_screens.ToArray();
            for (int i = 0; i < l_screens.Length; i++)
            {
                m_layer = 2 * i;
                if (l_screens[i].ScreenState != EvScreenState.Hidden)
                    l_screens[i].Draw(a_game_time);
            }
            m_layer = int.MaxValue - 1;
            if (m_fade_time > 0)
            {
                float l_alpha = 1f - Math.Abs(2f * m_fade_time / m_fade_duration - 1f);
                DrawRectangle(new Rectangle(0, 0, EvEngine.SCREEN_WIDTH, EvEngine.SCREEN_HEIGHT), Color.Black * l_alpha);
            }

            m_sprite_batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            foreach (KeyValuePair<int, Action<SpriteBatch>> l_draw in m_draw_queue.OrderBy(d => d.Key))
                l_draw.Value(m_sprite_batch);
            m_sprite_batch.End();
            m_draw_queue.Clear();
        }

        /// <summary>
        /// Queues a 2D drawing; the queue is drawn at the end of the frame, each screen's text over
        /// its pictures (the font manager draws last).
        /// </summary>
        internal void Queue(Action<SpriteBatch> a_draw, bool an_is_text = false)
        {
            if (m_content_loaded)
                m_draw_queue.Add(new KeyValuePair<int, Action<SpriteBatch>>(an_is_text ? m_layer + 1 : m_layer, a_draw));
        }

        internal void DrawRectangle(Rectangle a_rectangle, Color a_color)
        {
            Queue(b => b.Draw(m_blank, a_rectangle, a_color));
        }
    }

    /// <summary>Shared UI textures; the button pictures are blank placeholders.</summary>
    public class EvGlobalResources
    {
        public Texture2D LeftThumbstickLeftRightButton { get { return null; } }
        public Texture2D LeftThumbstickUpDownButton { get { return null; } }
    }
}
