/*
 * Runs one race on a loaded track, with its lap and checkpoint counting, lap times, the ranking of
 * the player against AI cars, and the time gaps shown at checkpoints. The constructor builds the
 * world, the player, the opponents and the timing tables from the race settings. Load then places
 * the checkpoints and calls Reset to put every car on the starting grid. Each frame, Update
 * advances the chronometer and calls UpdateCar for every car, which moves it along the track
 * spline, counts checkpoints and laps, and records leader times. Time trial races skip the
 * opponents, the ranking and the gap display.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Evolv.EvTracks;
using Evolv.EvGraphics;
using EvSharedStruct;
using Evolv.EvHelpers;
using Evolv.EvDebug;
using Evolv.EvPhysics;

namespace WipeZero.Game
{

    /// <summary>
    /// A race is composed of a Track, a Timer and a Player.
    /// </summary>
    public class Race
    {

        EvTrack m_Track;
        EvTrackLine m_TrackLine;
        Chronometer m_Chrono;
        bool m_Running = true;
        Player m_Player;
        Evolv.EvEngine m_Engine;
        ContentManager m_content;
        /// <summary>
        /// Number of checkpoints per lap as read from the race settings; the lap line itself is not
        /// counted among them.
        /// </summary>
        int m_NbCheckpoints;
        int m_NbLap;
        public static string[] RACES_NAMES = { "Track_ninja_rookie", "Track_ninja_easy", "Track_ninja_normal", "Track_ninja_hard", "Track_ninja_extreme" };
        public static string[] SCREEN_RACES_NAMES = { "Ring Ko", "Silent Step", "Kunai City", "Samour Highway" , "Ancestral Temple"};
        /// <summary>
        /// Track-line point indices of the checkpoints, in increasing order, filled by Load.
        /// </summary>
        List<int> m_Checkpoints;
        /// <summary>
        /// One finished lap time per lap, indexed from zero; the indexer returns these entries.
        /// </summary>
        List<TimeSpan> m_LapTime;
        /// <summary>
        /// Leader's total race time at each checkpoint and lap, indexed as [checkpoint count][lap -
        /// 1], used to compute the gap of the following cars; only allocated for races with
        /// opponents.
        /// </summary>
        List<List<TimeSpan>> m_checkpointTime;
        /// <summary>
        /// Gap text, prefixed with '+' or '-'; its first character chooses the display colour in
        /// Update.
        /// </summary>
        String m_shift_time;
        /// <summary>
        /// Milliseconds since the gap text was last set; the text is drawn while this stays under
        /// 2000.
        /// </summary>
        double m_shift_time_displayed;
        List<AICar> m_opponent;
        /// <summary>
        /// Cars ordered from first to last place; rebuilt by Reset from the grid order and by
        /// UpdateRank from race progress.
        /// </summary>
        List<Car> m_rank;
        int m_player_rank;
        /// <summary>
        /// Milliseconds accumulated since the last ranking update.
        /// </summary>
        double m_timeRank;
        RaceType m_type = RaceType.TIME_TRIAL;
        bool m_pause;
        /// <summary>
        /// Car names with points, in grid order; the player's position in this list gives its place
        /// on the grid.
        /// </summary>
        List<PointsCar> m_cars;
        string m_difficulty;
        string m_race_name;

        public enum RaceType
        {
            TIME_TRIAL = 0,
            NORMAL = 1,
            CHAMPIONSHIP = 2,
            CHALLENGE = 3
        }

        public Player Player
        {
            get { return m_Player; }
        }

        public bool IsRunning
        {
            get { return m_Running; }
        }

        public int LapCount
        {
            get { return m_NbLap; }
        }

        /// <summary>
        /// Finished lap time for a zero-based lap index; entries stay zero until that lap is
        /// completed.
        /// </summary>
        public TimeSpan this[int index]
        {
            get { return m_LapTime[index]; }
        }

        public List<Car> Rank
        {
            get { return m_rank; }
        }

        public Chronometer Chrono
        {
            get { return m_Chrono; }
        }

        /// <summary>
        /// The race settings file supplies the track, skybox, lap count and checkpoint count. When
        /// a_cars is null in a non time trial race, a new grid is built, with the other cars in
        /// random order and the player last.
        /// </summary>
        public Race(Evolv.EvEngine a_engine, WipeZeroSettings a_settings, string a_playerFile, string a_raceFile, RaceType a_race_type, string a_difficulty, ContentManager a_content_manager, List<PointsCar> a_cars, int a_pad_config)
        {
            m_Engine = a_engine;
            m_content = a_content_manager;
            m_type = a_race_type;
            m_cars = a_cars;
            m_difficulty = a_difficulty;

            string worldName = a_raceFile + "_world";
            m_Engine.CreateWorld(worldName, m_content);

            RaceSettings rs = m_content.Load<RaceSettings>(Path.Combine(EvDirectories.ContentDirectory, "raceSettings/" + a_raceFile));

            m_Player = new Player(a_playerFile, a_engine, m_content, a_pad_config, rs.m_RaceNbLap, a_difficulty);

            m_Chrono = new Chronometer(m_Engine);
            m_Track = a_engine.CreateTrack(rs.m_RaceFileName, m_content);
            m_Engine.CreateSkybox(rs.m_RaceSkybox, m_content);

            m_NbLap = rs.m_RaceNbLap;

            m_TrackLine = m_Engine.TrackLine;

            m_race_name = rs.Race_Name;

            m_NbCheckpoints = rs.m_RaceNbCheckpoints;
            m_Checkpoints = new List<int>();

            m_LapTime = new List<TimeSpan>();
            // Preallocated so NewLap can write each lap by index.
            for (int i = 0; i < m_NbLap; ++i)
            {
                m_LapTime.Add(TimeSpan.Zero);
            }

            m_opponent = new List<AICar>();
            if (m_type != RaceType.TIME_TRIAL)
            {
                int i;
                if(m_cars == null)
                {
                    m_player_rank = 0;
                    m_cars = new List<PointsCar>();
                    List<PointsCar> carsRank = new List<PointsCar>();
                    PointsCar pc = new PointsCar();
                    for (int k = 0; k < Car.CarNames.Length; ++k)
                    {
                        if (Car.CarNames[k] != a_playerFile)
                        {
                            pc = new PointsCar();
                            pc.m_car_name = Car.CarNames[k];
                            pc.m_points = 0;
                            carsRank.Add(pc);
                        }
                    }

                    // One generator serves the whole shuffle, so the picks do not repeat a clock
                    // seed. The order comes out a full permutation, because each picked car is
                    // taken out of the list.
                    Random rnd = new Random();
                    while (carsRank.Count > 0)
                    {

                        // Index stays within the remaining count, so every car is picked exactly
                        // once.
                        int index = rnd.Next() % carsRank.Count;
                        m_cars.Add(carsRank[index]);
                        carsRank.RemoveAt(index);
                    }
                    // The player is appended after the shuffled cars, so it starts from the last
                    // grid slot.
                    pc = new PointsCar();
                    pc.m_car_name = a_playerFile;
                    pc.m_points = 0;
                    m_cars.Add(pc);
                }
                
                // Every non-player entry becomes an AI opponent, kept in grid order; m_player_rank
                // records the player's grid index.
                for (i = 0; i < m_cars.Count; ++i)
                {
                    if (m_cars[i].m_car_name != a_playerFile)
                    {
                        m_opponent.Add(new AICar(m_cars[i].m_car_name, m_Engine, m_content, a_difficulty));
                    }
                    else
                    {
                        m_player_rank = i;
                    }
                }
                m_rank = new List<Car>();
                m_checkpointTime = new List<List<TimeSpan>>();
                // The table has one extra row and one extra column, so a count equal to
                // m_NbCheckpoints or a lap equal to m_NbLap + 1 still has a slot to index.
                for (i = 0; i <= m_NbCheckpoints; ++i)
                {
                    List<TimeSpan> lts = new List<TimeSpan>();
                    for (int j = 0; j <= m_NbLap; ++j)
                    {
                        lts.Add(TimeSpan.Zero);
                    }
                    m_checkpointTime.Add(lts);
                }
                // Starts above the 2000 ms display window, so no gap is drawn before a checkpoint
                // has set the text.
                m_shift_time_displayed = 3000;
            }

            m_Player.PlayerHUD.Settings = a_settings;
        }

        internal AICar GetOpponent(int a_index)
        {
            return m_opponent[a_index];
        }

        /// <summary>
        /// Reset runs before the checkpoints are added, and the world is loaded last. Checkpoints
        /// are spread evenly with integer division: for 400 track points and 3 checkpoints they
        /// land at 100, 200 and 300, and the part after the last one runs up to the lap line.
        /// </summary>
        public void Load()
        {
            m_Chrono.LoadContent(m_content);
            if (m_type != RaceType.TIME_TRIAL)
            {
                m_rank = new List<Car>();
            }
            Reset();
            for (int i = 1; i <= m_NbCheckpoints; i++)
            {
                m_Checkpoints.Add(i * m_TrackLine.PointCount / (m_NbCheckpoints + 1));
            }
            m_Engine.LoadWorld();
        }

        public void Unload()
        {
            if (m_opponent != null)
            {
                for (int i = 0; i < m_opponent.Count; ++i)
                {
                    m_opponent[i].Dispose();
                }
                m_opponent.Clear();
                m_opponent = null;
            }
            if (m_Player != null)
            {
                m_Player.Dispose();
                m_Player = null;
            }
            if (m_Track != null)
            {
                m_Track.Dispose();
                m_Track = null;
            }
        }

        /// <summary>
        /// Player.Lap is the lap the player has just started, so Lap - 2 is the lap just finished:
        /// moving to lap 2 stores lap 1 at index 0. Once Lap exceeds the lap count (lap 4 of 3),
        /// the last time goes to index 2 and the race ends. The final lap cue plays when Lap
        /// reaches the lap count.
        /// </summary>
        public void NewLap()
        {
            if (m_Player.Lap > m_NbLap)
            {
                m_LapTime[m_Player.Lap - 2] = m_Chrono.CurrentLapTime;
                m_Chrono.NewLap();
                EndRace();
            }
            else
            {
                m_LapTime[m_Player.Lap - 2] = m_Chrono.CurrentLapTime;
                m_Chrono.NewLap();
                if (m_Player.Lap == m_NbLap)
                {
                    m_Engine.SoundManager.Play2DCue("final_lap");
                }
            }
        }

        /// <summary>
        /// Stops timing and submits the total time under the race name, labelled with the car's
        /// screen name and the difficulty.
        /// </summary>
        public void EndRace()
        {
            m_Running = false;
            m_Chrono.Stop();
            m_Engine.SoundManager.Play2DCue("race_finished");
            m_Engine.GetHighScoreComponent().SetNewScore(Evolv.EvEngine.DefaultPlayerIndex, m_Chrono.CurrentTotalTime, m_race_name, m_Player.CarScreenName + " " + m_difficulty);
        }

        public void Pause()
        {
            // Update stops moving the cars while this flag is set.
            m_pause = true;
            m_Chrono.Pause();
        }

        public void Resume()
        {
            m_pause = false;
            m_Chrono.Resume();
        }

        /// <summary>
        /// Puts the clock, the HUD, the lap times and every car back to their start state. With
        /// opponents, the rank list is rebuilt in grid order from m_cars and each car is respawned
        /// on the grid; in a time trial the player is respawned at segment 0.
        /// </summary>
        public void Reset()
        {
            m_Chrono.Reset();
            m_Player.Reset();

            for (int i = 0; i < m_opponent.Count; i++)
            {
                m_opponent[i].Reset();
            }

            m_Player.PlayerHUD.Reset();

            for (int i = 0; i < m_NbLap; ++i)
            {
                m_LapTime[i] = TimeSpan.Zero;
            }

            m_Running = true;

            if (m_type != RaceType.TIME_TRIAL)
            {
                m_rank.Clear();
                // Names are matched against the player first, then against the opponents, so
                // m_rank follows the m_cars grid order.
                for(int i = 0; i < m_cars.Count; ++i)
                {
                    if(m_cars[i].m_car_name == m_Player.Name)
                    {
                        m_rank.Add(m_Player);
                    }
                    else
                    {
                        bool found = false;
                        for(int j = 0; !found && j < m_opponent.Count; ++j)
                        {
                            if(m_cars[i].m_car_name == m_opponent[j].Name)
                            {
                                found = true;
                                m_rank.Add(m_opponent[j]);
                            }
                        }
                    }
                }

                for (int i = 0; i < m_rank.Count; i++)
                {
                    
                    // Grid slots sit just before the lap line, two points apart: with 400 points,
                    // rank 0 starts at 396, rank 1 at 394 and rank 2 at 392.
                    m_rank[i].CurrentSegment = m_TrackLine.PointCount - 4- (i * 2);
                    float w, l;
                    Matrix m;
                    m_Engine.TrackLine.GetTrackPositionMatrix(m_rank[i].CurrentSegment, 0, out w, out l, out m);
                    m_rank[i].TrackMatrix = m;

                    m_rank[i].Respawn();
                    // Side offset along the track's left axis, cycling every four cars: 15, 5, -5
                    // and -15.
                    float lcol = 15 - ((i % 4) * 10);
                    Vector3 vcol = lcol * m_rank[i].TrackMatrix.Left;
                    m_rank[i].RigidBody.m_body.Position = m_rank[i].RigidBody.m_body.Position + vcol;
                    // Cars stay held until Update sees the countdown and sets Started again.
                    m_rank[i].Started = false;
                }
            }
            else
            {
                m_Player.CurrentSegment = 0;
                float w, l;
                Matrix m;
                m_Engine.TrackLine.GetTrackPositionMatrix(0, 0, out w, out l, out m);
                m_Player.TrackMatrix = m;
                m_Player.Respawn();
            }
        }

        /// <summary>
        /// Projects the car onto the track spline, starting the search from its last segment, then
        /// counts checkpoints and laps from the segment it reaches. For the race leader, it records
        /// the time at each checkpoint and lap line; for the player, it sets the gap text against
        /// those times. Finally it stores the new segment and, with opponents, links the car to the
        /// car ranked just ahead of it.
        /// </summary>
        public void UpdateCar(Car a_car, GameTime a_GameTime)
        {
            float carDisplacement = 0;
            float w, l;
            int index = a_car.CurrentSegment;
            Matrix m;
            // On success, index and carDisplacement receive the car's new position on the spline.
            if (m_Track.GetCarTrackPositionOnSpline(a_car.Shape.World.Translation, ref index, ref carDisplacement, a_car.Shape.World.Down, a_car.RigidBody.m_body))
            {
                a_car.OnTrack = true;
                m_Track.GetTrackPositionMatrix(index, carDisplacement, out w, out l, out m);
                a_car.TrackMatrix = m;

            }
            else if (a_car.OnTrack)
            {
                // Leaving the track resets the track frame once; while the car stays off the
                // track, neither branch runs.
                a_car.OnTrack = false;

                a_car.TrackMatrix = Matrix.Identity;

            }

            // Physics and control updates run only until the race ends; the tracking below still
            // runs.
            if (m_Running)
            {
                a_car.Update(a_GameTime);
            }
            // A checkpoint counts only when the car moves forward and lands between 1 and 19
            // points past the next checkpoint, so a position jump of more than 19 points past it
            // misses it.
            if (a_car.CheckPoints < m_Checkpoints.Count)
            {
                if (index > a_car.CurrentSegment && index > m_Checkpoints[a_car.CheckPoints]
                    && index < m_Checkpoints[a_car.CheckPoints] + 20)
                {
                    a_car.CheckPoints++;
                    // With opponents, the leader stores its time at this checkpoint and lap. A
                    // runner-up gap is shown as '-' when the player leads, and a trailing player's
                    // gap as '+'.
                    if (m_type != RaceType.TIME_TRIAL)
                    {
                        if (a_car.Name == m_rank[0].Name)
                        {

                            if (a_car.Lap <= m_NbLap)
                            {
                                m_checkpointTime[a_car.CheckPoints][a_car.Lap - 1] = m_Chrono.CurrentTotalTime;
                            }
                        }
                        else
                        {
                            if (a_car.Name == m_rank[1].Name)
                            {
                                // The player is leading and the second car just passed, so the
                                // text shows how far behind the player that car is.
                                if (a_car.Name != m_Player.Name && m_Player.Name == m_rank[0].Name)
                                {
                                    
                                    TimeSpan ts = m_Chrono.CurrentTotalTime - m_checkpointTime[a_car.CheckPoints][a_car.Lap - 1];
                                    m_shift_time = "-" + EvDisplayHelper.DisplayTimeSpan(ref ts);

                                    m_shift_time_displayed = 0;
                                }
                                else if (a_car.Name == m_Player.Name)
                                {
                                    TimeSpan ts = m_Chrono.CurrentTotalTime - m_checkpointTime[a_car.CheckPoints][a_car.Lap - 1];
                                    m_shift_time = "+" + EvDisplayHelper.DisplayTimeSpan(ref ts);
                                    m_shift_time_displayed = 0;
                                }
                            }
                            else
                            {
                                // Any trailing player, at third place or lower, also gets its gap
                                // to the leader.
                                if (a_car.Name == m_Player.Name)
                                {
                                    TimeSpan ts = m_Chrono.CurrentTotalTime - m_checkpointTime[a_car.CheckPoints][a_car.Lap - 1];
                                    m_shift_time = "+" + EvDisplayHelper.DisplayTimeSpan(ref ts);
                                    m_shift_time_displayed = 0;
                                }
                            }
                        }
                        if (a_car.Name == m_Player.Name)
                        {
                            m_Engine.SoundManager.Play2DCue("checkpoint");
                        }
                    }
                }
            }
            else if (a_car.CheckPoints > 0)
            {
                // This branch runs only when every checkpoint of the lap has been passed. Moving
                // back across the last checkpoint, within its 19-point window, takes the
                // checkpoint back.
                if (index < a_car.CurrentSegment && index > m_Checkpoints[a_car.CheckPoints - 1] 
                    && index < m_Checkpoints[a_car.CheckPoints - 1] + 20)
                {
                    a_car.CheckPoints--;
                }
            }

            // Crossing the first ten points of the track starts lap 1 for a car still on lap 0.
            if (a_car.Lap == 0 && index > 0 && index < 10)
            {
                a_car.Lap = 1;
            }
            // The lap line counts only after every checkpoint of the lap has been passed. For the
            // player, the race's NewLap stores the lap time and may end the race.
            if (index > 0 && index < 10 && a_car.CheckPoints >= m_NbCheckpoints)
            {
                a_car.NewLap();
                if (a_car.Name == m_Player.Name)
                {
                    this.NewLap();
                }

                // Same leader-time and gap logic as at checkpoints, using the car's lap and
                // checkpoint counts after its NewLap.
                if (m_type != RaceType.TIME_TRIAL)
                {
                    if (a_car.Name == m_rank[0].Name)
                    {
                        if (a_car.Lap <= m_NbLap)
                        {
                            m_checkpointTime[a_car.CheckPoints][a_car.Lap - 1] = m_Chrono.CurrentTotalTime;
                        }
                    }
                    else
                    {
                        if (a_car.Name == m_rank[1].Name)
                        {
                            if (a_car.Name != m_Player.Name && m_Player.Name == m_rank[0].Name)
                            {
                                TimeSpan ts = m_Chrono.CurrentTotalTime - m_checkpointTime[a_car.CheckPoints][a_car.Lap - 1];
                                m_shift_time = "-" + EvDisplayHelper.DisplayTimeSpan(ref ts);

                                m_shift_time_displayed = 0;
                            }
                            else if (a_car.Name == m_Player.Name)
                            {
                                TimeSpan ts = m_Chrono.CurrentTotalTime - m_checkpointTime[a_car.CheckPoints][a_car.Lap - 1];
                                m_shift_time = "+" + EvDisplayHelper.DisplayTimeSpan(ref ts);

                                m_shift_time_displayed = 0;
                            }
                        }
                        else
                        {
                            if (a_car.Name == m_Player.Name)
                            {
                                TimeSpan ts = m_Chrono.CurrentTotalTime - m_checkpointTime[a_car.CheckPoints][a_car.Lap - 1];
                                m_shift_time = "+" + EvDisplayHelper.DisplayTimeSpan(ref ts);

                                m_shift_time_displayed = 0;
                            }
                        }
                    }
                }
            }

            // Stored last, so the forward and backward tests above compare the new index with the
            // previous frame's segment.
            a_car.CurrentSegment = index;
            if (m_type != RaceType.TIME_TRIAL)
            {
                if (m_rank.Count > 0)
                {
                    int i = m_rank.IndexOf(a_car);
                    if (i > 0)
                    {
                        a_car.PreviousCar = m_rank[i - 1];
                    }
                    else
                    {
                        // The leader has no car ahead of it, so it links to the last-placed car.
                        a_car.PreviousCar = m_rank[m_rank.Count - 1];
                    }
                }
            }
        }

        /// <summary>
        /// Calls to this method are only compiled when the DEBUG symbol is defined.
        /// </summary>
        [Conditional("DEBUG")]
        private void DebugDrawCheckPoints()
        {
            if (EvDebugOptions.GetOption("Track.DrawCheckPoints"))
            {
                for (int i = 0; i < m_Checkpoints.Count; i++)
                {
                    float w, l;
                    Matrix m;
                    m_Track.GetTrackPositionMatrix(m_Checkpoints[i], 0, out w, out l, out m);
                    Vector3 p1 = -m.Forward;
                    Vector3 p2 = m.Right;
                    Vector3 p3 = Vector3.Cross(p2, p1);
                    m = Matrix.CreateWorld(m.Translation, p1, p3);
                    Matrix m2;
                    m_Track.GetTrackPositionMatrix(m_Checkpoints[i] + 20, 0, out w, out l, out m2);
                    float distance = Vector3.Distance(m.Translation, m2.Translation);
                }
            }
        }


        /// <summary>
        /// Insertion ordering: the player goes in first, then each opponent is placed before the
        /// first car it beats on lap, then on checkpoints, then on segment; a car that beats none
        /// goes last. On a full tie, the car already in the list stays ahead.
        /// </summary>
        public void UpdateRank()
        {
            m_rank.Clear();
            m_rank.Add(m_Player);
            for (int i = 0; i < m_opponent.Count; i++)
            {
                int j = 0;
                bool isAdded = false;
                Car c = m_opponent[i];
                while (j < m_rank.Count && !isAdded)
                {
                    if (c.Lap > m_rank[j].Lap)
                    {
                        m_rank.Insert(j, c);
                        isAdded = true;
                    }
                    else if (c.Lap == m_rank[j].Lap)
                    {
                        if (c.CheckPoints > m_rank[j].CheckPoints)
                        {
                            m_rank.Insert(j, c);
                            isAdded = true;
                        }
                        else if (c.CheckPoints == m_rank[j].CheckPoints)
                        {
                            if (c.CurrentSegment > m_rank[j].CurrentSegment)
                            {
                                m_rank.Insert(j, c);
                                isAdded = true;
                            }
                        }
                    }
                    j++;
                }
                if (!isAdded)
                {
                    m_rank.Add(c);
                }
            }
        }

        /// <summary>
        /// Drives one frame: updates the HUD times from the chronometer, releases the cars once the
        /// countdown allows, updates every car unless paused, refreshes the ranking every half
        /// second and draws the gap text.
        /// </summary>
        public void Update(GameTime a_GameTime)
        {

            m_Chrono.Update(a_GameTime);
            m_Player.PlayerHUD.TotalLap = m_NbLap;

            // The HUD has fields for laps 1 to 4 only; other lap numbers leave the HUD lap times
            // unchanged.
            switch (m_Player.Lap)
            {
                case 1:
                    m_Player.PlayerHUD.TimeLap1 = m_Chrono.CurrentLapTime;
                    break;
                case 2:
                    m_Player.PlayerHUD.TimeLap2 = m_Chrono.CurrentLapTime;
                    break;
                case 3:
                    m_Player.PlayerHUD.TimeLap3 = m_Chrono.CurrentLapTime;
                    break;
                case 4:
                    m_Player.PlayerHUD.TimeLap4 = m_Chrono.CurrentLapTime;
                    break;
                default:
                    break;
            }
            m_Player.PlayerHUD.TotalTime = m_Chrono.CurrentTotalTime;

            // Math.Ceiling gives a value above -1 exactly when Countdown is above -1, and from
            // then on every car is marked as started each frame.
            if (Math.Ceiling(m_Chrono.Countdown) > -1)
            {
                m_Player.Started = true;
                for (int i = 0; i < m_opponent.Count; ++i)
                {
                    m_opponent[i].Started = true;
                }
            }

            if (!m_pause)
            {
                // Lap line check for the player, run before UpdateCar, using the segment stored on
                // the previous frame.
                if (m_Player.CurrentSegment > 0 && m_Player.CurrentSegment < 10 && m_Player.CheckPoints >= m_NbCheckpoints)
                {
                    NewLap();
                }
                UpdateCar(m_Player, a_GameTime);

                if (m_type != RaceType.TIME_TRIAL)
                {
                    for (int i = 0; i < m_opponent.Count; ++i)
                    {
                        UpdateCar(m_opponent[i], a_GameTime);
                    }
                    // Ranking is rebuilt at most about twice a second, and only once the player
                    // has started.
                    m_timeRank += a_GameTime.ElapsedGameTime.TotalMilliseconds;
                    if (m_timeRank > 500 && m_Player.Started)
                    {
                        UpdateRank();
                        m_timeRank = 0;
                    }
                    m_Player.PlayerHUD.Rank = m_rank;

                    //Checkpoint shift
                    m_shift_time_displayed += a_GameTime.ElapsedGameTime.TotalMilliseconds;
                    if (m_shift_time_displayed < 2000)
                    {
                        // '+' means the player is behind and draws in red; '-' means the player is
                        // ahead and draws in green.
                        if (m_shift_time[0] == '+')
                        {
                            m_Engine.FontManager.DrawString(ref m_shift_time, new Vector2(640, 300), Color.Red, EvFontManager.EvFontAlignment.TopCenter);
                        }
                        else
                        {
                            m_Engine.FontManager.DrawString(ref m_shift_time, new Vector2(640, 300), Color.Chartreuse, EvFontManager.EvFontAlignment.TopCenter);
                        }

                    }
                }
            }
        }

        public void Render(GameTime a_game_time)
        {
            m_Player.Draw(a_game_time);
        }

    }
}
