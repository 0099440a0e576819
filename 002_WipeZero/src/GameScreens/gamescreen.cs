/*
 * Runs one race as a screen and settles its results. The constructor fixes the starting grid,
 * either from the championship's previous ranking or as a shuffled order of the other cars with
 * the player last, and LoadContent builds and loads the Race from that grid. Update drives the
 * race while it runs. The first time it finds the race finished, it writes unlocks and best times
 * to the save data and pushes the score screen. NextRace moves a championship on to its next race
 * or closes it, and otherwise returns to the main menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using static WipeZero.WipeZero;
using Evolv;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using Evolv.EvGameState;
using Evolv.EvGameState.EvGameScreens;
using Evolv.EvBase;
using Evolv.EvMath;
using Evolv.EvCameras;
using Evolv.EvInput;
using Evolv.EvDebug;
using WipeZero.Game;
using EvSharedStruct;
using Evolv.EvSound;

namespace WipeZero.GameScreens
{
    public class GameScreen : EvGameScreen
    {
        Race m_race;
        String m_race_name;
        String m_player_name;
        Race.RaceType m_type;
        String m_difficulty;
        Championship m_championship;
        String m_champ_name;
        /// <summary>
        /// Music cue for the race; it stays null until the first running update picks a track.
        /// </summary>
        Cue game_music;

        WipeZeroSettings m_settings;

        /// <summary>
        /// Names of what this race unlocked, handed to the score screen: slot 0 holds a race, slot
        /// 1 a championship and slot 2 a car. Slots with no unlock stay null.
        /// </summary>
        String[] m_unlocked_stuff_name = new String[3];

        /// <summary>
        /// Set once results are saved and the score screen is pushed, so that work happens a single
        /// time per race.
        /// </summary>
        bool saved;
        /// <summary>
        /// True from Pause until Resume; it keeps Update from pausing again on every frame while
        /// the pause screen is up.
        /// </summary>
        bool m_pause;

        public Championship Championship
        {
            get
            {
                return m_championship;
            }
        }

        /// <summary>
        /// Reads through m_race, which is only assigned in LoadContent.
        /// </summary>
        public Player Player
        {
            get
            {
                return m_race.Player;
            }
        }

        public Race Race
        {
            get
            {
                return m_race;
            }
        }

        /// <summary>
        /// Grid order handed to the Race; in a normal race the player is its last entry.
        /// </summary>
        List<PointsCar> m_starting_rank;

        public GameScreen(EvEngine a_engine, WipeZeroSave a_saves, WipeZeroSettings a_settings, String a_player, String a_race_name, Race.RaceType a_type, String a_difficulty, Championship a_championship, String a_champ_name)
        {
            Engine = a_engine;

            m_race_name = a_race_name;
            m_championship = a_championship;
            m_player_name = a_player;
            m_type = a_type;
            m_difficulty = a_difficulty;
            m_settings = a_settings;
            m_champ_name = a_champ_name;

            TransitionOffTime = TimeSpan.Zero;

            // A championship passed in from the previous race is reused, so only the first race
            // creates one and loads it by name. The race to run then comes from the championship,
            // which replaces a_race_name.
            if (a_type == Race.RaceType.CHAMPIONSHIP)
            {
                if (m_championship == null)
                {
                    m_championship = new Championship(m_engine, m_content, Saves.GetData, a_player, m_difficulty);
                    m_championship.Load(a_champ_name);
                }
                m_starting_rank = m_championship.PreviousRank;
                m_race_name = m_championship.CurrentRace;
            }
            else if (a_type == Race.RaceType.NORMAL)
            {
                List<PointsCar> cars = new List<PointsCar>();
                m_starting_rank = new List<PointsCar>();
                PointsCar rank = new PointsCar();
                // Every car except the player's goes into a pool with zero points.
                for (int i = 0; i < Car.CarNames.Length; ++i)
                {
                    if (Car.CarNames[i] != a_player)
                    {
                        rank = new PointsCar();
                        rank.m_car_name = Car.CarNames[i];
                        rank.m_points = 0;
                        cars.Add(rank);
                    }
                }

                Random rand = new Random();
                // Each pass takes a random remaining car until the pool is empty, so every car
                // appears once. Example: with pool A, B, C and draws of position 1, then 0, then
                // 0, the grid becomes B, A, C.
                while (cars.Count > 0)
                {
                    int pos = rand.Next() % cars.Count;
                    m_starting_rank.Add(cars[pos]);
                    cars.RemoveAt(pos);
                }
                // The player is appended after the shuffle and so starts from the back.
                rank = new PointsCar();
                rank.m_car_name = a_player;
                rank.m_points = 0;
                m_starting_rank.Add(rank);
            }


            // Removes any EndRace command left from an earlier screen before binding this screen's
            // handler.
            EvDebugCommand.DelCommand("EndRace");
            EvDebugCommand.AddCommand("EndRace", new EvDebugCommand.CommandFunction(EndRace), "End the current race");
        }

        /// <summary>
        /// Stops the world and the race, then stacks the pause screen over this one; Resume
        /// reverses the first three steps but does not remove that screen.
        /// </summary>
        public void Pause()
        {
            m_pause = true;
            m_engine.PauseWorld = true;
            m_race.Pause();
            
            base.Engine.ScreenManager.AddScreen(new PauseScreen(base.Engine, this, m_championship, Saves.GetData));
        }

        public void Resume()
        {
            m_engine.PauseWorld = false;
            m_pause = false;
            m_race.Resume();
        }

        /// <summary>
        /// Takes the console's parameter array to fit the debug command delegate and ignores it.
        /// </summary>
        public void EndRace(String[] a_parameters_array)
        {
            m_race.EndRace();
        }

        /// <summary>
        /// The championship is told the race ended before CurrentRaceNumber is compared with the
        /// race count. The same championship object goes to the next GameScreen, so that screen's
        /// constructor does not create a new one.
        /// </summary>
        public void NextRace()
        {
            if (m_championship != null)
            {
                m_championship.EndRace();

                m_engine.ResetGameWorld();

                if (m_championship.CurrentRaceNumber < m_championship.Races.Count)
                {
                    
                    EvLoadingScreen.Load(m_engine, m_engine.ScreenManager, true, new GameScreen(m_engine, Saves.GetData, m_settings, m_player_name, m_championship.Races[m_championship.CurrentRaceNumber], m_type, m_difficulty, m_championship, m_champ_name));
                    
 
                }
                else
                {
                    m_engine.SoundManager.StopAll();

                    // Looks for the player's car name among the championship's top three. A match
                    // always saves, and for the four listed championship names it also unlocks the
                    // matching car (indices 4 to 7) if that car is still locked. Outside the top
                    // three, nothing is saved here.
                    bool found = false;
                    int i = 0;
                    while (!found && i < 3)
                    {
                        if (m_championship.Rank[i].m_car_name == m_player_name)
                        {
                            switch (m_champ_name)
                            {
                                case "Championship_ninja":
                                    if (Saves.GetData.m_carInfos[4].m_locked)
                                    {
                                        Saves.GetData.m_carInfos[4].m_locked = false;
                                        m_unlocked_stuff_name[2] = m_settings.m_car_info[4].m_screen_name;
                                    }
                                    break;
                                case "Championship_pirate":
                                    if (Saves.GetData.m_carInfos[5].m_locked)
                                    {
                                        Saves.GetData.m_carInfos[5].m_locked = false;
                                        m_unlocked_stuff_name[2] = m_settings.m_car_info[5].m_screen_name;
                                    }
                                    break;
                                case "Championship_viking":
                                    if (Saves.GetData.m_carInfos[6].m_locked)
                                    {
                                        Saves.GetData.m_carInfos[6].m_locked = false;
                                        m_unlocked_stuff_name[2] = m_settings.m_car_info[6].m_screen_name;
                                    }
                                    break;
                                case "Championship_zombie":
                                    if (Saves.GetData.m_carInfos[7].m_locked)
                                    {
                                        Saves.GetData.m_carInfos[7].m_locked = false;
                                        m_unlocked_stuff_name[2] = m_settings.m_car_info[7].m_screen_name;
                                    }
                                    break;
                            }
                            found = true;

                            Saves.SaveData();
                        }
                        ++i;
                    }


                    EvLoadingScreen.Load(m_engine, m_engine.ScreenManager, true, new MainMenuScreen(m_engine));
                }
            }
            else
            {
                // Outside a championship the game resets the world and goes straight back to the
                // main menu.
                m_engine.ResetGameWorld();
                m_engine.SoundManager.StopAll();
                
                EvLoadingScreen.Load(m_engine, m_engine.ScreenManager, true, new MainMenuScreen(m_engine));
            }
               
        }

        public void ResetRace()
        {
            m_race.Reset();
        }

        public override void Initialize()
        {
            // Turns off the engine's high-score component for the race before the base setup runs.
            Engine.GetHighScoreComponent().Enabled = false;
            base.Initialize();
        }

        #region Update and Draw
        /// <summary>
        /// The race is updated only while it runs; results are handled once, on the first frame
        /// after it stops.
        /// </summary>
        public override void Update(GameTime a_game_time, bool an_other_screen_has_focus, bool a_covered_by_another_screen)
        {
            int unlockedflag = 0;//1 if a race was unlocked, 2 if a championship was unlocked
            if (m_race.IsRunning)
            {
                m_race.Update(a_game_time);

                // Starts one music track on the first running frame. rand.Next() % 4 + 1 yields 1
                // to 4, so the cue is one of track01 to track04.
                if (game_music == null)
                {
                    Random rand = new Random();
                    int i = rand.Next() % 4 + 1;
                    game_music = m_engine.SoundManager.PlayGameMusic("track0" + i);
                }
            }
            else if (!saved)
            {
                // Finds this race's save entry by name, using the championship's current race when
                // there is one. If no name matches, position stays 0.
                bool found = false;
                int position = 0;
                for (int i = 0; !found && i < Saves.GetData.m_raceInfos.Length; ++i)
                {
                    if (m_championship == null)
                    {
                        if (Saves.GetData.m_raceInfos[i].m_raceName == m_race_name)
                        {
                            position = i;
                            found = true;
                        }
                    }
                    else
                    {
                        if (Saves.GetData.m_raceInfos[i].m_raceName == m_championship.CurrentRace)
                        {
                            position = i;
                            found = true;
                        }
                    }
                }

                // Only normal races outside trial mode can unlock content; both branches record
                // best times.
                if (m_type == Race.RaceType.NORMAL)
                {
                    //não aplica se for trail mode
                    if (!Guide.IsTrialMode)
                    {


                        //desbloquear as corridas
                        if (found && IsPlayerInFirstThirdPlaces())
                        {
                            // The three championship tests below form an else-if chain that starts
                            // with the last group of four races, so at most one championship
                            // unlocks per race. All of the last four races unlocked opens
                            // champLength - 2, or champLength - 1 if that is already open.
                            // Otherwise the four before them open champLength - 3, and otherwise
                            // the four before those open champLength - 4.
                            int raceLength = Saves.GetData.m_raceInfos.Length;
                            int champLength = Saves.GetData.m_championshipInfos.Length;
                            // A top-three finish unlocks the race four places on: with 16 races,
                            // finishing index 5 unlocks index 9. Races from index raceLength - 4
                            // up unlock nothing, and since the championship tests sit inside this
                            // same test, they skip those too.
                            if (position < raceLength - 4)
                            {
                                if (Saves.GetData.m_raceInfos[position + 4].m_locked)
                                {
                                    unlockedflag = 1;//flag que indica desbloqueio de corrida
                                    Saves.GetData.m_raceInfos[position + 4].m_locked = false;
                                    m_unlocked_stuff_name[0] = m_settings.m_races_info[position + 4].m_screen_name;
                                }

                                //desbloquear campeonatos

                                //Ninja
                                if (!Saves.GetData.m_raceInfos[raceLength - 4].m_locked
                                    && !Saves.GetData.m_raceInfos[raceLength - 3].m_locked
                                    && !Saves.GetData.m_raceInfos[raceLength - 2].m_locked
                                    && !Saves.GetData.m_raceInfos[raceLength - 1].m_locked)
                                {
                                    if (Saves.GetData.m_championshipInfos[champLength - 2].m_locked)
                                    {
                                        // If a race was also unlocked above, the flag is
                                        // overwritten here, so it ends at 2 when both happen.
                                        unlockedflag = 2;
                                        Saves.GetData.m_championshipInfos[champLength - 2].m_locked = false;
                                        m_unlocked_stuff_name[1] = m_settings.m_championship_info[champLength - 2].m_screen_name;
                                    }
                                    else if (Saves.GetData.m_championshipInfos[champLength - 1].m_locked)
                                    {
                                        unlockedflag = 2;
                                        Saves.GetData.m_championshipInfos[champLength - 1].m_locked = false;
                                        m_unlocked_stuff_name[1] = m_settings.m_championship_info[champLength - 1].m_screen_name;
                                    }
                                }

                                //Pirata
                                else if (!Saves.GetData.m_raceInfos[raceLength - 8].m_locked
                                    && !Saves.GetData.m_raceInfos[raceLength - 7].m_locked
                                    && !Saves.GetData.m_raceInfos[raceLength - 6].m_locked
                                    && !Saves.GetData.m_raceInfos[raceLength - 5].m_locked)
                                {
                                    if (Saves.GetData.m_championshipInfos[champLength - 3].m_locked)
                                    {
                                        unlockedflag = 2;
                                        Saves.GetData.m_championshipInfos[champLength - 3].m_locked = false;
                                        m_unlocked_stuff_name[1] = m_settings.m_championship_info[champLength - 3].m_screen_name;
                                    }
                                }

                                //Viking
                                else if (!Saves.GetData.m_raceInfos[raceLength - 9].m_locked
                                    && !Saves.GetData.m_raceInfos[raceLength - 10].m_locked
                                    && !Saves.GetData.m_raceInfos[raceLength - 11].m_locked
                                    && !Saves.GetData.m_raceInfos[raceLength - 12].m_locked
                                    && Saves.GetData.m_championshipInfos[champLength - 4].m_locked)
                                {
                                    unlockedflag = 2;
                                    Saves.GetData.m_championshipInfos[champLength - 4].m_locked = false;
                                    m_unlocked_stuff_name[1] = m_settings.m_championship_info[champLength - 4].m_screen_name;
                                }
                            }
                        }
                    }
                    //guardar melhores tempos na corrida
                    if (Saves.GetData.m_raceInfos[position].m_bestTime == 0 || Saves.GetData.m_raceInfos[position].m_bestTime > m_race.Chrono.CurrentTotalTime.TotalMilliseconds)
                    {
                        // A stored time of 0 counts as no record, and a slower record is replaced
                        // by the total time in whole milliseconds. When a gamer is signed in at
                        // the default index, that gamer's gamertag is stored as the holder.
                        Saves.GetData.m_raceInfos[position].m_bestTime = (int)m_race.Chrono.CurrentTotalTime.TotalMilliseconds;
                        if (Gamer.SignedInGamers.Count > 0 && Gamer.SignedInGamers[EvEngine.DefaultPlayerIndex] != null)
                            Saves.GetData.m_raceInfos[position].m_bestCar = Gamer.SignedInGamers[EvEngine.DefaultPlayerIndex].Gamertag;
                    }

                    //guardar melhores volta
                    if (Saves.GetData.m_raceInfos[position].m_bestLapTime == 0 || Saves.GetData.m_raceInfos[position].m_bestLapTime > m_race.Chrono.BestLap.TotalMilliseconds)
                    {
                        // Same rule for the lap record, using the chronometer's fastest lap.
                        Saves.GetData.m_raceInfos[position].m_bestLapTime = (int)m_race.Chrono.BestLap.TotalMilliseconds;
                        if (Gamer.SignedInGamers.Count > 0 && Gamer.SignedInGamers[EvEngine.DefaultPlayerIndex] != null)
                            Saves.GetData.m_raceInfos[position].m_bestLapCar = Gamer.SignedInGamers[EvEngine.DefaultPlayerIndex].Gamertag;
                    }

                    // A single save covers both the unlocks and the new records.
                    Saves.SaveData();
                }
                else
                {
                    //guardar melhores tempos no campeonato
                    if (Saves.GetData.m_raceInfos[position].m_bestTime == 0 || Saves.GetData.m_raceInfos[position].m_bestTime > m_race.Chrono.CurrentTotalTime.TotalMilliseconds)
                    {
                        // Championship races record the same times but unlock nothing here; their
                        // car unlocks happen in NextRace.
                        Saves.GetData.m_raceInfos[position].m_bestTime = (int)m_race.Chrono.CurrentTotalTime.TotalMilliseconds;
                        if (Gamer.SignedInGamers.Count > 0 && Gamer.SignedInGamers[EvEngine.DefaultPlayerIndex] != null)
                            Saves.GetData.m_raceInfos[position].m_bestCar = Gamer.SignedInGamers[EvEngine.DefaultPlayerIndex].Gamertag;
                    }

                    //guardar melhores volta
                    if (Saves.GetData.m_raceInfos[position].m_bestLapTime == 0 || Saves.GetData.m_raceInfos[position].m_bestLapTime > m_race.Chrono.BestLap.TotalMilliseconds)
                    {
                        Saves.GetData.m_raceInfos[position].m_bestLapTime = (int)m_race.Chrono.BestLap.TotalMilliseconds;
                        if (Gamer.SignedInGamers.Count > 0 && Gamer.SignedInGamers[EvEngine.DefaultPlayerIndex] != null)
                            Saves.GetData.m_raceInfos[position].m_bestLapCar = Gamer.SignedInGamers[EvEngine.DefaultPlayerIndex].Gamertag;
                    }

                    Saves.SaveData();
                }

                // Set before the score screen goes up, so the following frames, where the race is
                // still stopped, skip this block.
                saved = true;
                m_engine.SoundManager.StopAll();
                // Stops the race sounds, then shows the results with the unlock flag and names
                // gathered above.
                m_engine.ScreenManager.AddScreen(new ScoreScreen(m_engine,Saves.GetData, m_settings, this, m_type, m_championship, m_race.Rank, unlockedflag, m_race.Chrono.CurrentTotalTime, m_race.Chrono.BestLap, m_unlocked_stuff_name));
            }

            
            

            // Pressing Start, or the system guide opening, pauses the race. m_pause keeps this
            // from firing again while paused, and the check only runs while IsActive holds.
            if (!m_pause && IsActive)
            {
                if (EvGamePadsManager.GetGamePad(EvEngine.DefaultPlayerIndex).StartJustPressed || Guide.IsVisible)
                {
                    Pause();
                }
            }
            base.Update(a_game_time, an_other_screen_has_focus, a_covered_by_another_screen);
            
        }

        /// <summary>
        /// Puts the upsale screen on top when a purchase is requested.
        /// </summary>
        public override void OnBuyGame(object a_sender, EventArgs an_event_args)
        {
            EvUpsaleScreen screen = new EvUpsaleScreen();
            base.ScreenManager.AddScreen(screen);
        }

        /// <summary>
        /// tests if the player is in first, second or third place 
        /// </summary>
        /// <returns>true if player is in the first three, otherwise false</returns>
        private bool IsPlayerInFirstThirdPlaces()
        {

            for (int i = 0; i < 3; ++i)
            {
                // Tests by type, so any Player entry in the top three counts; Rank needs at least
                // three entries.
                if (m_race.Rank[i] is Player)
                    return true;
            }
            return false;
        }

        public override void Draw(GameTime a_game_time)
        {
            // Clears to black on each frame before the race draws.
            m_engine.ClearScreen(Color.Black);
            m_race.Render(a_game_time);
        }
        #endregion

        #region Loading data
        /// <summary>
        /// The race is built here from the grid chosen in the constructor. Player reads through
        /// m_race, so GoToConfig, the camera target and the console bindings must come after the
        /// race is created and loaded.
        /// </summary>
        public override void LoadContent()
        {
            if (m_content == null)
            {
                // Created only if missing, so a repeated load reuses it; UnloadContent empties it.
                m_content = new ContentManager(ScreenManager.Game.Services, EvDirectories.ContentDirectory);
            }
            m_race = new Race(m_engine, m_settings, m_player_name,m_race_name, m_type, m_difficulty, m_content, m_starting_rank, Saves.GetData.config);// load the race
            m_race.Load();

            WipeZeroSave save_data;

            save_data = Saves.GetData;

            Player.GoToConfig(save_data.config);


            // Switches to the chase camera and points it at the player's car shape.
            m_engine.SetNextCameraState(EvCameraManager.CameraType.CHASECAMERA, new GameTime());

            m_engine.CameraManager.Target = m_race.Player.Shape;

            // The player's car takes the car console commands while this race is on.
            EvDebugCommand.DelCommand("LoadCar");
            EvDebugCommand.AddCommand("LoadCar", new EvDebugCommand.CommandFunction(Player.LoadCar), "Load the player's car settings");
            EvDebugCommand.DelCommand("SetParameter");
            EvDebugCommand.AddCommand("SetParameter", new EvDebugCommand.CommandFunction(Player.SetCarParameter), "Set a parameter of the player's car");

            base.Initialize();
        }

        /// <summary>
        /// Unloads the race before the content manager that holds its assets.
        /// </summary>
        public override void UnloadContent()
        {
            m_race.Unload();
            m_content.Unload();
        }
        #endregion
    }
}
