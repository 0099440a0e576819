using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Evolv.EvInput;
using Evolv.EvPhysics;
using Evolv.EvTracks;
using EvSharedStruct;
using WipeZero.Game;
using Xunit;

namespace WipeZero.Tests
{
    /// <summary>
    /// The race world under the game's cars: track lookups, guard rails, the car rules of Car.cs,
    /// the AI's difficulty states and AI cars lapping alone. Races are built as GameScreen.LoadContent
    /// builds them and stepped as GameScreen.Update steps them (engine frame, then the race), without
    /// drawing and with no key held.
    /// </summary>
    [Collection("game")]
    public class RaceWorldTests
    {
        private readonly GameFixture m_game;
        private ContentManager m_content;

        public RaceWorldTests(GameFixture a_game)
        {
            m_game = a_game;
        }

        /// <summary>Runs a_test on a new race (the player in Ninja1), then leaves it for the main menu.</summary>
        private void InRace(string a_track, Race.RaceType a_type, string a_difficulty, Action<Race> a_test)
        {
            m_content = new ContentManager(m_game.Game.Services, EvDirectories.ContentDirectory);
            WipeZeroSettings l_settings = m_content.Load<WipeZeroSettings>(Path.Combine(EvDirectories.ContentDirectory, "Settings/GameSettings"));
            Race l_race = new Race(m_game.Engine, l_settings, "Ninja1", a_track, a_type, a_difficulty, m_content, null, 1);
            try
            {
                l_race.Load();
                a_test(l_race);
            }
            finally
            {
                l_race.Unload();
                m_game.BackToMainMenu();
            }
        }

        private void Run(Race a_race, int a_frames)
        {
            GameTime l_time = new GameTime(TimeSpan.Zero, GameFixture.FRAME);
            for (int i = 0; i < a_frames; i++)
            {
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
        public void TrackLookupWrapsAroundTheLoopAndFindsTheCarOnTheRoad()
        {
            try
            {
                m_content = new ContentManager(m_game.Game.Services, EvDirectories.ContentDirectory);
                EvTrack l_track = m_game.Engine.CreateTrack("Track_ninja_normal", m_content);
                EvRigidBody l_body = m_game.Engine.AddPhysicObject(45000, new Vector3(4, 2, 8), Vector3.Zero, Quaternion.Identity, Vector3.Zero, false, Vector3.Zero).m_body;
                int l_count = m_game.Engine.TrackLine.PointCount;
                float l_width;
                Assert.Equal(Frame(7, out l_width), Frame(l_count + 7, out l_width));
                Assert.Equal(Frame(l_count - 3, out l_width), Frame(-3, out l_width));

                // The frame sits on the centre line and looks along it, to the next segments.
                Matrix l_frame = Frame(l_count - 1, out l_width);
                Vector3 l_ahead = Vector3.Normalize(Frame(l_count + 4, out l_width).Translation - l_frame.Translation);
                Assert.True(Vector3.Dot(l_ahead, l_frame.Forward) > 0.99f);
                Assert.Equal(0, Vector3.Dot(l_frame.Up, l_frame.Forward), 3);

                // A car just past the line, last seen just before it, is found on its segment.
                Matrix l_past = Frame(5, out l_width);
                Vector3 l_car = l_past.Translation + l_past.Forward * 0.5f + l_past.Right * (l_width / 2 - 3) + l_past.Up * 2.5f;
                int l_segment = l_count - 6;
                float l_displacement = 0;
                Assert.True(l_track.GetCarTrackPositionOnSpline(l_car, ref l_segment, ref l_displacement, -l_past.Up, l_body));
                Assert.Equal(5, l_segment);
                Assert.InRange(l_displacement, 0.3f, 0.7f);

                // Beyond the road's edge it is off the road, and its last segment is kept.
                l_car = l_past.Translation - l_past.Right * (l_width / 2 + 10) + l_past.Up * 2.5f;
                l_segment = 2;
                Assert.False(l_track.GetCarTrackPositionOnSpline(l_car, ref l_segment, ref l_displacement, -l_past.Up, l_body));
                Assert.Equal(2, l_segment);
            }
            finally
            {
                m_game.BackToMainMenu();
            }
        }

        [Fact]
        public void GuardRailPushesACarBackOntoTheRoadAndReportsTheRail()
        {
            InRace("Track_ninja_rookie", Race.RaceType.TIME_TRIAL, "Pilot", l_race =>
            {
                Player l_player = l_race.Player;
                l_player.Started = true;
                Run(l_race, 100);

                // Along the track at 30 m/s and at 20 m/s towards the rail on its Right side.
                float l_width;
                Matrix l_frame = Frame(200, out l_width);
                EvRigidBody l_body = l_player.RigidBody.m_body;
                l_body.Position = l_frame.Translation + l_frame.Right * (l_width / 2 - 4) + l_frame.Up * 2.5f;
                l_body.Orientation = Quaternion.CreateFromRotationMatrix(Matrix.CreateWorld(Vector3.Zero, l_frame.Forward, l_frame.Up));
                l_body.Velocity = l_frame.Forward * 30 + l_frame.Right * 20;
                l_player.CurrentSegment = 200;
                EvCollisionPlane l_rail = null;
                Vector3 l_point = Vector3.Zero, l_normal = Vector3.Zero;
                l_player.RigidBody.OnCollideAgainstPlane += (a_plane, a_point, a_normal, a_time) =>
                {
                    if (l_rail == null)
                    {
                        l_rail = a_plane;
                        l_point = a_point;
                        l_normal = a_normal;
                    }
                };
                Run(l_race, 30);

                Assert.NotNull(l_rail);
                Assert.Equal(EvCollisionPrimitive.CollisionPrimitiveID.COL_PLANE, l_rail.CollisionID);
                Matrix l_at = Frame(l_player.CurrentSegment, out l_width);
                Assert.True(Vector3.Dot(l_normal, -l_at.Right) > 0.99f);
                Assert.InRange(Vector3.Dot(l_point - l_at.Translation, l_at.Right), l_width / 2 - 0.5f, l_width / 2 + 1.5f);

                Assert.True(l_player.OnTrack);
                Assert.True(Vector3.Dot(l_body.Position - l_at.Translation, l_at.Right) < l_width / 2 - 1);
                Assert.True(Vector3.Dot(l_body.Velocity, l_at.Right) < 1);
            });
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
                float l_boost = m_content.Load<CarSettings>(Path.Combine(EvDirectories.ContentDirectory, "carSettings/Ninja1")).m_CarBoost * 10000.0f;

                // Half of MaxSpeed / frame time * Mass, from the engine's 60 Hz frames.
                Assert.Equal(l_player.MaxSpeed / (float)GameFixture.FRAME.TotalMilliseconds * l_player.Mass / 2, l_player.MaxThrust, 0);
                for (int i = 0; i < 100; i++)
                {
                    l_player.Accelerate(1.0f, l_time);
                }
                Assert.Equal(l_player.MaxThrust, l_player.Thrust);
                for (int i = 0; i < 100; i++)
                {
                    l_player.Brake(1.0f, l_time);
                }
                Assert.Equal(-20000, l_player.Thrust);

                for (int i = 0; i < 100; i++)
                {
                    l_player.Accelerate(1.0f, l_time);
                }
                for (int l_left = 2; l_left >= 0; l_left--)
                {
                    l_player.Boost();
                    Assert.True(l_player.BoostActivated);
                    Assert.Equal(l_left, l_player.NbBoost);
                    Assert.Equal(l_player.MaxThrust + l_boost, l_player.Thrust);
                }
                l_player.Thrust = l_player.MaxThrust;
                l_player.Boost();
                Assert.Equal(0, l_player.NbBoost);
                Assert.Equal(l_player.MaxThrust, l_player.Thrust);

                // The boost lasts 3 s; then accelerating is capped at MaxThrust again.
                Run(l_race, 170);
                Assert.True(l_player.BoostActivated);
                Run(l_race, 20);
                Assert.False(l_player.BoostActivated);
                l_player.Thrust = l_player.MaxThrust + l_boost;
                l_player.Accelerate(1.0f, l_time);
                Assert.Equal(l_player.MaxThrust, l_player.Thrust);

                l_race.Reset();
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
                l_player.RigidBody.m_body.Position = l_frame.Translation + l_frame.Right * (l_width / 2 + 100);

                Run(l_race, 60);
                Assert.False(l_player.OnTrack);
                Assert.False(l_player.Blocked);
                int l_frames = 60;
                while (!l_player.Blocked && l_frames < 200)
                {
                    Run(l_race, 1);
                    l_frames++;
                }
                Assert.InRange(l_frames, 90, 93);
                Assert.Equal(l_segment, l_player.CurrentSegment);
                Assert.True(Vector3.Distance(l_frame.Translation + l_frame.Up * 50, l_player.RigidBody.m_body.Position) < 1);
                Matrix l_world = l_player.RigidBody.m_body.Transform;
                Assert.True(Vector3.Dot(l_world.Up, Vector3.Up) > 0.99f);
                Assert.True(Vector3.Dot(l_world.Forward, l_frame.Forward) > 0.99f);
                Assert.Equal(0, l_player.Thrust);

                // It drops onto the road while blocked, and hovers there when it may drive again.
                Run(l_race, 85);
                Assert.True(l_player.Blocked);
                Run(l_race, 10);
                Assert.False(l_player.Blocked);
                Assert.True(l_player.OnTrack);
                Run(l_race, 30);
                Assert.InRange(Vector3.Dot(l_player.Position - l_frame.Translation, l_frame.Up), 2.0f, 3.0f);
            });
        }

        [Fact]
        public void EachDifficultyRunsItsOwnAIStateWithItsThrottle()
        {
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
                Func<bool> l_all_lapped = () => Enumerable.Range(0, 7).All(i => l_race.GetOpponent(i).Lap >= 2);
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
