using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Evolv;
using Evolv.EvGameState;
using EvSharedStruct;

namespace WipeZero
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class WipeZero : Microsoft.Xna.Framework.Game
    {
        EvEngine engine;
        /// <summary>
        /// A single save object shared by all screens through the static Saves property.
        /// </summary>
        private static global::WipeZero.Game.WipeZeroSave m_saves;

        public static global::WipeZero.Game.WipeZeroSave Saves { get { return WipeZero.m_saves; } set { WipeZero.m_saves = value; } }

        public WipeZero()
        {
            Content.RootDirectory = "Content";
            Evolv.EvEngine.GameTitle = "ARCNinjaEdition";
            engine = new EvEngine(this);
            // The save object is built before the engine can call LoadData through the delegate,
            // which reads Saves.
            m_saves = new Game.WipeZeroSave();

            // The save class reaches the engine through this static field, so it must be set
            // before any load or save runs.
            Game.WipeZeroSave.s_engine = engine;
            // The engine calls back here to load player data; a_do_not_save is passed straight to
            // the save object.
            Evolv.EvEngine.m_load_player_data_delagate = new Evolv.EvEngine.EvLoadPlayerDataDelegate(LoadData);
        }

        public void LoadData(bool a_do_not_save)
        {
            Saves.LoadData(a_do_not_save);
        }


        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            // The main menu is queued as the first screen before base.Initialize, which
            // initializes the components.
            engine.AddPendingScreen(new GameScreens.MainMenuScreen(engine));
            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }
    }
}
