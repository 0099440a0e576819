/*
 * Shows a roulette menu of five tracks for a given race type, locking those the save marks as
 * locked, and opens the ship selection screen when an unlocked track is picked. The settings' race
 * list, the save's race entries, the race name table and the preview images are all read by the
 * same index as the menu entry, so they must stay in the same order. Initialize creates the
 * background and one preview texture per configured race, LoadContent loads them, and
 * UnloadContent releases them. While the screen is uncovered, each Update writes the selected
 * track's difficulty stars, description, best time and best lap, and Draw paints the background
 * and that track's preview.
 */
namespace WipeZero.GameScreens
{
    using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Evolv;
using Evolv.EvGameState.EvGameScreens.EvMenuItems;
using Evolv.EvGameState.EvGameScreens.EvMenuScreens;
using Evolv.EvGraphics;
using Evolv.EvHelpers;

    using global::WipeZero.Game;
    using Evolv.EvInput;
    using EvSharedStruct;

    public class RaceSelectionScreen : EvRouletteMenu
    {

        #region Constants
        /// <summary>
        /// Asset names: the screen background and the backing texture given to every menu entry.
        /// </summary>
        private string MAIN_MENU_BACKGROUND_NAME = "BGSelectText";
        private string BACKGROUND_NAME = "sousmenu2"; 
        #endregion

        #region Attributes
        /// <summary>
        /// fond général
        /// </summary>
        protected EvTexture m_background_texture;
        #endregion

        /// <summary>
        /// Race type chosen on an earlier screen, handed on unchanged to ship selection.
        /// </summary>
        private Race.RaceType m_type;
        /// <summary>
        /// One preview per entry of the settings' race list, filled in Initialize and indexed by
        /// the selected entry.
        /// </summary>
        private List<EvTexture> m_race_images;
        private WipeZeroSettings m_settings;

        /// <summary>
        /// The save argument is not stored; lock state is read from WipeZero.Saves instead.
        /// </summary>
        public RaceSelectionScreen(EvEngine an_engine, WipeZeroSave a_saves, Race.RaceType a_type, WipeZeroSettings a_settings)
            : base("Track Selection", "menuCursor", an_engine)
        {
            this.m_type = a_type;
            this.m_settings = a_settings;

            this.TransitionOnTime = TimeSpan.FromSeconds(0.2f);
            this.BackgroundSize = new Point(128, 128);
            this.SelectedEntryPad = 200;
            this.HalfMaxEntries = 3;
            this.MaxTransitionTime = 0.27f;

            this.SelectionTextureOffset = new Point(-10, 0);

                #region Initialisation des courses disponibles

                // Exactly five entries are built, so the settings' race list and the save's race
                // entries must each hold at least five items.
                for (int i = 0; i < 5; i++)
                {
                    EvRouletteMenuItem menu_entry = new EvRouletteMenuItem(m_settings.m_races_info[i].m_screen_name, "", BACKGROUND_NAME);
                    // Only unlocked tracks get the selection handler, so choosing a locked one
                    // does nothing besides what the base menu does.
                    if (!WipeZero.Saves.GetData.m_raceInfos[i].m_locked)
                    {
                        SetEntryParameters(menu_entry);
                        menu_entry.m_on_selected_event += new EventHandler<EventArgs>(OnRaceSelection);
                    }
                    else
                    {
                        SetEntryParametersLocked(menu_entry);
                    }
                    this.MenuEntries.Add(menu_entry);
                }
                #endregion

            this.MenuPositionX = 250;
            this.MenuPositionY = 280;
            this.TitleColor = Color.Chartreuse;

            // Starts empty and is filled in Initialize, after the screen manager is available to
            // create textures.
            m_race_images = new List<EvTexture>();
        }

        private void SetEntryParameters(EvRouletteMenuItem a_menu_entry)
        {
            a_menu_entry.UnselectedEntryColor = new Color(Color.Black, 0);
            a_menu_entry.SelectedEntryColor = Color.White;

            a_menu_entry.StateBarColor = Color.PowderBlue;
            a_menu_entry.StateBarFontSize = 0.85f;
            a_menu_entry.StateBarPosition = new Vector2(500, 550);

            a_menu_entry.YSpaceBetweenEntries = 5;
            a_menu_entry.FontSize = 1;

            a_menu_entry.BackgroundInflateFactor = 0.05f;
            a_menu_entry.BackgroundOffset = new Point(-20, 5);
        }

        /// <summary>
        /// Same layout as unlocked entries; only the highlight colour differs, red instead of
        /// white, to mark the track as unavailable.
        /// </summary>
        private void SetEntryParametersLocked(EvRouletteMenuItem a_menu_entry)
        {
            a_menu_entry.UnselectedEntryColor = new Color(Color.Black, 0);
            a_menu_entry.SelectedEntryColor = Color.Red;

            a_menu_entry.StateBarColor = Color.PowderBlue;
            a_menu_entry.StateBarFontSize = 0.85f;
            a_menu_entry.StateBarPosition = new Vector2(500, 550);

            a_menu_entry.YSpaceBetweenEntries = 5;
            a_menu_entry.FontSize = 1;

            a_menu_entry.BackgroundInflateFactor = 0.05f;
            a_menu_entry.BackgroundOffset = new Point(-20, 5);
        }

        /// <summary>
        /// Starts a fade, then pushes ship selection for the track name at the selected index,
        /// passing the save data, race type and settings along.
        /// </summary>
        protected void OnRaceSelection(object sender, EventArgs arg)
        {

            this.ScreenManager.StartFadeTransitionScreen(1);
            this.ScreenManager.AddScreen(new ShipSelectionScreen(this.Engine, Race.RACES_NAMES[this.SelectedEntryIndex], WipeZero.Saves.GetData, m_type, null, m_settings));
        }


        /// <summary>
        /// Textures are created here rather than in the constructor because they need this screen's
        /// ScreenManager.
        /// </summary>
        public override void Initialize()
        {
            #region Initialisation du fond du menu
            m_background_texture = new EvTexture(MAIN_MENU_BACKGROUND_NAME, this.ScreenManager);
            for (int i = 0; i < m_settings.m_races_info.Count; i++)
            {
                m_race_images.Add(new EvTexture(m_settings.m_races_info[i].m_image, this.ScreenManager));
            }
            #endregion
            base.Initialize();
        }

        public override void LoadContent()
        {
            #region Chargement du fond du menu
            // The content manager is created only once, so reloading the screen reuses it instead
            // of making another.
            if (m_content == null)
                this.m_content = new ContentManager(this.ScreenManager.Game.Services, EvDirectories.ContentDirectory);
            
                m_background_texture.Load(m_content);

                for (int i = 0; i < m_race_images.Count; i++)
                {
                    m_race_images[i].Load(m_content);
                }
            #endregion
            base.LoadContent();
        }

        /// <summary>
        /// Unloading the content manager frees the background and every preview loaded through it.
        /// </summary>
        public override void UnloadContent()
        {
            if (m_content != null)
                m_content.Unload();

            base.UnloadContent();
        }

        /// <summary>
        /// Vibration is stopped on each update so no rumble left over from elsewhere carries into
        /// this menu.
        /// </summary>
        public override void Update(GameTime a_game_time, bool an_other_screen_has_focus, bool a_covered_by_another_screen)
        {
            EvGamePadsManager.StopAllVibrations();

            base.Update(a_game_time, an_other_screen_has_focus, a_covered_by_another_screen);

            // The track details are only written when no other screen covers this one and it is
            // not exiting.
            if (!a_covered_by_another_screen && !base.IsExiting)
            {
                //Description de la course
                string race_diff = "Difficulty : ";
                // One star per difficulty point, so a difficulty of 3 gives "Difficulty : ***".
                for(int i = 0 ; i < m_settings.m_races_info[m_selected_entry].m_difficulty ; i++)
                    race_diff += "*";
                m_engine.FontManager.DrawString(ref race_diff, new Vector2(780, 132), Color.White, EvFontManager.EvFontAlignment.Left, 1, 0.7f);

                string race_description = m_settings.m_races_info[m_selected_entry].m_description;
                m_engine.FontManager.DrawString(ref race_description, new Vector2(780, 228), Color.Yellow, EvFontManager.EvFontAlignment.Left, 1, 0.7f);

                //best time
                TimeSpan time_span = TimeSpan.Zero;
                // Saved times are in milliseconds: a stored 83500 becomes a TimeSpan of 1 minute
                // 23.5 seconds; without save data the value stays zero.
                if (WipeZero.Saves.GetData != null)
                    time_span = new TimeSpan(0, 0, 0, 0, WipeZero.Saves.GetData.m_raceInfos[m_selected_entry].m_bestTime);
                string mystr = "Best time : " + EvDisplayHelper.DisplayTimeSpan(ref time_span);
                m_engine.FontManager.DrawString(ref mystr, new Vector2(780, 166), Color.Orange, EvFontManager.EvFontAlignment.Left, 1, 0.7f);
                //best laptime   
                if (WipeZero.Saves.GetData != null)
                    time_span = new TimeSpan(0, 0, 0, 0, WipeZero.Saves.GetData.m_raceInfos[m_selected_entry].m_bestLapTime);
                mystr = "Best lap : " + EvDisplayHelper.DisplayTimeSpan(ref time_span);
                m_engine.FontManager.DrawString(ref mystr, new Vector2(780, 190), Color.Orange, EvFontManager.EvFontAlignment.Left, 1, 0.7f);

            }

            this.QuitDemoIfTimeOut(a_game_time);
        }

        /// <summary>
        /// The background and preview are skipped while exiting, and the base menu draws its
        /// entries after them so the entries sit on top.
        /// </summary>
        public override void Draw(GameTime a_game_time)
        {
            if (!base.IsExiting)
            {
                this.Display();
            }

            base.Draw(a_game_time);
        }

        private void Display()
        {
            m_background_texture.RenderOnScreen(Point.Zero);

            // The preview follows the highlighted entry, indexed the same way as the settings'
            // race list.
            m_race_images[m_selected_entry].RenderOnScreen(new Point(640,341));

        }


    }
}
