#region Using declarations
using System;
using System.IO;

using Microsoft.Xna.Framework;
using static WipeZero.WipeZero;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Evolv.EvGameState.EvGameScreens;
using Evolv.EvGameState.EvGameScreens.EvMenuScreens;
using Evolv.EvGameState.EvGameScreens.EvMenuItems;
using Evolv.EvGraphics;
using Evolv;

using EvSharedStruct;

using Race = WipeZero.Game.Race;
#endregion

namespace WipeZero.GameScreens
{
    /// <summary>
    /// The main menu screen is the first screen displayed by the game.
    /// </summary>
    class MainMenuScreen : EvRouletteMenu
    {
        #region Constants

        private string MAIN_MENU_BACKGROUND_NAME = "BGmenu";
        private string BACKGROUND_NAME = "BGblank";

        #endregion

        #region Members
        private WipeZeroSettings m_settings;

        //game music
        private Cue game_music; 

        //Background texture
        protected EvTexture m_background_texture;

        private EvRouletteMenuItem m_buy_entry;
        #endregion

        public MainMenuScreen(EvEngine an_engine)
            : base("Main Menu", "menuCursor", an_engine)
        {
            EvRouletteMenuItem single_race = new EvRouletteMenuItem("Single Race", "", BACKGROUND_NAME);
            EvRouletteMenuItem championship = new EvRouletteMenuItem("Championship", "", BACKGROUND_NAME);
            EvRouletteMenuItem time_trial = new EvRouletteMenuItem("Time Trial", "", BACKGROUND_NAME);
            EvRouletteMenuItem high_scores = new EvRouletteMenuItem("High Scores", "", BACKGROUND_NAME);
            EvRouletteMenuItem options = new EvRouletteMenuItem("Options", "", BACKGROUND_NAME);
            EvRouletteMenuItem credits = new EvRouletteMenuItem("Credits", "", BACKGROUND_NAME);

            SetEntryParameters(single_race);
            SetEntryParameters(championship);
            SetEntryParameters(time_trial);
            SetEntryParameters(high_scores);
            SetEntryParameters(options);
            SetEntryParameters(credits);

            single_race.m_on_selected_event += OnSimpleRaceSelection;
            championship.m_on_selected_event += OnChampionshipSelection;
            time_trial.m_on_selected_event += OnTimeTrialSelection;
            high_scores.m_on_selected_event += OnHighScoreSelection;
            options.m_on_selected_event += OnOptionsSelection;
            credits.m_on_selected_event += OnCreditsSelection;

            MenuEntries.Add(single_race);
            MenuEntries.Add(championship);
            MenuEntries.Add(time_trial);
            MenuEntries.Add(high_scores);
            MenuEntries.Add(options);
            MenuEntries.Add(credits);

            // Only a trial offers to buy the game; Update removes the entry once it is bought.
            if (Guide.IsTrialMode)
            {
                m_buy_entry = new EvRouletteMenuItem(GameResource.BuyGameStatus, GameResource.BuyGame, BACKGROUND_NAME);
                SetEntryParameters(m_buy_entry);
                m_buy_entry.m_on_selected_event += OnBuyGame;
                MenuEntries.Add(m_buy_entry);
            }

            MenuPositionX = 250;
            MenuPositionY = 330;
            TitleColor = Color.Chartreuse;

            TransitionOnTime = TimeSpan.FromSeconds(0.2f);
        }

        #region Events handling

        /// <summary>
        /// When the user escape the game, which is an event in the parent class, please
        /// ask him confirmation about the fact that he wants to quit the game.
        /// </summary>
        protected override void OnCancel()
        {
            // Cancelling does not leave straight away; it raises the quit confirmation instead.
            OnQuitGameConfirmationMsg(this, EventArgs.Empty);
        }

        /// <summary>
        /// Event handler for when the Play menu entry is selected.
        /// </summary>
        protected void OnPlayGuitar(object a_sender, EventArgs an_arg)
        {
            ScreenManager.StartFadeTransitionScreen(1f);
        }

        /// <summary>
        /// Event handler for when the Single Race menu entry is selected.
        /// </summary>
        protected void OnSimpleRaceSelection(object a_sender, EventArgs an_arg)
        {
            ScreenManager.StartFadeTransitionScreen(1f);
            ScreenManager.AddScreen(new RaceSelectionScreen(Engine, Saves.GetData, Race.RaceType.NORMAL, m_settings));
        }

        /// <summary>
        /// Event handler for when the Championship menu entry is selected.
        /// </summary>
        protected void OnChampionshipSelection(object a_sender, EventArgs an_arg)
        {
            ScreenManager.StartFadeTransitionScreen(1f);
            ScreenManager.AddScreen(new ChampionshipSelectionScreen(Engine, Saves.GetData, m_settings));
        }

        /// <summary>
        /// Event handler for when the Time Trial menu entry is selected.
        /// </summary>
        protected void OnTimeTrialSelection(object a_sender, EventArgs an_arg)
        {
            ScreenManager.StartFadeTransitionScreen(1f);
            ScreenManager.AddScreen(new RaceSelectionScreen(Engine, Saves.GetData, Race.RaceType.TIME_TRIAL, m_settings));
        }

        /// <summary>
        /// Event handler for when the High score menu entry is selected.
        /// </summary>
        protected void OnHighScoreSelection(object a_sender, EventArgs an_arg)
        {
            // In trial mode the high score screen still opens, but only after the user accepts the
            // message box. When the game is bought it opens at once.
            if (Guide.IsTrialMode)
            {
                //Inform the user about the fact that he will not be able to access
                //highscore system
                EvMsgBox msg_box = new EvMsgBox("Online highscores are disabled in trial mode.");
                msg_box.m_accepted_event += OnTrialHighScore;
                ScreenManager.AddScreen(msg_box);
            }
            else
            {
                // This reuses the same handler so both paths open the high score screen the same
                // way.
                OnTrialHighScore(a_sender, an_arg);
            }
        }
        /// <summary>
        /// Opens the high score screen.
        /// </summary>
        protected void OnTrialHighScore(object a_sender, EventArgs an_arg)
        {
            ScreenManager.StartFadeTransitionScreen(1f);
            ScreenManager.AddScreen(new EvHighScoreScreen(Engine));
        }

        /// <summary>
        /// Event handler for when the Options menu entry is selected.
        /// </summary>
        protected void OnOptionsSelection(object a_sender, EventArgs an_arg)
        {
            ScreenManager.StartFadeTransitionScreen(1f);
            ScreenManager.AddScreen(new OptionsScreen(Engine, Saves.GetData, null));
        }

        /// <summary>
        /// Event handler for when the Credits menu entry is selected.
        /// </summary>
        protected void OnCreditsSelection(object a_sender, EventArgs an_arg)
        {
            ScreenManager.StartFadeTransitionScreen(1f);
            ScreenManager.AddScreen(new GameCreditsScreen());
        }

        #endregion

        #region Methods

        private void SetEntryParameters(EvRouletteMenuItem a_menu_entry)
        {
            // Zero alpha makes unselected entries fully transparent, so only the selected entry
            // stands out.
            a_menu_entry.UnselectedEntryColor = new Color(Color.Black, 0);
            a_menu_entry.SelectedEntryColor = Color.White;
            a_menu_entry.StateBarColor = Color.PowderBlue;
            a_menu_entry.StateBarFontSize = 0.85f;
            // This position is in screen pixels.
            a_menu_entry.StateBarPosition = new Vector2(500, 550);
            a_menu_entry.YSpaceBetweenEntries = 5.0f;
            a_menu_entry.FontSize = 1.0f;
            a_menu_entry.BackgroundInflateFactor = 0.05f;
            a_menu_entry.BackgroundOffset = new Point(-20, 5);
        }

        #endregion

        #region General Overrides
        /// <summary>
        /// Initializes the screen.
        /// </summary>
        public override void Initialize()
        {
            //We need high score system
            Engine.GetHighScoreComponent().Enabled = true;

            //Create the back ground texture:
            m_background_texture = new EvTexture(MAIN_MENU_BACKGROUND_NAME, ScreenManager);

            // The base initialization runs after the background texture exists and before the
            // volumes are applied.
            base.Initialize();
            
            //Set up sound volume according to value defined in user's options
            if (Saves.GetData != null)
            {
                Engine.SoundManager.SetVolume("Music", Saves.GetData.m_musicVolume);
                Engine.SoundManager.SetVolume("Default", Saves.GetData.m_fXVolume);
            }
            else
            {
                Engine.SoundManager.SetVolume("Music", Saves.m_musicVolume);
                Engine.SoundManager.SetVolume("Default", Saves.m_fXVolume);
            }
        }

        /// <summary>
        /// The Activity Load
        /// </summary>
        public override void LoadContent()
        {
            if (m_content == null)
            {
                // The content manager is created only once, so reloading the screen reuses it
                // instead of making a new one.
                m_content = new ContentManager(ScreenManager.Game.Services, EvDirectories.ContentDirectory);
            }

            //Load Background
            m_background_texture.Load(m_content);

            // The settings are loaded here and later handed to the race and championship screens.
            // Those handlers rely on this method having run first.
            m_settings = m_content.Load<WipeZeroSettings>(Path.Combine(EvDirectories.ContentDirectory, "Settings/GameSettings"));

            //Loading sounds
            Engine.SoundManager.SetStreamedWaveBank("MusicBank.xwb");

            base.LoadContent();
        }

        public override void UnloadContent()
        {
            // This unloads everything loaded through this content manager, including the
            // background texture and the settings.
            m_content.Unload();
        }

        /// <summary>
        /// Update the Activity
        /// </summary>
        /// <param name="a_game_time">provides gametime snapshot</param>
        public override void Update(GameTime a_game_time,
                                    bool an_other_screen_has_focus,
                                    bool a_covered_by_another_screen)
        {
            //Remove the pay item if the user has buy the game
            if (!Guide.IsTrialMode && m_buy_entry != null)
            {
                // This runs each frame while the screen updates, so the entry disappears as soon
                // as the purchase is seen. Clearing the field afterwards makes the removal happen
                // only once.
                MenuEntries.Remove(m_buy_entry);
                m_buy_entry = null;
                // Removing an entry shifts the later ones down, so the old index could point past
                // the end or at a different entry; resetting to the first entry keeps the
                // selection valid.
                SelectedEntryIndex = 0;
            }

            // The cue is kept so the menu music starts only once, on the first update, and is not
            // restarted every frame.
            if (game_music == null)
            {
                game_music = Engine.SoundManager.PlayGameMusic("trackMenu");
            }

            // The buy entry is removed before the base update, so the menu never handles input for
            // an entry that is about to be dropped.
            base.Update(a_game_time, an_other_screen_has_focus, a_covered_by_another_screen);

            // This runs after the base update on every frame, so the demo timeout is checked even
            // while the menu is idle.
            QuitDemoIfTimeOut(a_game_time);
        }

        /// <summary>
        /// Display the game
        /// </summary>
        /// <param name="a_game_time">provides gametime snapshot</param>
        public override void Draw(GameTime a_game_time)
        {
            // The background is rendered before the base draw, so the menu entries appear on top
            // of it.
            Display();

            base.Draw(a_game_time);
        }

        private void Display()
        {
            m_background_texture.RenderOnScreen(Point.Zero);
        }
        #endregion
    }
}
