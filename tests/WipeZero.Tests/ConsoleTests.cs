/*
 * Drives the shared game from the main menu into a Single Race, then runs debug console lines
 * through EvDebugCommand.Execute and checks what they do to the player's car. Run captures what a
 * command prints by swapping Console.Out for a StringWriter during the call and putting the old
 * writer back in a finally. Whatever fails, the race is torn down with BackToMainMenu, so the next
 * test in the "game" collection finds the main menu alone again.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework.Input;
using Evolv.EvDebug;
using EvSharedStruct;
using WipeZero.GameScreens;
using Xunit;

namespace WipeZero.Tests
{
    /// <summary>The debug console's commands during a race, through the command table.</summary>
    [Collection("game")]
    public class ConsoleTests
    {
        private readonly GameFixture m_game;

        public ConsoleTests(GameFixture a_game)
        {
            m_game = a_game;
        }

        /// <summary>Runs a console line and returns what it printed.</summary>
        private static string Run(string a_line)
        {
            // The old writer is kept so it can be restored even if the command throws; otherwise
            // later console output would go into a discarded StringWriter.
            TextWriter l_out = Console.Out;
            StringWriter l_printed = new StringWriter();
            Console.SetOut(l_printed);
            try
            {
                EvDebugCommand.Execute(a_line);
            }
            finally
            {
                Console.SetOut(l_out);
            }
            return l_printed.ToString();
        }

        [Fact]
        public void CarCommandsAndEndRaceDuringARace()
        {
            try
            {
                // Single Race, first track, first ship, Recruit.
                for (int i = 0; i < 4; i++)
                {
                    // Each Enter takes the first entry of the screen on top, and the 20 frames
                    // after it let the next screen come up.
                    m_game.Press(Keys.Enter);
                    m_game.Step(20);
                }
                // The loading screen needs a varying number of frames; at most 300 (five seconds
                // at 60 Hz) are run, and the type check below fails if no race came up.
                for (int i = 0; i < 300 && !(m_game.Top is GameScreen); i++)
                    m_game.Step();
                GameScreen l_race = Assert.IsType<GameScreen>(m_game.Top);

                // Without a value the command only prints its usage, which is matched by text.
                Assert.Contains("Usage: SetParameter ParameterName Value", Run("SetParameter Grip"));
                Run("SetParameter Grip 2");
                Assert.Equal(2f, l_race.Player.Grip);

                Assert.Contains("Usage: LoadCar FilePath", Run("LoadCar"));
                // Pirate1 is loaded straight from content to know the expected mass; the NotEqual
                // makes sure the first ship does not already have it, so the check after LoadCar
                // proves a change.
                CarSettings l_pirate = ContentAndSaveTests.NewContent().Load<CarSettings>(Path.Combine(EvDirectories.ContentDirectory, "carSettings/Pirate1"));
                Assert.NotEqual(l_pirate.m_CarMass, l_race.Player.Mass);
                Run("LoadCar Pirate1");
                Assert.Equal(l_pirate.m_CarMass, l_race.Player.Mass);
                // The new mass must reach the rigid body used by the physics as well as the
                // player's own field.
                Assert.Equal(l_pirate.m_CarMass, l_race.Player.RigidBody.m_body.Mass);

                Run("EndRace");
                for (int i = 0; i < 300 && !(m_game.Top is ScoreScreen); i++)
                    m_game.Step();
                Assert.IsType<ScoreScreen>(m_game.Top);
            }
            finally
            {
                m_game.BackToMainMenu();
            }
        }
    }
}
