/*
 * Checks the main menu's entries, the Credits screen and the quit prompt on the shared game. The
 * first test builds its own MainMenuScreen and turns Guide.SimulateTrialMode off, then sets trial
 * back on and exits that screen in a finally; the other two work on the menu the fixture leaves on
 * top.
 */
using System.Linq;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Evolv.EvGameState.EvGameScreens;
using WipeZero.GameScreens;
using Xunit;

namespace WipeZero.Tests
{
    [Collection("game")]
    public class MainMenuTests
    {
        private readonly GameFixture m_game;

        public MainMenuTests(GameFixture a_game)
        {
            m_game = a_game;
        }

        [Fact]
        public void MainMenuListsItsEntriesAndTheBuyEntryOnlyInTrial()
        {
            MainMenuScreen l_menu = new MainMenuScreen(m_game.Engine);
            // In trial mode, the default, the seventh entry is the buy entry.
            Assert.Equal(new[] { "Single Race", "Championship", "Time Trial", "High Scores", "Options", "Credits", "Buy Game!" },
                l_menu.MenuEntries.Select(e => e.Text).ToArray());

            m_game.Engine.ScreenManager.AddScreen(l_menu);
            try
            {
                // The change shows only after the next frame's update, which drops the buy entry
                // and leaves Credits last of six.
                Guide.SimulateTrialMode = false;
                m_game.Step();
                Assert.Equal("Credits", l_menu.MenuEntries.Last().Text);
                Assert.Equal(6, l_menu.MenuEntries.Count);
            }
            finally
            {
                Guide.SimulateTrialMode = true;
                l_menu.ExitScreen();
                m_game.Step(60);
            }
        }

        [Fact]
        public void CreditsOpenFromTheMenuAndCloseOnCancel()
        {
            MainMenuScreen l_menu = (MainMenuScreen)m_game.Top;
            l_menu.SelectedEntryIndex = 0;
            m_game.Step(30);
            // Five Down presses from the first entry reach Credits, the sixth.
            for (int i = 0; i < 5; i++)
                m_game.Press(Keys.Down);
            m_game.Press(Keys.Enter);
            m_game.Step(30);
            Assert.IsType<GameCreditsScreen>(m_game.Top);

            m_game.Press(Keys.Escape);
            m_game.Step(60);
            Assert.Same(l_menu, m_game.Top);
        }

        [Fact]
        public void CancelOnTheMainMenuAsksToQuit()
        {
            // Frames run before the key, as in the other menu tests.
            m_game.Step(30);
            m_game.Press(Keys.Escape);
            Assert.IsType<EvMsgBox>(m_game.Top);
            // A second Escape cancels the message box, so the game does not quit and the menu is
            // on top again.
            m_game.Press(Keys.Escape);
            m_game.Step(30);
            Assert.IsType<MainMenuScreen>(m_game.Top);
        }
    }
}
