/*
 * Shows stored best times per race, ten rows at a time out of a fixed 50-slot list. Left and right
 * cycle through Race.SCREEN_RACES_NAMES and fetch the list and title for the new race. Up and down
 * move a scroll window, and select closes the screen. A shared countdown, decreased in Draw and
 * checked in UpdateInput, works as a key-repeat delay that shortens while a direction is held.
 * Update draws the text rows of the visible window, with a placeholder for empty slots, and Draw
 * renders the background and stick hints before the base menu.
 */
using System;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

using Evolv;
using Evolv.EvHelpers;
using Evolv.EvHighScores;
using Evolv.EvInput;
using Evolv.EvMath;
using Evolv.EvSound;
using Evolv.EvGraphics;
using Evolv.EvGameState;
using Evolv.EvGameState.EvGameScreens;
using Evolv.EvGameState.EvGameScreens.EvMenuScreens;
using Evolv.EvGameState.EvGameScreens.EvMenuItems;

using WipeZero.GameScreens;
using WipeZero.Game;
using EvSharedStruct;

namespace WipeZero.GameScreens
{
    class EvHighScoreScreen : EvMenuScreen
    {
        #region Constants

        /// <summary>
        /// Initial key-repeat delay in seconds.
        /// </summary>
        private const float MAX_TRANSITION_TIME = 0.27f;

        // Max count of highscores that are stored in the high score list.
        public const Int32 HIGHSCORES_LIST_COUNT = 50;

        // Max count of highscores that are displayed on memu screen.
        public const Int32 MAX_DISPLAY = 10;

        //font size
        public const float FONT_SIZE = 1f;

        private const String MAIN_MENU_BACKGROUND_NAME = "BGDifficultySelect";

        #endregion

        #region statics

        public static readonly String HIGHSCORES_TEXT = "TOP 50: ";
        public static readonly String DEFAULT_TEXT = "NO HIGHSCORES YET";
        public static readonly Vector2 DEFAULT_POS = new Vector2(384, 137);
        public static readonly Color DEFAULT_COLOR = Color.Ivory;

        #endregion

        #region Data Members

        /// <summary>
        /// Index into Race.SCREEN_RACES_NAMES of the race on show.
        /// </summary>
        private int m_race_index = 0;
        /// <summary>
        /// First slot shown. It is kept between 0 and 40 so that a full window of ten rows fits in
        /// the 50 slots.
        /// </summary>
        private int m_scroll_index = 0;

        /// <summary>
        /// Countdown before the next move is accepted. 0 means ready and a positive value means
        /// waiting. A negative value is a finished wait, which UpdateInput resets to 0.
        /// </summary>
        private float m_transition_time = 0;
        /// <summary>
        /// Delay applied after the next move. It is multiplied by 0.9 while a direction stays held,
        /// so repeats speed up: 0.27, then 0.243, then 0.2187 seconds.
        /// </summary>
        private float m_current_starting_transition_time = MAX_TRANSITION_TIME;
        private float m_max_transition_time = MAX_TRANSITION_TIME;

        /// <summary>
        /// Slots for the current race; a null slot is drawn as the placeholder line.
        /// </summary>
        Highscore[] m_high_score = new Highscore[HIGHSCORES_LIST_COUNT];

        protected EvTexture m_background_texture;

        #endregion

        public EvHighScoreScreen(EvEngine a_engine) :
            base("HIGHSCORES", a_engine)
        {
            MenuTitlePositionX = 640;
            MenuTitle = HIGHSCORES_TEXT + Race.SCREEN_RACES_NAMES[m_race_index];
            // The list for the first race is fetched at construction, before Initialize runs.
            m_engine.GetHighScoreComponent().GetHighscores(m_high_score, Race.SCREEN_RACES_NAMES[m_race_index]);
        }

        public override void Initialize()
        {
            m_current_starting_transition_time = MAX_TRANSITION_TIME;
            m_background_texture = new EvTexture(MAIN_MENU_BACKGROUND_NAME, ScreenManager);

            base.Initialize();
        }

        public override void LoadContent()
        {
            if (m_content == null)
            {
                m_content = new ContentManager(ScreenManager.Game.Services, EvDirectories.ContentDirectory);
            }

            m_background_texture.Load(m_content);

            base.LoadContent();
        }

        public override void UpdateInput(EvGameScreenInputState an_input_state)
        {
            // Runs only once a wait has run out. The Transition methods require exactly 0, so a
            // move is accepted in the same call as this reset, using the delay chosen just here.
            // Still holding a direction shortens that delay, while releasing all of them restores
            // the full 0.27 seconds.
            if (m_transition_time < 0)
            {
                m_transition_time = 0;

                if (an_input_state.MenuDownPressed ||
                    an_input_state.MenuUpPressed ||
                    an_input_state.MenuLeftPressed ||
                    an_input_state.MenuRightPressed)
                {
                    m_current_starting_transition_time *= 0.9f;
                }
                else
                {
                    m_current_starting_transition_time = m_max_transition_time;
                }
            }

            // Only one action is taken per call, checked in this order, so left and right win over
            // up and down, and any direction wins over select.
            if (an_input_state.MenuLeftPressed)
            {
                TransitionLeft();
            }
            else if (an_input_state.MenuRightPressed)
            {
                TransitionRight();
            }
            else if (an_input_state.MenuUpPressed)
            {
                TransitionUp();
            }
            else if (an_input_state.MenuDownPressed)
            {
                TransitionDown();
            }
            else if (an_input_state.MenuSelect)
            {
                ExitScreen();
            }

            base.UpdateInput(an_input_state);
        }

        public override void Update(GameTime a_game_time, Boolean an_other_screen_has_focus, Boolean a_covered_by_another_screen)
        {
            base.Update(a_game_time, an_other_screen_has_focus, a_covered_by_another_screen);

            if (!a_covered_by_another_screen && !IsExiting)
            {
                Vector2 l_position = DEFAULT_POS;

                // Draws at most MAX_DISPLAY rows starting at m_scroll_index; with the index at 40,
                // rows 41 to 50 are shown. Each row number is the slot index plus one.
                for (int i = m_scroll_index; i < m_high_score.Length && i < m_scroll_index + MAX_DISPLAY; ++i)
                {
                    if (m_high_score[i] != null)
                    {
                        StringBuilder l_text = new StringBuilder((i + 1).ToString());
                        l_text.Append(". ");
                        l_text.Append(m_high_score[i].Gamer);
                        l_text.Append(" ");
                        // The score is written out as a time span by EvDisplayHelper.
                        l_text.Append(EvDisplayHelper.DisplayTimeSpan(ref m_high_score[i].Score));

                        String l_text_to_draw = l_text.ToString();

                        m_engine.FontManager.DrawString(
                            ref l_text_to_draw,
                            l_position,
                            DEFAULT_COLOR,
                            EvFontManager.EvFontAlignment.EvFontAlignLeft,
                            1,
                            FONT_SIZE);

                        // Each row moves down by the measured height of its own text scaled by
                        // FONT_SIZE, so rows are stacked by their actual height.
                        l_position.Y += m_engine.FontManager.MeasureSecondFontString(l_text_to_draw).Y * FONT_SIZE;
                    }
                    else
                    {
                        StringBuilder l_text = new StringBuilder((i + 1).ToString());
                        l_text.Append(". ");
                        l_text.Append(DEFAULT_TEXT);

                        String l_text_to_draw = l_text.ToString();

                        m_engine.FontManager.DrawString(
                            ref l_text_to_draw,
                            l_position,
                            DEFAULT_COLOR,
                            EvFontManager.EvFontAlignment.EvFontAlignLeft,
                            1,
                            FONT_SIZE);

                        l_position.Y += m_engine.FontManager.MeasureSecondFontString(l_text_to_draw).Y * FONT_SIZE;
                    }
                }
            }
        }

        public override void Draw(GameTime a_game_time)
        {
            // The repeat countdown runs on draw time, so a move is unlocked only in a later
            // UpdateInput, after enough elapsed seconds have passed through Draw.
            m_transition_time -= (float)a_game_time.ElapsedGameTime.TotalSeconds;
            
            if (!IsExiting)
            {
                m_background_texture.RenderOnScreen(Point.Zero);

                DrawLeftStickButton();
            }

            base.Draw(a_game_time);
        }
       

        /// <summary>
        /// Scrolls down one row when no delay is pending. The clamp stops at HIGHSCORES_LIST_COUNT
        /// - MAX_DISPLAY = 40, and the cue plays even when the list is already at the bottom.
        /// </summary>
        private void TransitionDown()
        {
            if (m_transition_time == 0)
            {
                m_transition_time = m_current_starting_transition_time;
                m_scroll_index++;

                if (m_scroll_index > HIGHSCORES_LIST_COUNT - MAX_DISPLAY)
                {
                    m_scroll_index = HIGHSCORES_LIST_COUNT - MAX_DISPLAY;
                }

                Engine.SoundManager.Play2DCue("updown");
            }
        }

        /// <summary>
        /// Mirror of TransitionDown, clamped at the top slot 0.
        /// </summary>
        private void TransitionUp()
        {
            if (m_transition_time == 0)
            {
                m_transition_time = m_current_starting_transition_time;
                m_scroll_index--;

                if (m_scroll_index < 0)
                {
                    m_scroll_index = 0;
                }

                Engine.SoundManager.Play2DCue("updown");
            }
        }

        /// <summary>
        /// Steps to the previous race, wrapping from 0 to the last name, then fetches the slots and
        /// title for that race.
        /// </summary>
        private void TransitionLeft()
        {
            if (m_transition_time == 0)
            {
                m_transition_time = m_current_starting_transition_time;
                m_race_index--;

                if (m_race_index < 0)
                {
                    m_race_index = Race.SCREEN_RACES_NAMES.Length-1;
                }

                m_engine.GetHighScoreComponent().GetHighscores(m_high_score, Race.SCREEN_RACES_NAMES[m_race_index]);
                MenuTitle = HIGHSCORES_TEXT + Race.SCREEN_RACES_NAMES[m_race_index];

                Engine.SoundManager.Play2DCue("updown");
            }
        }

        /// <summary>
        /// Steps to the next race, wrapping past the last name back to 0; otherwise it works as
        /// TransitionLeft does.
        /// </summary>
        private void TransitionRight()
        {
            if (m_transition_time == 0)
            {
                m_transition_time = m_current_starting_transition_time;
                m_race_index++;


                if (m_race_index > Race.SCREEN_RACES_NAMES.Length - 1)
                {
                    m_race_index = 0;
                }

                m_engine.GetHighScoreComponent().GetHighscores(m_high_score, Race.SCREEN_RACES_NAMES[m_race_index]);
                MenuTitle = HIGHSCORES_TEXT + Race.SCREEN_RACES_NAMES[m_race_index];

                Engine.SoundManager.Play2DCue("updown");
            }
        }

        private void DrawLeftStickButton()
        {
            Color l_color;

            // Takes its alpha from TransitionAlpha so the hint labels fade along with the screen's
            // transition.
            l_color = new Color(EvGameScreen.FONT_COLOR.R, EvGameScreen.FONT_COLOR.G, EvGameScreen.FONT_COLOR.B, TransitionAlpha);

            string l_text = "Track";

            ScreenManager.FontManager.DrawString(
                m_engine.ScreenManager.GlobalResources.LeftThumbstickLeftRightButton,
                0.3f,
                ref l_text,
                EvPositionHelper.m_menu_L_stick_left_right_messages_pos,
                l_color,
                EvFontManager.EvFontAlignment.EvFontAlignDefault,
                0.8f);

            l_text = "Scroll";

            ScreenManager.FontManager.DrawString(
                ScreenManager.GlobalResources.LeftThumbstickUpDownButton,
                0.3f,
                ref l_text,
                EvPositionHelper.m_menu_L_stick_up_down_messages_pos,
                l_color,
                EvFontManager.EvFontAlignment.EvFontAlignDefault,
                0.8f);
        }

    }
}
