/*
 * Times a race and runs its start countdown. Each Update advances a seconds counter that starts
 * negative, shows and sounds the 3, 2, 1 and GO images as the counter's whole-second value moves
 * from -3 to 1, and starts the clock itself once the counter reaches -1. From then on the frame's
 * elapsed game time is added to both the lap and the total time. NewLap keeps the fastest lap seen
 * and zeroes the lap time, while Pause halts both the countdown and the timing. LoadContent loads
 * the four textures that Update draws.
 */
using System;
using Microsoft.Xna.Framework;
using Evolv;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Evolv.EvInput;
using Evolv.EvGameState;
using Evolv.EvGameState.EvGameScreens;
using Evolv.EvBase;
using Evolv.EvGraphics;
using Evolv.EvMath;
using Evolv.EvMisc;
using Evolv.EvTracing;
using Evolv.EvPhysics;
using Evolv.EvPhysics.EvCollisions;
using Evolv.EvCameras;
using Evolv.EvLanguages;
using Evolv.EvDebug;
using Evolv.EvSound;
using EvSharedStruct;


namespace WipeZero.Game
{
    public class Chronometer
    {
        TimeSpan m_currentTotalTime;
        TimeSpan m_currentLapTime;
        TimeSpan m_bestLap;
        /// <summary>
        /// Countdown position in seconds: negative until timing starts, advanced by Update, and no
        /// longer advanced once it passes 2.
        /// </summary>
        double m_countdown_elapsed;

        bool m_started;
        bool m_paused;
        /// <summary>
        /// Each flag is set once its cue has played, so a sound plays a single time while its image
        /// stays up over many frames; Reset clears all four.
        /// </summary>
        bool m_3;
        bool m_2;
        bool m_1;
        bool m_go;

        EvEngine m_engine;

        EvTexture m_3_texture;
        EvTexture m_2_texture;
        EvTexture m_1_texture;
        EvTexture m_go_texture;

        public double Countdown
        {
            get
            {
                return m_countdown_elapsed;
            }
        }
        public TimeSpan CurrentTotalTime
        {
            get
            {
                return m_currentTotalTime;
            }
            set
            {
                m_currentTotalTime = value;
            }
        }
        public TimeSpan CurrentLapTime
        {
            get
            {
                return m_currentLapTime;
            }
            set
            {
                m_currentLapTime = value;
            }
        }
        public bool Started
        {
            get
            {
                return m_started;
            }
        }
        public bool Paused
        {
            get
            {
                return m_paused;
            }
        }
        public TimeSpan BestLap
        {
            get
            {
                return m_bestLap;
            }
        }

        public Chronometer(EvEngine an_engine)
        {
            m_engine = an_engine;
            m_currentTotalTime = TimeSpan.Zero;
            m_currentLapTime = TimeSpan.Zero;
            m_bestLap = TimeSpan.Zero;
            m_started = false;
            m_paused = false;
            // Starting at -5, the counter enters the '3' window (values above -4 up to -3) after
            // about one second; Reset uses -6, which gives about two seconds before '3'.
            m_countdown_elapsed = -5.0;

            m_3_texture = new EvTexture("HUD\\count_3", an_engine.ScreenManager);
            m_2_texture = new EvTexture("HUD\\count_2", an_engine.ScreenManager);
            m_1_texture = new EvTexture("HUD\\count_1", an_engine.ScreenManager);
            m_go_texture = new EvTexture("HUD\\count_GO", an_engine.ScreenManager);
        }

        public void Start()
        {
            m_started = true;
        }
        public void Stop()
        {
            m_started = false;
        }
        /// <summary>
        /// Puts the chronometer back before its countdown and also zeroes the best lap, so the next
        /// NewLap accepts any lap time.
        /// </summary>
        public void Reset()
        {
            m_started = false;
            m_paused = false;
            m_currentLapTime = TimeSpan.Zero;
            m_currentTotalTime = TimeSpan.Zero;
            m_bestLap = TimeSpan.Zero;
            m_countdown_elapsed = -6.0;
            m_3 = false;
            m_2 = false;
            m_1 = false;
            m_go = false;
        }

        public void Pause()
        {
            m_paused = true;
        }

        public void Resume()
        {
            m_paused = false;
        }

        public void LoadContent(ContentManager a_content_manager)
        {
            m_1_texture.Load(a_content_manager);
            m_2_texture.Load(a_content_manager);
            m_3_texture.Load(a_content_manager);
            m_go_texture.Load(a_content_manager);
        }
        /// <summary>
        /// A zero best lap means none is recorded yet. Example: laps of 62 s then 60 s leave a best
        /// of 60 s, and a slower third lap of 61 s leaves it at 60 s.
        /// </summary>
        public void NewLap()
        {
            if (m_bestLap == TimeSpan.Zero || m_bestLap > m_currentLapTime)
            {
                m_bestLap = m_currentLapTime;
            }
            m_currentLapTime = TimeSpan.Zero;
        }

        /// <summary>
        /// Nothing here runs while paused, including the countdown drawing, which happens inside
        /// Update rather than in a draw pass.
        /// </summary>
        public void Update(GameTime a_GameTime)
        {
            if (!m_paused)
            {
                // Math.Ceiling gives each second of the counter one image: -3.4 rounds up to -3
                // and shows '3', and -0.5 rounds to 0 and shows GO, which stays up until the
                // counter passes 1.
                if (Math.Ceiling(m_countdown_elapsed) == -3)
                {
                    if (!m_3)
                    {
                        m_engine.SoundManager.Play2DCue("count_3");
                        m_3 = true;
                    }
                    m_3_texture.RenderOnScreen(new Point(540, 200));
                }
                else if (Math.Ceiling(m_countdown_elapsed) == -2)
                {
                    if (!m_2)
                    {
                        m_engine.SoundManager.Play2DCue("count_2");
                        m_2 = true;
                    }
                    m_2_texture.RenderOnScreen(new Point(540, 200));
                }
                else if (Math.Ceiling(m_countdown_elapsed) == -1)
                {
                    if (!m_1)
                    {
                        m_engine.SoundManager.Play2DCue("count_1");
                        m_1 = true;
                    }
                    m_1_texture.RenderOnScreen(new Point(540, 200));
                }
                else if (Math.Ceiling(m_countdown_elapsed) >= 0 && Math.Ceiling(m_countdown_elapsed) < 2)
                {
                    if (!m_go)
                    {
                        m_engine.SoundManager.Play2DCue("count_go");
                        m_go = true;
                    }
                    m_go_texture.RenderOnScreen(new Point(520, 200));
                }

                // A stopped chronometer whose lap time is not zero falls through both branches, so
                // its counter and clocks hold still.
                if (m_started && !m_paused)
                {
                    m_currentLapTime += a_GameTime.ElapsedGameTime;
                    m_currentTotalTime += a_GameTime.ElapsedGameTime;
                    if (m_countdown_elapsed <= 2)
                        m_countdown_elapsed += a_GameTime.ElapsedGameTime.TotalSeconds;
                }
                else if (m_currentLapTime == TimeSpan.Zero)
                {
                    // This branch only runs before the first start, while the lap time is still
                    // zero. Start is tested after the increment, so the clock starts on the frame
                    // the counter reaches -1, as '1' gives way to GO.
                    m_countdown_elapsed += a_GameTime.ElapsedGameTime.TotalSeconds;
                    if (m_countdown_elapsed >= -1)
                        Start();
                }  
            }
        }
    }
}
