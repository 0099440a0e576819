/*
 * Plays whole races through the shared game fixture and checks the rules. Each test starts a race
 * with StartRace, advances it with Step, StepUntil and Press, and moves cars along the track line
 * with MoveTo, DriveBy and DriveLap. It then checks race state, saves in memory and on disk, high
 * scores and which screen is on top. Every test that starts a race ends in a finally block that
 * calls BackToMainMenu, so a failed assert still leaves the next test in the "game" collection at
 * the main menu.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Evolv;
using Evolv.EvGameState.EvGameScreens;
using Evolv.EvHighScores;
using Evolv.EvSettings;
using EvSharedStruct;
using WipeZero.Game;
using WipeZero.GameScreens;
using Xunit;

namespace WipeZero.Tests
{
    /// <summary>
    /// The race rules (countdown, checkpoints, laps, rank, clock, points, retries) and each race
    /// type followed from its countdown to the screen after its score screen. Cars are moved along
    /// the track's centre line between frames, as if they drove there.
    /// </summary>
    [Collection("game")]
    public class RaceRulesTests
    {
        /// <summary>
        /// The fixture is shared by every class in the "game" collection; it owns the engine, the
        /// screen stack and the frame stepping used below.
        /// </summary>
        private readonly GameFixture m_game;

        public RaceRulesTests(GameFixture a_game)
        {
            m_game = a_game;
        }

        /// <summary>Puts the car at rest on the centre line of a segment, then runs one frame.</summary>
        private void MoveTo(Car a_car, int a_segment)
        {
            float l_width, l_length;
            Matrix l_frame;
            // Offset 0 asks for the centre line; the width and length outputs are not used here.
            m_game.Engine.TrackLine.GetTrackPositionMatrix(a_segment, 0, out l_width, out l_length, out l_frame);
            // Two units above the centre point along the road's own up, so this holds on banked or
            // sloped segments too.
            a_car.RigidBody.m_body.Position = l_frame.Translation + l_frame.Up * 2;
            // Zeroing the velocity keeps momentum from the previous move out of the next frame.
            a_car.RigidBody.m_body.Velocity = Vector3.Zero;
            // The shape takes the same frame, orientation included, so the car faces along the
            // track.
            a_car.Shape.World = l_frame;
            // The single frame is what lets the race see the new position and update segment,
            // checkpoints and lap from it.
            m_game.Step();
        }

        /// <summary>Moves the car a_segments along the track (back when negative), a_step a frame.</summary>
        private void DriveBy(Car a_car, int a_segments, int a_step = 8)
        {
            // l_left counts remaining segments as a positive number. For example, a_segments = -20
            // with a_step 8 moves -8, -8, then -4, which is three frames.
            for (int l_left = Math.Abs(a_segments); l_left > 0; l_left -= a_step)
            {
                // Each move is taken from CurrentSegment as the last frame left it, so the race's
                // own segment update decides where the next move starts.
                MoveTo(a_car, a_car.CurrentSegment + Math.Sign(a_segments) * Math.Min(a_step, l_left));
            }
        }

        /// <summary>Drives the car on until its lap count changes (or the race ends).</summary>
        private void DriveLap(Race a_race, Car a_car, int a_step)
        {
            int l_lap = a_car.Lap;
            // The 5000-frame cap stops the loop if no lap is ever counted, and it also stops when
            // the race ends.
            for (int i = 0; i < 5000 && a_car.Lap == l_lap && a_race.IsRunning; i++)
            {
                MoveTo(a_car, a_car.CurrentSegment + a_step);
            }
            // This fails when the loop stopped on the cap or on the race end without a lap change.
            Assert.NotEqual(l_lap, a_car.Lap);
        }

        /// <summary>
        /// Single throws when no saved race, or more than one, has that name.
        /// </summary>
        private static RaceSaves SavedRace(string a_race)
        {
            return WipeZero.Saves.GetData.m_raceInfos.Single(r => r.m_raceName == a_race);
        }

        /// <summary>
        /// Reads save.xml back from the storage container, so the asserts see what was written to
        /// disk rather than the in-memory save.
        /// </summary>
        private static WipeZeroSave SaveOnDisk()
        {
            using (Microsoft.Xna.Framework.Storage.StorageContainer l_container = EvEngine.StorageDevice.OpenContainer(EvEngine.GameTitle))
            {
                return (WipeZeroSave)EvSettings.Load(Path.Combine(l_container.Path, "save.xml"), typeof(WipeZeroSave));
            }
        }

        [Fact]
        public void SingleRaceCountsDownThenRunsThreeLapsToItsRecordsScoreScreenAndTheMainMenu()
        {
            try
            {
                // A 1 ms best time cannot be beaten by a real race, so it must survive.
                RaceSaves l_saved = SavedRace("Track_ninja_rookie");
                l_saved.m_bestTime = 1;
                // int.MaxValue as the best lap makes any real lap better, so it must be replaced.
                l_saved.m_bestLapTime = int.MaxValue;
                // The arguments are race type, car, track and difficulty.
                GameScreen l_screen = m_game.StartRace(Race.RaceType.NORMAL, "Ninja1", "Track_ninja_rookie", "Recruit");
                Race l_race = l_screen.Race;
                Assert.Equal(8, l_race.Rank.Count);
                // The player starts at the back of the eight-car grid.
                Assert.Same(l_race.Player, l_race.Rank[7]);

                // 3, 2 and 1 show for a second each after three blank seconds; nobody moves, even
                // with the throttle held, and the clock stays at zero until GO.
                int l_frames = 0;
                while (!l_race.Player.Started)
                {
                    Assert.Equal(TimeSpan.Zero, l_race.Chrono.CurrentTotalTime);
                    Assert.Equal(0, l_race.Player.Thrust);
                    Assert.DoesNotContain(l_race.Rank, c => c.Started);
                    m_game.Step(1, Keys.Enter);
                    l_frames++;
                }
                // Checks the countdown length in frames, with a small tolerance.
                Assert.InRange(l_frames, 299, 302);
                // All cars start on the same frame as the player.
                Assert.All(l_race.Rank, c => Assert.True(c.Started));
                // Ten more frames with Enter held show that thrust builds once the race has
                // started.
                m_game.Step(10, Keys.Enter);
                Assert.True(l_race.Player.Thrust > 0);

                // The first pass over the line only starts lap 1; three laps more end the race.
                DriveLap(l_race, l_race.Player, 8);
                Assert.Equal(1, l_race.Player.Lap);
                for (int i = 0; i < 3; i++)
                {
                    Assert.True(l_race.IsRunning);
                    DriveLap(l_race, l_race.Player, 8);
                }
                // After three laps past lap 1, the race has stopped running.
                Assert.False(l_race.IsRunning);
                Assert.True(m_game.StepUntil(() => m_game.Top is ScoreScreen));
                // The player is first because only the player's car was moved.
                Assert.Same(l_race.Player, l_race.Rank[0]);

                TimeSpan l_total = l_race.Chrono.CurrentTotalTime;
                // The race indexer gives the time of each lap; the three laps add up to the total.
                Assert.Equal(l_total, l_race[0] + l_race[1] + l_race[2]);
                Assert.DoesNotContain(TimeSpan.Zero, new[] { l_race[0], l_race[1], l_race[2] });
                // A record is replaced only by a better one, in the game and on disk.
                Assert.Equal(1, l_saved.m_bestTime);
                // The cast to int truncates the best lap to whole milliseconds, as the save stores
                // it.
                Assert.Equal((int)l_race.Chrono.BestLap.TotalMilliseconds, l_saved.m_bestLapTime);
                RaceSaves l_on_disk = SaveOnDisk().m_raceInfos.Single(r => r.m_raceName == "Track_ninja_rookie");
                Assert.Equal(1, l_on_disk.m_bestTime);
                Assert.Equal(l_saved.m_bestLapTime, l_on_disk.m_bestLapTime);

                // GetHighscores fills an array of MAX_SCORES entries for the "Ring Ko" table;
                // slots can stay null, hence the null check below.
                Highscore[] l_scores = new Highscore[EvHighScoreComponent.MAX_SCORES];
                m_game.Engine.GetHighScoreComponent().GetHighscores(l_scores, "Ring Ko");
                // The entry stores the total race time as its score, and its Extra holds the text
                // shown.
                Assert.Contains(l_scores, s => s != null && s.Score == l_total && s.Extra == "Nagareboshi Recruit");

                m_game.Press(Keys.Enter);
                Assert.True(m_game.StepUntil(() => m_game.Top is MainMenuScreen));
                // A null TrackLine shows that the race world was unloaded on the way to the menu.
                Assert.Null(m_game.Engine.TrackLine);
            }
            finally
            {
                m_game.BackToMainMenu();
            }
        }

        [Fact]
        public void TimeTrialRunsAloneAndItsBestLapIsTheBestOfAllItsLaps()
        {
            try
            {
                RaceSaves l_saved = SavedRace("Track_ninja_easy");
                // A stored best lap of 0 must still be overwritten by the real best lap checked at
                // the end.
                l_saved.m_bestLapTime = 0;
                GameScreen l_screen = m_game.StartRace(Race.RaceType.TIME_TRIAL, "Pirate1", "Track_ninja_easy", "Pilot");
                Race l_race = l_screen.Race;
                // A time trial has no rank list and no championship.
                Assert.Null(l_race.Rank);
                Assert.Null(l_screen.Championship);
                Assert.True(m_game.StepUntil(() => l_race.Player.Started));

                // Each lap faster than the one before: the last is the best.
                MoveTo(l_race.Player, 5);
                Assert.Equal(1, l_race.Player.Lap);
                // Steps of 5, 7 and then 9 segments a frame make each lap take fewer frames, and
                // so less time, than the one before.
                DriveLap(l_race, l_race.Player, 5);
                DriveLap(l_race, l_race.Player, 7);
                DriveLap(l_race, l_race.Player, 9);
                Assert.False(l_race.IsRunning);
                Assert.True(m_game.StepUntil(() => m_game.Top is ScoreScreen));

                TimeSpan[] l_laps = { l_race[0], l_race[1], l_race[2] };
                Assert.True(l_laps[0] > l_laps[1] && l_laps[1] > l_laps[2]);
                Assert.Equal(l_race.Chrono.CurrentTotalTime, l_laps[0] + l_laps[1] + l_laps[2]);
                Assert.Equal(l_laps[2], l_race.Chrono.BestLap);
                // The best lap saved is the last and fastest one, in whole milliseconds.
                Assert.Equal((int)l_laps[2].TotalMilliseconds, l_saved.m_bestLapTime);

                m_game.Press(Keys.Enter);
                Assert.True(m_game.StepUntil(() => m_game.Top is MainMenuScreen));
            }
            finally
            {
                m_game.BackToMainMenu();
            }
        }

        /// <summary>Ends the current race with the player at a_place (0 first) and opens its score screen.</summary>
        private void FinishRace(GameScreen a_screen, int a_place)
        {
            Race l_race = a_screen.Race;
            // Opponents before a_place get lap 3, the rest lap 1, and the player lap 2, so exactly
            // a_place cars rank above the player. For example, a_place 1 puts opponent 0 first and
            // the player second.
            for (int i = 0; i < 7; i++)
            {
                l_race.GetOpponent(i).Lap = i < a_place ? 3 : 1;
            }
            l_race.Player.Lap = 2;
            // The rank is recomputed from these laps before EndRace, so the score screen reads
            // this order.
            l_race.UpdateRank();
            // Ends the race at once, without anyone driving.
            a_screen.EndRace(null);
            Assert.True(m_game.StepUntil(() => m_game.Top is ScoreScreen));
            Assert.Same(l_race.Player, l_race.Rank[a_place]);
        }

        [Fact]
        public void ChampionshipCarriesItsStandingsThroughItsRacesThenUnlocksItsShipOnAPodium()
        {
            // Car index 5 is the ship this test locks and expects the championship podium to
            // unlock.
            CarSaves l_ship = WipeZero.Saves.GetData.m_carInfos[5];
            try
            {
                // Trial mode is switched off for the unlock and switched back on in the finally
                // block.
                Guide.SimulateTrialMode = false;
                l_ship.m_locked = true;
                // The track is null because the championship supplies its own list of tracks.
                GameScreen l_screen = m_game.StartRace(Race.RaceType.CHAMPIONSHIP, "Ninja1", null, "Pilot", "Championship_pirate");
                Championship l_championship = l_screen.Championship;
                Assert.Equal(new[] { "Track_ninja_easy", "Track_ninja_normal", "Track_ninja_hard" }, l_championship.Races);
                // The player's places in the three races: first, second, first.
                int[] l_places = { 0, 1, 0 };
                for (int l_race = 0; l_race < 3; l_race++)
                {
                    Assert.Equal(l_race, l_championship.CurrentRaceNumber);
                    // The grid is the order of the last race, the player last in the first.
                    Assert.Equal(l_championship.PreviousRank.Select(c => c.m_car_name), l_screen.Race.Rank.Select(c => c.Name));
                    FinishRace(l_screen, l_places[l_race]);

                    // A shows the standings, then the next race with the same championship.
                    m_game.Press(Keys.Enter);
                    Assert.IsType<ScoreScreen>(m_game.Top);
                    // After the standings screen, PreviousRank holds the finishing order of the
                    // race just run.
                    Assert.Equal(l_screen.Race.Rank.Select(c => c.Name), l_championship.PreviousRank.Select(c => c.m_car_name));
                    if (l_race < 2)
                    {
                        m_game.Press(Keys.Enter);
                        // The next race opens a new GameScreen while the same Championship object
                        // carries over.
                        Assert.True(m_game.StepUntil(() => m_game.Top is GameScreen && m_game.Top != l_screen));
                        l_screen = (GameScreen)m_game.Top;
                        Assert.Same(l_championship, l_screen.Championship);
                    }
                }
                Assert.Equal("Ninja1", l_championship.Rank[0].m_car_name);
                // With places paying 1000, 800, 600 and so on, the player scores 1000 + 800 + 1000
                // = 2800. The car placed 2, 1, 2 scores 800 + 1000 + 800 = 2600, and each other
                // car keeps one place, for example 600 × 3 = 1800.
                Assert.Equal(new[] { 2800, 2600, 1800, 1500, 1200, 900, 600, 300 }, l_championship.Rank.Select(c => c.m_points));

                // On the podium of the last race's standings: the ship's message, then the menu.
                m_game.Press(Keys.Enter);
                Assert.IsType<EvMsgBox>(m_game.Top);
                m_game.Press(Keys.Enter);
                Assert.True(m_game.StepUntil(() => m_game.Top is MainMenuScreen));
                // A CurrentRaceNumber of 3 means all three races are done.
                Assert.Equal(3, l_championship.CurrentRaceNumber);
                Assert.False(l_ship.m_locked);
                // The unlock is also written to the save on disk.
                Assert.False(SaveOnDisk().m_carInfos[5].m_locked);
            }
            finally
            {
                Guide.SimulateTrialMode = true;
                // The ship is left unlocked after the test, whatever the test did.
                l_ship.m_locked = false;
                m_game.BackToMainMenu();
            }
        }

        [Fact]
        public void RankOrdersByLapThenCheckpointThenSegmentAndThePlayerWinsTies()
        {
            try
            {
                Race l_race = m_game.StartRace(Race.RaceType.NORMAL, "Zombie1", "Track_ninja_normal", "Ace").Race;
                Car l_player = l_race.Player;
                Car[] l_cars = Enumerable.Range(0, 7).Select(i => (Car)l_race.GetOpponent(i)).ToArray();
                // Each row is {lap, checkpoints, segment} for one opponent.
                int[,] l_state = { { 2, 0, 10 }, { 1, 3, 500 }, { 1, 3, 600 }, { 1, 2, 900 }, { 1, 2, 900 }, { 0, 4, 1500 }, { 1, 2, 899 } };
                for (int i = 0; i < 7; i++)
                {
                    l_cars[i].Lap = l_state[i, 0];
                    l_cars[i].CheckPoints = l_state[i, 1];
                    l_cars[i].CurrentSegment = l_state[i, 2];
                }
                // The player ties opponents 3 and 4 exactly: lap 1, checkpoint 2, segment 900.
                l_player.Lap = 1;
                l_player.CheckPoints = 2;
                l_player.CurrentSegment = 900;

                l_race.UpdateRank();

                // Opponent 0 leads on lap 2. Among lap 1 with 3 checkpoints, segment 600 beats
                // 500. At 2 checkpoints and segment 900 the player goes before both tied cars,
                // then 899 follows. Opponent 5 is last on lap 0 despite 4 checkpoints and segment
                // 1500.
                Assert.Equal(new[] { l_cars[0], l_cars[2], l_cars[1], l_player, l_cars[3], l_cars[4], l_cars[6], l_cars[5] }, l_race.Rank);
            }
            finally
            {
                m_game.BackToMainMenu();
            }
        }

        [Fact]
        public void CheckpointsCountOnlyForwardInOrderAndALapNeedsThemAll()
        {
            try
            {
                Car l_car = m_game.StartRace(Race.RaceType.TIME_TRIAL, "Ninja1", "Track_ninja_rookie", "Recruit").Player;
                // The track's race settings give the number of checkpoints.
                RaceSettings l_settings = m_game.Game.Content.Load<RaceSettings>(Path.Combine(EvDirectories.ContentDirectory, "raceSettings/Track_ninja_rookie"));
                int l_count = m_game.Engine.TrackLine.PointCount;
                int n = l_settings.m_RaceNbCheckpoints;
                // Checkpoints are placed at k × count / (n + 1) with integer division. For
                // example, 1000 points and n = 3 give 250, 500 and 750.
                int[] l_checkpoint = Enumerable.Range(1, n).Select(k => k * l_count / (n + 1)).ToArray();
                Assert.True(m_game.StepUntil(() => l_car.Started));

                // Five segments from the grid cross the line and start lap 1.
                DriveBy(l_car, 5);
                Assert.Equal(1, l_car.Lap);
                // Jumping past a checkpoint's window, or reversing into it, does not take it.
                DriveBy(l_car, l_checkpoint[0] - 15);
                // A jump to 30 past the checkpoint lands beyond its window.
                MoveTo(l_car, l_checkpoint[0] + 30);
                // Coming back to +10 is reversing into the window, so the checkpoint is not taken.
                MoveTo(l_car, l_checkpoint[0] + 10);
                Assert.Equal(0, l_car.CheckPoints);
                // Moving forward from +10 to +12 inside the window takes it.
                MoveTo(l_car, l_checkpoint[0] + 12);
                Assert.Equal(1, l_car.CheckPoints);
                // Driving on to 5 past the last checkpoint takes all n in order.
                DriveBy(l_car, l_checkpoint[n - 1] + 5 - l_car.CurrentSegment);
                Assert.Equal(n, l_car.CheckPoints);

                // Reversing through the last one takes it back, and the line then gives no lap.
                MoveTo(l_car, l_checkpoint[n - 1] + 3);
                Assert.Equal(n - 1, l_car.CheckPoints);
                DriveBy(l_car, -8);
                // The jump to +25 passes beyond the window, so the last checkpoint is not retaken.
                MoveTo(l_car, l_checkpoint[n - 1] + 25);
                // This drives over the line, with the segment wrapping past the end of the track,
                // while one checkpoint is still missing.
                DriveBy(l_car, l_count + 5 - l_car.CurrentSegment);
                Assert.Equal(1, l_car.Lap);
                Assert.Equal(n - 1, l_car.CheckPoints);

                // Once round again with all of them, the line counts the lap.
                DriveBy(l_car, l_count);
                Assert.Equal(2, l_car.Lap);
                Assert.Equal(0, l_car.CheckPoints);
                // Backing over the line and crossing it again adds no lap, because no checkpoints
                // have been taken since.
                DriveBy(l_car, -20);
                DriveBy(l_car, 20);
                Assert.Equal(2, l_car.Lap);
            }
            finally
            {
                m_game.BackToMainMenu();
            }
        }

        [Fact]
        public void ChronometerCountsDownToGoThenTimesLapsAndKeepsTheBest()
        {
            // A standalone chronometer driven by hand-made GameTimes, with no race around it.
            Chronometer l_chrono = new Chronometer(m_game.Engine);
            GameTime l_half = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.5));
            GameTime l_second = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1));
            // Seven half-second updates, 3.5 s, leave it not started; the eighth, at 4 s, starts
            // it.
            for (int i = 0; i < 7; i++)
            {
                l_chrono.Update(l_half);
            }
            Assert.False(l_chrono.Started);
            l_chrono.Update(l_half);
            Assert.True(l_chrono.Started);
            Assert.Equal(-1, l_chrono.Countdown);
            Assert.Equal(TimeSpan.Zero, l_chrono.CurrentTotalTime);

            l_chrono.Update(l_second);
            l_chrono.Pause();
            // The second that passes while paused is not counted, so the total stays at 1 s.
            l_chrono.Update(l_second);
            l_chrono.Resume();
            Assert.Equal(TimeSpan.FromSeconds(1), l_chrono.CurrentTotalTime);
            // The first lap of 1 s becomes the best lap, and the current lap restarts at zero.
            l_chrono.NewLap();
            Assert.Equal(TimeSpan.FromSeconds(1), l_chrono.BestLap);
            Assert.Equal(TimeSpan.Zero, l_chrono.CurrentLapTime);
            l_chrono.Update(l_second);
            l_chrono.Update(l_second);
            // A 2 s lap does not replace the 1 s best.
            l_chrono.NewLap();
            Assert.Equal(TimeSpan.FromSeconds(1), l_chrono.BestLap);
            l_chrono.Update(l_half);
            // A 0.5 s lap does; the total is 1 + 2 + 0.5 = 3.5 s.
            l_chrono.NewLap();
            Assert.Equal(TimeSpan.FromSeconds(0.5), l_chrono.BestLap);
            Assert.Equal(TimeSpan.FromSeconds(3.5), l_chrono.CurrentTotalTime);

            // A restart begins a new race: countdown from -6, no time and no best lap yet.
            l_chrono.Reset();
            Assert.Equal(-6, l_chrono.Countdown);
            Assert.False(l_chrono.Started);
            Assert.Equal(TimeSpan.Zero, l_chrono.CurrentTotalTime);
            Assert.Equal(TimeSpan.Zero, l_chrono.BestLap);
        }

        [Fact]
        public void ChampionshipPointsGoByPlaceAddUpAndSortAndItsRacesRunOut()
        {
            try
            {
                GameScreen l_screen = m_game.StartRace(Race.RaceType.CHAMPIONSHIP, "Viking2", null, "Pilot", "Championship_rookie");
                Championship l_championship = l_screen.Championship;
                // This championship at Pilot difficulty starts with three retries.
                Assert.Equal(3, l_championship.RetryNumber);
                Assert.Equal("Viking2", l_championship.PreviousRank.Last().m_car_name);
                Assert.All(l_championship.Rank, c => Assert.Equal(0, c.m_points));
                Car[] l_order = l_screen.Race.Rank.ToArray();

                // Merging a race order gives points by place and records that order as
                // PreviousRank.
                l_championship.MergePoints(l_order.ToList());
                Assert.Equal(l_order.Select(c => c.Name), l_championship.PreviousRank.Select(c => c.m_car_name));
                Assert.Equal(new[] { 1000, 800, 600, 500, 400, 300, 200, 100 }, l_championship.PreviousRank.Select(c => c.m_points));
                Assert.Equal(new[] { 1000, 800, 600, 500, 400, 300, 200, 100 }, l_championship.Rank.Select(c => c.m_points));
                Assert.Equal(l_order.Select(c => c.Name), l_championship.Rank.Select(c => c.m_car_name));

                // With the order reversed, the ends get 1000 + 100 = 1100 and 100 + 1000 = 1100.
                // Second and seventh get 800 + 200 = 1000, and the four middle cars get 900 each.
                l_championship.MergePoints(l_order.Reverse().ToList());
                Assert.Equal(new[] { 1100, 1100, 1000, 1000, 900, 900, 900, 900 }, l_championship.Rank.Select(c => c.m_points));
                // The two tied leaders may come in either order, so both lists are sorted before
                // comparing.
                Assert.Equal(new[] { l_order[0].Name, l_order[7].Name }.OrderBy(n => n), l_championship.Rank.Take(2).Select(c => c.m_car_name).OrderBy(n => n));
                // PreviousRank follows the last merge, which the reversed order's first car leads.
                Assert.Equal(l_order[7].Name, l_championship.PreviousRank[0].m_car_name);

                Assert.Equal("Track_ninja_rookie", l_championship.CurrentRace);
                // EndRace moves CurrentRace on to the next track.
                l_championship.EndRace();
                Assert.Equal("Track_ninja_easy", l_championship.CurrentRace);
                l_championship.EndRace();
                // Two EndRace calls reach Races.Count, so this championship has two races.
                Assert.Equal(l_championship.Races.Count, l_championship.CurrentRaceNumber);
            }
            finally
            {
                m_game.BackToMainMenu();
            }
        }

        [Fact]
        public void PauseStopsTheRaceAndItsClockAndARestartCostsAChampionshipRetry()
        {
            try
            {
                GameScreen l_screen = m_game.StartRace(Race.RaceType.CHAMPIONSHIP, "Pirate2", null, "Ace", "Championship_rookie");
                Race l_race = l_screen.Race;
                Assert.True(m_game.StepUntil(() => l_race.Player.Started));
                // Sixty frames with Enter held get the cars moving before the pause.
                m_game.Step(60, Keys.Enter);

                m_game.Press(Keys.P);
                PauseScreen l_pause = Assert.IsType<PauseScreen>(m_game.Top);
                TimeSpan l_time = l_race.Chrono.CurrentTotalTime;
                // Positions are snapshotted so the paused frames can be shown to move nobody.
                Vector3[] l_positions = l_race.Rank.Select(c => c.RigidBody.m_body.Position).ToArray();
                m_game.Step(60);
                Assert.Equal(l_time, l_race.Chrono.CurrentTotalTime);
                Assert.Equal(l_positions, l_race.Rank.Select(c => c.RigidBody.m_body.Position));

                // Ace gives one retry: the restart takes it and puts the race back to its start.
                Assert.Equal("Restart : 1", l_pause.MenuEntries[1].Text);
                // Down then Enter picks Restart.
                m_game.Press(Keys.Down);
                m_game.Press(Keys.Enter);
                Assert.True(m_game.StepUntil(() => m_game.Top == l_screen));
                Assert.Equal(0, l_screen.Championship.RetryNumber);
                Assert.False(m_game.Engine.PauseWorld);
                Assert.False(l_race.Player.Started);
                Assert.Equal(TimeSpan.Zero, l_race.Chrono.CurrentTotalTime);
                // The countdown is back near its start value after the restart.
                Assert.True(l_race.Chrono.Countdown < -5);

                // With none left, Restart is refused and the race stays paused.
                m_game.Press(Keys.P);
                l_pause = Assert.IsType<PauseScreen>(m_game.Top);
                // The countdown is snapshotted to show that the refused restart leaves it frozen.
                double l_countdown = l_race.Chrono.Countdown;
                m_game.Press(Keys.Down);
                m_game.Press(Keys.Enter);
                m_game.Step(30);
                Assert.Same(l_pause, m_game.Top);
                Assert.Equal(l_countdown, l_race.Chrono.Countdown);

                // Options comes back to the pause menu, and Start there leaves it paused; Start on
                // the pause menu resumes.
                m_game.Press(Keys.Down);
                m_game.Press(Keys.Enter);
                Assert.True(m_game.StepUntil(() => m_game.Top is OptionsScreen));
                m_game.Press(Keys.P);
                m_game.Step(30);
                // The pause screen stays in the stack and the world stays paused while Options is
                // open.
                Assert.Contains(l_pause, m_game.Engine.ScreenManager.Screens);
                Assert.True(m_game.Engine.PauseWorld);
                m_game.Press(Keys.Escape);
                Assert.True(m_game.StepUntil(() => m_game.Top == l_pause));
                // Two Ups from Options return the selection to the top entry.
                m_game.Press(Keys.Up);
                m_game.Press(Keys.Up);
                m_game.Press(Keys.P);
                Assert.True(m_game.StepUntil(() => m_game.Top == l_screen));
                m_game.Step(30);
                // The countdown advances again once the race resumes.
                Assert.True(l_race.Chrono.Countdown > l_countdown);

                // Return to main menu leaves the race world behind.
                m_game.Press(Keys.P);
                m_game.Press(Keys.Up);
                m_game.Press(Keys.Enter);
                Assert.True(m_game.StepUntil(() => m_game.Top is MainMenuScreen));
                // Leaving for the menu unloads the track and clears the world pause.
                Assert.Null(m_game.Engine.TrackLine);
                Assert.False(m_game.Engine.PauseWorld);
            }
            finally
            {
                m_game.BackToMainMenu();
            }
        }
    }
}
