/*
 * Models one hovering racer. The constructor builds its particle systems and emitters, then Load
 * reads a named settings asset to fill the tuning fields, create the model and trail, and, on the
 * first call, register a physics box with gravity, anti-gravity and collision callbacks. Control
 * calls such as Accelerate, Brake, Turn, Boost and Straff change m_Thrust, m_Direction or push the
 * body directly. Update then runs UpdatePosition, which turns that thrust into a force along the
 * direction flattened onto the track plane and runs the boost, flip, off-track and side-push
 * timers. Update next copies the body transform to the model and drives particles and engine
 * sounds. Because the TrackMatrix setter writes to the anti-gravity force, it can only run after
 * Load has created the body.
 */
using System;
using System.IO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Evolv;
using Evolv.EvPhysics;
using Evolv.EvMath;
using Evolv.EvCore;
using Evolv.EvDebug;
using Evolv.EvGraphics;
using Evolv.EvGraphics.EvTrack;
using Evolv.EvGraphics.EvCamera;
using Evolv.EvGraphics.EvParticles;
using Evolv.EvMaterial;
using Evolv.EvInput;
using Evolv.EvSerialisation;
using Microsoft.Xna.Framework.Content;
using Evolv.EvHelpers;
using EvSharedStruct;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;
using Evolv.EvSound;
using WipeZero.Game;

namespace WipeZero.Game
{
    /// <summary>
    /// Cars pass themselves to Play3DCue as the emitter of their 3D sounds.
    /// </summary>
    public class Car : EvIAudioEmitter
    {
        /// <summary>
        /// Load picks this from its own switch on the settings name. Names outside the eight known
        /// ones leave it unchanged.
        /// </summary>
        private string m_screen_name;
        private EvModel m_Shape;
        private string m_name;

        /// <summary>
        /// Used as the physics body mass, and divided by 5000 to scale the brake and side-push
        /// forces.
        /// </summary>
        private float m_Mass;
        private Vector3 m_Direction;
        /// <summary>
        /// Signed thrust. UpdatePosition applies m_Direction * m_Thrust * 10 as a force, so
        /// negative values push the car backwards.
        /// </summary>
        private float m_Thrust;
        /// <summary>
        /// Recomputed at the start of every UpdatePosition from MaxSpeed, frame time and Mass, so a
        /// value written through the property lasts only until the next frame.
        /// </summary>
        private float m_MaxThrust;
        /// <summary>
        /// Load sets this to -20000 when it first creates the body, which lets Brake drive thrust
        /// below zero.
        /// </summary>
        private float m_MinThrust;
        private float m_Acceleration;
        private float m_MaxSpeed;
        private float m_TurningAngle;
        private EvCollisionBox m_RigidBody;

        private float m_BoostForce;
        private bool m_BoostActivated;
        /// <summary>
        /// Boost spends one of these. TrackBoost does not touch it, and Reset refills it to 3.
        /// </summary>
        private int m_NbBoost;
        //in ms
        private double m_BoostDuration;
        /// <summary>
        /// Milliseconds since the last boost began. The boost ends once this passes
        /// m_BoostDuration, and the turbo sound is skipped when the previous boost started 500 ms
        /// or less earlier.
        /// </summary>
        private double m_BoostTime;

        /// <summary>
        /// Frame of the track under the car. Its Up defines the plane that thrust, steering and
        /// side forces are projected onto.
        /// </summary>
        private Matrix m_TrackMatrix = Matrix.Identity;
        /// <summary>
        /// Scales how fast m_Direction swings toward the nose in Accelerate, Brake and Turn.
        /// </summary>
        private float m_Grip;

        private EvEngine m_Engine;
        private ContentManager m_content;
        private EvGravity m_GravityForce;
        private EvAntiGravForce m_AntiGravityForce;

        private bool m_onTrack;
        /// <summary>
        /// Milliseconds since OnTrack was last assigned. UpdatePosition respawns the car once this
        /// passes 1500 while m_onTrack is false.
        /// </summary>
        private double m_out_track_time;
        private int m_CheckPoints;
        public int carac;
        /// <summary>
        /// Segment index that Respawn passes to GetTrackPositionMatrix. Reset sets it to 0.
        /// </summary>
        private int m_CurrentSegment = 1;
        private int m_Lap;
        private Car m_previousCar;

        /// <summary>
        /// Set when the model's up is more than 60 degrees from the track's up. After 1500 ms in
        /// that state the car is respawned.
        /// </summary>
        private bool m_turtle;
        private double m_time_on_back;

        /// <summary>
        /// Side push window. Straff starts the timer at -75 and the push stops once the timer
        /// passes 75, about 150 ms of frames.
        /// </summary>
        private bool m_straff;
        private double m_time_straffing;
        private int m_straff_direction;
        /// <summary>
        /// Set by Respawn and cleared by Update 1500 ms later.
        /// </summary>
        private bool m_blocked;
        /// <summary>
        /// When true, Update checks track turbo pads and Respawn lifts the car 50 units. When
        /// false, the body is deactivated 500 ms after Reset.
        /// </summary>
        private bool m_started;
        private double m_time_blocked;
        private double m_time_started;

        /// <summary>
        /// Force applied along the contact normal when the car meets a guard rail side-on or
        /// head-on.
        /// </summary>
        private const float GUARD_RAIL_COLLISION_FORCE_COEFF = 5000000.0f;
        public const float DECELERATE_AMOUNT = 200f;
        /// <summary>
        /// Thrust removed per 10 ms of full braking for a car of mass 5000.
        /// </summary>
        private const float BRAKE_AMMOUNT = 4000f;

        /// <summary>
        /// Reset to 100 by Respawn and reduced by GetDamages.
        /// </summary>
        private int m_life;

        private string m_engine_sound;
        private string m_nozzle_sound;

        /// <summary>
        /// Looping engine and nozzle cues. Update feeds them the speed ratio and resumes them if
        /// they are paused.
        /// </summary>
        private Cue m_reactor_cue;
        private Cue m_nozzle_cue;

        private EvParticlesSystem m_SystemSparks;
        private EvParticlesSystem m_SystemSmoke;
        private EvParticlesSystem m_SystemTurbo;
        private EvParticlesSystem m_SystemSuperTurbo;
        private EvParticlesSystem m_SystemTurboPickup;
        private EvParticlesSystem m_SystemTrail;
        private EvParticlesEmitter m_EmitterCollision;
        /// <summary>
        /// Milliseconds since the last collision sound. Update grows it and a played sound resets
        /// it, so collision sounds are at least 200 ms apart.
        /// </summary>
        private double m_collision_time;
        private EvParticlesEmitter m_EmitterReactor;
        private EvParticlesEmitter m_EmitterReactor2;
        private EvParticlesEmitter m_EmitterTurboPickup;
        private EvParticlesEmitter m_EmitterDamaged;
        /// <summary>
        /// Reactor offsets in car space, read from the settings. They are multiplied by the model's
        /// world matrix whenever the emitters are placed.
        /// </summary>
        private Vector3 m_PositionReactor;
        private Vector3 m_PositionReactor2;

        // Collision
        private float m_colliding_coeff = 0.99f;
        private const float EASY_GUARD_RAILS_COLLISION_COEFF_PENALTY = 0.99f;
        private const float NORMAL_GUARD_RAILS_COLLISION_COEFF_PENALTY = 0.95f;
        private const float HARD_GUARD_RAILS_COLLISION_COEFF_PENALTY = 0.9f;

        #region Constructor

        /// <summary>
        /// The systems and emitters must exist before Load, because Load starts m_EmitterCollision.
        /// The first Load needs a non-empty name, since the body is created from the loaded
        /// settings.
        /// </summary>
        public Car(string a_FilePath, EvEngine a_Engine, ContentManager a_content_manager, string a_difficulty)
        {
            m_Engine = a_Engine;
            m_content = a_content_manager;
            m_name = a_FilePath;
            // Three manual boosts per race, matching what Reset restores.
            m_NbBoost = 3;
            m_SystemSparks = m_Engine.CreateParticleSystem("sparks", m_content);
            m_SystemSmoke = m_Engine.CreateParticleSystem("smoke01", m_content);
            m_SystemTurbo = m_Engine.CreateParticleSystem("turbo_normal", m_content);
            m_SystemSuperTurbo = m_Engine.CreateParticleSystem("turbo_super", m_content);
            m_SystemTurboPickup = m_Engine.CreateParticleSystem("turbo_pickup", m_content);
            m_EmitterCollision = new EvParticlesEmitter(m_SystemSparks);
            m_EmitterTurboPickup = new EvParticlesEmitter(m_SystemTurboPickup);
            m_EmitterDamaged = new EvParticlesEmitter(m_SystemSmoke);

            // Recruit, Pilot and Ace select a thrust penalty of 0.99, 0.95 and 0.9. Any other
            // string keeps the field's 0.99 default.
            switch (a_difficulty)
            {
                case "Recruit":
                    m_colliding_coeff = Car.EASY_GUARD_RAILS_COLLISION_COEFF_PENALTY;
                    break;
                case "Pilot":
                    m_colliding_coeff = Car.NORMAL_GUARD_RAILS_COLLISION_COEFF_PENALTY;
                    break;
                case "Ace":
                    m_colliding_coeff = Car.HARD_GUARD_RAILS_COLLISION_COEFF_PENALTY;
                    break;
                default:
                    break;
            }

            Load(a_FilePath);
        }

        #endregion

        #region Accessor Methods

        public string CarScreenName
        {
            get
            {
                return m_screen_name;
            }
        }

        public EvEngine Engine
        {
            get
            {
                return m_Engine;
            }
        }

        public ContentManager Content
        {
            get
            {
                return m_content;
            }
        }

        public EvModel Shape
        {
            get
            {
                return m_Shape;
            }
            set
            {
                m_Shape = value;
            }
        }

        public string Name
        {
            get
            {
                return m_name;
            }
        }

        public float Mass
        {
            get
            {
                return m_Mass;
            }
            set
            {
                m_Mass = value;
            }
        }

        public Vector3 Direction
        {
            get
            {
                return m_Direction;
            }
            set
            {
                m_Direction = value;
            }
        }

        public float Thrust
        {
            get
            {
                return m_Thrust;
            }
            set
            {
                m_Thrust = value;
            }
        }

        public float MaxThrust
        {
            get
            {
                return m_MaxThrust;
            }
            set
            {
                m_MaxThrust = value;
            }
        }

        public float MinThrust
        {
            get
            {
                return m_MinThrust;
            }
            set
            {
                m_MinThrust = value;
            }
        }

        public float Acceleration
        {
            get
            {
                return m_Acceleration;
            }
            set
            {
                m_Acceleration = value;
            }
        }

        public bool BoostActivated
        {
            get
            {
                return m_BoostActivated;
            }
        }

        public int NbBoost
        {
            get
            {
                return m_NbBoost;
            }
            set
            {
                m_NbBoost = value;
            }
        }

        public double BoostDuration
        {
            get
            {
                return m_BoostDuration;
            }
            set
            {
                m_BoostDuration = value;
            }
        }

        public double BoostTime
        {
            get
            {
                return m_BoostTime;
            }
            set
            {
                m_BoostTime = value;
            }
        }

        public float MaxSpeed
        {
            get
            {
                return m_MaxSpeed;
            }
            set
            {
                m_MaxSpeed = value;
            }
        }

        public float TurningAngle
        {
            get
            {
                return m_TurningAngle;
            }
            set
            {
                m_TurningAngle = value;
            }
        }

        public EvCollisionBox RigidBody
        {
            get
            {
                return m_RigidBody;
            }
            set
            {
                m_RigidBody = value;
            }
        }

        public float Grip
        {
            get
            {
                return m_Grip;
            }
            set
            {
                m_Grip = value;
            }
        }

        public EvGravity GravityForce
        {
            get
            {
                return m_GravityForce;
            }
            set
            {
                m_GravityForce = value;
            }
        }

        public EvAntiGravForce AntiGravityForce
        {
            get
            {
                return m_AntiGravityForce;
            }
            set
            {
                m_AntiGravityForce = value;
            }
        }

        public Matrix TrackMatrix
        {
            get
            {
                return m_TrackMatrix;
            }
            set
            {
                // Gravity is re-aimed along the new track Down, so the car is pulled toward
                // whatever surface it is on. The setter needs m_AntiGravityForce, which Load
                // creates with the body.
                m_TrackMatrix = value;
                m_AntiGravityForce.TrackMatrix = value;
                ChangeGravity(m_TrackMatrix.Down * WipeZeroHelper.m_gravity_coefficient);
            }
        }

        public bool OnTrack
        {
            get
            {
                return m_onTrack;
            }
            set
            {
                // Every assignment restarts the off-track timer, even false, so the 1500 ms is
                // counted from the last assignment.
                m_out_track_time = 0;

                m_onTrack = value;
                AntiGravityForce.OnTrack = value;
            }
        }

        public int CurrentSegment
        {
            get
            {
                return m_CurrentSegment;
            }
            set
            {
                m_CurrentSegment = value;
            }
        }

        public int CheckPoints
        {
            get
            {
                return m_CheckPoints;
            }
            set
            {
                m_CheckPoints = value;
            }
        }

        public int Lap
        {
            get
            {
                return m_Lap;
            }
            set
            {
                m_Lap = value;
            }
        }

        public Car PreviousCar
        {
            get
            {
                return m_previousCar;
            }
            set
            {
                m_previousCar = value;
            }
        }

        public bool Blocked
        {
            get
            {
                return m_blocked;
            }
            set
            {
                m_blocked = value;
            }
        }

        public bool Started
        {
            get
            {
                return m_started;
            }
            set
            {
                m_started = value;
            }
        }

        /// <summary>
        /// Read from the model, which Update syncs from the body after UpdatePosition, so it lags
        /// the body within a frame.
        /// </summary>
        public Vector3 Position
        {
            get
            {
                return m_Shape.Position;
            }
        }

        public Vector3 Forward
        {
            get
            {
                return m_Shape.World.Forward;
            }
        }

        public Vector3 Up
        {
            get
            {
                return m_Shape.World.Up;
            }
        }

        public Vector3 Velocity
        {
            get
            {
                return RigidBody.m_body.Velocity;
            }
        }

        public bool Turtle
        {
            get
            {
                return m_turtle;
            }
        }

        public double TimeStarted
        {
            get
            {
                return m_time_started;
            }
        }

        /// <summary>
        /// The eight settings names that Load and LoadCar recognise.
        /// </summary>
        public static string[] CarNames = new string[] {
            "Ninja1",
            "Pirate1",
            "Viking1",
            "Zombie1",
            "Ninja2",
            "Pirate2",
            "Viking2" ,
            "Zombie2" };

        /// <summary>
        /// Load does not read this array; it sets m_screen_name through its own switch.
        /// </summary>
        public static string[] SCREEN_NAME = new string[] {
            "Nagareboshi", //"Ninja1",
            "Revenge", //"Ninja2",
            "Valkyrie", //"Pirate1",
            "Ghost", //"Pirate2",
            "Akegata", //"Viking1",  
            "Royal Queen", //"Viking2",
            "Sleipnir", //"Zombie1",
            "Wraith"}; //"Zombie2"
        #endregion

        #region Methods

        // Applies a boost
        public void Boost()
        {

            // With no boosts left the call changes nothing.
            if (NbBoost > 0)
            {
                // Respawn sets m_BoostTime to the boost duration, so the first boost after a
                // respawn always plays the sound when that duration is above 500.
                if (m_BoostTime > 500)
                {
                    m_Engine.SoundManager.Play3DCue("turboBoost", this);
                }

                // Reactors switch to the turbo particles; UpdatePosition switches them back to the
                // trail when the boost expires.
                m_EmitterReactor.System = m_SystemTurbo;
                m_EmitterReactor2.System = m_SystemTurbo;

                Vector3 direction = RigidBody.m_body.Transform.Forward;
                direction.Normalize();
                // The double cross product removes the nose's component along track up. For nose
                // (0,0.6,-0.8) and up (0,1,0) it gives (0,0,-0.8); UpdatePosition normalises it
                // later.
                m_Direction = Vector3.Cross(TrackMatrix.Up, Vector3.Cross(direction, TrackMatrix.Up));

                m_BoostActivated = true;
                m_BoostTime = 0;
                // The boost adds BoostForce*10000, capped at MaxThrust plus that same bonus. With
                // MaxThrust 50000 and BoostForce 2, thrust 60000 becomes 80000 and is cut back to
                // 70000.
                m_Thrust += m_BoostForce * 10000.0f;

                if (m_Thrust > m_MaxThrust + m_BoostForce * 10000.0f)
                {
                    m_Thrust = m_MaxThrust + m_BoostForce * 10000.0f;
                }

                NbBoost--;
            }
        }

        // Increases the thrust of the car
        public void Accelerate(float a_amount, GameTime a_game_time)
        {
            // Outside a boost, each call adds Acceleration*amount without frame-time scaling. AI
            // cars cap at MaxThrust*amount, so MaxThrust 40000 at amount 0.5 stops at 20000; other
            // cars cap at full MaxThrust.
            if (!m_BoostActivated)
            {
                m_Thrust += m_Acceleration * a_amount;

                if (this is AICar)
                {
                    if (m_Thrust > m_MaxThrust * a_amount)
                        m_Thrust = m_MaxThrust * a_amount;
                }
                else
                {
                    if (m_Thrust > m_MaxThrust)
                        m_Thrust = m_MaxThrust;
                }
            }
            else
            {
                // During a boost, thrust above MaxThrust bleeds 25 per ms, 400 over a 16 ms frame.
                // Below MaxThrust it grows with frame time and clamps.
                if (m_Thrust > m_MaxThrust) { m_Thrust -= 250f * (float)a_game_time.ElapsedGameTime.TotalMilliseconds / 10; }
                else
                {
                    m_Thrust += m_Acceleration * a_amount * (float)a_game_time.ElapsedGameTime.TotalMilliseconds / 10; if (m_Thrust > m_MaxThrust) { m_Thrust = m_MaxThrust; }
                }
            }



            Vector3 direction = RigidBody.m_body.Transform.Forward;
            // This blend flattens the nose by zeroing world Y, while UpdatePosition projects onto
            // TrackMatrix.Up.
            direction.Y = 0;
            direction.Normalize();
            double speed = RigidBody.m_body.Velocity.Length();

            // Length is never negative, so only the under-10 test matters. Below it the direction
            // snaps to the nose. Above it the nose gets weight grip*max(0.025,
            // 0.025*MaxSpeed/speed): with MaxSpeed 200 and speed 50 that is grip*0.1, and at speed
            // 400 it floors at grip*0.025.
            if (speed < 10 && speed > -10)
                m_Direction = direction;
            else
                m_Direction += direction * m_Grip * (float)Math.Max(0.025f, (0.025f / (speed / MaxSpeed)));

            m_Direction.Normalize();
        }

        // Decrease the car thrust
        public void Brake(float a_amount, GameTime a_GameTime)
        {
            float mass_force_coefficient = Mass / 5000.0f;
            // Scales with mass and frame time: amount 1, mass 5000 and a 16 ms frame remove
            // 4000*1*1*1.6 = 6400.
            m_Thrust -= BRAKE_AMMOUNT * a_amount * mass_force_coefficient * (float)a_GameTime.ElapsedGameTime.TotalMilliseconds / 10;

            // Clamping at MinThrust, -20000 after Load, lets holding the brake turn into reverse
            // thrust.
            if (m_Thrust < m_MinThrust)
                m_Thrust = m_MinThrust;

            Vector3 direction = RigidBody.m_body.Transform.Forward;
            direction.Y = 0;
            direction.Normalize();
            double speed = RigidBody.m_body.Velocity.Length();

            // Same speed-dependent blend toward the flattened nose as Accelerate.
            if (speed < 10 && speed > -10)
                m_Direction = direction;
            else
                m_Direction += direction * m_Grip * (float)Math.Max(0.025f, (0.025f / (speed / MaxSpeed)));

            m_Direction.Normalize();
        }

        /// <summary>
        /// Rallentisce l'auto
        /// </summary>
        /// <param name="a_GameTime">Gametime</param>
        /// <param name="a_decelerate_amount">Quantità di rallentamento</param>
        public void Decelerate(GameTime a_GameTime, float a_decelerate_amount)
        {
            // Brings coasting thrust back toward zero. Positive thrust drops by amount per 10 ms
            // and snaps to zero once it is below amount. Negative thrust rises by 100 per 10 ms.
            if (m_Thrust > 0)
            {
                if (m_Thrust >= a_decelerate_amount)
                    m_Thrust -= a_decelerate_amount * ((float)a_GameTime.ElapsedGameTime.TotalMilliseconds / 10);
                else
                    m_Thrust = 0;
            }
            else if (m_Thrust < 0)
            {
                if (m_Thrust <= 100f)
                    m_Thrust += 100f * ((float)a_GameTime.ElapsedGameTime.TotalMilliseconds / 10);
                else
                    m_Thrust = 0;
            }
        }

        // Change direction of the car
        public void Turn(float a_angle)
        {
            Vector3 vTrackUp = m_TrackMatrix.Up;
            // The car's right axis projected onto the track plane is the direction of the sideways
            // steering force.
            Vector3 right = Vector3.Cross(vTrackUp, Vector3.Cross(RigidBody.m_body.Transform.Right, vTrackUp));

            float sign = Math.Sign(a_angle);

            // Squaring while keeping the sign softens small inputs: 0.5 becomes 0.25 and -0.5
            // becomes -0.25, while full lock stays 1.
            a_angle = (float)Math.Pow(a_angle, 2) * sign;

            // The force scales with TurningAngle and k/(k-1), where k is
            // WipeZeroHelper.m_force_coefficient. It is applied at body point (0,0,-5), away from
            // the origin, so it rotates the car as well as pushing it sideways.
            Vector3 force = right * a_angle * 1000 * m_TurningAngle * WipeZeroHelper.m_force_coefficient / (WipeZeroHelper.m_force_coefficient - 1);
            RigidBody.m_body.AddForceAtBodyPoint(force, new Vector3(0.0f, 0.0f, -5.0f));

            // The variable now holds the nose projected onto the track plane, and m_Direction
            // moves toward it by a fixed 0.05*grip per call.
            right = Vector3.Cross(vTrackUp, Vector3.Cross(RigidBody.m_body.Transform.Forward, vTrackUp));
            right.Normalize();

            double speed = RigidBody.m_body.Velocity.Length();

            if (speed < 10 && speed > -10)
                m_Direction = right;
            else
                m_Direction += right * 0.05f * m_Grip;

            m_Direction.Normalize();
        }

        /// <summary>
        /// Uses the same sideways force as Turn, without squaring the input. Each call also removes
        /// one Acceleration of thrust, floored at zero.
        /// </summary>
        public void Drift(float a_angle)
        {
            Vector3 vTrackUp = m_TrackMatrix.Up;
            Vector3 right = Vector3.Cross(vTrackUp, Vector3.Cross(RigidBody.m_body.Transform.Right, vTrackUp));

            Vector3 force = right * a_angle * 1000 * m_TurningAngle * WipeZeroHelper.m_force_coefficient / (WipeZeroHelper.m_force_coefficient - 1);
            RigidBody.m_body.AddForceAtBodyPoint(force, new Vector3(0.0f, 0.0f, -5.0f));

            m_Thrust -= m_Acceleration;

            if (m_Thrust < 0)
                m_Thrust = 0;
        }

        /// <summary>
        /// Ignored while a push is already running. UpdatePosition applies the push each frame
        /// until the window closes; a_direction is used as a sign on the track-plane right vector.
        /// </summary>
        public void Straff(int a_direction)
        {
            if (!m_straff)
            {
                m_time_straffing = -75;
                m_straff = true;
                m_straff_direction = a_direction;
            }
        }

        /// <summary>
        /// Puts the car at offset 0 of m_CurrentSegment with zero velocity and thrust, full life
        /// and the boost timer expired. Setting TrackMatrix here also re-aims gravity to the new
        /// segment.
        /// </summary>
        public void Respawn()
        {
            m_time_blocked = 0;
            m_blocked = true;
            m_turtle = false;

            float junction_position;
            float track_position;
            Matrix newTrackMatrix;

            m_Engine.TrackLine.GetTrackPositionMatrix(m_CurrentSegment, 0.0f, out junction_position, out track_position, out newTrackMatrix);

            TrackMatrix = newTrackMatrix;

            Vector3 z = m_TrackMatrix.Forward;
            Vector3 x = m_TrackMatrix.Right;
            // Cross products make y perpendicular to the track forward and right; CreateWorld then
            // uses z as forward and y as up at the track origin.
            Vector3 y = Vector3.Cross(z, x);
            x = Vector3.Cross(y, z);

            Matrix worldMatrix = Matrix.CreateWorld(m_TrackMatrix.Translation, z, y);

            Quaternion rotation;
            Vector3 scale;
            Vector3 position;

            worldMatrix.Decompose(out scale, out rotation, out position);
            
            // Before the start the car sits at the anti-gravity threshold, 2.5 from Load; after
            // the start it drops in from 50 units.
            if (m_started)
            {
                position += m_TrackMatrix.Up * 50.0f;
            }
            else
                position += m_TrackMatrix.Up * m_AntiGravityForce.AntiGravThreshold;


            worldMatrix.Translation = position;

            RigidBody.m_body.Position = position;
            RigidBody.m_body.Orientation = Quaternion.CreateFromRotationMatrix(worldMatrix);

            RigidBody.m_body.Velocity = Vector3.Zero;
            RigidBody.m_body.AngularVelocity = Vector3.Zero;

            // Assigning OnTrack restarts the off-track timer, so the car is not respawned again
            // straight away.
            OnTrack = true;
            m_Thrust = 0;

            m_Shape.World = m_TrackMatrix;

            // An active boost is not cleared here; the next UpdatePosition pushes m_BoostTime past
            // the duration and ends it.
            m_BoostTime = m_BoostDuration;

            m_life = 100;
        }

        /// <summary>
        /// Restores start-of-race state and respawns at segment 0. m_time_started is cleared after
        /// Respawn, so Update deactivates the body 500 ms after this call.
        /// </summary>
        public virtual void Reset()
        {

            m_NbBoost = 3;
            m_Thrust = 0;
            m_RigidBody.m_body.Velocity = Vector3.Zero;

            m_CheckPoints = 0;
            m_CurrentSegment = 0;
            m_Lap = 0;
            // m_started is cleared before Respawn, so a reset car is placed at the hover height on
            // the grid, not 50 units up.
            m_started = false;
            Respawn();
            m_time_started = 0d;
        }

        /// <summary>
        /// Checkpoints count per lap, so they restart whenever a lap is added.
        /// </summary>
        public void NewLap()
        {
            m_Lap++;
            m_CheckPoints = 0;
        }

        /// <summary>
        /// Die is called only when life goes below zero, so a car at exactly 0 is not affected.
        /// Respawn restores 100.
        /// </summary>
        public void GetDamages(int an_amount)
        {
            m_life -= an_amount;
            if (m_life < 0)
            {
                Die();
            }
        }

        public void Die()
        {

        }

        /// <summary>
        /// Rempli les fields de la voiture avec les infos contenue dans Carsettings.
        /// </summary>
        /// <param name="a_filePath">Le nom du carSettings à charger</param>
        public virtual void Load(string a_filePath)
        {
            // Stays null for an empty name. The body creation below reads it, so only later calls
            // can pass an empty name.
            CarSettings l_settings = null;

            if (a_filePath != "")
            {
                // Each model family shares an engine and nozzle sound pair. Other names keep the
                // previous sounds.
                switch (a_filePath)
                {
                    case "Ninja1":
                    case "Ninja2":
                        m_engine_sound = "moteur01";
                        m_nozzle_sound = "tuyere01";
                        break;
                    case "Pirate1":
                    case "Pirate2":
                        m_engine_sound = "moteur02";
                        m_nozzle_sound = "tuyere02";
                        break;
                    case "Viking1":
                    case "Viking2":
                        m_engine_sound = "moteur03";
                        m_nozzle_sound = "tuyere03";
                        break;
                    case "Zombie1":
                    case "Zombie2":
                        m_engine_sound = "moteur04";
                        m_nozzle_sound = "tuyere04";
                        break;
                    default:
                        break;
                }

                switch (a_filePath)
                {
                    case "Ninja1":
                        m_screen_name = "Nagareboshi";
                        break;
                    case "Ninja2":
                        m_screen_name = "Revenge";
                        break;
                    case "Pirate1":
                        m_screen_name = "Valkyrie";
                        break;
                    case "Pirate2":
                        m_screen_name = "Ghost";
                        break;
                    case "Viking1":
                        m_screen_name = "Akegata";
                        break;
                    case "Viking2":
                        m_screen_name = "Royal Queen";
                        break;
                    case "Zombie1":
                        m_screen_name = "Sleipnir";
                        break;
                    case "Zombie2":
                        m_screen_name = "Wraith";
                        break;
                }

                // The asset path is ContentDirectory/carSettings/<name>.
                l_settings = m_content.Load<CarSettings>(System.IO.Path.Combine(EvDirectories.ContentDirectory, "carSettings/" + a_filePath));
                
                m_Shape = m_Engine.CreateModel(l_settings.m_CarShapeFilePath, m_content);

                m_MaxSpeed = l_settings.m_CarMaxSpeed;
                m_Grip = l_settings.m_CarGrip;
                m_TurningAngle = l_settings.m_CarTurningAngle;
                m_Mass = l_settings.m_CarMass;
                m_Acceleration = l_settings.m_CarAcceleration;
                m_MaxThrust = l_settings.m_CarMaxThrust;
                m_BoostForce = l_settings.m_CarBoost;

                m_PositionReactor = l_settings.m_CarEmitterReactor;
                m_PositionReactor2 = l_settings.m_CarEmitterReactor2;

                // The old trail system is disposed before the new one is created, and both reactor
                // emitters are rebuilt on it.
                if (m_SystemTrail != null)
                    m_SystemTrail.Dispose();
                m_SystemTrail = m_Engine.CreateParticleSystem(l_settings.m_CarReactorSystem, m_content);
                m_EmitterReactor = new EvParticlesEmitter(m_SystemTrail);
                m_EmitterReactor2 = new EvParticlesEmitter(m_SystemTrail);
            }

            // The body and forces are created on the first load only. Later loads keep the first
            // bounding box, friction and restitution; LoadCar pushes the new mass to the body
            // itself.
            if (RigidBody == null)
            {
                m_Thrust = 0.0f;
                m_Direction = Vector3.Zero;

                // A boost lasts 3000 ms.
                m_BoostDuration = 3000;
                m_BoostActivated = false;

                m_MinThrust = -20000.0f;

                RigidBody = m_Engine.AddPhysicObject(m_Mass, l_settings.m_CarBoundingBox, Shape.Position, Quaternion.Identity, Vector3.Zero, true, Vector3.Zero);
                RigidBody.m_body.LinearDamping = 0.2f;
                RigidBody.m_body.AngularDamping = 0.2f;

                RigidBody.m_body.setPointList();
                RigidBody.m_body.setCylinderPointList();

                // These callbacks handle guard-rail planes and boxes touched by the body.
                RigidBody.OnCollideAgainstPlane += CollideAgainstPlaneCB;
                RigidBody.OnCollideAngainstBox += CollideAgainstBoxCB;

                m_GravityForce = new EvGravity();
                m_Engine.AddForce(RigidBody, m_GravityForce);

                m_AntiGravityForce = new EvAntiGravForce();
                // Respawn also uses this threshold as the hover height before the race starts.
                m_AntiGravityForce.AntiGravThreshold = 2.5f;
                m_Engine.AddForce(RigidBody, m_AntiGravityForce);

                RigidBody.Friction = l_settings.m_CarFriction;
                RigidBody.Restitution = l_settings.m_CarRestitution;

                RigidBody.m_body.IsStrained = true;
            }

            // Reactor offsets are carried into world space by the model's transform.
            Matrix worldMatrix = Matrix.CreateTranslation(m_PositionReactor) * Shape.World;
            m_EmitterReactor.Start(worldMatrix.Translation, new GameTime());

            worldMatrix = Matrix.CreateTranslation(m_PositionReactor2) * Shape.World;
            m_EmitterReactor2.Start(worldMatrix.Translation, new GameTime());

            m_EmitterCollision.Start(new Vector3(0, 0, 0), new GameTime());

            // A new cue is started on every load; the previous one is stopped first.
            if (m_reactor_cue != null)
                m_reactor_cue.Stop(AudioStopOptions.Immediate);
            if (m_nozzle_cue != null)
                m_nozzle_cue.Stop(AudioStopOptions.Immediate);
            m_reactor_cue = m_Engine.SoundManager.Play3DCue(m_engine_sound, this);
            m_nozzle_cue = m_Engine.SoundManager.Play3DCue(m_nozzle_sound, this);
        }

        /// <summary>
        /// Called by the physics body on plane contacts. Only COL_PLANE contacts get the push,
        /// speed penalty, sparks and AI avoidance; rumble applies to every contact.
        /// </summary>
        private void CollideAgainstPlaneCB(EvCollisionPlane a_colliding_plane, Vector3 a_contact_point, Vector3 a_contact_normal, GameTime a_game_time)
        {
            if (a_colliding_plane.CollisionID == EvCollisionPrimitive.CollisionPrimitiveID.COL_PLANE)
            {
                // colliding guard rails force
                PushCarIfCollidingperpendicularly(a_contact_normal, a_game_time);

                Vector3 velocity = RigidBody.m_body.Velocity;

                // colliding guard rails penalty speed
                if (velocity.LengthSquared() >= 10000)
                {
                    m_Thrust *= m_colliding_coeff;
                }

                // Sparks are emitted at the contact point above speed 10. The sound is limited to
                // one per 200 ms by m_collision_time.
                if (RigidBody.m_body.Velocity.Length() > 10)
                {
                    m_EmitterCollision.Update(a_game_time, a_contact_point);

                    if (m_collision_time > 200.0f)
                    {
                        m_Engine.SoundManager.Play3DCue("collision", this);

                        m_collision_time = 0;
                    }
                }

                // This exact type test excludes classes derived from AICar, unlike the is tests
                // used elsewhere.
                if (this.GetType() == typeof(AICar))
                {
                    // An angle under 30 degrees between the normal and the car's left straffs with
                    // -1, and over 60 degrees with +1; in between, no straff starts.
                    double angle = Math.Acos(Vector3.Dot(a_contact_normal, Shape.World.Left));

                    if (angle < Math.PI / 6)
                    {
                        Straff(-1);
                    }
                    else if (angle > Math.PI / 3)
                    {
                        Straff(1);
                    }

                    angle = Math.Acos(Vector3.Dot(a_contact_normal, Shape.World.Forward));
                    // A normal more than 60 degrees from forward makes the AI brake at double
                    // strength.
                    if (angle > Math.PI / 3)
                    {
                        Brake(2f, a_game_time);
                    }


                }
            }
            ApplyVibrations();
        }

        private void ApplyVibrations()
        {
            // Vibrations
            if (!(this is AICar))
            {
                // Rumble strength is speed*3.6/MaxSpeed: with MaxSpeed 300 and speed 50 it is 0.6.
                // Only cars that are not AICar rumble, and only when saves are loaded and rumble
                // is on.
                float value = m_RigidBody.m_body.Velocity.Length() * 3.6f / m_MaxSpeed;

                if (WipeZero.Saves != null && WipeZero.Saves.GetData.rumble)
                    EvGamePadsManager.GetGamePad(EvEngine.DefaultPlayerIndex).SetVibration(value, value);
            }
        }
        private void CollideAgainstBoxCB(EvCollisionBox a_colliding_box, Vector3 a_contact_point, Vector3 a_contact_normal, GameTime a_game_time)
        {
            // The normal is flattened but not renormalised, so a tilted normal lowers the dot
            // product.
            a_contact_normal.Y = 0;
            Vector3 direction = RigidBody.Forward;

            float angle = (float)Math.Acos(Vector3.Dot(a_contact_normal, direction));

            angle = MathHelper.WrapAngle(angle);

            // A box is pushed back along the normal, with 135,000,000, only when the flattened
            // normal is within 20 degrees of the car's forward.
            if (EvMathHelper.IsEqualWithSpecifiedEpsilon(angle, 0, MathHelper.ToRadians(20)) || EvMathHelper.IsEqualWithSpecifiedEpsilon(angle, MathHelper.TwoPi, MathHelper.ToRadians(20)))
            {
                RigidBody.m_body.AddForce(135000000.0f * a_contact_normal);
            }

            ApplyVibrations();
        }

        private void PushCarIfCollidingperpendicularly(Vector3 a_contact_normal, GameTime a_game_time)
        {
            // Acos returns 0 to pi, so WrapAngle leaves the angle unchanged.
            float angle = (float)Math.Acos(Vector3.Dot(a_contact_normal, this.RigidBody.Forward));

            angle = MathHelper.WrapAngle(angle);

            // A normal near 90 degrees to forward, within 10 degrees, means the car hit the rail
            // side-on; it is pushed out along the normal.
            if (EvMathHelper.IsEqualWithSpecifiedEpsilon(angle, MathHelper.PiOver2, MathHelper.ToRadians(10)))
            {
              
                RigidBody.m_body.AddForce(GUARD_RAIL_COLLISION_FORCE_COEFF * a_contact_normal);
            }

            // Near 180 degrees the car hit the rail head-on. Decelerate with 200000 zeroes any
            // positive thrust below 200000, and negative thrust rises by 100 per 10 ms.
            if (EvMathHelper.IsEqualWithSpecifiedEpsilon(angle, MathHelper.Pi, MathHelper.ToRadians(10)))
            {
                RigidBody.m_body.AddForce(GUARD_RAIL_COLLISION_FORCE_COEFF * a_contact_normal);
                this.Decelerate(a_game_time, 200000);
            }
        }

        [System.Diagnostics.ConditionalAttribute("DEBUG")]
        private void DebugDrawPerpendicularCollidingGuardRailForce(Vector3 a_contact_normal)
        {
            EvDebugOptions.GetOption("Track.DrawGuardRailCollidingForce");
        }

        /// <summary>
        /// Calls to this method are kept only in builds that define DEBUG.
        /// </summary>
        [System.Diagnostics.ConditionalAttribute("DEBUG")]
        private void DebugDrawPerpendicularCollidingBoxForce(Vector3 a_contact_normal)
        {
            if (EvDebugOptions.GetOption("Track.DrawBoxCollidingForce"))
            {
                EvDebugText.Print("BOX BOX COLLISION");
            }
        }

        /// <summary>
        /// Charge une nouvelle auto à partir d'un nom de fichier donné dans la console
        /// </summary>
        /// <param name="a_parameters_array">Un array contenant la commande et les arguments</param>
        public void LoadCar(string[] a_parameters_array)
        {
            // Console command: exactly the command and one name are expected. Other counts print
            // usage, and unknown names print the valid list.
            int array_lenght = a_parameters_array.Length;

            if (array_lenght == 2)
            {
                switch (a_parameters_array[1])
                {
                    case "Ninja1":
                    case "Ninja2":
                    case "Pirate1":
                    case "Pirate2":
                    case "Viking1":
                    case "Viking2":
                    case "Zombie1":
                    case "Zombie2":

                        Load(a_parameters_array[1]);
                        EvDebugCommand.Print("File " + a_parameters_array[1] + " loaded");
                        // Load created a new model, so the camera has to follow the new Shape. The
                        // new mass goes to the existing body because Load reuses it.
                        m_Engine.CameraManager.Target = Shape;
                        m_RigidBody.m_body.Mass = m_Mass;

                        break;
                    default:
                        EvDebugCommand.Print("Possible files are Ninja1, Ninja2, Pirate1, Pirate2, Viking1, Viking2, Zombie1 or Zombie2");
                        break;
                }

            }
            else
                EvDebugCommand.Print("Load car settings_writer from a XML file. Usage: LoadCar FilePath");
        }

        public void ChangeGravity(Vector3 a_Gravity)
        {
            // Only the anti-gravity force receives the new gravity; m_GravityForce is not changed
            // here.
            m_AntiGravityForce.Gravity = a_Gravity;
        }

        public void UpdatePhysic(GameTime a_gameTime)
        {

        }

        // Gather the input and update the position of the car
        public void UpdatePosition(GameTime a_gameTime)
        {
            // The cap is half of MaxSpeed/frameMs*Mass: MaxSpeed 300, a 16 ms frame and mass 5000
            // give 93750, then 46875. Shorter frames give a higher cap.
            m_MaxThrust = (float)(m_MaxSpeed / (a_gameTime.ElapsedGameTime.TotalMilliseconds) * m_Mass);
            m_MaxThrust = (50 * m_MaxThrust) / 100;

            // The boost timer runs only while a boost is active, and expiry restores the trail
            // particles. Player cars rumble lightly during a boost and stop rumbling otherwise.
            if (m_BoostActivated)
            {
                m_BoostTime += a_gameTime.ElapsedGameTime.TotalMilliseconds;

                if (m_BoostTime > m_BoostDuration)
                {
                    m_BoostActivated = false;
                    m_EmitterReactor.System = m_SystemTrail;
                    m_EmitterReactor2.System = m_SystemTrail;
                }

                // Vibrations
                if (!(this is AICar))
                {
                    if (WipeZero.Saves != null && WipeZero.Saves.GetData.rumble)
                        EvGamePadsManager.GetGamePad(EvEngine.DefaultPlayerIndex).SetVibration(0.1f, 0.2f);
                }
            }
            else
            {
                // Vibrations
                if (!(this is AICar))
                {
                    if (WipeZero.Saves != null && WipeZero.Saves.GetData.rumble)
                        EvGamePadsManager.GetGamePad(EvEngine.DefaultPlayerIndex).SetVibration(0, 0);
                }
            }

            Vector3 vTrackUp = TrackMatrix.Up;
            // The nose is projected onto the track plane, and m_Direction moves toward it with the
            // same speed weighting as Accelerate but without Grip.
            Vector3 direction = Vector3.Cross(vTrackUp, Vector3.Cross(RigidBody.m_body.Transform.Forward, vTrackUp));
            direction.Normalize();

            float speed = RigidBody.m_body.Velocity.Length();

            if (speed < 10 && speed > -10)
                m_Direction = direction;
            else
                m_Direction += direction * Math.Max(0.025f, (0.025f / (speed / MaxSpeed)));

            m_Direction.Normalize();

            // Projecting again after the blend keeps the thrust in the track plane. It is applied
            // at body point zero.
            m_Direction = Vector3.Cross(vTrackUp, Vector3.Cross(m_Direction, vTrackUp));
            RigidBody.m_body.AddForceAtBodyPoint(m_Direction * m_Thrust * 10, Vector3.Zero);

            // Shape.World is synced from the body only after UpdatePosition, so this test reads
            // the previous frame's orientation.
            double angle = Math.Acos(Vector3.Dot(Shape.World.Up, TrackMatrix.Up));

            // The flip timer starts only when the car first turns over, not on every frame it
            // stays flipped.
            if (!m_turtle && angle > Math.PI / 3)
            {
                m_turtle = true;
                m_time_on_back = 0;
            }
            else if (angle <= Math.PI / 3)
            {
                m_turtle = false;
            }

            m_out_track_time += a_gameTime.ElapsedGameTime.TotalMilliseconds;
            // The off-track timer always runs and is restarted by each OnTrack assignment; off
            // track for over 1500 ms means a respawn.
            if (!m_onTrack && m_out_track_time > 1500)
            {
                Respawn();
            }
            
            // After a flip respawn the timer restarts at -1500, so a car that stays flipped needs
            // 3000 ms before the next one.
            m_time_on_back += a_gameTime.ElapsedGameTime.TotalMilliseconds;
            if (m_turtle && m_time_on_back > 1500)
            {
                Respawn();

                m_time_on_back = -1500;
                m_turtle = false;
            }

            // During the window each frame adds a side force of mass/5000*2,500,000 along the
            // track-plane right; a car of mass 5000 gets 2,500,000 per frame.
            m_time_straffing += a_gameTime.ElapsedGameTime.TotalMilliseconds;
            if (m_straff)
            {
                if (m_time_straffing > 75)
                {
                    m_straff = false;
                }

                float mass_force_coefficient = Mass / 5000.0f;
                Vector3 right = Vector3.Cross(TrackMatrix.Up, Vector3.Cross(Shape.World.Right, TrackMatrix.Up));
                RigidBody.m_body.AddForce(m_straff_direction * (mass_force_coefficient) * right * 2500000.0f);
            }
        }

        [System.Diagnostics.ConditionalAttribute("DEBUG")]
        private void DebugDrawForces()
        {
            if (EvDebugOptions.GetOption("Physic.ForceArrow"))
            {
                    Vector3 l_addition = RigidBody.m_body.Position + (m_Direction * m_Thrust);
            }
        }

        // Gather the input and update the rotation of the car
        public void UpdateRotation(GameTime a_gameTime)
        {

        }

        /// <summary>
        /// Every emitter takes the model's orientation. The reactors sit at their transformed
        /// offsets, and the pickup and damage emitters sit at the car's position. The collision
        /// emitter is updated only by the plane callback.
        /// </summary>
        public void UpdateParticlesSystem(GameTime a_gameTime)
        {
            m_EmitterCollision.Orientation = m_Shape.World;

            m_EmitterReactor.Orientation = m_Shape.World;
            m_EmitterReactor2.Orientation = m_Shape.World;
            m_EmitterTurboPickup.Orientation = m_Shape.World;
            m_EmitterDamaged.Orientation = m_Shape.World;

            Matrix worldMatrix = Matrix.CreateTranslation(m_PositionReactor) * Shape.World;
            m_EmitterReactor.Update(a_gameTime, worldMatrix.Translation);

            worldMatrix = Matrix.CreateTranslation(m_PositionReactor2) * Shape.World;
            m_EmitterReactor2.Update(a_gameTime, worldMatrix.Translation);

            m_EmitterTurboPickup.Update(a_gameTime, Shape.Position);

            m_EmitterDamaged.Update(a_gameTime, Shape.Position);
           
        }

        public virtual void Update(GameTime a_gameTime)
        {
            m_time_started += a_gameTime.ElapsedGameTime.TotalMilliseconds;

            // Each frame on a turbo pad calls TrackBoost, which restarts m_BoostTime, so the boost
            // runs for BoostDuration after the car leaves the pad.
            if (m_started){
                
                if (m_Engine.CheckTrackTurboes(Position))
                {
                    TrackBoost();
                }
            }
            else if (m_time_started > 500)
            {
                // Before the start, the body is switched off 500 ms after Reset, holding the car
                // on the grid.
                m_RigidBody.Activated = false;
            }

            UpdatePosition(a_gameTime);

            if (m_blocked)
            {
                m_time_blocked += a_gameTime.ElapsedGameTime.TotalMilliseconds;

                if (m_time_blocked > 1500)
                    m_blocked = false;
            }
            UpdateRotation(a_gameTime);

            UpdatePhysic(a_gameTime);

            // Model and Position follow the body only after this copy, which comes after the
            // forces for this frame are added.
            Shape.World = RigidBody.m_body.Transform;

            UpdateParticlesSystem(a_gameTime);

            Vector3 vTrackUp = m_TrackMatrix.Up;
            Vector3 vRight = Vector3.Cross(vTrackUp, Vector3.Cross(RigidBody.m_body.Transform.Backward, vTrackUp));
            Vector3 vTrackForward = m_TrackMatrix.Backward;

            float speed = RigidBody.m_body.Velocity.Length();
            // Speed over MaxSpeed goes to both cues as EngineSpeed.
            speed /= m_MaxSpeed;

            // Paused cues are resumed, and a null cue is started again; a disposed cue is left as
            // it is.
            if (m_reactor_cue != null && !m_reactor_cue.IsDisposed)
            {
                if (m_reactor_cue.IsPaused)
                {
                    m_reactor_cue.SetVariable("EngineSpeed", speed);
                    m_reactor_cue.Resume();
                }
                else
                {
                    m_reactor_cue.SetVariable("EngineSpeed", speed);
                }
            }
            else if (m_reactor_cue == null)
            {
                m_reactor_cue = m_Engine.SoundManager.Play3DCue(m_engine_sound, this);
            }

            if (m_nozzle_cue != null && !m_nozzle_cue.IsDisposed)
            {
                if (m_nozzle_cue.IsPaused)
                {
                    m_nozzle_cue.SetVariable("EngineSpeed", speed);
                    m_nozzle_cue.Resume();
                }
                else
                {
                    m_nozzle_cue.SetVariable("EngineSpeed", speed);
                }
            }
            else if (m_nozzle_cue == null)
            {
                m_nozzle_cue = m_Engine.SoundManager.Play3DCue(m_nozzle_sound, this);
            }

            m_collision_time += a_gameTime.ElapsedGameTime.TotalMilliseconds;
        }

        public virtual void Draw(GameTime a_gameTime)
        {
            m_Shape.Draw(a_gameTime);
        }

        /// <summary>
        /// Each particle system field is nulled after disposal, so ShowThrustEmitter's null checks
        /// skip it.
        /// </summary>
        public virtual void Dispose()
        {
            m_Shape.Dispose();
            if (m_SystemSparks != null)
            {
                m_SystemSparks.Dispose();
                m_SystemSparks = null;
            }
            if (m_SystemSmoke != null)
            {
                m_SystemSmoke.Dispose();
                m_SystemSmoke = null;
            }
            if (m_SystemTurbo != null)
            {
                m_SystemTurbo.Dispose();
                m_SystemTurbo = null;
            }
            if (m_SystemTurboPickup != null)
            {
                m_SystemTurboPickup.Dispose();
                m_SystemTurboPickup = null;
            }
            if (m_SystemSuperTurbo != null)
            {
                m_SystemSuperTurbo.Dispose();
                m_SystemSuperTurbo = null;
            }
            if (m_SystemTrail != null)
            {
                m_SystemTrail.Dispose();
                m_SystemTrail = null;
            }
        }

        /// <summary>
        /// Same effect as Boost, but it neither checks nor spends NbBoost.
        /// </summary>
        private void TrackBoost()
        {
            if (m_BoostTime > 500)
            {
                m_Engine.SoundManager.Play3DCue("turboBoost", this);
            }
          
            m_EmitterReactor.System = m_SystemTurbo;
            m_EmitterReactor2.System = m_SystemTurbo;

            Vector3 direction = RigidBody.m_body.Transform.Forward;
            direction.Normalize();
            m_Direction = Vector3.Cross(TrackMatrix.Up, Vector3.Cross(direction, TrackMatrix.Up));

            m_BoostActivated = true;
            m_BoostTime = 0;
            m_Thrust += m_BoostForce * 10000.0f;

            if (m_Thrust > m_MaxThrust + m_BoostForce * 10000.0f)
            {
                m_Thrust = m_MaxThrust + m_BoostForce * 10000.0f;
            }
        }

        /// <summary>
        /// Set un paramètre de la Car
        /// </summary>
        /// <param name="a_parameters_array">Un array composé du nom de la commande et des arguments</param>
        public void SetCarParameter(string[] a_parameters_array)
        {
            // Console command: the command, a parameter name and a value. float.Parse uses the
            // current culture and throws on text it cannot read.
            int array_lenght = a_parameters_array.Length;

            if (array_lenght == 3)
            {
                switch (a_parameters_array[1])
                {
                    case "Grip":
                        m_Grip = float.Parse(a_parameters_array[2]);
                        break;
                    case "TurningAngle":
                        m_TurningAngle = float.Parse(a_parameters_array[2]);
                        break;
                    case "Mass":
                        // Mass is also copied to the body. The other values are read every frame,
                        // and MaxSpeed also changes MaxThrust from the next UpdatePosition.
                        m_Mass = float.Parse(a_parameters_array[2]);
                        RigidBody.m_body.Mass = m_Mass;
                        break;
                    case "MaxSpeed":
                        m_MaxSpeed = float.Parse(a_parameters_array[2]);
                        break;
                    case "Acceleration":
                        m_Acceleration = float.Parse(a_parameters_array[2]);
                        break;
                    default:
                        EvDebugCommand.Print("The parameters are : Grip, TurningAngle, Mass, MaxSpeed or Acceleration");
                        break;
                }
            }
            else
                EvDebugCommand.Print("Set the parameters of the car. Usage: SetParameter ParameterName Value");
        }

        /// <summary>
        /// Shows or hides every particle system the car owns. The null checks cover fields that
        /// Dispose has cleared.
        /// </summary>
        protected void ShowThrustEmitter(bool a_show)
        {
            if (m_SystemSmoke != null)
                m_SystemSmoke.Visible = a_show;
            if (m_SystemTurbo != null)
                m_SystemTurbo.Visible = a_show;
            if (m_SystemSparks != null)
                m_SystemSparks.Visible = a_show;
            if (m_SystemTurboPickup != null)
                m_SystemTurboPickup.Visible = a_show;
            if (m_SystemSuperTurbo != null)
                m_SystemSuperTurbo.Visible = a_show;
            if (m_SystemTrail != null)
                m_SystemTrail.Visible = a_show;
        }
        #endregion

    }
}
