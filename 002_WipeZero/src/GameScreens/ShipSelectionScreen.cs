/*
 * Shows the ship-choice menu as a roulette of eight entries built from the car settings. Unlocked
 * cars get a selection handler; locked ones are styled red and get none. The constructor scans
 * every car's stats once to find each stat's minimum and range. Update maps the highlighted car
 * onto those ranges to set the progress bars and writes the description and stat labels, while
 * Draw renders the background, the car image and the bars. Choosing a ship opens
 * DifficultySelectionScreen, or loads GameScreen directly for challenge races. Textures are
 * created in Initialize and only filled in LoadContent, so that order must hold.
 */
using System;
using System.Collections.Generic;

using EvSharedStruct;

using WipeZero.Game;

using Evolv.EvAudio;
using Evolv.EvEngine_Library;
using Evolv.EvGameState;
using Evolv.EvGameState.EvGameScreens;
using Evolv.EvGameState.EvGameScreens.EvMenuItems;
using Evolv.EvGameState.EvGameScreens.EvMenuScreens;
using Evolv.EvGame_Library;
using Evolv.EvGraphics;
using Evolv.EvGraphics.Ev2DItems;
using Evolv.EvInput;
using Evolv.EvSettings;

using Microsoft.Xna.Framework;
using Evolv;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace WipeZero.GameScreens
{
    /// <summary>
    /// SelectedEntryIndex and m_selected_entry come from EvRouletteMenu and index MenuEntries, the
    /// car settings list, the image list and Car.CarNames alike, so all of these must stay in the
    /// same order.
    /// </summary>
    public class ShipSelectionScreen : EvRouletteMenu
    {
        /// <summary>
        /// The race, its type and the championship are chosen on earlier screens and passed on
        /// unchanged to the next one.
        /// </summary>
        private string m_race_selected;
        private WipeZeroSettings m_settings;
        private Race.RaceType m_type;
        private string m_championship;

        protected EvTexture m_background_texture;

        private List<EvTexture> m_car_images;

        private string MAIN_MENU_BACKGROUND_NAME = "BGSelectText";
        private string BACKGROUND_NAME = "sousmenu2";

        /// <summary>
        /// Minima start at 3000 and maxima at 0, so each pair narrows to the cars' actual bounds
        /// when the stats lie below 3000; after the constructor the Max fields hold the range (max
        /// minus min), not the maximum.
        /// </summary>
        private float m_MinSpeed = 3000, m_MinAcceleration = 3000, m_MinBoost = 3000, m_MinAngle = 3000, m_MinGrip = 3000;
        private float m_MaxSpeed, m_MaxAcceleration, m_MaxBoost, m_MaxAngle, m_MaxGrip;

        /// <summary>
        /// One horizontal bar per stat; Display draws each bar twice, first as an offset shadow and
        /// then in its own colour.
        /// </summary>
        private EvProgressBar m_speedBar, m_accelerationBar, m_boostBar, m_angleBar, m_gripBar;

        public ShipSelectionScreen(EvEngine an_engine, string a_raceName, WipeZeroSave a_saves, Race.RaceType a_type, string a_championship, WipeZeroSettings a_settings)
            : base("Ship Selection", "menuCursor", an_engine)
        {
            m_type = a_type;
            m_championship = a_championship;

            m_race_selected = a_raceName;

            m_settings = a_settings;

            //Get Min and Max for values
            for (int i = 0; i < m_settings.m_car_info.Count; ++i)
            {
                if (m_settings.m_car_info[i].m_speed > m_MaxSpeed) m_MaxSpeed = m_settings.m_car_info[i].m_speed;
                if (m_settings.m_car_info[i].m_speed < m_MinSpeed) m_MinSpeed = m_settings.m_car_info[i].m_speed;

                // Acceleration, turning angle and grip are compared per unit of mass, so a heavier
                // car with the same raw value ranks lower; speed and boost are compared raw.
                if (m_settings.m_car_info[i].m_acceleration / m_settings.m_car_info[i].m_mass > m_MaxAcceleration) m_MaxAcceleration = m_settings.m_car_info[i].m_acceleration / m_settings.m_car_info[i].m_mass;
                if (m_settings.m_car_info[i].m_acceleration / m_settings.m_car_info[i].m_mass < m_MinAcceleration) m_MinAcceleration = m_settings.m_car_info[i].m_acceleration / m_settings.m_car_info[i].m_mass;

                if (m_settings.m_car_info[i].m_boost > m_MaxBoost) m_MaxBoost = m_settings.m_car_info[i].m_boost;
                if (m_settings.m_car_info[i].m_boost < m_MinBoost) m_MinBoost = m_settings.m_car_info[i].m_boost;

                if (m_settings.m_car_info[i].m_angle / m_settings.m_car_info[i].m_mass > m_MaxAngle) m_MaxAngle = m_settings.m_car_info[i].m_angle / m_settings.m_car_info[i].m_mass;
                if (m_settings.m_car_info[i].m_angle / m_settings.m_car_info[i].m_mass < m_MinAngle) m_MinAngle = m_settings.m_car_info[i].m_angle / m_settings.m_car_info[i].m_mass;

                if (m_settings.m_car_info[i].m_grip / m_settings.m_car_info[i].m_mass > m_MaxGrip) m_MaxGrip = m_settings.m_car_info[i].m_grip / m_settings.m_car_info[i].m_mass;
                if (m_settings.m_car_info[i].m_grip / m_settings.m_car_info[i].m_mass < m_MinGrip) m_MinGrip = m_settings.m_car_info[i].m_grip / m_settings.m_car_info[i].m_mass;
            }

            // From here on each Max field is a range; for example, speeds of 200, 260 and 320 give
            // a minimum of 200 and a range of 120.
            m_MaxSpeed -= m_MinSpeed;
            m_MaxAcceleration -= m_MinAcceleration;
            m_MaxBoost -= m_MinBoost;
            m_MaxAngle -= m_MinAngle;
            m_MaxGrip -= m_MinGrip;

            TransitionOnTime = TimeSpan.FromSeconds(0.2f);
            BackgroundSize = new Point(128, 128);
            SelectedEntryPad = 200;
            HalfMaxEntries = 3;
            MaxTransitionTime = 0.27f;
            SelectionTextureOffset = new Point(-10, 0);

            {
                EvRouletteMenuItem menu_entry;

                // Exactly eight entries are built to match the save's eight car slots, so
                // m_car_info needs at least eight cars.
                for (int i = 0; i < 8; i++)
                {
                    menu_entry = new EvRouletteMenuItem(m_settings.m_car_info[i].m_screen_name, "", BACKGROUND_NAME);

                    // A null save slot leaves the entry unstyled and without a handler, but it is
                    // still added so that later indexes keep lining up with the cars.
                    if (WipeZero.Saves.GetData.m_carInfos[i] != null)
                    {
                        if (!WipeZero.Saves.GetData.m_carInfos[i].m_locked)
                        {
                            // Only unlocked cars get the handler, so selecting a locked entry
                            // starts nothing from this screen.
                            menu_entry.m_on_selected_event += new EventHandler<EventArgs>(OnShipSelection);
                            SetEntryParameters(menu_entry);
                        }
                        else
                        {
                            // Locked entries share the same layout but are highlighted in red
                            // instead of white.
                            SetEntryParametersLocked(menu_entry);
                        }
                    }
                    MenuEntries.Add(menu_entry);
                }
            }           

            MenuPositionX = 250;
            MenuPositionY = 280;
            TitleColor = Color.Chartreuse;

            m_car_images = new List<EvTexture>();

            m_speedBar = new EvProgressBar("blank", Engine.ScreenManager);
            m_accelerationBar = new EvProgressBar("blank", Engine.ScreenManager);
            m_boostBar = new EvProgressBar("blank", Engine.ScreenManager);
            m_angleBar = new EvProgressBar("blank", Engine.ScreenManager);
            m_gripBar = new EvProgressBar("blank", Engine.ScreenManager);

            m_speedBar.Orientation = EvProgressBar.EvProgressBarOrientation.HORIZONTAL;
            m_accelerationBar.Orientation = EvProgressBar.EvProgressBarOrientation.HORIZONTAL;
            m_boostBar.Orientation = EvProgressBar.EvProgressBarOrientation.HORIZONTAL;
            m_angleBar.Orientation = EvProgressBar.EvProgressBarOrientation.HORIZONTAL;
            m_gripBar.Orientation = EvProgressBar.EvProgressBarOrientation.HORIZONTAL;
        }

        private void SetEntryParameters(EvRouletteMenuItem a_menu_entry)
        {
            // Unselected text is fully transparent black, so only the highlighted name shows.
            a_menu_entry.UnselectedEntryColor = new Color(Color.Black, 0.00f);
            a_menu_entry.SelectedEntryColor = Color.White;
            a_menu_entry.StateBarColor = Color.PowderBlue;

            a_menu_entry.StateBarFontSize = 0.85f;
            a_menu_entry.StateBarPosition = new Vector2(500, 550);
            a_menu_entry.YSpaceBetweenEntries = 5f;
            a_menu_entry.FontSize = 1f;
            a_menu_entry.BackgroundInflateFactor = 0.05f;
            a_menu_entry.BackgroundOffset = new Point(-20, 5);
        }

        private void SetEntryParametersLocked(EvRouletteMenuItem a_menu_entry)
        {
            a_menu_entry.UnselectedEntryColor = new Color(Color.Black, 0.00f);
            a_menu_entry.SelectedEntryColor = Color.Red;
            a_menu_entry.StateBarColor = Color.PowderBlue;

            a_menu_entry.StateBarFontSize = 0.85f;
            a_menu_entry.StateBarPosition = new Vector2(500, 550);
            a_menu_entry.YSpaceBetweenEntries = 5f;
            a_menu_entry.FontSize = 1f;
            a_menu_entry.BackgroundInflateFactor = 0.05f;
            a_menu_entry.BackgroundOffset = new Point(-20, 5);
        }

        /// <summary>
        /// The selected index picks the car name from Car.CarNames and, for challenges, the entry's
        /// displayed text as well.
        /// </summary>
        protected void OnShipSelection(object a_sender, EventArgs an_arg)
        {
            // Challenges skip difficulty selection and go straight to loading the race; every
            // other race type chooses a difficulty first.
            if (m_type != Race.RaceType.CHALLENGE)
            {
                ScreenManager.StartFadeTransitionScreen(1.0f);
                ScreenManager.AddScreen(new DifficultySelectionScreen(this.Engine, WipeZero.Saves.GetData, m_settings, m_type, Game.Car.CarNames[SelectedEntryIndex], m_race_selected, m_championship));
            }
            else
            {
                EvLoadingScreen.Load(Engine, ScreenManager, true,
                    new GameScreen(Engine, WipeZero.Saves.GetData, m_settings, Game.Car.CarNames[SelectedEntryIndex], m_race_selected, m_type, MenuEntries[SelectedEntryIndex].Text, null, m_championship));

                ScreenManager.StartFadeTransitionScreen(1.0f);
            }
        }

        public override void Initialize()
        {
            // Textures are only constructed here and receive their data in LoadContent, so Display
            // works only after both have run.
            m_background_texture = new EvTexture(MAIN_MENU_BACKGROUND_NAME, ScreenManager);

            // One image per car in settings order, so image i pairs with entry i.
            for (int i = 0; i < m_settings.m_car_info.Count; ++i)
            {
                m_car_images.Add(new EvTexture(m_settings.m_car_info[i].m_image, ScreenManager));
            }

            base.Initialize();
        }

        public override void LoadContent()
        {
            // The content manager is created once and reused if LoadContent runs again;
            // UnloadContent releases everything loaded through it.
            if (m_content == null)
                m_content = new ContentManager(ScreenManager.Game.Services, EvSharedStruct.EvDirectories.ContentDirectory);

            m_background_texture.Load(m_content);

            for (int i = 0; i < m_car_images.Count; ++i)
            {
                m_car_images[i].Load(m_content);
            }

            m_speedBar.Load(m_content);
            m_accelerationBar.Load(m_content);
            m_boostBar.Load(m_content);
            m_angleBar.Load(m_content);
            m_gripBar.Load(m_content);

            base.LoadContent();
        }

        public override void UnloadContent()
        {
            if (m_content != null)
                m_content.Unload();

            base.UnloadContent();
        }

        public override void Update(GameTime a_game_time, bool an_other_screen_has_focus, bool a_covered_by_another_screen)
        {
            // Vibration is stopped on every update of this screen, so rumble from an earlier
            // screen does not carry into the menu.
            EvGamePadsManager.StopAllVibrations();

            // Labels are written only while the screen is uncovered and not exiting; the bars
            // below are still updated either way.
            if (!a_covered_by_another_screen && !IsExiting)
            {
                m_engine.FontManager.DrawString(ref m_settings.m_car_info[m_selected_entry].m_description, new Vector2(780, 100+12), Color.White, EvFontManager.EvFontAlignment.UP_RIGHT, 1, 0.7f);
            
                string str = "Speed";
                m_engine.FontManager.DrawString(ref str, new Vector2(950, 400), Color.White, EvFontManager.EvFontAlignment.LEFT, 1, 0.8f);
                str = "Accel.";
                m_engine.FontManager.DrawString(ref str, new Vector2(950, 400+40), Color.White, EvFontManager.EvFontAlignment.LEFT, 1, 0.8f);
                str = "Boost";
                m_engine.FontManager.DrawString(ref str, new Vector2(950, 400 + 80), Color.White, EvFontManager.EvFontAlignment.LEFT, 1, 0.8f);
                str = "Turning";
                m_engine.FontManager.DrawString(ref str, new Vector2(950, 400 + 120), Color.White, EvFontManager.EvFontAlignment.LEFT, 1, 0.8f);
            }

            base.Update(a_game_time, an_other_screen_has_focus, a_covered_by_another_screen);

            // The bars are recomputed after base.Update has run, using the car at the current
            // selected index.
            CarInfo l_info = m_settings.m_car_info[SelectedEntryIndex];
            // Each bar shows the stat's position within its range plus 0.1, so the weakest car
            // still shows a sliver; speed 260 with a minimum of 200 and a range of 120 gives
            // 60/120 + 0.1 = 0.6, and the fastest car gives 1.1.
            m_speedBar.ProgressStatus = ((l_info.m_speed - m_MinSpeed) / m_MaxSpeed) + 0.1f;
            m_accelerationBar.ProgressStatus = ((l_info.m_acceleration / l_info.m_mass - m_MinAcceleration) / m_MaxAcceleration) + 0.1f;
            m_boostBar.ProgressStatus = ((l_info.m_boost - m_MinBoost) / m_MaxBoost) + 0.1f;
            m_angleBar.ProgressStatus = ((l_info.m_angle / l_info.m_mass - m_MinAngle) / m_MaxAngle) + 0.1f;
            m_gripBar.ProgressStatus = ((l_info.m_grip / l_info.m_mass - m_MinGrip) / m_MaxGrip) + 0.1f;

            base.QuitDemoIfTimeOut(a_game_time);
        }

        public override void Draw(GameTime a_game_time)
        {
            if (!IsExiting)
            {
                Display();
            }

            base.Draw(a_game_time);
        }

        private void Display()
        {
            m_background_texture.RenderOnScreen(Point.Zero);

            // The image follows m_selected_entry, the same index used for the description in
            // Update.
            m_car_images[m_selected_entry].RenderOnScreen(new Point(350, 350));

            // Each pair draws the bar 5 pixels right and down in half-transparent black as a
            // shadow, then draws it in its colour at the base position on top.
            m_speedBar.RenderOnScreen(new Rectangle(975, 415, 150, 20), new Color(Color.Black, 0.5f), SpriteBlendMode.None);
            m_speedBar.RenderOnScreen(new Rectangle(970, 410, 150, 20), new Color(Color.Red, 1f), SpriteBlendMode.None);
            m_accelerationBar.RenderOnScreen(new Rectangle(975, 455, 150, 20), new Color(Color.Black, 0.5f), SpriteBlendMode.None);
            m_accelerationBar.RenderOnScreen(new Rectangle(970, 450, 150, 20), new Color(Color.OrangeRed, 1f), SpriteBlendMode.None);
            m_boostBar.RenderOnScreen(new Rectangle(975, 495, 150, 20), new Color(Color.Black, 0.5f), SpriteBlendMode.None);
            m_boostBar.RenderOnScreen(new Rectangle(970, 490, 150, 20), new Color(Color.Tomato, 1f), SpriteBlendMode.None);
            m_angleBar.RenderOnScreen(new Rectangle(975, 535, 150, 20), new Color(Color.Black, 0.5f), SpriteBlendMode.None);
            m_angleBar.RenderOnScreen(new Rectangle(970, 530, 150, 20), new Color(Color.Orange, 1f), SpriteBlendMode.None);
        }
    }
}
