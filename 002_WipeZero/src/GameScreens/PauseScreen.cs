/*
 * Pause menu shown over a running race, with entries in this order: return to game, restart,
 * options and return to main menu. Each way back to the race closes the menu, unpauses the engine
 * world and resumes the game screen. In a championship, a restart uses up one retry and is refused
 * with a locked sound when no retries are left. Pressing Start also closes the menu, unless
 * another screen such as Options has focus. The background image is drawn before the menu entries.
 */
using Microsoft.Xna.Framework;
using static WipeZero.WipeZero;
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Evolv.EvInput;
using Evolv.EvGraphics;
using Evolv.EvGameState;
using Evolv.EvGameState.EvGameScreens.EvMenuScreens;
using Evolv.EvAudio;
using Evolv.EvGameState.EvGameScreens.EvMenuItems;
using WipeZero.Game;

namespace WipeZero.GameScreens
{
    public class PauseScreen : EvRouletteMenu
    {
        const string BACKGROUND_NAME = "sousmenu";
        GameScreen m_game_screen;
        /// <summary>
        /// Null outside a championship; this decides how restarts work.
        /// </summary>
        Championship m_championship;
        EvTexture m_background_texture;

        public PauseScreen(Evolv.EvEngine an_engine, GameScreen a_game_screen, Championship a_championship, WipeZeroSave a_saves)
            : base("Pause", "menuCursor", an_engine)
        {

            m_game_screen = a_game_screen;
            m_championship = a_championship;

            EvRouletteMenuItem returnToGame = new EvRouletteMenuItem("Return to game", "", BACKGROUND_NAME);

            EvRouletteMenuItem quit = new EvRouletteMenuItem("Return to main menu", "", BACKGROUND_NAME);

            EvRouletteMenuItem reset;
            if (m_championship != null)
            {
                // The retry count in the label is read once, when the menu is built.
                reset = new EvRouletteMenuItem("Restart : " + m_championship.RetryNumber, "", BACKGROUND_NAME);
            }
            else
            {
                reset = new EvRouletteMenuItem("Restart", "", BACKGROUND_NAME);
            }

            EvRouletteMenuItem options = new EvRouletteMenuItem("Options", "", BACKGROUND_NAME);

            // Items are styled before being added; the add order below sets the display order,
            // which differs from the creation order.
            SetEntryParameters(returnToGame);
            SetEntryParameters(quit);
            SetEntryParameters(reset);
            SetEntryParameters(options);

            returnToGame.m_on_selected_event += OnReturnToGame;
            quit.m_on_selected_event += OnReturnToMainMenu;
            reset.m_on_selected_event += OnReset;
            options.m_on_selected_event += OnOptions;

            MenuEntries.Add(returnToGame);
            MenuEntries.Add(reset);
            MenuEntries.Add(options);
            MenuEntries.Add(quit);

            MenuPositionX = 360;
            MenuPositionY = 345;
            TitleColor = Color.Chartreuse;

            TransitionOnTime = TimeSpan.FromSeconds(0.2f);

            m_background_texture = new EvTexture("BGpause", Engine.ScreenManager);
        }

        public override void LoadContent()
        {
            // A content manager is created only when none exists, so reloading keeps the same one.
            if (m_content == null)
            {
                m_content = new ContentManager(ScreenManager.Game.Services, EvSharedStruct.EvDirectories.ContentDirectory);
            }

            m_background_texture.Load(m_content);

            base.LoadContent();
        }

        public override void UnloadContent()
        {
            if (m_content != null)
            {
                m_content.Unload();
            }
            base.UnloadContent();
        }

        /// <summary>
        /// Cancelling the menu counts as returning to the game.
        /// </summary>
        protected override void OnCancel()
        {
            m_engine.PauseWorld = false;
            m_game_screen.Resume();
            base.OnCancel();
        }

        /// <summary>
        /// In a championship the retry count is decremented before the race is reset; with zero
        /// retries left, the menu stays open. Outside a championship, restarts are unlimited.
        /// </summary>
        protected void OnReset(object a_sender, EventArgs an_arg)
        {
            if (m_championship != null)
            {
                if (m_championship.RetryNumber > 0)
                {
                    m_championship.RetryNumber--;
                    ScreenManager.StartFadeTransitionScreen(1.0f);
                    ExitScreen();
                    m_game_screen.Resume();
                    m_engine.PauseWorld = false;
                    m_game_screen.ResetRace();
                }
                else
                {
                    Engine.SoundManager.Play2DCue("menu_locked");
                }
            }
            else
            {
                ScreenManager.StartFadeTransitionScreen(1.0f);
                ExitScreen();
                m_game_screen.Resume();
                m_engine.PauseWorld = false;
                m_game_screen.ResetRace();
            }
        }

        /// <summary>
        /// Options opens over this menu without closing it, so the pause menu is still there on
        /// return.
        /// </summary>
        protected void OnOptions(object a_sender, EventArgs an_arg)
        {
            ScreenManager.StartFadeTransitionScreen(1.0f);

            Engine.ScreenManager.AddScreen(new OptionsScreen(Engine, Saves.GetData, m_game_screen.Player));

        }

        protected void OnReturnToGame(object a_sender, EventArgs an_arg)
        {
            ScreenManager.StartFadeTransitionScreen(1.0f);
            ExitScreen();
            m_game_screen.Resume();
            m_engine.PauseWorld = false;
        }

        /// <summary>
        /// Resets the game world and stops all sounds, then loads the main menu through a loading
        /// screen instead of resuming the race.
        /// </summary>
        protected void OnReturnToMainMenu(object a_sender, EventArgs an_arg)
        {
            ScreenManager.StartFadeTransitionScreen(1.0f);
            m_engine.PauseWorld = false;
            m_engine.ResetGameWorld();
            m_engine.SoundManager.StopAll();
            Evolv.EvGameState.EvGameScreens.EvLoadingScreen.Load(m_engine, m_engine.ScreenManager, true, new MainMenuScreen(m_engine));
        }

        void SetEntryParameters(EvRouletteMenuItem a_menu_entry)
        {
            // Unselected entries use fully transparent black, so only the selected entry shows in
            // white.
            a_menu_entry.UnselectedEntryColor = new Color(Color.Black, 0);
            a_menu_entry.SelectedEntryColor = Color.White;
            a_menu_entry.StateBarColor = Color.PowderBlue;
            a_menu_entry.StateBarFontSize = 0.85f;
            a_menu_entry.StateBarPosition = new Vector2(500.0f, 550.0f);
            a_menu_entry.YSpaceBetweenEntries = 5f;
            a_menu_entry.FontSize = 1f;
            a_menu_entry.BackgroundInflateFactor = 0.05f;
            a_menu_entry.BackgroundOffset = new Point(-20, 5);
        }

        public override void Update(GameTime a_game_time, bool an_other_screen_has_focus, bool a_covered_by_another_screen)
        {
            // Vibrations are stopped on every frame while paused.
            EvGamePadsManager.StopAllVibrations();
            if (EvGamePadsManager.GetGamePad(Evolv.EvEngine.DefaultPlayerIndex).StartJustPressed && !an_other_screen_has_focus)
            {
                ExitScreen();
                m_engine.PauseWorld = false;
                m_game_screen.Resume();
            }
            base.Update(a_game_time, an_other_screen_has_focus, a_covered_by_another_screen);
            QuitDemoIfTimeOut(a_game_time);
        }

        public override void Draw(GameTime a_game_time)
        {
            // The background goes first so the menu drawn by the base class appears on top of it.
            Display();
            base.Draw(a_game_time);
        }

        void Display()
        {
            m_background_texture.RenderOnScreen(Point.Zero);
        }
    }

}
