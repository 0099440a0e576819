// Stand-in for the Evolv engine core: the engine component that owns the graphics device (1280x720)
// and runs the screens, sound, input, high scores and the debug console. Draws no 3D.
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Evolv.EvDebug;
using Evolv.EvGameState;
using Evolv.EvGameState.EvGameScreens;
using Evolv.EvGraphics;
using Evolv.EvHighScores;
using Evolv.EvInput;
using Evolv.EvSound;

namespace Evolv
{
    public partial class EvEngine : DrawableGameComponent
    {
        public const int SCREEN_WIDTH = 1280;
        public const int SCREEN_HEIGHT = 720;

        public delegate void EvLoadPlayerDataDelegate(bool a_do_not_save);

        /// <summary>
        /// Called by the splash screen to load the player's save; the save raises
        /// EvSplashScreen.PlayerSavesLoaded when done.
        /// </summary>
        public static EvLoadPlayerDataDelegate m_load_player_data_delagate;

        public static string GameTitle { get; set; }

        /// <summary>One pad plays; the keyboard is mapped onto it.</summary>
        public static PlayerIndex DefaultPlayerIndex { get { return PlayerIndex.One; } }

        public static StorageDevice StorageDevice { get; set; }

        private GraphicsDeviceManager m_graphics;
        private EvHighScoreComponent m_high_score_component;

        public EvEngine(Game a_game)
            : base(a_game)
        {
            m_graphics = new GraphicsDeviceManager(a_game);
            m_graphics.PreferredBackBufferWidth = SCREEN_WIDTH;
            m_graphics.PreferredBackBufferHeight = SCREEN_HEIGHT;

            ScreenManager = new EvScreenManager(this);
            FontManager = new EvFontManager(ScreenManager);
            SoundManager = new EvSoundManager();
            m_high_score_component = new EvHighScoreComponent(a_game);

            a_game.Components.Add(this);
            a_game.Components.Add(m_high_score_component);

            // The splash screen comes first; it loads the save and then shows the pending screens.
            ScreenManager.AddScreen(new EvSplashScreen());

            InitializeWorld();
        }

        public EvScreenManager ScreenManager { get; private set; }

        public EvFontManager FontManager { get; private set; }

        public EvSoundManager SoundManager { get; private set; }

        public EvHighScoreComponent GetHighScoreComponent()
        {
            return m_high_score_component;
        }

        /// <summary>Queues a screen shown once the splash screen has loaded the save.</summary>
        public void AddPendingScreen(EvGameScreen a_screen)
        {
            ScreenManager.PendingScreens.Add(a_screen);
        }

        /// <summary>Clears the back buffer for the frame being drawn.</summary>
        public void ClearScreen(Color a_color)
        {
            Game.GraphicsDevice.Clear(a_color);
        }

        /// <summary>The glow post-process draws nothing here.</summary>
        public void ActivateGlow()
        {
        }

        partial void InitializeWorld();
        partial void UpdateWorld(GameTime a_game_time);

        protected override void LoadContent()
        {
            FontManager.Load(Game.Content);
            ScreenManager.LoadContent();
        }

        public override void Update(GameTime a_game_time)
        {
            EvGamePadsManager.Update();
            UpdateFrame(a_game_time);
        }

        /// <summary>Everything a frame updates once the input has been read.</summary>
        internal void UpdateFrame(GameTime a_game_time)
        {
            EvDebugCommand.Update();
            UpdateWorld(a_game_time);
            ScreenManager.Update(a_game_time);
        }

        public override void Draw(GameTime a_game_time)
        {
            ScreenManager.Draw(a_game_time);
        }
    }
}
