/*
 * Shows a roulette menu of three difficulty entries for a race whose ship, race, race type and
 * championship are passed to the constructor. Choosing any entry runs one shared handler, which
 * starts a fade and hands a new GameScreen to the loading screen, with the selected entry's text
 * as the difficulty. Initialize creates the background texture, LoadContent loads it through a
 * content manager, and Draw renders it under the menu until the screen starts exiting. Each Update
 * also stops all gamepad vibrations and runs the base demo time-out check.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using EvSharedStruct;
using Evolv;
using Evolv.EvGameState;
using Evolv.EvGameState.EvGameScreens.EvMenuScreens;
using Evolv.EvGraphics;
using EvGameScreens = Evolv.EvGameState.EvGameScreens;

namespace WipeZero.GameScreens
{
    public class DifficultySelectionScreen:EvRouletteMenu
    {
        /// <summary>
        /// Asset name of the full-screen background drawn by Display, not the per-entry background.
        /// </summary>
        private const String MAIN_MENU_BACKGROUND_NAME = "BGDifficultySelect";
        /// <summary>
        /// Asset name given to every roulette entry as its own background.
        /// </summary>
        private const String BACKGROUND_NAME = "sousmenu";
        String m_race_selected;
        String m_ship_selected;
        WipeZeroSettings m_settings;

        /// <summary>
        /// Race type and championship are stored only to be passed unchanged to the GameScreen
        /// built in OnDifficultySelection.
        /// </summary>
        global::WipeZero.Game.Race.RaceType m_type;
        String m_championship;

        protected EvTexture m_background_texture;

        public DifficultySelectionScreen(EvEngine an_engine, global::WipeZero.Game.WipeZeroSave a_saves,
            WipeZeroSettings a_settings, global::WipeZero.Game.Race.RaceType a_type, String a_selectedShip, String a_selectedRace, String a_championship)
            : base("Difficulty", "menuCursor", an_engine)
        {
            m_type = a_type;
            m_championship = a_championship;

            m_race_selected = a_selectedRace;
            m_ship_selected = a_selectedShip;

            m_settings = a_settings;

            TransitionOnTime = TimeSpan.FromSeconds(0.2f);

            BackgroundSize = new Point(128, 128);
            SelectedEntryPad = 200;
            HalfMaxEntries = 3;
            MaxTransitionTime = 0.27f;
            SelectionTextureOffset = new Point(-10, 0);


            EvGameScreens.EvMenuItems.EvRouletteMenuItem lt_menu_entry;
            lt_menu_entry = new EvGameScreens.EvMenuItems.EvRouletteMenuItem("Recruit", "The best way to start Antigrav Racing", BACKGROUND_NAME);
            SetEntryParameters(lt_menu_entry);
            
            MenuEntries.Add(lt_menu_entry);

            // All three entries share this handler, so the entry chosen is told apart only by
            // SelectedEntryIndex inside it.
            lt_menu_entry.m_on_selected_event += new EventHandler<EventArgs>(OnDifficultySelection);

            lt_menu_entry = new EvGameScreens.EvMenuItems.EvRouletteMenuItem("Pilot", "Medium difficulty for seasoned players", BACKGROUND_NAME);
            SetEntryParameters(lt_menu_entry);
            MenuEntries.Add(lt_menu_entry);
            lt_menu_entry.m_on_selected_event += new EventHandler<EventArgs>(OnDifficultySelection);

            lt_menu_entry = new EvGameScreens.EvMenuItems.EvRouletteMenuItem("Ace", "The real challenge for the veterans", BACKGROUND_NAME);
            SetEntryParameters(lt_menu_entry);
            MenuEntries.Add(lt_menu_entry);
            lt_menu_entry.m_on_selected_event += new EventHandler<EventArgs>(OnDifficultySelection);
            MenuPositionX = 250;
            MenuPositionY = 280;

            TitleColor = Color.Chartreuse;
        }

        private void SetEntryParameters(EvGameScreens.EvMenuItems.EvRouletteMenuItem a_menu_entry)
        {
            a_menu_entry.UnselectedEntryColor = new Color(Color.Black, 0);
            a_menu_entry.SelectedEntryColor = Color.White;
            a_menu_entry.StateBarColor = Color.PowderBlue;

            a_menu_entry.StateBarFontSize = 0.85f;
            a_menu_entry.StateBarPosition = new Vector2(500, 550);
            a_menu_entry.YSpaceBetweenEntries = 5.0f;
            a_menu_entry.FontSize = 1.0f;
            a_menu_entry.BackgroundInflateFactor = 0.05f;
            a_menu_entry.BackgroundOffset = new Point(-20, 5);
        }

        protected void OnDifficultySelection(object a_sender, EventArgs an_arg)
        {
            EvGameScreens.EvMenuItems.EvRouletteMenuItem lt_menu_entry;
            lt_menu_entry = (EvGameScreens.EvMenuItems.EvRouletteMenuItem)a_sender;

            ScreenManager.StartFadeTransitionScreen(1.0f);
            // The difficulty passed on is MenuEntries[SelectedEntryIndex].Text: with the second
            // entry selected, the GameScreen receives "Pilot".
            EvGameScreens.EvLoadingScreen.Load(Engine, ScreenManager, true,
                new EvGameScreen[] { new GameScreens.GameScreen(Engine, WipeZero.Saves.GetData, m_settings,
                    m_ship_selected, m_race_selected, m_type, MenuEntries[SelectedEntryIndex].Text, null, m_championship) });
        }

        public override void Initialize()
        {
            // LoadContent calls Load on this field, so Initialize must run before LoadContent or
            // that call meets a null reference.
            m_background_texture = new EvTexture(MAIN_MENU_BACKGROUND_NAME, ScreenManager);
            base.Initialize();
        }

        public override void LoadContent()
        {
            // A content manager is made only if none exists yet, rooted at
            // EvDirectories.ContentDirectory.
            if (m_content == null)
            {
                m_content = new ContentManager(ScreenManager.Game.Services, EvDirectories.ContentDirectory);
            }

            m_background_texture.Load(m_content);

            base.LoadContent();
        }

        public override void UnloadContent()
        {
            // Unloading the manager releases every asset loaded through it, including the
            // background texture.
            if (m_content != null)
            {
                m_content.Unload();
            }

            base.UnloadContent();
        }

        public override void Update(GameTime a_game_time, bool an_other_screen_has_focus, bool a_covered_by_another_screen)
        {
            // Clears any gamepad rumble on every frame this screen updates.
            Evolv.EvInput.EvGamePadsManager.StopAllVibrations();

            base.Update(a_game_time, an_other_screen_has_focus, a_covered_by_another_screen);
            base.QuitDemoIfTimeOut(a_game_time);
        }

        public override void Draw(GameTime a_game_time)
        {
            Display();
            base.Draw(a_game_time);
        }

        private void Display()
        {
            // The background is skipped once the screen is exiting; Draw calls this before
            // base.Draw, so the menu is drawn over it.
            if (base.IsExiting == false)
            {
                m_background_texture.RenderOnScreen(Microsoft.Xna.Framework.Point.Zero);
            }
        }
    }
}
