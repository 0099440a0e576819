/*
 * Drives the menus around a race with keys held on pad one: each test starts from the main menu
 * the fixture leaves, opens an entry with OpenFromMainMenu, walks the screens with Tap, and checks
 * the screen on top, its entries and the saved data. Private fields of screens are read by
 * reflection through Field. Whatever a test changes on the shared save, the trial flag or the game
 * object is put back in a finally, and BackToMainMenu rebuilds the screen stack, so each test
 * starts from the same main menu on the one game instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Evolv;
using Evolv.EvGameState;
using Evolv.EvGameState.EvGameScreens;
using Evolv.EvGameState.EvGameScreens.EvMenuItems;
using Evolv.EvGraphics.Ev2DItems;
using Evolv.EvInput;
using Evolv.EvSettings;
using EvSharedStruct;
using WipeZero.Game;
using WipeZero.GameScreens;
using Xunit;

namespace WipeZero.Tests
{
    /// <summary>The menus around the race, driven from the main menu with the keys of pad one.</summary>
    [Collection("game")]
    public class MenuScreensTests
    {
        /// <summary>
        /// Places of main menu entries, used as the number of Down presses from the first entry;
        /// with the order the main menu test checks, High Scores is the fourth and Options the
        /// fifth.
        /// </summary>
        private const int SINGLE_RACE = 0, CHAMPIONSHIP = 1, HIGH_SCORES = 3, OPTIONS = 4;

        private readonly GameFixture m_game;

        public MenuScreensTests(GameFixture a_game)
        {
            m_game = a_game;
        }

        /// <summary>Presses and releases a key, then lets the screens settle.</summary>
        private void Tap(Keys a_key, int a_settle = 0)
        {
            // Press spends two frames; the default a_settle of zero adds none.
            m_game.Press(a_key);
            m_game.Step(a_settle);
        }

        /// <summary>Opens the main menu entry a_downs places below the first, with the keys.</summary>
        private void OpenFromMainMenu(int a_downs)
        {
            ((MainMenuScreen)m_game.Top).SelectedEntryIndex = 0;
            // The selection is set directly so the walk does not depend on where an earlier test
            // left it; 20 frames pass before the first key.
            m_game.Step(20);
            for (int i = 0; i < a_downs; i++)
                Tap(Keys.Down);
            // The 40 frames after Enter give the new screen time to come on top.
            Tap(Keys.Enter, 40);
        }

        /// <summary>
        /// The screen on top is the last one in this list.
        /// </summary>
        private IList<EvGameScreen> Screens { get { return m_game.Engine.ScreenManager.Screens; } }

        private static T Field<T>(object an_object, string a_name)
        {
            // Only fields declared on the object's own runtime type are found; a wrong name, or a
            // field declared only on a base class, makes GetField return null and the call throw.
            return (T)an_object.GetType().GetField(a_name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(an_object);
        }

        [Fact]
        public void SingleRaceGoesThroughTrackShipAndDifficultyToTheRace()
        {
            try
            {
                // SINGLE_RACE is zero, so no Down is pressed and Enter opens the first entry.
                OpenFromMainMenu(SINGLE_RACE);
                RaceSelectionScreen l_tracks = Assert.IsType<RaceSelectionScreen>(m_game.Top);
                Assert.Equal(Race.SCREEN_RACES_NAMES, l_tracks.MenuEntries.Select(e => e.Text).ToArray());

                // The second track is chosen.
                Tap(Keys.Down);
                Tap(Keys.Enter, 20);
                ShipSelectionScreen l_ships = Assert.IsType<ShipSelectionScreen>(m_game.Top);
                Assert.Equal(ContentAndSaveTests.GameSettings().m_car_info.Select(c => c.m_screen_name), l_ships.MenuEntries.Select(e => e.Text));

                // Two Down presses choose the third ship, index 2, which the race's player is
                // checked against at the end.
                Tap(Keys.Down);
                Tap(Keys.Down);
                Tap(Keys.Enter, 20);
                DifficultySelectionScreen l_difficulty = Assert.IsType<DifficultySelectionScreen>(m_game.Top);
                Assert.Equal(new[] { "Recruit", "Pilot", "Ace" }, l_difficulty.MenuEntries.Select(e => e.Text).ToArray());

                // The loading screen must be on top right after the two frames of the press.
                Tap(Keys.Enter);
                Assert.IsType<EvLoadingScreen>(m_game.Top);
                Assert.True(m_game.StepUntil(() => m_game.Top is GameScreen));

                // The loading screen has removed every menu; the race runs with the chosen ship.
                GameScreen l_race = Assert.IsType<GameScreen>(Assert.Single(Screens));
                // The chosen ship is recognised by its screen name.
                Assert.Equal(l_ships.MenuEntries[2].Text, l_race.Player.CarScreenName);
            }
            finally
            {
                m_game.BackToMainMenu();
            }
        }

        [Fact]
        public void ChampionshipGoesThroughShipAndDifficultyToItsRace()
        {
            try
            {
                OpenFromMainMenu(CHAMPIONSHIP);
                ChampionshipSelectionScreen l_cups = Assert.IsType<ChampionshipSelectionScreen>(m_game.Top);
                Assert.Equal(ContentAndSaveTests.GameSettings().m_championship_info.Select(c => c.m_screen_name), l_cups.MenuEntries.Select(e => e.Text));

                // Two Down presses choose the third championship, hence index 2 below; the ship is
                // taken with no Down, hence the first car name.
                Tap(Keys.Down);
                Tap(Keys.Down);
                Tap(Keys.Enter, 20);
                Assert.IsType<ShipSelectionScreen>(m_game.Top);
                Tap(Keys.Enter, 20);
                Assert.IsType<DifficultySelectionScreen>(m_game.Top);
                Tap(Keys.Enter);
                Assert.True(m_game.StepUntil(() => m_game.Top is GameScreen));

                GameScreen l_race = Assert.IsType<GameScreen>(Assert.Single(Screens));
                Assert.Equal(Championship.m_championshipNames[2], l_race.Championship.Name);
                Assert.Equal(Car.CarNames[0], l_race.Championship.Player);
            }
            finally
            {
                m_game.BackToMainMenu();
            }
        }

        [Fact]
        public void CancelGoesBackToTheScreenBefore()
        {
            try
            {
                OpenFromMainMenu(SINGLE_RACE);
                // Two Enter presses take the first track and the first ship.
                Tap(Keys.Enter, 20);
                Tap(Keys.Enter, 20);
                Assert.IsType<DifficultySelectionScreen>(m_game.Top);

                // Each Escape closes one screen; the 40 frames let it finish leaving before the
                // next check.
                Tap(Keys.Escape, 40);
                Assert.IsType<ShipSelectionScreen>(m_game.Top);
                Tap(Keys.Escape, 40);
                Assert.IsType<RaceSelectionScreen>(m_game.Top);
                Tap(Keys.Escape, 40);
                Assert.IsType<MainMenuScreen>(Assert.Single(Screens));

                // The Championship and Options entries must also close back to the main menu
                // alone.
                foreach (int l_entry in new[] { CHAMPIONSHIP, OPTIONS })
                {
                    OpenFromMainMenu(l_entry);
                    Assert.IsNotType<MainMenuScreen>(m_game.Top);
                    Tap(Keys.Escape, 40);
                    Assert.IsType<MainMenuScreen>(Assert.Single(Screens));
                }
            }
            finally
            {
                m_game.BackToMainMenu();
            }
        }

        [Fact]
        public void LockedTrackIsDrawnRedAndSelectingItDoesNothing()
        {
            // The second track is marked locked in the shared save before its screen opens.
            WipeZero.Saves.GetData.m_raceInfos[1].m_locked = true;
            try
            {
                OpenFromMainMenu(SINGLE_RACE);
                RaceSelectionScreen l_tracks = Assert.IsType<RaceSelectionScreen>(m_game.Top);
                // Unlocked entries use white as their selected colour and locked ones red.
                Assert.Equal(Color.White, l_tracks.MenuEntries[0].SelectedEntryColor);
                Assert.Equal(Color.Red, l_tracks.MenuEntries[1].SelectedEntryColor);

                Tap(Keys.Down);
                Tap(Keys.Enter, 20);
                // Enter on the locked track opens nothing: the same screen stays on top, still on
                // the second entry.
                Assert.Same(l_tracks, m_game.Top);
                Assert.Equal(1, l_tracks.SelectedEntryIndex);
            }
            finally
            {
                // The lock is removed again so later tests see every track open.
                WipeZero.Saves.GetData.m_raceInfos[1].m_locked = false;
                m_game.BackToMainMenu();
            }
        }

        [Fact]
        public void ShipBarsSpanTheRangeOfTheShipsFromATenthUp()
        {
            // Speeds 100..240; acceleration and turning count per unit of mass, so ship 7 (raw
            // acceleration 400, mass 8) rates below ship 0 (raw 100, mass 1).
            WipeZeroSettings l_settings = ContentAndSaveTests.GameSettings();
            // Every ship gets known values: speed grows by 20 per ship, mass by 1, raw
            // acceleration from 100 to 400, while boost and angle are equal.
            for (int i = 0; i < 8; i++)
            {
                CarInfo l_car = l_settings.m_car_info[i];
                l_car.m_speed = 100 + 20 * i;
                l_car.m_mass = 1 + i;
                l_car.m_acceleration = 100 + 300 * i / 7f;
                l_car.m_boost = 5;
                l_car.m_angle = 10;
            }
            // Only ship 3 has a different boost, so boosts span 5 to 9 and ship 3 alone gets the
            // top bar.
            l_settings.m_car_info[3].m_boost = 9;

            // The screen is built directly with the changed settings instead of those loaded from
            // content.
            ShipSelectionScreen l_ships = new ShipSelectionScreen(m_game.Engine, Race.RACES_NAMES[0], WipeZero.Saves.GetData, Race.RaceType.NORMAL, null, l_settings);
            m_game.Engine.ScreenManager.AddScreen(l_ships);
            try
            {
                // Each bar is a private EvProgressBar of the screen; its ProgressStatus is the
                // value checked.
                Func<string, float> l_bar = a_name => Field<EvProgressBar>(l_ships, a_name).ProgressStatus;

                // One frame lets the screen set the bars for the first ship.
                m_game.Step();
                // Ship 0 is the slowest (100 gives 0.1), but its acceleration per mass, 100/1,
                // beats ship 7's 400/8 = 50, and its angle per mass 10/1 is the highest, so both
                // give 1.1.
                Assert.Equal(0.1f, l_bar("m_speedBar"), 4);
                Assert.Equal(1.1f, l_bar("m_accelerationBar"), 4);
                Assert.Equal(0.1f, l_bar("m_boostBar"), 4);
                Assert.Equal(1.1f, l_bar("m_angleBar"), 4);

                l_ships.SelectedEntryIndex = 3;
                m_game.Step();
                // Speed 160 lies 60 of the 140 between 100 and 240 above the lowest, so the bar is
                // 0.1 + 60/140.
                Assert.Equal(0.1f + 60f / 140, l_bar("m_speedBar"), 4);
                Assert.Equal(1.1f, l_bar("m_boostBar"), 4);

                l_ships.SelectedEntryIndex = 7;
                m_game.Step();
                // Ship 7 is the fastest (1.1), while its acceleration per mass, 50, and angle per
                // mass, 10/8, are the lowest (0.1).
                Assert.Equal(1.1f, l_bar("m_speedBar"), 4);
                Assert.Equal(0.1f, l_bar("m_accelerationBar"), 4);
                Assert.Equal(0.1f, l_bar("m_angleBar"), 4);
            }
            finally
            {
                m_game.BackToMainMenu();
            }
        }

        [Fact]
        public void OptionsApplyTheVolumesAndAcceptWritesTheSaveThenLeaves()
        {
            EvEngine l_engine = m_game.Engine;
            // Known starting values: rumble on and both volumes full, so each change below can be
            // measured.
            WipeZero.Saves.GetData.rumble = true;
            WipeZero.Saves.GetData.m_musicVolume = 1.0f;
            WipeZero.Saves.GetData.m_fXVolume = 1.0f;
            try
            {
                OpenFromMainMenu(OPTIONS);
                OptionsScreen l_options = Assert.IsType<OptionsScreen>(m_game.Top);

                // Down then Right turns the second entry to Deactivated, which the save stores as
                // rumble off.
                Tap(Keys.Down);
                Tap(Keys.Right);
                Assert.Equal("Deactivated", ((EvArrowListMenuEntry<string>)l_options.MenuEntries[1]).CurrentElement);
                Tap(Keys.Down);
                // How long Left is held sets how far a volume drops: 30 frames on the third entry
                // take music from 1.0 to 0.7, and 10 frames on the fourth take effects from 1.0 to
                // 0.9, as the checks below show.
                m_game.Step(30, Keys.Left);
                m_game.Step();
                Tap(Keys.Down);
                m_game.Step(10, Keys.Left);
                m_game.Step();
                Assert.Equal(0.7f, l_engine.SoundManager.GetVolume("Music"), 2);
                Assert.Equal(0.9f, l_engine.SoundManager.GetVolume("Default"), 2);

                // Enter accepts, closes the options and writes the save.
                Tap(Keys.Enter, 40);
                Assert.IsType<MainMenuScreen>(Assert.Single(Screens));
                // The file is read back from the container folder, RootPath then the game title,
                // to prove the values reached the disk.
                WipeZeroSave l_stored = (WipeZeroSave)EvSettings.Load(Path.Combine(StorageDevice.RootPath, EvEngine.GameTitle, "save.xml"), typeof(WipeZeroSave));
                Assert.False(l_stored.rumble);
                Assert.Equal(0.7f, l_stored.m_musicVolume, 2);
                Assert.Equal(0.9f, l_stored.m_fXVolume, 2);

                // Opened again, the options show the stored setting.
                OpenFromMainMenu(OPTIONS);
                l_options = Assert.IsType<OptionsScreen>(m_game.Top);
                Assert.Equal("Deactivated", ((EvArrowListMenuEntry<string>)l_options.MenuEntries[1]).CurrentElement);
            }
            finally
            {
                // The defaults are put back and written, so later tests and loads find them on
                // disk too.
                WipeZeroSave l_save = WipeZero.Saves.GetData;
                l_save.rumble = true;
                l_save.m_musicVolume = 1.0f;
                l_save.m_fXVolume = 1.0f;
                WipeZero.Saves.SaveData();
                m_game.BackToMainMenu();
            }
        }

        [Fact]
        public void PadLayoutConfig1IsAlternativeAndConfig2IsDefault()
        {
            try
            {
                // Both layouts are tried: Alternative shows Config 1 and Default shows Config 2.
                foreach (Controls.eControls l_layout in new[] { Controls.eControls.Alternative, Controls.eControls.Default })
                {
                    WipeZero.Saves.GetData.config = (int)l_layout;
                    OpenFromMainMenu(OPTIONS);
                    OptionsScreen l_options = Assert.IsType<OptionsScreen>(m_game.Top);
                    EvArrowListMenuEntry<string> l_pad = (EvArrowListMenuEntry<string>)l_options.MenuEntries[0];
                    Assert.Equal(l_layout == Controls.eControls.Alternative ? "Config 1" : "Config 2", l_pad.CurrentElement);

                    // Right switches the layout and Enter accepts, so the saved config must now
                    // differ from the one set.
                    Tap(Keys.Right);
                    Tap(Keys.Enter, 40);
                    Assert.NotEqual((int)l_layout, WipeZero.Saves.GetData.config);
                }
            }
            finally
            {
                // Alternative is the layout a new save has, as the progress tests check.
                WipeZero.Saves.GetData.config = (int)Controls.eControls.Alternative;
                WipeZero.Saves.SaveData();
                m_game.BackToMainMenu();
            }
        }

        [Fact]
        public void HighScoreTableSwitchesTrackBothWaysAndSelectLeaves()
        {
            try
            {
                OpenFromMainMenu(HIGH_SCORES);
                // In trial mode, the default, High Scores first opens a notice; Enter goes on to
                // the table.
                Tap(Keys.Enter, 20);
                EvHighScoreScreen l_table = Assert.IsType<EvHighScoreScreen>(m_game.Top);
                // The table opens on the first track.
                Assert.Equal("TOP 50: Ring Ko", l_table.MenuTitle);

                // Left and Right move through the tracks in opposite directions: one Left, then
                // two Rights, ends one place right of the first track.
                Tap(Keys.Left, 30);
                Assert.Equal("TOP 50: Ancestral Temple", l_table.MenuTitle);
                Tap(Keys.Right, 30);
                Tap(Keys.Right, 30);
                Assert.Equal("TOP 50: Silent Step", l_table.MenuTitle);

                // Enter leaves the table for the main menu alone.
                Tap(Keys.Enter, 40);
                Assert.IsType<MainMenuScreen>(Assert.Single(Screens));
            }
            finally
            {
                m_game.BackToMainMenu();
            }
        }

        [Fact]
        public void InTrialHighScoresAskFirstAndOpenAtOnceWhenBought()
        {
            try
            {
                OpenFromMainMenu(HIGH_SCORES);
                EvMsgBox l_notice = Assert.IsType<EvMsgBox>(m_game.Top);
                // The notice's text is a private field of the message box.
                Assert.Equal("Online highscores are disabled in trial mode.", Field<string>(l_notice, "m_message"));
                Tap(Keys.Escape, 30);
                Assert.IsType<MainMenuScreen>(Assert.Single(Screens));

                // With trial mode off, the same entry opens the table at once.
                Guide.SimulateTrialMode = false;
                OpenFromMainMenu(HIGH_SCORES);
                Assert.IsType<EvHighScoreScreen>(m_game.Top);
            }
            finally
            {
                Guide.SimulateTrialMode = true;
                m_game.BackToMainMenu();
            }
        }

        [Fact]
        public void BuyEntryOpensTheBuyPathAndTheGameStaysInTrial()
        {
            try
            {
                // Up from the first entry goes to the last, the buy entry, seventh in the list.
                m_game.Step(20);
                Tap(Keys.Up);
                Assert.Equal("Buy Game!", ((MainMenuScreen)m_game.Top).MenuEntries[6].Text);
                Tap(Keys.Enter, 20);
                Assert.IsType<EvUpsaleScreen>(m_game.Top);

                // Enter on the upsale screen goes back to the menu; nothing is bought here, so
                // trial mode and its seven entries stay.
                Tap(Keys.Enter, 30);
                MainMenuScreen l_menu = Assert.IsType<MainMenuScreen>(Assert.Single(Screens));
                Assert.True(Guide.IsTrialMode);
                Assert.Equal(7, l_menu.MenuEntries.Count);
            }
            finally
            {
                m_game.BackToMainMenu();
            }
        }

        /// <summary>Updates without input (and without drawing) in whole seconds of game time.</summary>
        private void StayIdle(TimeSpan a_time)
        {
            // Each step is one update of a whole second with no keys held; a duration that is not
            // a whole number of seconds is rounded up, so 3 seconds give three updates.
            for (TimeSpan l_idle = TimeSpan.Zero; l_idle < a_time; l_idle += TimeSpan.FromSeconds(1))
            {
                EvGamePadsManager.Update(new KeyboardState());
                m_game.Engine.UpdateFrame(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1)));
            }
        }

        [Fact]
        public void TrialEndsAfterTheIdleTimeOutAndAKeyRestartsTheWait()
        {
            // Game.Exit only raises this flag; the game loop would then close the window.
            FieldInfo l_should_exit = typeof(Microsoft.Xna.Framework.Game).GetField("_shouldExit", BindingFlags.NonPublic | BindingFlags.Instance);
            FieldInfo l_suppress_draw = typeof(Microsoft.Xna.Framework.Game).GetField("_suppressDraw", BindingFlags.NonPublic | BindingFlags.Instance);
            // Two seconds short of the time-out, so a full wait never reaches it.
            TimeSpan l_almost = EvGameScreen.DEMO_TIME_OUT - TimeSpan.FromSeconds(2);
            // Whatever an earlier test left idle is not this test's.
            l_should_exit.SetValue(m_game.Game, false);
            try
            {
                // A key starts the wait again: press, nearly time out, press again, nearly time
                // out, and the exit flag must still be off.
                m_game.Press(Keys.Left);
                StayIdle(l_almost);
                m_game.Press(Keys.Left);
                StayIdle(l_almost);
                Assert.False((bool)l_should_exit.GetValue(m_game.Game));

                // Three more idle seconds, after the two short, carry the wait past the time-out.
                StayIdle(TimeSpan.FromSeconds(3));
                Assert.True((bool)l_should_exit.GetValue(m_game.Game));
            }
            finally
            {
                // The fixture's game goes on for the other tests.
                l_should_exit.SetValue(m_game.Game, false);
                l_suppress_draw.SetValue(m_game.Game, false);
                m_game.BackToMainMenu();
            }
        }
    }
}
