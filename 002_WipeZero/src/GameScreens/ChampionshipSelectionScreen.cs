/*
 * Shows the ten championships as a roulette menu built from the settings' championship info.
 * Entries unlocked in the save data get the normal style and a selection handler, while the rest
 * get a locked style and no handler. Picking an unlocked entry fades out and pushes the ship
 * selection screen for the matching Championship name. Each update also draws the highlighted
 * championship's description. The background is rendered before the base menu draws.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

using Evolv;
using Evolv.EvTimer;
using Evolv.EvGraphics;
using Evolv.EvWinRT;
using Evolv.EvInput;
using Evolv.EvGameState;
using Evolv.EvGameState.EvGameScreens.EvMenuItems;
using Evolv.EvGameState.EvGameScreens.EvMenuScreens;

using WipeZero.Game;
using EvSharedStruct;

namespace WipeZero.GameScreens
{
    public class ChampionshipSelectionScreen : EvRouletteMenu
    {
        #region DataMembers

        WipeZeroSettings m_settings;

        protected EvTexture m_background_texture;

        private String MAIN_MENU_BACKGROUND_NAME = "BGSelectText";
        private String BACKGROUND_NAME = "sousmenu2";


        #endregion

        #region 

        public ChampionshipSelectionScreen(EvEngine an_engine, WipeZeroSave a_saves, WipeZeroSettings a_settings)
            : base("Championship", "menuCursor", an_engine)
        {
            m_settings = a_settings;
            TransitionOnTime = TimeSpan.FromSeconds(0.2f);
            BackgroundSize = new Point(128, 128);
            SelectedEntryPad = 200;
            HalfMaxEntries = 3;
            MaxTransitionTime = 0.27f;
            SelectionTextureOffset = new Point(-10, 0);

            // Builds exactly ten entries, so the settings must supply at least ten championship
            // infos and the save at least ten championship states. Entry i lines up with
            // Championship.m_championshipNames[i].
            for (int i = 0; i < 10; ++i)
            {
                EvRouletteMenuItem l_menu_entry = new EvRouletteMenuItem(m_settings.m_championship_info[i].m_screen_name, "", BACKGROUND_NAME);

                // When no save data is loaded, every entry takes the locked branch.
                if (WipeZero.Saves.GetData != null && !WipeZero.Saves.GetData.m_championshipInfos[i].m_locked)
                {
                    this.SetEntryParameters(l_menu_entry);
                    // Only unlocked entries subscribe, so choosing a locked one starts no
                    // championship.
                    l_menu_entry.m_on_selected_event += new EventHandler<EventArgs>(OnChampionshipSelection);
                }
                else
                {
                    this.SetEntryParametersLocked(l_menu_entry);
                }

                MenuEntries.Add(l_menu_entry);
            }

            MenuPositionX = 250;
            MenuPositionY = 280;

            TitleColor = Color.Chartreuse;

        }

        private void SetEntryParameters(EvRouletteMenuItem a_menu_entry)
        {
            // Alpha 0 makes the text of unselected entries fully transparent.
            a_menu_entry.UnselectedEntryColor = new Color(Color.Black, 0);
            a_menu_entry.SelectedEntryColor = Color.White;
            a_menu_entry.StateBarColor = Color.PowderBlue;
            a_menu_entry.StateBarFontSize = 0.85f;
            a_menu_entry.StateBarPosition = new Vector2(500f, 550f);
            a_menu_entry.YSpaceBetweenEntries = 5;
            a_menu_entry.FontSize = 1f;
            a_menu_entry.BackgroundInflateFactor = 0.05f;

            
            a_menu_entry.BackgroundOffset = new Point(-20, 5);
        }

        /// <summary>
        /// Marks locked entries by a red highlight and a 0.8 font size. The other settings match
        /// the unlocked style so that both kinds line up in the roulette.
        /// </summary>
        private void SetEntryParametersLocked(EvRouletteMenuItem a_menu_entry)
        {
            a_menu_entry.UnselectedEntryColor = new Color(Color.Black, 0);
            a_menu_entry.SelectedEntryColor = Color.Red;
            a_menu_entry.StateBarColor = Color.PowderBlue;
            a_menu_entry.StateBarFontSize = 0.85f;
            a_menu_entry.StateBarPosition = new Vector2(500f, 550f);
            a_menu_entry.YSpaceBetweenEntries = 5;
            
            a_menu_entry.FontSize = 0.8f;

            
            a_menu_entry.BackgroundInflateFactor = 0.05f;
            a_menu_entry.BackgroundOffset = new Point(-20, 5);
        }

        #endregion

        #region on_event

        /// <summary>
        /// SelectedEntryIndex is used directly as the index into Championship.m_championshipNames,
        /// which relies on the menu entries having been added in that array's order. The fade
        /// starts before the ship selection screen is added.
        /// </summary>
        protected void OnChampionshipSelection(Object a_sender, EventArgs an_arg)
        {
            ScreenManager.StartFadeTransitionScreen(1f);
            
            ScreenManager.AddScreen(new ShipSelectionScreen(Engine, String.Empty, WipeZero.Saves.GetData, global::WipeZero.Game.Race.RaceType.CHAMPIONSHIP, Championship.m_championshipNames[SelectedEntryIndex], m_settings));
        }

        #endregion

        #region rewrite_base

        public override void Initialize()
        {
            // The texture is created here but loaded in LoadContent, which supplies the content
            // manager it needs.
            m_background_texture = new EvTexture(MAIN_MENU_BACKGROUND_NAME, ScreenManager);
            base.Initialize();
        }

        public override void LoadContent()
        {
            // The content manager is created only once, so later LoadContent calls reuse it;
            // UnloadContent releases what it loaded.
            if (m_content == null)
            {
                m_content = new ContentManager(ScreenManager.Game.Services, EvDirectories.ContentDirectory);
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

        public override void Update(Microsoft.Xna.Framework.GameTime a_game_time, bool an_other_screen_has_focus, bool a_covered_by_another_screen)
        {
            // Stops controller rumble on every update while this menu runs.
            EvGamePadsManager.StopAllVibrations();
            base.Update(a_game_time, an_other_screen_has_focus, a_covered_by_another_screen);

            // The description is drawn only while this screen is visible and not closing. It is
            // looked up by m_selected_entry on every update, so it follows the highlight.
            if (!a_covered_by_another_screen && !IsExiting)
            {
                m_engine.FontManager.DrawString(
                    ref m_settings.m_championship_info[m_selected_entry].m_description,
                    new Vector2(780f, 132f),
                    Color.Yellow,
                    EvFontManager.EvFontAlignment.EvFontAlignLeft,
                    1,
                    0.7f);
            }
            QuitDemoIfTimeOut(a_game_time);
        }

        public override void Draw(Microsoft.Xna.Framework.GameTime a_game_time)
        {
            // The background is drawn before base.Draw so the menu entries appear on top of it,
            // and it is skipped while the screen is exiting.
            if (!IsExiting)
            {
                Display();
            }
            base.Draw(a_game_time);
        }

        private void Display()
        {
            m_background_texture.RenderOnScreen(Point.Zero);
        }
        
         #endregion
    }
}
