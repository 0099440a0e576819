/*
 * Builds a Race directly and checks car physics rules, off-road respawn, AI throttle by difficulty
 * and AI laps. InRace gives each test a fresh ContentManager, loads the race, runs the test and
 * then always unloads it and returns to the main menu. Run advances the race frame by frame: it
 * clears input with an empty keyboard state, runs one engine frame, then updates the race, in that
 * order. Frame reads the centre-line frame and width of a segment.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Evolv.EvInput;
using EvSharedStruct;
using WipeZero.Game;
using Xunit;

namespace WipeZero.Tests
{
    /// <summary>
    /// The race world under the game's cars: the car rules of Car.cs,
    /// the AI's difficulty states and AI cars lapping alone. Races are built as GameScreen.LoadContent
    /// builds them and stepped as GameScreen.Update steps them (engine frame, then the race), without
    /// drawing and with no key held.
    /// </summary>
    [Collection("game")]
    public class RaceWorldTests
    {
        private readonly GameFixture m_game;
        /// <summary>
        /// A new ContentManager is made by every InRace call; tests load car settings through it.
        /// </summary>
        private ContentManager m_content;

        public RaceWorldTests(GameFixture a_game)
        {
            m_game = a_game;
        }

        /// <summary>Runs a_test on a new race (the player in Ninja1), then leaves it for the main menu.</summary>
        private void InRace(string a_track, Race.RaceType a_type, string a_difficulty, Action<Race> a_test)
        {
            m_content = new ContentManager(m_game.Game.Services, EvDirectories.ContentDirectory);
            // The null and the 1 are passed to the Race constructor as they stand.
            Race l_race = new Race(m_game.Engine, ContentAndSaveTests.GameSettings(), "Ninja1", a_track, a_type, a_difficulty, m_content, null, 1);
            try
            {
                l_race.Load();
                a_test(l_race);
            }
            finally
            {
                // Unload comes before the return to the menu even when the test throws.
                l_race.Unload();
                m_game.BackToMainMenu();
            }
        }

        private void Run(Race a_race, int a_frames)
        {
            GameTime l_time = new GameTime(TimeSpan.Zero, GameFixture.FRAME);
            for (int i = 0; i < a_frames; i++)
            {
                // An empty keyboard state means no key is held during the frame.
                EvGamePadsManager.Update(new KeyboardState());
                m_game.Engine.UpdateFrame(l_time);
                a_race.Update(l_time);
            }
        }

        private Matrix Frame(int a_segment, out float a_width)
        {
            float l_length;
            Matrix l_frame;
            m_game.Engine.TrackLine.GetTrackPositionMatrix(a_segment, 0, out a_width, out l_length, out l_frame);
            return l_frame;
        }

        [Fact]
        public void ThrustIsCappedAndABoostUsesOneOfThreeCharges()
        {
            InRace("Track_ninja_rookie", Race.RaceType.TIME_TRIAL, "Pilot", l_race =>
            {
                // Not started: after half a second the car is held still on the grid.
                Player l_player = l_race.Player;
                Run(l_race, 100);
                GameTime l_time = new GameTime(TimeSpan.Zero, GameFixture.FRAME);
                // The boost thrust is the car setting m_CarBoost scaled by 10000.
                float l_boost = m_content.Load<CarSettings>(Path.Combine(EvDirectories.ContentDirectory, "carSettings/Ninja1")).m_CarBoost * 10000.0f;

                // Half of MaxSpeed / frame time * Mass, from the engine's 60 Hz frames.
                Assert.Equal(l_player.MaxSpeed / (float)GameFixture.FRAME.TotalMilliseconds * l_player.Mass / 2, l_player.MaxThrust, 0);
                for (int i = 0; i < 100; i++)
                {
                    l_player.Accelerate(1.0f, l_time);
                }
                // A hundred frames of full throttle stop at MaxThrust.
                Assert.Equal(l_player.MaxThrust, l_player.Thrust);
                for (int i = 0; i < 100; i++)
                {
                    l_player.Brake(1.0f, l_time);
                }
                // Full braking bottoms out at -20000.
                Assert.Equal(-20000, l_player.Thrust);

                for (int i = 0; i < 100; i++)
                {
                    l_player.Accelerate(1.0f, l_time);
                }
                // Each Boost uses one charge, leaving 2, 1 and then 0, and sets thrust to
                // MaxThrust plus the boost without stacking.
                for (int l_left = 2; l_left >= 0; l_left--)
                {
                    l_player.Boost();
                    Assert.True(l_player.BoostActivated);
                    Assert.Equal(l_left, l_player.NbBoost);
                    Assert.Equal(l_player.MaxThrust + l_boost, l_player.Thrust);
                }
                l_player.Thrust = l_player.MaxThrust;
                // With no charges left, Boost changes neither the count nor the thrust.
                l_player.Boost();
                Assert.Equal(0, l_player.NbBoost);
                Assert.Equal(l_player.MaxThrust, l_player.Thrust);

                // The boost lasts 3 s; then accelerating is capped at MaxThrust again.
                Run(l_race, 170);
                Assert.True(l_player.BoostActivated);
                Run(l_race, 20);
                Assert.False(l_player.BoostActivated);
                l_player.Thrust = l_player.MaxThrust + l_boost;
                // Once the boost is off, a single Accelerate pulls thrust above the cap back down
                // to MaxThrust.
                l_player.Accelerate(1.0f, l_time);
                Assert.Equal(l_player.MaxThrust, l_player.Thrust);

                l_race.Reset();
                // Reset restores all three boost charges.
                Assert.Equal(3, l_player.NbBoost);
            });
        }

        [Fact]
        public void ACarOffTheRoadRespawnsAfterOneAndAHalfSecondsUprightAboveItsSegment()
        {
            InRace("Track_ninja_rookie", Race.RaceType.TIME_TRIAL, "Pilot", l_race =>
            {
                Player l_player = l_race.Player;
                l_player.Started = true;
                Run(l_race, 100);
                int l_segment = l_player.CurrentSegment;
                float l_width;
                Matrix l_frame = Frame(l_segment, out l_width);
                // A hundred units beyond half the road width to the right puts the car off the
                // road.
                l_player.RigidBody.m_body.Position = l_frame.Translation + l_frame.Right * (l_width / 2 + 100);

                Run(l_race, 60);
                Assert.False(l_player.OnTrack);
                Assert.False(l_player.Blocked);
                // Frames are counted on from the 60 already run, until the car is blocked for its
                // respawn.
                int l_frames = 60;
                while (!l_player.Blocked && l_frames < 200)
                {
                    Run(l_race, 1);
                    l_frames++;
                }
                // About 90 frames, 1.5 s at 60 frames a second.
                Assert.InRange(l_frames, 90, 93);
                Assert.Equal(l_segment, l_player.CurrentSegment);
                // The car respawns 50 units above the centre of the same segment.
                Assert.True(Vector3.Distance(l_frame.Translation + l_frame.Up * 50, l_player.RigidBody.m_body.Position) < 1);
                Matrix l_world = l_player.RigidBody.m_body.Transform;
                // It comes back upright and facing along the track.
                Assert.True(Vector3.Dot(l_world.Up, Vector3.Up) > 0.99f);
                Assert.True(Vector3.Dot(l_world.Forward, l_frame.Forward) > 0.99f);
                Assert.Equal(0, l_player.Thrust);

                // It drops onto the road while blocked, and hovers there when it may drive again.
                Run(l_race, 85);
                Assert.True(l_player.Blocked);
                // It is still blocked 85 frames after the respawn and free again by 95.
                Run(l_race, 10);
                Assert.False(l_player.Blocked);
                Assert.True(l_player.OnTrack);
                Run(l_race, 30);
                // Once free, it hovers 2 to 3 units above the road surface.
                Assert.InRange(Vector3.Dot(l_player.Position - l_frame.Translation, l_frame.Up), 2.0f, 3.0f);
            });
        }

        [Fact]
        public void EachDifficultyRunsItsOwnAIStateWithItsThrottle()
        {
            // Each pair is a difficulty and the fraction of MaxThrust its AI drives at.
            foreach (Tuple<string, float> l_level in new[] { Tuple.Create("Recruit", 0.6f), Tuple.Create("Pilot", 0.8f), Tuple.Create("Ace", 1.0f) })
            {
                InRace("Track_ninja_rookie", Race.RaceType.NORMAL, l_level.Item1, l_race =>
                {
                    for (int i = 0; i < 7; i++)
                    {
                        l_race.GetOpponent(i).Started = true;
                    }
                    // Blocked for 1.5 s after the grid respawn, then on the throttle of the level.
                    Run(l_race, 160);
                    for (int i = 0; i < 7; i++)
                    {
                        AICar l_car = l_race.GetOpponent(i);
                        Assert.Equal(l_level.Item2 * l_car.MaxThrust, l_car.Thrust, 0);
                    }
                });
            }
        }

        [Fact]
        public void AICarsCompleteALapOnTheirOwn()
        {
            InRace("Track_ninja_extreme", Race.RaceType.NORMAL, "Ace", l_race =>
            {
                // A Lap of 2 or more means the car crossed the line twice, since the first
                // crossing only starts lap 1.
                Func<bool> l_all_lapped = () => Enumerable.Range(0, 7).All(i => l_race.GetOpponent(i).Lap >= 2);
                // Checks once a second of frames, for at most 200 seconds.
                for (int l_seconds = 0; l_seconds < 200 && !l_all_lapped(); l_seconds++)
                {
                    Run(l_race, 60);
                }
                for (int i = 0; i < 7; i++)
                {
                    Assert.True(l_race.GetOpponent(i).Lap >= 2, l_race.GetOpponent(i).Name + " lap " + l_race.GetOpponent(i).Lap);
                }
            });
        }
    }
}
