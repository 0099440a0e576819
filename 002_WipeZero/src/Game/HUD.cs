/*
 * Draws the in-race heads-up display: lap counter, per-lap and total times, speed readout and
 * thrust gauge, up to three boost cells, the top three of the ranking and the player's own place
 * badge. The constructor only creates texture and gauge objects from asset paths, and Load must
 * run before the first Draw so they are backed by loaded content. The race code pushes fresh
 * values each frame through write-only setters, and Draw reads those fields together with the
 * Player it was given. Reset clears the four lap times between races; nothing else is cleared.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using EvSharedStruct;
using Evolv;
using Evolv.EvGraphics;
using Evolv.EvGraphics.Ev2DItems;
using Evolv.EvHelpers;
using Evolv.EvInput;



namespace WipeZero.Game
{
    /// <summary>
    /// Holds no drawing state beyond the latest values pushed in, so Draw shows whatever was last
    /// set and can be called every frame without side effects on the race.
    /// </summary>
    public class HUD
    {
        #region Attributs Prives
        private EvEngine m_engine;
        private ContentManager m_content;
        private int m_speed;
        /// <summary>
        /// The current and total lap counts are only printed as numbers; they do not decide how
        /// many lap-time rows appear, which m_nb_lap does.
        /// </summary>
        private int m_current_lap;
        private int m_total_lap;
        /// <summary>
        /// Number of lap-time rows Draw tries to show, fixed at construction; only the first four
        /// have a slot, so a value above 4 draws nothing extra.
        /// </summary>
        private int m_nb_lap;
        /// <summary>
        /// Per-lap times filled in through TimeLap1..TimeLap4; they start at zero and Reset puts
        /// them back to zero.
        /// </summary>
        private TimeSpan m_lap1;
        private TimeSpan m_lap2;
        private TimeSpan m_lap3;
        private TimeSpan m_lap4;
        private TimeSpan m_total_time;
        /// <summary>
        /// Race order as set by Rank, index 0 being first place; null means no ranking block is
        /// drawn at all.
        /// </summary>
        private List<Car> m_rank;
        private Player m_player;
        private WipeZeroSettings m_settings;


        #region Hud 2.0
        /// <summary>
        /// Vertical bar whose fill comes from the player's thrust ratio each frame.
        /// </summary>
        private EvProgressBar m_speed_gauge;
        private EvTexture m_speed_hud;
        private EvTexture m_lap;
        private EvTexture m_lap_1;
        private EvTexture m_lap_2;
        private EvTexture m_lap_3;
        private EvTexture m_lap_4;
        private EvTexture m_position;
        private EvTexture m_boost;
        /// <summary>
        /// One badge per finishing place, picked by the player's index in m_rank, so the HUD can
        /// show a personal place up to eighth.
        /// </summary>
        private EvTexture m_1st;
        private EvTexture m_2nd;
        private EvTexture m_3rd;
        private EvTexture m_4th;
        private EvTexture m_5th;
        private EvTexture m_6th;
        private EvTexture m_7th;
        private EvTexture m_8th;
        #endregion
        #endregion

        #region Accesseurs
        /// <summary>
        /// Setters only; the HUD never exposes these values back, it just renders them.
        /// </summary>
        public int Speed { set { m_speed = value; } }
        public int CurrentLap { set { m_current_lap = value; } }
        public int TotalLap { set { m_total_lap = value; } }
        public TimeSpan TimeLap1 { set { m_lap1 = value; } }
        public TimeSpan TimeLap2 { set { m_lap2 = value; } }
        public TimeSpan TimeLap3 { set { m_lap3 = value; } }
        public TimeSpan TimeLap4 { set { m_lap4 = value; } }
        public TimeSpan TotalTime { set { m_total_time = value; } }
        public List<Car> Rank { set { m_rank = value; } }        
        public WipeZeroSettings Settings { set { m_settings = value; } }
        #endregion

        /// <summary>
        /// Keeps the engine, content manager and player for later frames and creates every HUD
        /// element against the engine's screen manager without loading any asset yet.
        /// </summary>
        public HUD( EvEngine an_engine, ContentManager a_content, Player a_player ,int a_nb_lap)
        {
            m_engine = an_engine;
            m_player = a_player;
            m_nb_lap = a_nb_lap;
            m_content = a_content;
            m_lap1 = TimeSpan.Zero;
            m_lap2 = TimeSpan.Zero;
            m_lap3 = TimeSpan.Zero;
            m_lap4 = TimeSpan.Zero;

            m_speed_gauge = new EvProgressBar("HUD\\jaugeacceleration", m_engine.ScreenManager);
            m_speed_hud = new EvTexture("HUD\\hudspeedboost", m_engine.ScreenManager);
            m_lap = new EvTexture("HUD\\compteurlap", m_engine.ScreenManager);
            m_lap_1 = new EvTexture("HUD\\1lap", m_engine.ScreenManager);
            m_lap_2 = new EvTexture("HUD\\2lap", m_engine.ScreenManager);
            m_lap_3 = new EvTexture("HUD\\3lap", m_engine.ScreenManager);
            m_lap_4 = new EvTexture("HUD\\4lap", m_engine.ScreenManager);
            m_position = new EvTexture("HUD\\position123", m_engine.ScreenManager);
            m_boost = new EvTexture("HUD\\alveoleboost", m_engine.ScreenManager);
            m_1st = new EvTexture("HUD\\1st", m_engine.ScreenManager);
            m_2nd = new EvTexture("HUD\\2nd", m_engine.ScreenManager);
            m_3rd = new EvTexture("HUD\\3rd", m_engine.ScreenManager);
            m_4th = new EvTexture("HUD\\4th", m_engine.ScreenManager);
            m_5th = new EvTexture("HUD\\5th", m_engine.ScreenManager);
            m_6th = new EvTexture("HUD\\6th", m_engine.ScreenManager);
            m_7th = new EvTexture("HUD\\7th", m_engine.ScreenManager);
            m_8th = new EvTexture("HUD\\8th", m_engine.ScreenManager);
        }

        /// <summary>
        /// Must be called once after construction and before Draw, since every texture and the
        /// gauge are loaded here from the same ContentManager given to the constructor.
        /// </summary>
        public void Load()
        {

            m_speed_gauge.Load(m_content);
            // Set after Load so the gauge fills bottom to top rather than using its default
            // orientation.
            m_speed_gauge.Orientation = EvProgressBar.EvProgressBarOrientation.Vertical;
            m_speed_hud.Load(m_content);
            m_lap.Load(m_content);
            m_lap_1.Load(m_content);
            m_lap_2.Load(m_content);
            m_lap_3.Load(m_content);
            m_lap_4.Load(m_content);
            m_position.Load(m_content);
            m_boost.Load(m_content);
            m_1st.Load(m_content);
            m_2nd.Load(m_content);
            m_3rd.Load(m_content);
            m_4th.Load(m_content);
            m_5th.Load(m_content);
            m_6th.Load(m_content);
            m_7th.Load(m_content);
            m_8th.Load(m_content);
        }

        /// <summary>
        /// Only the four lap times go back to zero; total time, speed, laps and ranking keep their
        /// last values until set again.
        /// </summary>
        public void Reset()
        {
            m_lap1 = TimeSpan.Zero;
            m_lap2 = TimeSpan.Zero;
            m_lap3 = TimeSpan.Zero;
            m_lap4 = TimeSpan.Zero;
        }

        /// <summary>
        /// Renders every element at fixed screen coordinates; text is drawn after the texture it
        /// sits on, so the numbers appear over their panels.
        /// </summary>
        public void Draw(GameTime a_game_time)
        {
            // One StringBuilder is reused for every string, and each use ends with Remove(0,
            // Length) so the next AppendFormat starts from an empty buffer.
            StringBuilder content = new StringBuilder();

            m_lap.RenderOnScreen(new Point(764, 37));
            content.AppendFormat("{0}", m_current_lap);
            string str = content.ToString();
            // Current lap and total lap go into two separate spots on the lap panel, 55 pixels
            // apart on the same row.
            m_engine.FontManager.DrawString(ref str, new Vector2(1055, 158));
            content.Remove(0, content.Length);
            content.AppendFormat("{0}", m_total_lap);
            str = content.ToString();
            m_engine.FontManager.DrawString(ref str, new Vector2(1110, 158));
            content.Remove(0, content.Length);

            m_speed_hud.RenderOnScreen(new Point(1012, 396));

            // Boost cells stack upward from y 535 to 472 to 410, one per boost held; with NbBoost
            // 2 the two lower cells show, and counts above 3 still show only three.
            if (m_player.NbBoost > 0)
                m_boost.RenderOnScreen(new Point(1129, 535));

            if (m_player.NbBoost > 1)
                m_boost.RenderOnScreen(new Point(1129, 472));

            if (m_player.NbBoost > 2)
                m_boost.RenderOnScreen(new Point(1129, 410));


            content.AppendFormat("{0}", m_speed);
            str = content.ToString();
            m_engine.FontManager.DrawString(ref str, new Vector2(1050, 650),  EvFontManager.EvFontAlignment.Center);
            content.Remove(0, content.Length);

            // The fill fraction is Thrust divided by MaxThrust, so at 60 thrust of 120 the bar
            // shows half full.
            m_speed_gauge.ProgressStatus = m_player.Thrust / m_player.MaxThrust;
            m_speed_gauge.RenderOnScreen(new Point(1019, 595));

            // Total race time is formatted by the display helper and centred above the lap panel.
            content.AppendFormat("{0}", EvDisplayHelper.DisplayTimeSpan(ref m_total_time));
            str = content.ToString();
            m_engine.FontManager.DrawString(ref str, new Vector2(755, 150),  EvFontManager.EvFontAlignment.Center);
            content.Remove(0, content.Length);


            // Each pass draws one lap label and its time at half text size, rows about 37 pixels
            // apart (218, 256, 293, 330) with the text 26 pixels below each label; indices past 3
            // fall through every branch and draw nothing.
            for (int i = 0; i < m_nb_lap; i++)
            {
                if (i == 0)
                {
                    m_lap_1.RenderOnScreen(new Point(1014, 218));
                    content.AppendFormat("{0}", EvDisplayHelper.DisplayTimeSpan(ref m_lap1));
                    str = content.ToString();
                    m_engine.FontManager.DrawString(ref str, new Vector2(1043, 244),  EvFontManager.EvFontAlignment.Center, 0.5f);
                    content.Remove(0, content.Length);
                }
                else if (i == 1)
                {
                    m_lap_2.RenderOnScreen(new Point(1014, 256));
                    content.AppendFormat("{0}", EvDisplayHelper.DisplayTimeSpan(ref m_lap2));
                    str = content.ToString();
                    m_engine.FontManager.DrawString(ref str, new Vector2(1043, 282),  EvFontManager.EvFontAlignment.Center, 0.5f);
                    content.Remove(0, content.Length);
                }
                
                else if (i == 2)
                {
                    m_lap_3.RenderOnScreen(new Point(1014, 293));
                    content.AppendFormat("{0}", EvDisplayHelper.DisplayTimeSpan(ref m_lap3));
                    str = content.ToString();
                    m_engine.FontManager.DrawString(ref str, new Vector2(1043, 319),  EvFontManager.EvFontAlignment.Center, 0.5f);
                    content.Remove(0, content.Length);
                }

                else if (i == 3)
                {
                    m_lap_4.RenderOnScreen(new Point(1014, 330));
                    content.AppendFormat("{0}", EvDisplayHelper.DisplayTimeSpan(ref m_lap4));
                    str = content.ToString();
                    m_engine.FontManager.DrawString(ref str, new Vector2(1043, 356),  EvFontManager.EvFontAlignment.Center, 0.5f);
                    content.Remove(0, content.Length);
                }
                
            }

            // The ranking block is skipped entirely until a ranking has been set.
            if (m_rank != null)
            {
                bool b_break = false;

                string name = "";

                string position = "";

                Color color = Color.White;

                m_position.RenderOnScreen(new Point(71, 227));

                // Walks the whole ranking once, both to write the top-three names and to find
                // which index holds the player for the place badge.
                for (int i = 0; i < m_rank.Count; i++)
                {
                    // Colour returns to white for each row so only the player's own row turns
                    // yellow-green.
                    color = Color.White;

                    // Only the first three places get a text row; cars further back still go
                    // through the badge check below.
                    if (i < 3)
                    {
                        #region Affichage des positions
                        switch (i)
                        {
                            case 0:
                                position = "1st";
                                break;
                            case 1:
                                position = "2nd";
                                break;
                            case 2:
                                position = "3rd";
                                break;
                        }

                        // Cars are matched to the player by Name, so the player's row is the one
                        // whose name equals the player's.
                        if (m_rank[i].Name == m_player.Name)
                        {
                            color = Color.YellowGreen;
                            // When a gamer is signed in at the engine's default player index, the
                            // player's row shows that gamertag instead of the car's screen name.
                            if (Gamer.SignedInGamers.Count > 0 && Gamer.SignedInGamers[EvEngine.DefaultPlayerIndex] != null)
                            {
                                name = Gamer.SignedInGamers[EvEngine.DefaultPlayerIndex].Gamertag;
                            }
                            else
                            {
                                b_break = false;
                                // Looks up the display name by scanning the settings' car list for
                                // the entry whose m_real_name equals the ranked car's name, then
                                // uses its m_screen_name.
                                for (int j = 0; !b_break && j < m_settings.m_car_info.Count; j++)
                                {
                                    if (m_rank[i].Name == m_settings.m_car_info[j].m_real_name)
                                    {
                                        name = m_settings.m_car_info[j].m_screen_name;
                                    }
                                }
                            }
                        }
                        else
                        {
                            b_break = false;
                            for (int j = 0; !b_break && j < m_settings.m_car_info.Count; j++)
                            {
                                if (m_rank[i].Name == m_settings.m_car_info[j].m_real_name)
                                {
                                    name = m_settings.m_car_info[j].m_screen_name;
                                }
                            }
                        }

                        content.AppendFormat("{0} {1}", position, name);
                        str = content.ToString();
                        // Rows sit 50 pixels apart starting at y 235, so first, second and third
                        // place land at 235, 285 and 335, drawn at 0.7 scale and left-aligned.
                        m_engine.FontManager.DrawString(ref str, new Vector2(130, 235 + 50 * i), color, EvFontManager.EvFontAlignment.Left, 1, 0.7f);
                        content.Remove(0, content.Length);

                        #endregion

                    }

                    #region Position personnel
                    // The place badge is drawn for the player wherever they are in the ranking,
                    // not just in the top three.
                    if (m_rank[i].Name == m_player.Name)
                    {
                        // Index maps straight to the badge: 0 gives 1st, 7 gives 8th; an index of
                        // 8 or more matches no case and no badge is drawn.
                        switch (i)
                        {
                            case 0:
                                m_1st.RenderOnScreen(new Point(49, 38));
                                break;
                            case 1:
                                m_2nd.RenderOnScreen(new Point(49, 38));
                                break;
                            case 2:
                                m_3rd.RenderOnScreen(new Point(49, 38));
                                break;
                            case 3:
                                m_4th.RenderOnScreen(new Point(49, 38));
                                break;
                            case 4:
                                m_5th.RenderOnScreen(new Point(49, 38));
                                break;
                            case 5:
                                m_6th.RenderOnScreen(new Point(49, 38));
                                break;
                            case 6:
                                m_7th.RenderOnScreen(new Point(49, 38));
                                break;
                            case 7:
                                m_8th.RenderOnScreen(new Point(49, 38));
                                break;
                        }
                    }
                    #endregion 




                }
            }
        }
    }

}
