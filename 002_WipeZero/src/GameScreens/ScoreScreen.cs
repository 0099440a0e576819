/*
 * Shows the results screen after a race: single-race finishing order, championship standings, or
 * time-trial times, drawn from Update each frame while the screen is uncovered and focused.
 * Pressing A (or cancelling) calls ChangeScreen, which advances a small state machine. In a
 * championship, the first press merges this race's order into the championship points and switches
 * the display to the standings. On the last race it may queue a ship unlock and save. Later
 * presses walk through any unlock pop-ups, whose OnMesgRead callback either re-arms the next
 * pop-up or exits and starts the next race.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using WipeZero.Game;
using Evolv;
using Evolv.EvGraphics;
using Evolv.EvHelpers;
using EvSharedStruct;
using Evolv.EvInput;
using Evolv.EvGameState;
using Evolv.EvGameState.EvGameScreens;
using Evolv.EvGameState.EvGameScreens.EvMenuScreens;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using Microsoft.Xna.Framework.GamerServices;
using static WipeZero.Game.Race;

namespace WipeZero.GameScreens
{
    /// <summary>
    /// Results screen built from the race outcome passed by the game screen; it owns its own
    /// content manager for the background and trophy textures.
    /// </summary>
    public class ScoreScreen : EvMenuScreen
    {
        private bool m_buy_box;
        private GameScreen m_game_screen;
        /// <summary>
        /// Used as a 0/1 flag: it stays 0 until the championship points have been merged, and
        /// ChangeScreen, the championship display and the trophy check all branch on it.
        /// </summary>
        private int m_score;        //World GP Score
        private RaceType m_type;
        private Championship m_championship;
        /// <summary>
        /// Finishing order of the race just run; it is shown as-is for single races and merged into
        /// the championship points.
        /// </summary>
        private List<Car> m_rank;   //World GP Rank
        /// <summary>
        /// Set once a pop-up (or the next-race call) has been issued, so repeated ChangeScreen
        /// calls do nothing until OnMesgRead clears it again.
        /// </summary>
        private bool m_mesgDisplayed;
        /// <summary>
        /// Counts down which unlock pop-up to show: 3 is a ship, 2 a championship and 1 a track.
        /// Each value minus one indexes m_unlocked_stuff_name.
        /// </summary>
        private int m_unlockMessage;
        private EvMsgBox msg;
        private WipeZeroSettings m_settings;

        private TimeSpan m_total_time,m_lap_time;

        protected EvTexture m_background_texture;
        /// <summary>
        /// Display names of unlocked items, by slot: 0 is a track, 1 a championship and 2 a ship,
        /// matching the pop-up texts in ChangeScreen.
        /// </summary>
        private String[] m_unlocked_stuff_name;

        //Trophy
        private EvTexture m_bronze_trophy;
        private EvTexture m_silver_trophy;
        private EvTexture m_gold_trophy;

        /// <summary>
        /// 1-based standing of the player, written while the standings are drawn and read by the
        /// trophy code later in the same Update.
        /// </summary>
        private int m_player_pos;   //World GP Position

        public ScoreScreen(EvEngine an_engine, WipeZeroSave a_saves, WipeZeroSettings a_settings, GameScreen a_game_screen, RaceType a_type,
            Championship a_championship, List<Car> a_rank, int an_unlockMessage, TimeSpan a_total_time, TimeSpan a_lap_time, String[] an_unlocked_stuff_name) 
            : base("", an_engine)
        {
            m_game_screen = a_game_screen;
            m_type = a_type;
            m_championship = a_championship;
            m_rank = a_rank;
            m_settings = a_settings;
            m_unlockMessage = an_unlockMessage;
            m_total_time = a_total_time;
            m_lap_time = a_lap_time;
            m_unlocked_stuff_name = an_unlocked_stuff_name;
            // Stops any controller rumble left over from the race as soon as the results screen is
            // built.
            EvGamePadsManager.StopAllVibrations();
            m_buy_box = false;
           
        }

        public override void Initialize()
        {
            // Textures are only created here; LoadContent must run afterwards to load them.
            m_background_texture = new EvTexture("BGscore", Engine.ScreenManager);
            
            //Trophy
            m_bronze_trophy = new EvTexture("TrophyBronze", Engine.ScreenManager);
            m_silver_trophy = new EvTexture("TrophySilver", Engine.ScreenManager);
            m_gold_trophy = new EvTexture("TrophyGold", Engine.ScreenManager);

            base.Initialize();
        }

        public override void LoadContent()
        {
            // Creates the content manager only if one does not exist yet, so calling LoadContent
            // again reuses the same manager.
            if (m_content == null)
            {
                m_content = new Microsoft.Xna.Framework.Content.ContentManager(ScreenManager.Game.Services, EvDirectories.ContentDirectory);
            }

            m_background_texture.Load(m_content);
            m_bronze_trophy.Load(m_content);
            m_silver_trophy.Load(m_content);
            m_gold_trophy.Load(m_content);
            
            base.LoadContent();
        }

        public override void UnloadContent()
        {
            // Unloads everything loaded through this screen's manager, which covers the background
            // and all three trophy textures.
            if (m_content != null)
            {
                m_content.Unload();
            }

            base.UnloadContent();
        }

        /// <summary>
        /// Advances the results flow by one step per call. Championship on the first call: merge
        /// points, then handle last-race rewards. Any other call: show the pending unlock pop-up,
        /// or go straight to the next race when none is pending.
        /// </summary>
        public void ChangeScreen()
        {
            // World GP
            if (m_type == RaceType.CHAMPIONSHIP && m_score == 0)
            {
                m_championship.MergePoints(m_rank);
                // Marks the merge as done; the display switches from race order to championship
                // standings on the next frame.
                m_score = 1;
                // Rewards are checked only after the final race of the championship.
                if (m_championship.CurrentRaceNumber == m_championship.Races.Count - 1)
                {
                    Boolean found = false;
                    int i = 0;
                    // Scans only the top three championship places for the player; a podium finish
                    // is the condition for an unlock.
                    while (!found && i < 3)
                    {
                        if (m_championship.Rank[i].m_car_name == m_championship.Player)
                        {
                            // Trial players get a prompt to buy the full game instead of a ship
                            // unlock.
                            if (Guide.IsTrialMode)
                            {
                                EvMsgBox mesg = new EvMsgBox("Unlock the full game to unlock races and cars!");
                                ScreenManager.AddScreen(mesg);
                            }
                            else
                            {
                                switch (m_championship.Name)
                                {
                                    case "Championship_ninja":
                                        if (WipeZero.Saves.GetData.m_carInfos[4].m_locked)
                                        {
                                            // Raising the counter to 3 makes the next ChangeScreen
                                            // show the ship pop-up first. It is only raised when
                                            // that championship's ship is still locked in the save
                                            // data.
                                            m_unlockMessage = 3;
                                            m_unlocked_stuff_name[2] = m_settings.m_car_info[4].m_screen_name;
                                        }
                                        break;
                                    case "Championship_pirate":
                                        if (WipeZero.Saves.GetData.m_carInfos[5].m_locked)
                                        {
                                            m_unlockMessage = 3;
                                            m_unlocked_stuff_name[2] = m_settings.m_car_info[5].m_screen_name;
                                        }
                                        break;
                                    case "Championship_viking":
                                        if (WipeZero.Saves.GetData.m_carInfos[6].m_locked)
                                        {
                                            m_unlockMessage = 3;
                                            m_unlocked_stuff_name[2] = m_settings.m_car_info[6].m_screen_name;
                                        }
                                        break;
                                    case "Championship_zombie":
                                        if (WipeZero.Saves.GetData.m_carInfos[7].m_locked)
                                        {
                                            m_unlockMessage = 3;
                                            m_unlocked_stuff_name[2] = m_settings.m_car_info[7].m_screen_name;
                                        }
                                        break;
                                    default:
                                        break;
                                }
                            }
                            found = true;
                            // Saves only when the player finished on the podium.
                            WipeZero.Saves.SaveData();
                        }
                        i++;
                    }
                    if (!found)
                    {
                        // Without a podium finish nothing more happens on this call; the next call
                        // takes the else branch and shows any pending pop-ups.
                        return;
                    }
                }
            }
            else
            {
                if (!m_mesgDisplayed)
                {
                    // Values 1 to 3 each open one message box whose accept and cancel both route
                    // to OnMesgRead; any other value means nothing is pending, so the next race
                    // starts at once.
                    switch (m_unlockMessage)
                    {
                        case 1:
                            msg = new EvMsgBox("New track: " + m_unlocked_stuff_name[0] + " unlocked!");
                            msg.m_accepted_event += new EventHandler<EventArgs>(OnMesgRead);
                            msg.m_canceled_event += new EventHandler<EventArgs>(OnMesgRead);
                            ScreenManager.AddScreen(msg);
                            m_mesgDisplayed = true;
                            break;
                        case 2:
                            msg = new EvMsgBox("New championship: " + m_unlocked_stuff_name[1] + "  unlocked!");
                            msg.m_accepted_event += new EventHandler<EventArgs>(OnMesgRead);
                            msg.m_canceled_event += new EventHandler<EventArgs>(OnMesgRead);
                            ScreenManager.AddScreen(msg);
                            m_mesgDisplayed = true;
                            break;
                        case 3:
                            msg = new EvMsgBox("New ship: " + m_unlocked_stuff_name[2] + " ship unlocked!");
                            msg.m_accepted_event += new EventHandler<EventArgs>(OnMesgRead);
                            msg.m_canceled_event += new EventHandler<EventArgs>(OnMesgRead);
                            ScreenManager.AddScreen(msg);
                            m_mesgDisplayed = true;
                            break;
                        default:
                            m_mesgDisplayed = true;
                            m_game_screen.NextRace();
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Clears the buy-box flag before handing the purchase to the base menu screen.
        /// </summary>
        public override void OnBuyGame(Object a_sender, EventArgs an_event_args)
        {
            m_buy_box = false;
            base.OnBuyGame(a_sender, an_event_args);
        }

        /// <summary>
        /// Overridden so that declining the quit confirmation only clears the buy-box flag, without
        /// calling the base handler.
        /// </summary>
        public override void OnQuitGameConfirmationMsg(Object a_sender, EventArgs an_event_args)
        {
            m_buy_box = false;
        }

        /// <summary>
        /// Exiting buying page and coming back to this page.
        /// </summary>
        public void OnReturnGame(Object a_sender, EventArgs an_event_args)
        {
            m_buy_box = false;
        }

        /// <summary>
        /// Only when score displayed.
        /// A new unlock pop-up are sent between score and next race.
        /// </summary>
        public void OnMesgRead(Object a_sender, EventArgs an_event_args)
        {
            // Steps down to the next lower unlock slot. For example, after the ship pop-up (3) the
            // counter becomes 2, and if slot 1 holds a championship name, clearing m_mesgDisplayed
            // lets the next ChangeScreen call show it.
            m_unlockMessage--;
            // The screen exits and the next race starts when the counter reaches 0, or when the
            // next slot has no name.
            if (m_unlockMessage != 0 && m_unlocked_stuff_name[m_unlockMessage - 1] != null && m_unlocked_stuff_name[m_unlockMessage - 1] != "")
            {
                m_mesgDisplayed = false;
            }
            else
            {
                ExitScreen();
                m_game_screen.NextRace();
            }
        }

        protected override void OnCancel()
        {
            // Cancel starts a fade and then takes the same step as pressing A.
            ScreenManager.StartFadeTransitionScreen(1f);
            ChangeScreen();
        }

        public override void Update(GameTime a_game_time, Boolean an_other_screen_has_focus, Boolean a_covered_by_another_screen)
        {
            // The base update runs first, and then this screen renders its content here, not in
            // Draw.
            base.Update(a_game_time, an_other_screen_has_focus, a_covered_by_another_screen);

            // Scores are drawn only while no other screen, such as an unlock pop-up, covers or has
            // focus.
            if (!a_covered_by_another_screen && !an_other_screen_has_focus)
            {
                m_background_texture.RenderOnScreen(Point.Zero);

                //Displaying scores & Lap time
                DisplayScores();
            }

            //When button A is hit
            EvGamePad l_gamepad = EvGamePadsManager.GetGamePad(EvEngine.DefaultPlayerIndex);
            if (l_gamepad.AJustPressed)
            {
                ChangeScreen();
                m_engine.ActivateGlow();
            }

            //When score diplayed
            if (!a_covered_by_another_screen 
                && !an_other_screen_has_focus 
                && !IsExiting 
                && m_score!=0
                && m_game_screen.Championship.CurrentRaceNumber==m_game_screen.Championship.Races.Count-1)
            {
                // Only the podium places 1 to 3 draw a trophy, all at the same spot; any other
                // value draws nothing.
                switch (m_player_pos)
                {
                    case 1:
                        m_gold_trophy.RenderOnScreen(new Point(465, 435));
                        break;
                    case 2:
                        m_silver_trophy.RenderOnScreen(new Point(465, 435));
                        break;
                    case 3:
                        m_bronze_trophy.RenderOnScreen(new Point(465, 435));
                        break;
                }
                
            }
        
        }

        public override void Draw(GameTime a_game_time)
        {
            base.Draw(a_game_time);
        }

        /// <summary>
        /// Chooses the layout by race type. Anything that is neither championship nor normal race
        /// is treated as a time trial.
        /// </summary>
        private void DisplayScores()
        {
            //Display championship
            if (m_type == RaceType.CHAMPIONSHIP)
            {
                DisplayChampionshipScore();
            }
            //Display Single race
            else if (m_type == RaceType.NORMAL)
            {
                DisplaySingleRaceScore();
            }
            //Display contre la montre
            else
            {
                // Time-trial layout: four centred lines at x 640, 30 pixels apart from y 160,
                // followed by the per-lap list.
                String l_string = "Total time";
                m_engine.FontManager.DrawString(ref l_string, new Vector2(640, 160), Color.White, EvFontManager.EvFontAlignment.CENTER, 1);
                l_string = EvDisplayHelper.DisplayTimeSpan(ref m_total_time);
                m_engine.FontManager.DrawString(ref l_string, new Vector2(640, 190), Color.White, EvFontManager.EvFontAlignment.CENTER, 1);
                l_string = "Best lap";
                m_engine.FontManager.DrawString(ref l_string, new Vector2(640, 220), Color.White, EvFontManager.EvFontAlignment.CENTER, 1);
                l_string = EvDisplayHelper.DisplayTimeSpan(ref m_lap_time);
                m_engine.FontManager.DrawString(ref l_string, new Vector2(640, 250), Color.White, EvFontManager.EvFontAlignment.CENTER, 1);

                DisplayLapsTime();
            }
        }

        /// <summary>
        /// Draws the championship standings once points are merged. Before that it falls back to
        /// this race's finishing order.
        /// </summary>
        private void DisplayChampionshipScore()
        {
            //if racing outside WorldGP, only displaying single race positions
            if (m_score == 0)
            {
                DisplaySingleRaceScore();
                return;
            }
            
            //Displaying "ordinal name" : "total points" 
            bool l_found;
            String l_name_string=null,
                l_pos_string=null,
                l_score_string = null;
            Color l_color = Color.White;
            // One row per standing, 32 pixels apart from y 128; for example, the third place (i =
            // 2) sits at y 192.
            for (int i = 0; i < m_championship.Rank.Count; i++)
            {
                l_color = Color.White;

                //ordinal suffix
                if (i == 0)
                    l_pos_string = "1st ";
                else if (i == 1)
                    l_pos_string = "2nd ";
                else if (i == 2)
                    l_pos_string = "3rd ";
                else
                    l_pos_string = (i + 1) + "th ";

                l_found = false;
                // Maps the internal car name to its display name by linear search. The search
                // stops at the first match in the car settings.
                for (int j = 0; !l_found && j < m_settings.m_car_info.Count; j++)
                {
                    if (m_settings.m_car_info[j].m_real_name == m_championship.Rank[i].m_car_name)
                    {
                        l_name_string = m_settings.m_car_info[j].m_screen_name;
                        l_found = true;
                        // The player's row is highlighted and, when a gamer is signed in at the
                        // default index, labelled with that gamertag instead of the car name.
                        if (m_settings.m_car_info[j].m_real_name == m_game_screen.Player.Name)
                        {
                            l_color = Color.Chartreuse;
                            if (SignedInGamer.SignedInGamers.Count > 0 && SignedInGamer.SignedInGamers[EvEngine.DefaultPlayerIndex] != null)
                            {
                                l_name_string = SignedInGamer.SignedInGamers[EvEngine.DefaultPlayerIndex].Gamertag;
                            }
                            l_score_string = l_pos_string;
                            // Records the player's place for the trophy display, for example index
                            // 0 stores 1.
                            m_player_pos = i + 1;  //Saving player position for trophy display
                        }
                    }
                }
                String l_string = l_pos_string+l_name_string + " : ";
                // Name and ordinal are right-aligned ending at x 300, and points are left-aligned
                // from x 1000, so the two columns meet around the centre.
                m_engine.FontManager.DrawString(ref l_string, new Vector2(300, 128 + i * 32), l_color, EvFontManager.EvFontAlignment.RIGHT, 1);
                l_string = m_championship.Rank[i].m_points + " pts";
                m_engine.FontManager.DrawString(ref l_string, new Vector2(1000, 128 + i * 32), l_color, EvFontManager.EvFontAlignment.LEFT, 1);
               
            }
            // On the final race a summary line such as "You finished 2nd " is added below the
            // table.
            if (m_game_screen.Championship.CurrentRaceNumber == m_game_screen.Championship.Races.Count - 1)
            {
                String plcmt = "You finished " + l_score_string;
                l_color = Color.LightCyan;
                m_engine.FontManager.DrawString(ref plcmt, new Vector2(640, 450), l_color, EvFontManager.EvFontAlignment.CENTER, 1);
            }
        }

        /// <summary>
        /// Lists this race's finishing order from m_rank and writes the player's place below it.
        /// The lap times follow after that.
        /// </summary>
        private void DisplaySingleRaceScore()
        {
            bool l_found;
            String l_name_string = null,
            l_score_string=null;
            Color l_color = Color.White;
            string l_pos = null;
            for (int i = 0; i < m_rank.Count; i++)
            {
                l_found = false;
                if (i == 0)
                    l_pos = "1st ";
                else if (i == 1)
                    l_pos = "2nd ";
                else if (i == 2)
                    l_pos = "3rd ";
                else
                    l_pos = (i + 1) + "th ";
                
                l_color = Color.White;
                for (int j = 0; !l_found && j < m_settings.m_car_info.Count; j++)
                {
                    if (m_settings.m_car_info[j].m_real_name == m_rank[i].Name)
                    {
                        l_name_string = m_settings.m_car_info[j].m_screen_name;
                        l_found = true;

                        // The player's row gets the same highlight and gamertag substitution as in
                        // the standings, and it builds the summary text, for example "2nd " plus "
                        // position".
                        if (m_settings.m_car_info[j].m_real_name == m_game_screen.Player.Name)
                        {
                            l_color = Color.Chartreuse;
                            if (SignedInGamer.SignedInGamers.Count > 0 && SignedInGamer.SignedInGamers[EvEngine.DefaultPlayerIndex] != null)
                            {
                                l_name_string = SignedInGamer.SignedInGamers[EvEngine.DefaultPlayerIndex].Gamertag;
                            }
                            l_score_string = l_pos;
                            l_score_string += " position";
                        }
                    }
                }
                String l_string = l_pos + l_name_string;
                // Single-race rows are right-aligned ending at x 425, with the same 32-pixel
                // spacing from y 128.
                m_engine.FontManager.DrawString(ref l_string, new Vector2(425, 128 + i * 32), l_color, EvFontManager.EvFontAlignment.RIGHT, 1);
            }

            // The player's place is drawn at the bottom left.
            m_engine.FontManager.DrawString(ref l_score_string, new Vector2(120, 450), 1);
            
            DisplayLapsTime();
        }

        /// <summary>
        /// Shows the race's running total from its chronometer, then one line per lap read from the
        /// race's indexer.
        /// </summary>
        private void DisplayLapsTime()
        {
            // Display total time
            TimeSpan l_timespan = m_game_screen.Race.Chrono.CurrentTotalTime;
            string l_string = "Race time : " + EvDisplayHelper.DisplayTimeSpan(ref l_timespan);
            m_engine.FontManager.DrawString(ref l_string, new Vector2(120, 520), 1);

            //Display laps time
            for (int i = 0; i < m_game_screen.Race.LapCount; i++)
            {
                TimeSpan l_timespan2 = m_game_screen.Race[i];
                string l_string2 = "Lap " + (i + 1).ToString() + "     " + EvDisplayHelper.DisplayTimeSpan(ref l_timespan2);
                // Lap lines step 40 pixels down from y 465, so lap 3 (i = 2) lands at y 545.
                m_engine.FontManager.DrawString(ref l_string2, new Vector2(730, 465 + i * 40), 1, 0.85f);
            }
        }
    }
}
