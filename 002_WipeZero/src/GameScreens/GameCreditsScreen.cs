/*
 * Shows a credits screen, giving its base class the background name "BGcredits", and closes it
 * when either the cancel or the select button is pressed. On that press it starts a screen-manager
 * fade and then exits. Drawing adds the navigation buttons before the base draw, and each update
 * runs the base update and then the demo timeout check.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

using Evolv.EvGameState.EvGameScreens;
using Evolv.EvGameState;
using Evolv.EvGraphics;
using Evolv;

using Microsoft.Xna.Framework.Graphics;


namespace WipeZero.GameScreens
{
    // Credits Screen
    class GameCreditsScreen : EvBackgroundScreen
    {

        #region Constructors
        /// Constructor.
        ///
        public GameCreditsScreen() : base("BGcredits")
        {
            // With no off-transition time, the screen is meant to leave as soon as ExitScreen is
            // called.
            TransitionOffTime = TimeSpan.Zero;
        }

        #endregion

        #region General Overrides: Update and Draw

        /// <summary>
        /// Read input value and apply them to the current state.
        /// </summary>
        ///
        public override void UpdateInput(EvGameScreenInputState an_input_state)
        {
            // Check for cancel button
            if (an_input_state.MenuCancel || an_input_state.MenuSelect)
            {
                // The fade is started before ExitScreen, so it is already under way when the
                // credits screen goes.
                ScreenManager.StartFadeTransitionScreen(2);
                ExitScreen();
            }
        }

        /// <summary>
        /// This is called when the screen should draw itself.
        /// </summary>
        /// <param name="a_game_time">CurentTime</param>
        ///
        public override void Draw(GameTime a_game_time)
        {
            DrawNavigationButtons();
            
            base.Draw(a_game_time);
        }

        public override void Update(GameTime a_game_time,
                                    bool an_other_screen_has_focus,
                                    bool a_covered_by_another_screen)
        {
            base.Update(a_game_time, an_other_screen_has_focus, a_covered_by_another_screen);

            // The timeout check comes after the base update on every frame.
            QuitDemoIfTimeOut(a_game_time);
        }

        #endregion
    }
}
