/*
 * Player-driven car that turns the default gamepad's input into car actions each frame, through a
 * state machine with one state per control layout. The constructor builds that machine and its two
 * states from begin, per-frame and end callbacks, stores the starting layout and creates and loads
 * the HUD. Update shows a wrong-way warning, advances the strafe cooldown and runs the active
 * state only while the race is started and the car is not blocked. It then handles the camera
 * toggle and respawn, refreshes the HUD and aligns the camera's up vector before the base update.
 * The camera methods share m_camera_mode to choose their offsets.
 */
using System;
using Microsoft.Xna.Framework;
using Evolv;

using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

using Evolv.EvCameras;
using Evolv.EvFiniteStateMachine;
using Evolv.EvGraphics;
using Evolv.EvInput;
using Evolv.EvPhysics;
using Evolv.EvResources;
using Evolv.EvScreens;



namespace WipeZero.Game
{
    public class Player
        : Car, IEvFSMObject
    {


        /// <summary>
        /// State machine whose current state is m_Config1 or m_Config2; its Update runs that
        /// state's per-frame callback.
        /// </summary>
        private EvFSMTemplate<Player> m_FSM;

        private EvStateTemplate<Player> m_Config1;
        private EvStateTemplate<Player> m_Config2;

        /// <summary>
        /// Starting layout read by StateInitial: 1 selects m_Config1 and any other value selects
        /// m_Config2.
        /// </summary>
        private int m_config;


        /// <summary>
        /// Milliseconds since the last strafe. A strafe needs more than 1500, so starting at
        /// exactly 1500 allows one as soon as the first Update has added a non-zero frame time.
        /// </summary>
        private double m_time_straffing = 1500.0;

        private EvEngine m_engine;

        /// <summary>
        /// 0 means the follow camera and 1 the chase camera; ToggleCamera flips it, and LookFront
        /// and LookBehind pick their offsets from it.
        /// </summary>
        private int m_camera_mode;

        private HUD m_HUD;


        private EvTexture m_wrong_way;
        public HUD PlayerHUD { get { return m_HUD; } }

        public Player(string a_FilePath, EvEngine an_engine, ContentManager a_content, int a_config, int a_nb_lap, String a_difficulty)
            : base(a_FilePath, an_engine, a_content, a_difficulty)
        {

            m_FSM = new EvFSMTemplate<Player>(this);

            m_Config1 = new EvStateTemplate<Player>();
            m_Config2 = new EvStateTemplate<Player>();
            // Each state gets an entry callback, a per-frame callback taking GameTime, and an exit
            // callback.
            m_Config1.Set(this,
                new EvStateTemplate<Player>.PFNSTATE(BeginState1),
                new EvStateTemplate<Player>.PFNSTATET(State1),
                new EvStateTemplate<Player>.PFNSTATE(EndState1));

            m_Config2.Set(this,
                new EvStateTemplate<Player>.PFNSTATE(BeginState2),
                new EvStateTemplate<Player>.PFNSTATET(State2),
                new EvStateTemplate<Player>.PFNSTATE(EndState2));

            m_config = a_config;

            m_engine = an_engine;

            // The HUD keeps a reference to this player; UpdateHUD writes speed and lap into it
            // every frame.
            m_HUD = new HUD(m_engine, a_content, this,a_nb_lap);
            m_HUD.Load();

        }

        public override void Reset()
        {
            // After the base reset the camera is turned forward again, which also shows the thrust
            // emitter.
            base.Reset();
            LookFront();
        }

        /// <summary>
        /// 0 selects m_Config2 and every other value selects m_Config1. ChooseConfig maps values
        /// other than 0 and 1 the other way: 2 gives m_Config1 here but m_Config2 there.
        /// </summary>
        public void GoToConfig(int a_config)
        {
            if (a_config == 0)
                m_FSM.GoToState(m_Config2);
            else
                m_FSM.GoToState(m_Config1);
        }

        public void ToggleConfig()
        {
            // Any state other than m_Config1, including none, leads to m_Config1.
            if (m_FSM.IsState(m_Config1))
                m_FSM.GoToState(m_Config2);
            else
                m_FSM.GoToState(m_Config1);
        }

        public void LookBehind()
        {
            // In follow mode, looking behind mirrors the forward offset's z from 12 to -12 and
            // doubles the stiffness to 20000. The target then sits one unit further along the same
            // axis, at (0, 5, -13).
            if (m_camera_mode == 0)
            {
                this.Engine.CameraManager.CameraOffset = new Vector3(0.0f, 5.0f, -12.0f);
                this.Engine.CameraManager.TargetShift = this.Engine.CameraManager.CameraOffset + new Vector3(0.0f, 0.0f, -1.0f);
                this.Engine.CameraManager.Stiffness = 20000.0f;
            }
            else
            {
                m_engine.CameraManager.CameraOffset = new Vector3(0.0f, 10.0f, 0.0f);
                m_engine.CameraManager.TargetShift = new Vector3(0.0f, 0.0f, 100.0f);
                // In chase mode the thrust emitter is hidden while looking behind. LookFront
                // always shows it again, in either mode.
                ShowThrustEmitter(false);
            }
        }

        public void LookFront()
        {
            ShowThrustEmitter(true);
            if (m_camera_mode == 0)
            {
                this.Engine.CameraManager.CameraOffset = new Vector3(0.0f, 5.0f, 12.0f);
                // Target one unit beyond the offset along z, at (0, 5, 13), mirroring the behind
                // view.
                this.Engine.CameraManager.TargetShift = this.Engine.CameraManager.CameraOffset + new Vector3(0.0f, 0.0f, 1.0f);
                this.Engine.CameraManager.Stiffness = 10000.0f;
            }
            else
            {
                m_engine.CameraManager.CameraOffset = new Vector3(0.0f, 3.3f, -0.0f);
                m_engine.CameraManager.TargetShift = new Vector3(0.0f, 15.0f, -100.0f);
            }
        }

        public void ToggleCamera()
        {
            if (m_camera_mode == 1)
            {
                // Switching to follow sets no offsets here, so they stay as last set until
                // LookFront or LookBehind runs. Both switches pass a fresh, zeroed GameTime.
                this.Engine.SetNextCameraState(EvCameraManager.CameraType.FOLLOW, new GameTime());
                this.Engine.CameraManager.Target = Shape;
                m_camera_mode = 0;

            }
            else
            {
                Engine.SetNextCameraState(EvCameraManager.CameraType.CHASE, new GameTime());
                Engine.CameraManager.Target = Shape;
                // The same chase offsets LookFront uses, so toggling into chase starts with the
                // forward view.
                m_engine.CameraManager.CameraOffset = new Vector3(0.0f, 3.3f, -0.0f);
                m_engine.CameraManager.TargetShift = new Vector3(0.0f, 15.0f, -100.0f);

                m_camera_mode = 1;
            }
        }

        public void ChooseConfig(int a_config)
        {
            if (a_config == 1)
                m_FSM.GoToState(m_Config1);
            else
                m_FSM.GoToState(m_Config2);
        }

        /// <summary>
        /// Enters the state matching m_config, using the same mapping as ChooseConfig.
        /// </summary>
        public void StateInitial(GameTime a_GameTime)
        {

            if (m_config == 1)
            {
                m_FSM.GoToState(m_Config1);
            }
            else
            {
                m_FSM.GoToState(m_Config2);
            }
        }

        public void BeginState1()
        {
            Console.WriteLine("Begin state 1");
        }

        /// <summary>
        /// Layout 1 uses digital buttons. The if/else chain gives priority to B (full brake), then
        /// a fresh X press (boost), then A (full throttle); with none of these held the car
        /// decelerates.
        /// </summary>
        public void State1(GameTime a_GameTime)
        {

            if (EvGamePadsManager.GetGamePad(EvEngine.DefaultPlayerIndex).BPressed == true)
            {
                Brake(1.0f, a_GameTime);
            }
            else if (EvGamePadsManager.GetGamePad(EvEngine.DefaultPlayerIndex).XJustPressed == true)
            {
                Boost();
            }

            else if (EvGamePadsManager.GetGamePad(EvEngine.DefaultPlayerIndex).APressed == true)
            {
                Accelerate(1.0f, a_GameTime);
            }
            else
            {
                Decelerate(a_GameTime, 200.0f);

            }

            // The analog stick takes precedence over the d-pad. A drift needs the trigger on the
            // same side as the stick direction, with the other trigger released; its strength is
            // 1.5 times the trigger value, so a left trigger at 0.8 gives Drift(-1.2). Otherwise
            // the stick value steers proportionally.
            if (EvGamePadsManager.GetGamePad(EvEngine.DefaultPlayerIndex).StickLeftX != 0)
            {
                if (EvGamePadsManager.GetGamePad(EvEngine.DefaultPlayerIndex).LeftTriggerPressed == true
                    && EvGamePadsManager.GetGamePad(EvEngine.DefaultPlayerIndex).RightTriggerPressed == false
                    && EvGamePadsManager.GetGamePad(EvEngine.DefaultPlayerIndex).StickLeftX < 0)
                {
                    Drift(-1.5f * EvGamePadsManager.GetGamePad(EvEngine.DefaultPlayerIndex).LeftTriggerValue);
                }
                else if (EvGamePadsManager.GetGamePad(EvEngine.DefaultPlayerIndex).RightTriggerPressed == true
                    && EvGamePadsManager.GetGamePad(EvEngine.DefaultPlayerIndex).LeftTriggerPressed == false
                    && EvGamePadsManager.GetGamePad(EvEngine.DefaultPlayerIndex).StickLeftX > 0)
                {
                    Drift(1.5f * EvGamePadsManager.GetGamePad(EvEngine.DefaultPlayerIndex).RightTriggerValue);
                }
                else
                {
                    Turn(EvGamePadsManager.GetGamePad(EvEngine.DefaultPlayerIndex).StickLeftX);
                }
            }
            else if (EvGamePadsManager.GetGamePad(EvEngine.DefaultPlayerIndex).LeftPressed == true)
            {
                if (EvGamePadsManager.GetGamePad(EvEngine.DefaultPlayerIndex).LeftTriggerPressed == true
                    && EvGamePadsManager.GetGamePad(EvEngine.DefaultPlayerIndex).RightTriggerPressed == false)
                {
                    Drift(-1.5f * EvGamePadsManager.GetGamePad(EvEngine.DefaultPlayerIndex).LeftTriggerValue);
                }
                else
                {
                    Turn(-1.0f);
                }
            }
            else if (EvGamePadsManager.GetGamePad(EvEngine.DefaultPlayerIndex).RightPressed == true)
            {
                if (EvGamePadsManager.GetGamePad(EvEngine.DefaultPlayerIndex).RightTriggerPressed == true
                    && EvGamePadsManager.GetGamePad(EvEngine.DefaultPlayerIndex).LeftTriggerPressed == false)
                {
                    Drift(1.5f * EvGamePadsManager.GetGamePad(EvEngine.DefaultPlayerIndex).RightTriggerValue);
                }
                else
                {
                    Turn(1.0f);
                }
            }

            // The left shoulder is checked first, so when it is freshly pressed during the
            // cooldown the right shoulder is ignored for that frame. Each strafe resets the timer,
            // and at about 16.7 ms per frame the next one is allowed after roughly 90 frames.
            if (EvGamePadsManager.GetGamePad(EvEngine.DefaultPlayerIndex).LeftShoulderJustPressed == true)
            {
                if (m_time_straffing > 1500.0)
                {
                    Straff(-1);
                    m_time_straffing = 0;
                    m_engine.SoundManager.Play3DCue("strafe",this);
                }
                
            }
            else if (EvGamePadsManager.GetGamePad(EvEngine.DefaultPlayerIndex).RightShoulderJustPressed == true && m_time_straffing>1500.0)
            {
                Straff(1);
                m_time_straffing = 0;
                m_engine.SoundManager.Play3DCue("strafe", this);
            }


            // Holding the d-pad down keeps the rear view, and its release restores the front view.
            if (EvGamePadsManager.GetGamePad(EvEngine.DefaultPlayerIndex).DownJustPressed == true)
            {
                LookBehind();
            }

            else if (EvGamePadsManager.GetGamePad(EvEngine.DefaultPlayerIndex).DownJustReleased == true)
            {
                LookFront();
            }



        }

        public void EndState1()
        {
            Console.WriteLine("End state 1");
        }

        public void BeginState2()
        {
            Console.WriteLine("Begin state 2");
        }

        /// <summary>
        /// Layout 2 uses the analog triggers: the left trigger brakes and the right accelerates,
        /// each by how far it is pulled. Braking is checked first, so holding both triggers only
        /// brakes; a fresh A press boosts.
        /// </summary>
        public void State2(GameTime a_GameTime)
        {

            if (EvGamePadsManager.GetGamePad(EvEngine.DefaultPlayerIndex).LeftTriggerPressed == true)
            {
                Brake(EvGamePadsManager.GetGamePad(EvEngine.DefaultPlayerIndex).LeftTriggerValue, a_GameTime);
            }
            else if (EvGamePadsManager.GetGamePad(EvEngine.DefaultPlayerIndex).AJustPressed == true)
            {
                Boost();
            }

            else if (EvGamePadsManager.GetGamePad(EvEngine.DefaultPlayerIndex).RightTriggerPressed == true)
            {
                Accelerate(EvGamePadsManager.GetGamePad(EvEngine.DefaultPlayerIndex).RightTriggerValue, a_GameTime);
            }
            else
            {
                Decelerate(a_GameTime, 200.0f);
            }

            // With the stick, a held shoulder on the same side drifts at a fixed 1.5. With the
            // d-pad, the drift is scaled by that side's trigger value instead.
            if (EvGamePadsManager.GetGamePad(EvEngine.DefaultPlayerIndex).StickLeftX != 0)
            {
                if (EvGamePadsManager.GetGamePad(EvEngine.DefaultPlayerIndex).LeftShoulderPressed == true
                    && EvGamePadsManager.GetGamePad(EvEngine.DefaultPlayerIndex).StickLeftX < 0)
                {
                    Drift(-1.5f);
                }
                else if (EvGamePadsManager.GetGamePad(EvEngine.DefaultPlayerIndex).RightShoulderPressed == true
                    && EvGamePadsManager.GetGamePad(EvEngine.DefaultPlayerIndex).StickLeftX > 0)
                {
                    Drift(1.5f);
                }
                else
                {
                    Turn(EvGamePadsManager.GetGamePad(EvEngine.DefaultPlayerIndex).StickLeftX);
                }
            }
            else if (EvGamePadsManager.GetGamePad(EvEngine.DefaultPlayerIndex).LeftPressed == true)
            {
                if (EvGamePadsManager.GetGamePad(EvEngine.DefaultPlayerIndex).LeftShoulderPressed == true)
                {
                    Drift(-1.5f * EvGamePadsManager.GetGamePad(EvEngine.DefaultPlayerIndex).LeftTriggerValue);
                }
                else
                {
                    Turn(-1.0f);
                }
            }
            else if (EvGamePadsManager.GetGamePad(EvEngine.DefaultPlayerIndex).RightPressed == true)
            {
                if (EvGamePadsManager.GetGamePad(EvEngine.DefaultPlayerIndex).RightShoulderPressed == true)
                {
                    Drift(1.5f * EvGamePadsManager.GetGamePad(EvEngine.DefaultPlayerIndex).RightTriggerValue);
                }
                else
                {
                    Turn(1.0f);
                }
            }

            // A fresh flick of the right stick left or right strafes, under the same 1500 ms
            // cooldown and left-first priority as layout 1.
            if (EvGamePadsManager.GetGamePad(EvEngine.DefaultPlayerIndex).RightStickLeftJustPressed == true)
            {
                if (m_time_straffing > 1500.0)
                {
                    Straff(-1);
                    m_time_straffing = 0;
                    m_engine.SoundManager.Play3DCue("strafe", this);
                }

            }
            else if (EvGamePadsManager.GetGamePad(EvEngine.DefaultPlayerIndex).RightStickRightJustPressed == true && m_time_straffing > 1500.0)
            {
                Straff(1);
                m_time_straffing = 0;
                m_engine.SoundManager.Play3DCue("strafe", this);
            }

            // B or d-pad down shows the rear view; releasing either one restores the front view.
            if (EvGamePadsManager.GetGamePad(EvEngine.DefaultPlayerIndex).BJustPressed == true || EvGamePadsManager.GetGamePad(EvEngine.DefaultPlayerIndex).DownJustPressed == true)
            {
                LookBehind();
            }

            else if (EvGamePadsManager.GetGamePad(EvEngine.DefaultPlayerIndex).BJustReleased == true || EvGamePadsManager.GetGamePad(EvEngine.DefaultPlayerIndex).DownJustReleased == true)
            {
                LookFront();
            }

        }

        public void EndState2()
        {
            Console.WriteLine("End state 2");
        }

        public override void Load(string a_modelFileName)
        {
            // The wrong-way texture is loaded here, before the base model load, so Update can
            // render it.
            m_wrong_way = new EvTexture("HUD\\wrongway", this.Engine.ScreenManager);
            m_wrong_way.Load(this.Content);
            base.Load(a_modelFileName);
        }

        public void UpdateHUD()
        {
            
            
            // Body speed times 3.6, so a velocity length of 10 shows as 36; this gives km/h if the
            // body's units are metres per second. The cast truncates toward zero.
            m_HUD.Speed = (int)((this.RigidBody).m_body.Velocity.Length() * 3.6f);
            m_HUD.CurrentLap = Lap;
            
        }

        public override void Update(GameTime a_gameTime)
        {
            // The body stays activated once started, and also while TimeStarted is below 500.
            if (this.Started || TimeStarted<500.0)
            {
                this.RigidBody.Activated = true;
            }

            // Angle between the car's backward axis and the track's backward axis. The Acos input
            // is clamped, so a dot product a rounding error past 1 does not give NaN.
            double angle = Math.Acos(MathHelper.Clamp(Vector3.Dot(this.Shape.World.Backward, this.TrackMatrix.Backward), -1.0f, 1.0f));
            // The warning shows only when the angle exceeds 2π/3 (120°) and the car is on the
            // track. A dot product of -0.5 gives exactly 120° and no warning; -0.6 gives about
            // 127° and shows it.
            if (angle > (Math.PI * 2 / 3) && OnTrack)
            {
                m_wrong_way.RenderOnScreen(new Point(470, 150));
            }

            // Advanced before the state machine runs, so this frame's strafe check sees the
            // current cooldown.
            m_time_straffing += a_gameTime.ElapsedGameTime.TotalMilliseconds;

            if (Started && !Blocked)
                m_FSM.Update(a_gameTime);

            // Camera toggle and respawn are read outside the state machine, so they work in both
            // layouts and even before the race starts or while blocked.
            if (EvGamePadsManager.GetGamePad(EvEngine.DefaultPlayerIndex).YJustPressed == true)
            {
                ToggleCamera();
            }

            if (EvGamePadsManager.GetGamePad(EvEngine.DefaultPlayerIndex).BackJustPressed == true)
            {   
                this.Respawn();
            }

            UpdateHUD();
            // Matching the camera's up to the track's up keeps the view level with the track
            // surface.
            Engine.CameraManager.Up = TrackMatrix.Up;

            base.Update(a_gameTime);

        }

        public override void Draw(GameTime a_gameTime)
        {

            // HUD drawn before the car itself.
            if (m_HUD != null)
            {
                m_HUD.Draw(a_gameTime);
            }

            base.Draw(a_gameTime);

        }

        public override void Dispose()
        {
            base.Dispose();
        }

    }
}
