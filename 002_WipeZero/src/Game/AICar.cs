/*
 * Drives a computer-controlled racing car through a finite state machine whose active state comes
 * from the difficulty string: "Recruit" runs StateEasy, "Pilot" runs StateNormal and "Ace" runs
 * StateHard, while any other value leaves the machine where it was. Each frame, Update ticks the
 * machine when the car has started and is not blocked. The active state then reads the track 40
 * and 120 segments ahead to choose between braking and accelerating. Every driving state then
 * calls AvoidPreviousCar, which picks a steering target across the track width and passes it to
 * FaceToTarget, whose turn strength is the coefficient set on entering the state. A countdown
 * shared by Update and AvoidPreviousCar limits overtaking decisions to one every 0.27 seconds, and
 * the Normal and Hard states may also fire a random boost on long straight stretches.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using Evolv.EvFiniteStateMachine;
using Evolv.EvInput;
using Evolv.EvPhysics;
using Evolv.EvRendering;

namespace WipeZero.Game
{
    /// <summary>
    /// Implements IEvFSMObject so an EvFSMTemplate can be bound to this car; each state below is a
    /// triple of begin, per-frame and end callbacks.
    /// </summary>
    class AICar : Car, IEvFSMObject
    {
        // Private memebers
        private EvFSMTemplate<AICar> m_FSM;
        /// <summary>
        /// The idle state waits for the Space key before entering the difficulty state; the other
        /// three states are the driving behaviours.
        /// </summary>
        private EvStateTemplate<AICar> m_StateIdle;
        private EvStateTemplate<AICar> m_StateEasy;
        private EvStateTemplate<AICar> m_StateNormal;
        private EvStateTemplate<AICar> m_StateHard;
        /// <summary>
        /// Compared exactly and case-sensitively against "Recruit", "Pilot" and "Ace" in every
        /// difficulty switch.
        /// </summary>
        private String m_difficulty;
        /// <summary>
        /// Steering multiplier used by FaceToTarget, set to 1.0, 1.2 or 1.5 by the Begin method of
        /// the Easy, Normal or Hard state; it is 0 until one of them has run, so Turn then receives
        /// 0.
        /// </summary>
        private float m_coef;
        /// <summary>
        /// Seconds of game time between two overtaking decisions in AvoidPreviousCar.
        /// </summary>
        private const float AI_FREQUENCY_UPDATE = 0.27F;
        /// <summary>
        /// Countdown decreased by Update every frame and reset in AvoidPreviousCar; the first
        /// decision comes once 0.27 seconds have elapsed through Update.
        /// </summary>
        private float m_last_AI_update_time = AI_FREQUENCY_UPDATE;
        /// <summary>
        /// One generator for every AI car, so boost draws in the same frame are independent.
        /// </summary>
        private static Random m_random = new Random();

        //-----------------------------------------
        public AICar(String a_FilePath,
                   Evolv.EvEngine an_engine,
                   Microsoft.Xna.Framework.Content.ContentManager a_content,
                   String a_difficulty) :
            base(a_FilePath, an_engine, a_content, a_difficulty)
        {
            // FSM creation
            m_FSM = new EvFSMTemplate<AICar>(this);
            
            // States creation
            m_StateIdle = new EvStateTemplate<AICar>();
            m_StateEasy = new EvStateTemplate<AICar>();
            m_StateNormal = new EvStateTemplate<AICar>();
            m_StateHard = new EvStateTemplate<AICar>();

            // States initialisation
            m_StateIdle.Set(this,
                            BeginStateIdle,
                            StateIdle,
                            EndStateIdle);

            // Each Set binds a state to this car with its begin, update and end callbacks; the
            // constructor enters no state, and Reset or StateInitial selects the first one.
            m_StateEasy.Set(this,
                            BeginStateEasy,
                            StateEasy,
                            EndStateEasy);

            m_StateNormal.Set(this,
                            BeginStateNormal,
                            StateNormal,
                            EndStateNormal);

            m_StateHard.Set(this,
                            BeginStateHard,
                            StateHard,
                            EndStateHard);

            //Initialize difficulty
            m_difficulty = a_difficulty;
        }
        //-----------------------------------------
        private void AvoidPreviousCar(ref Microsoft.Xna.Framework.Matrix nTrackMatrix)
        {
            // While the car is off the track nothing is steered, and the overtaking countdown is
            // not reset either.
            if (OnTrack) {    
                // Position, point and Right axis are read before the by-ref matrix is overwritten
                // below, so the lateral distance is measured against the caller's matrix.
                Vector3 l_vectorCarToPoint = Shape.Position;
                Vector3 l_vectorPoint = nTrackMatrix.Translation;
                Vector3 l_right = nTrackMatrix.Right;

                float l_trackWidth, l_offset;
                // Reassigns the by-ref matrix to the track frame 40 segments ahead, so both the
                // steering target and the caller's matrix use this lookup; the width returned here
                // scales the target offset.
                Engine.TrackLine.GetTrackPositionMatrix(CurrentSegment + 40, 0, out l_trackWidth, out l_offset, out nTrackMatrix);

                // Signed lateral distance to the plane whose normal is the track's Right axis:
                // positive when the car lies on the Right side, negative on the other.
                float l_distance = Evolv.EvTracks.EvTrackLine.DistanceToPlane(ref l_vectorCarToPoint, ref l_vectorPoint, ref l_right);

                // Y is zeroed on both headings so only the horizontal difference between track
                // direction and car direction counts.
                Vector3 l_trackVectorForward = TrackMatrix.Forward;
                l_trackVectorForward.Y = 0;
                Vector3 l_vectorCarForward = Shape.World.Forward;
                l_vectorCarForward.Y = 0;
                // Acos of the dot product gives the heading error, from 0 when aligned up to π,
                // which is scaled against 90° below.
                double l_angleToTrack = Math.Acos(Vector3. Dot(l_trackVectorForward, l_vectorCarForward));

                // Math.Sign gives 0 when the car sits exactly on the plane, which cancels the
                // offset.
                int l_extrapolationSign = Math.Sign(l_distance);
                // The target keeps the car on its current side, growing with speed and heading
                // error and capped at half the width; with Thrust at half MaxThrust, width 40 and
                // a 45° error: 0.5 × 20 × sign × 0.5 = 5 units toward the car's side.
                float l_extrapolation = Thrust / MaxThrust * (l_trackWidth / 2) * l_extrapolationSign * Math.Min((float)(l_angleToTrack / (Math.PI / 2)), 1);

                // The overtaking check runs only when the countdown has expired, so at most once
                // per 0.27 seconds.
                if(m_last_AI_update_time <= 0.0F)
                {
                    if (PreviousCar != null)
                    {
                        // Overtakes when the car ahead is slower (squared speeds are compared,
                        // with no square root), fewer than 5 segments ahead by segment count, and
                        // this car is not boosting.
                        if (PreviousCar.RigidBody.m_body.Velocity.LengthSquared() < RigidBody.m_body.Velocity.LengthSquared()
                            && PreviousCar.CurrentSegment - CurrentSegment < 5
                            && BoostActivated == false)
                        {
                            // Shifts the target 10 units toward the other side, clamped to the
                            // full width; with width 40 and an offset of -5, a car on the negative
                            // side gets a target at 5.
                            if (l_extrapolationSign < 0)
                            {
                                l_extrapolation = Math.Min(l_trackWidth, l_extrapolation + 10);
                            }
                            else
                            {
                                // A sign of 0 or a positive sign lands here, moving the target 10
                                // units toward negative Right, never below -trackWidth.
                                l_extrapolation = Math.Max(-l_trackWidth, l_extrapolation - 10);
                            }
                        }
                    }

                    // The countdown restarts even when there is no car ahead or no overtaking took
                    // place.
                    m_last_AI_update_time = AI_FREQUENCY_UPDATE;
                }
    

                // Local point in the track frame, with X across the track, 5 units up and no
                // forward offset; transforming it by the 40-segment matrix gives the world target.
                Vector3 l_positionToTarget = new Vector3(l_extrapolation, 5, 0);
                Vector3.Transform(ref l_positionToTarget, ref nTrackMatrix, out l_positionToTarget);

                FaceToTarget(ref l_positionToTarget);
            }
        }

        //-----------------------------------------
        public override void Load( String modelFileName )
        {
            // Only delegates to Car.Load.
            base.Load(modelFileName);
        }
        //-----------------------------------------
        public override void Reset()
        {
            // Re-enters the state of the current difficulty before the base reset; an unknown
            // difficulty leaves the machine in its current state.
            switch (m_difficulty)
            {
                case "Recruit":
                    {
                        m_FSM.GoToState(m_StateEasy);
                        break;
                    }
                case "Pilot":
                    {
                        m_FSM.GoToState(m_StateNormal);
                        break;
                    }
                case "Ace":
                    {
                        m_FSM.GoToState(m_StateHard);
                        break;
                    }
                default:
                    {
                        break;
                    }
            }

            base.Reset();
        }
        //-----------------------------------------
        public void FaceToTarget(ref Vector3 a_position)
        {
            // When the target coincides with the car position, no turn is applied.
            Vector3 direction = a_position - Shape.Position;
            if (direction != Vector3.Zero)
            {
                Vector3 l_crossedVector;
                // The cross product of the body's Backward axis and the vector to the target,
                // projected on the track's Up axis, tells on which side the target lies.
                Vector3 l_vectForward = RigidBody.m_body.Transform.Backward;
                Vector3 l_posToPos = a_position - Shape.Position;
                Vector3.Cross(ref l_vectForward, ref l_posToPos, out l_crossedVector);
                float l_dot;
                Vector3 l_up = TrackMatrix.Up;
                Vector3.Dot(ref l_crossedVector, ref l_up, out l_dot);
                // Clamped so Math.Acos stays inside its [-1, 1] domain and never returns NaN.
                if (l_dot > 1.0f) { l_dot = 1.0f; }
                else if (l_dot < -1.0f) { l_dot = -1.0f; }
                double l_angle = Math.Acos(l_dot);
                int l_direction;
                // An angle above 90° means the projection was negative and the turn sign is -1,
                // while exactly 0 gives 90° and +1; with m_coef at 1.5 the call is Turn(1.5) or
                // Turn(-1.5).
                if (l_angle > (Math.PI/2)) { l_direction = -1; }
                else { l_direction = 1; }
                Turn(l_direction * m_coef);
                // Marks the rigid body as activated after each steering input.
                RigidBody.Activated = true; 
            }
        }
        //-----------------------------------------
        public void StateInitial( GameTime a_GameTime )
        {
            // Uses the same difficulty selection as Reset and StateIdle; the GameTime argument is
            // not read.
            switch (m_difficulty)
            {
                case "Recruit":
                    {
                        m_FSM.GoToState(m_StateEasy);
                        break;
                    }
                case "Pilot":
                    {
                        m_FSM.GoToState(m_StateNormal);
                        break;
                    }
                case "Ace":
                    {
                        m_FSM.GoToState(m_StateHard);
                        break;
                    }
                default:
                    {
                        break;
                    }
            }

        }
        //-----------------------------------------
        public void BeginStateIdle()
        {

        }
        //-----------------------------------------
        public void StateIdle(GameTime a_GameTime)
        {
            // Leaves idle only on the frame Space is first pressed, then enters the state of the
            // current difficulty.
            if (EvKeyboard.IsJustPressed(Keys.Space))
            {
                switch (m_difficulty)
                {
                    case "Recruit":
                        {
                            m_FSM.GoToState(m_StateEasy);
                            break;
                        }
                    case "Pilot":
                        {
                            m_FSM.GoToState(m_StateNormal);
                            break;
                        }
                    case "Ace":
                        {
                            m_FSM.GoToState(m_StateHard);
                            break;
                        }
                    default:
                        {
                            break;
                        }
                }
            }
        }
        //-----------------------------------------
        public void EndStateIdle()
        {

        }
        //-----------------------------------------
        public void BeginStateEasy()
        {
            // Lowest steering strength of the three driving states.
            m_coef = 1.0f;
        }
        //-----------------------------------------
        public void StateEasy(GameTime a_GameTime)
        {
            // Set by any branch below; once set, later look-ahead checks are skipped and the car
            // does not accelerate this frame.
            bool l_isBraking = false;
            float l_trackWidth, l_trackOffset;
            float l_brakinPowerNearTurn;
            Vector3 l_trackVector, l_carVector;
            Matrix l_matrix;

            // Distance 120
            Engine.TrackLine.GetTrackPositionMatrix(CurrentSegment + 120, 0, out l_trackWidth, out l_trackOffset, out l_matrix);
            // Heading error against the track direction 120 segments ahead, measured in the
            // horizontal plane.
            l_trackVector = l_matrix.Forward;
            l_trackVector.Y = 0;
            l_carVector = Shape.World.Forward;
            l_carVector.Y = 0;
            double a_angleToTurn120 = Math.Acos(Vector3.Dot(l_trackVector, l_carVector));
            // Braking grows on narrow tracks and with a small TurningAngle: for width 50, 150/50 =
            // 3, and with a TurningAngle of 1.5 the power is 3 / 1.5 × 4 = 8; any width of 150 or
            // more clamps the ratio to 1.
            l_brakinPowerNearTurn = (Math.Max(150/l_trackWidth,1)/TurningAngle)*4;

            // Far look-ahead: above 90° the car brakes at full power if thrust exceeds half of
            // MaxThrust, and above 45° it brakes at half power over two thirds of MaxThrust.
            if (a_angleToTurn120 > (Math.PI / 2))
            {
                if (Thrust > 0.5f * MaxThrust)
                {
                    Brake(l_brakinPowerNearTurn / 1.0f, a_GameTime);
                    l_isBraking = true;
                }
            }
            else if (a_angleToTurn120 > (Math.PI / 4))
            {
                if (Thrust > 2.0f / 3 * MaxThrust)
                {
                    Brake(l_brakinPowerNearTurn / 2.0f, a_GameTime);
                    l_isBraking = true;
                }
            }
            else if (a_angleToTurn120 > (Math.PI / 6))
            {
                // Between 30° and 45° the car does not brake but is flagged, which only stops
                // acceleration and the near check.
                if (Thrust > 2.0f / 3 * MaxThrust)
                {
                    l_isBraking = true;
                }
            }

            // Distance 40
            Engine.TrackLine.GetTrackPositionMatrix(CurrentSegment + 40, 0, out l_trackWidth, out l_trackOffset, out l_matrix);
            l_trackVector = l_matrix.Forward;
            l_trackVector.Y = 0;
            l_carVector = Shape.World.Forward;
            l_carVector.Y = 0;
            double a_angleToTurn40 = Math.Acos(Vector3.Dot(l_trackVector, l_carVector));

            // The near look-ahead is evaluated only when the far one did not already act.
            if (!l_isBraking)
            {
                
                // The power is divided by 0.2 above 120° (five times the base), by 0.5 above 90°,
                // by 1 above 45° and by 2 above 30°.
                if (a_angleToTurn40 > (2*Math.PI / 3))
                {
                    if (Thrust > 0.5f * MaxThrust)
                    {
                        Brake(l_brakinPowerNearTurn / 0.2f, a_GameTime);
                        l_isBraking = true;
                    }
                }
                else if (a_angleToTurn40 > (Math.PI / 2))
                {
                    if (Thrust > 0.5f * MaxThrust)
                    {
                        Brake(l_brakinPowerNearTurn / 0.5f, a_GameTime);
                        l_isBraking = true;
                    }
                }
                else if (a_angleToTurn40 > (Math.PI / 4))
                {
                    if (Thrust > 4.0f/6 * MaxThrust)
                    {
                        Brake(l_brakinPowerNearTurn / 1.0f, a_GameTime);
                        l_isBraking = true;
                    }
                }
                else if (a_angleToTurn40 > (Math.PI / 6))
                {
                    if (Thrust > 4.0f/6 * MaxThrust)
                    {
                        Brake(l_brakinPowerNearTurn / 2.0f, a_GameTime);
                        l_isBraking = true;
                    }
                }
            }

            // Steering uses the 40-segment matrix; AvoidPreviousCar overwrites it with its own
            // lookup, so l_matrix holds that result afterwards.
            AvoidPreviousCar(ref l_matrix);

            //IA should not brake on straight line
            double a_currentAngle = Math.Acos(Vector3.Dot(TrackMatrix.Forward, Shape.World.Forward));
            // Brakes at power 1 whenever the car points between 67.5° and 112.5° off the local
            // track direction, that is roughly sideways.
            if(a_currentAngle > (3*Math.PI/8) && a_currentAngle < (5*Math.PI/8))
            {
                Brake(1.0f, a_GameTime);
                l_isBraking = true;
            }

            if (!l_isBraking)
            {
                // Easy accelerates at 0.6 when nothing above asked for braking.
                Accelerate(0.6f, a_GameTime);
            }
        }
        //-----------------------------------------
        public void EndStateEasy()
        {

        }
        //-----------------------------------------
        public void BeginStateNormal()
        {
            // Steers 20% harder than Easy.
            m_coef = 1.2f;
        }
        //-----------------------------------------
        public void StateNormal(GameTime a_GameTime)
        {
            bool l_isBraking = false;
            float l_trackWidth, l_trackOffset;
            Vector3 l_trackVector, l_carVector;
            Matrix l_matrix;
            float l_brakinPowerNearTurn;

            // Distance 120
            Engine.TrackLine.GetTrackPositionMatrix(CurrentSegment + 120, 0, out l_trackWidth, out l_trackOffset, out l_matrix);
            l_trackVector = l_matrix.Forward;
            l_trackVector.Y = 0;
            l_carVector = Shape.World.Forward;
            l_carVector.Y = 0;
            double a_angleToTurn120 = Math.Acos(Vector3.Dot(l_trackVector, l_carVector));
            // Uses a factor of 2 instead of Easy's 4, and the thresholds below are higher, so
            // Normal brakes later and less.
            l_brakinPowerNearTurn = (Math.Max(150 / l_trackWidth, 1) / TurningAngle)*2;

            if (a_angleToTurn120 > (Math.PI / 2))
            {
                // Thresholds are three quarters and five sixths of MaxThrust, against one half and
                // two thirds in Easy.
                if (Thrust > 3.0f / 4 * MaxThrust)
                {
                    Brake(l_brakinPowerNearTurn / 1.0f, a_GameTime);
                    l_isBraking = true;
                }
            }
            else if (a_angleToTurn120 > (Math.PI / 4))
            {
                if (Thrust > 5.0f / 6 * MaxThrust)
                {
                    Brake(l_brakinPowerNearTurn / 2.0f, a_GameTime);
                    l_isBraking = true;
                }
            }
            else if (a_angleToTurn120 > (Math.PI / 6))
            {
                if (Thrust > 5.0f / 6 * MaxThrust)
                {
                    l_isBraking = true;
                }
            }

            // Distance 40
            Engine.TrackLine.GetTrackPositionMatrix(CurrentSegment + 40, 0, out l_trackWidth, out l_trackOffset, out l_matrix);
            l_trackVector = l_matrix.Forward;
            l_trackVector.Y = 0;
            l_carVector = Shape.World.Forward;
            l_carVector.Y = 0;
            double a_angleToTurn40 = Math.Acos(Vector3.Dot(l_trackVector, l_carVector));
            
            if (!l_isBraking)
            {
                if (a_angleToTurn40 > (2*Math.PI / 3))
                {
                    if (Thrust > 3.0f / 4 * MaxThrust)
                    {
                        Brake(l_brakinPowerNearTurn / 0.2f, a_GameTime);
                        l_isBraking = true;
                    }
                }
                else if (a_angleToTurn40 > (Math.PI / 2))
                {
                    if (Thrust > 3.0f / 4 * MaxThrust)
                    {
                        Brake(l_brakinPowerNearTurn / 0.5f, a_GameTime);
                        l_isBraking = true;
                    }
                }
                else if (a_angleToTurn40 > (Math.PI / 4))
                {
                    if (Thrust > 5.0f / 6 * MaxThrust)
                    {
                        Brake(l_brakinPowerNearTurn / 1.0f, a_GameTime);
                        l_isBraking = true;
                    }
                }
                else if (a_angleToTurn40 > (Math.PI / 6))
                {
                    if (Thrust > 5.0f / 6 * MaxThrust)
                    {
                        Brake(l_brakinPowerNearTurn / 2.0f, a_GameTime);
                        l_isBraking = true;
                    }
                }
            }

            AvoidPreviousCar(ref l_matrix);

            //IA should not brake on straight line
            double a_currentAngle = Math.Acos(Vector3.Dot(TrackMatrix.Forward, Shape.World.Forward));
            if (a_currentAngle > (3 * Math.PI / 8) && a_currentAngle < (5 * Math.PI / 8))
            {
                Brake(1.0f, a_GameTime);
                l_isBraking = true;
            }

            if (!l_isBraking)
            {
                // Accelerates at 0.8 and may then consider a boost.
                Accelerate(0.8f, a_GameTime);

                // Keeps boosts in reserve by lap: lap 1 needs more than 2, lap 2 more than 1 and
                // lap 3 at least 1; from lap 4 on, 3 - Lap is negative and any count passes.
                if (NbBoost > 3 - Lap)
                {
                    // No boost at the very start of the race: on lap 1 with no checkpoint, more
                    // than 50 segments must be covered.
                    if (Lap > 1 || CheckPoints > 0 || CurrentSegment > 50)
                    {
                        // Heading error against the matrix left by AvoidPreviousCar, 40 segments
                        // ahead.
                        l_trackVector = Shape.World.Forward;
                        l_trackVector.Y = 0;
                        l_carVector = l_matrix.Forward;
                        l_carVector.Y = 0;
                        a_currentAngle = Math.Acos(Vector3.Dot(l_trackVector, l_carVector));

                        // The width returned for 80 segments ahead is the one tested against 40
                        // below.
                        Engine.TrackLine.GetTrackPositionMatrix(CurrentSegment + 80, 0, out l_trackWidth, out l_trackOffset, out l_matrix);

                        // From here the look-ahead directions are compared with the car's current
                        // track direction rather than with its heading, which tests that the track
                        // itself stays straight.
                        l_trackVector = TrackMatrix.Forward;
                        l_trackVector.Y = 0;
                        l_carVector = l_matrix.Forward;
                        l_carVector.Y = 0;
                        double a_angleToTurn80 = Math.Acos(Vector3.Dot(l_trackVector, l_carVector));

                        // The heading, 40-segment and 80-segment angles must all stay under 30°,
                        // on a track wider than 40.
                        if (l_trackWidth > 40 && a_currentAngle < Math.PI / 6 && a_angleToTurn40 < Math.PI / 6 && a_angleToTurn80 < Math.PI / 6)
                        {
                            Engine.TrackLine.GetTrackPositionMatrix(CurrentSegment + 120, 0, out l_trackWidth, out l_trackOffset, out l_matrix);

                            l_trackVector = TrackMatrix.Forward;
                            l_trackVector.Y = 0;
                            l_carVector = l_matrix.Forward;
                            l_carVector.Y = 0;
                            double a_angleToTurn120Bis = Math.Acos(Vector3.Dot(l_trackVector, l_carVector));
                            if (a_angleToTurn120Bis < Math.PI / 6)
                            {
                                Engine.TrackLine.GetTrackPositionMatrix(CurrentSegment + 160, 0, out l_trackWidth, out l_trackOffset, out l_matrix);

                                l_trackVector = TrackMatrix.Forward;
                                l_trackVector.Y = 0;
                                l_carVector = l_matrix.Forward;
                                l_carVector.Y = 0;
                                double a_angleToTurn160 = Math.Acos(Vector3.Dot(l_trackVector, l_carVector));
                                // Also requires the earlier car-to-120-segment angle to be under
                                // 30°.
                                if (a_angleToTurn160 < Math.PI / 6 && a_angleToTurn120 < Math.PI / 6)
                                {
                                    Engine.TrackLine.GetTrackPositionMatrix(CurrentSegment + 280, 0, out l_trackWidth, out l_trackOffset, out l_matrix);

                                    // The 280-segment check compares against the car heading
                                    // again.
                                    l_trackVector = l_matrix.Forward;
                                    l_trackVector.Y = 0;
                                    l_carVector = Shape.World.Forward;
                                    l_carVector.Y = 0;
                                    double a_angleToTurn280 = Math.Acos(Vector3.Dot(l_trackVector, l_carVector));
                                    if (a_angleToTurn280 < Math.PI / 6)
                                    {
                                        // Random.Next is non-negative, so a remainder of 0 gives
                                        // about one chance in five per qualifying frame.
                                        int l_nb = m_random.Next() % 5;
                                        if (l_nb == 0)
                                            Boost();
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        //-----------------------------------------
        public void EndStateNormal()
        {

        }
        //-----------------------------------------
        public void BeginStateHard()
        {
            // Strongest steering, 50% above Easy.
            m_coef = 1.5f;
        }
        //-----------------------------------------
        public void StateHard(GameTime a_GameTime)
        {
            bool l_isBraking = false;
            float l_trackWidth, l_trackOffset;
            Vector3 l_trackVector, l_carVector;
            Matrix l_matrix;
            float l_brakinPowerNearTurn;

            // Distance 120
            Engine.TrackLine.GetTrackPositionMatrix(CurrentSegment + 120, 0, out l_trackWidth, out l_trackOffset, out l_matrix);
            l_trackVector = l_matrix.Forward;
            l_trackVector.Y = 0;
            l_carVector = Shape.World.Forward;
            l_carVector.Y = 0;
            double a_angleToTurn120 = Math.Acos(Vector3.Dot(l_trackVector, l_carVector));
            // Same braking power and thresholds as Normal; Hard differs by full acceleration and
            // the extra boost guard.
            l_brakinPowerNearTurn = (Math.Max(150 / l_trackWidth, 1) / TurningAngle)*2;

            if (a_angleToTurn120 > (Math.PI / 2))
            {
                if (Thrust > 3.0f / 4 * MaxThrust)
                {
                    Brake(l_brakinPowerNearTurn / 1.0f, a_GameTime);
                    l_isBraking = true;
                }
            }
            else if (a_angleToTurn120 > (Math.PI / 4))
            {
                if (Thrust > 5.0f / 6 * MaxThrust)
                {
                    Brake(l_brakinPowerNearTurn / 2.0f, a_GameTime);
                    l_isBraking = true;
                }
            }
            else if (a_angleToTurn120 > (Math.PI / 6))
            {
                if (Thrust > 5.0f / 6 * MaxThrust)
                {
                    l_isBraking = true;
                }
            }

            // Distance 40
            Engine.TrackLine.GetTrackPositionMatrix(CurrentSegment + 40, 0, out l_trackWidth, out l_trackOffset, out l_matrix);
            l_trackVector = l_matrix.Forward;
            l_trackVector.Y = 0;
            l_carVector = Shape.World.Forward;
            l_carVector.Y = 0;
            double a_angleToTurn40 = Math.Acos(Vector3.Dot(l_trackVector, l_carVector));

            if (!l_isBraking)
            {

                if (a_angleToTurn40 > (2*Math.PI / 3))
                {
                    if (Thrust > 3.0f / 4 * MaxThrust)
                    {
                        Brake(l_brakinPowerNearTurn / 0.2f, a_GameTime);
                        l_isBraking = true;
                    }
                }
                else if (a_angleToTurn40 > (Math.PI / 2))
                {
                    if (Thrust > 3.0f / 4 * MaxThrust)
                    {
                        Brake(l_brakinPowerNearTurn / 0.5f, a_GameTime);
                        l_isBraking = true;
                    }
                }
                else if (a_angleToTurn40 > (Math.PI / 4))
                {
                    if (Thrust > 5.0f / 6 * MaxThrust)
                    {
                        Brake(l_brakinPowerNearTurn / 1.0f, a_GameTime);
                        l_isBraking = true;
                    }
                }
                else if (a_angleToTurn40 > (Math.PI / 6))
                {
                    if (Thrust > 5.0f / 6 * MaxThrust)
                    {
                        Brake(l_brakinPowerNearTurn / 2.0f, a_GameTime);
                        l_isBraking = true;
                    }
                }
            }

            AvoidPreviousCar(ref l_matrix);

            //IA should not brake on straight line
            double a_currentAngle = Math.Acos(Vector3.Dot(TrackMatrix.Forward, Shape.World.Forward));
            if (a_currentAngle > (3 * Math.PI / 8) && a_currentAngle < (5 * Math.PI / 8))
            {
                Brake(1.0f, a_GameTime);
                l_isBraking = true;
            }

            if (!l_isBraking)
            {
                // Full acceleration when not braking.
                Accelerate(1.0f, a_GameTime);

                // Unlike Normal, NbBoost > 0 is also required, which matters from lap 4 on, where
                // 3 - Lap is below zero.
                if (NbBoost > 0 && NbBoost > 3 - Lap)
                {
                    if (Lap > 1 || CheckPoints > 0 || CurrentSegment > 50)
                    {
                        l_trackVector = Shape.World.Forward;
                        l_trackVector.Y = 0;
                        l_carVector = l_matrix.Forward;
                        l_carVector.Y = 0;
                        a_currentAngle = Math.Acos(Vector3.Dot(l_trackVector, l_carVector));

                        Engine.TrackLine.GetTrackPositionMatrix(CurrentSegment + 80, 0, out l_trackWidth, out l_trackOffset, out l_matrix);

                        l_trackVector = TrackMatrix.Forward;
                        l_trackVector.Y = 0;
                        l_carVector = l_matrix.Forward;
                        l_carVector.Y = 0;
                        double a_angleToTurn80 = Math.Acos(Vector3.Dot(l_trackVector, l_carVector));

                        if (l_trackWidth > 40 && a_currentAngle < Math.PI / 6 && a_angleToTurn40 < Math.PI / 6 && a_angleToTurn80 < Math.PI / 6)
                        {
                            Engine.TrackLine.GetTrackPositionMatrix(CurrentSegment + 120, 0, out l_trackWidth, out l_trackOffset, out l_matrix);

                            l_trackVector = TrackMatrix.Forward;
                            l_trackVector.Y = 0;
                            l_carVector = l_matrix.Forward;
                            l_carVector.Y = 0;
                            double a_angleToTurn120Bis = Math.Acos(Vector3.Dot(l_trackVector, l_carVector));
                            if (a_angleToTurn120Bis < Math.PI / 6)
                            {
                                Matrix l_matrix160;
                                Engine.TrackLine.GetTrackPositionMatrix(CurrentSegment + 160, 0, out l_trackWidth, out l_trackOffset, out l_matrix160);
                                // The matrix 160 segments ahead is compared with the car's track
                                // matrix below, as in StateNormal.
                                l_matrix = l_matrix160;

                                l_trackVector = TrackMatrix.Forward;
                                l_trackVector.Y = 0;
                                l_carVector = l_matrix.Forward;
                                l_carVector.Y = 0;
                                double a_angleToTurn160 = Math.Acos(Vector3.Dot(l_trackVector, l_carVector));
                                if (a_angleToTurn160 < Math.PI / 6 && a_angleToTurn120 < Math.PI / 6)
                                {
                                    Engine.TrackLine.GetTrackPositionMatrix(CurrentSegment + 280, 0, out l_trackWidth, out l_trackOffset, out l_matrix);

                                    l_trackVector = l_matrix.Forward;
                                    l_trackVector.Y = 0;
                                    l_carVector = Shape.World.Forward;
                                    l_carVector.Y = 0;
                                    double a_angleToTurn280 = Math.Acos(Vector3.Dot(l_trackVector, l_carVector));
                                    if (a_angleToTurn280 < Math.PI / 6)
                                    {
                                        // Same one-in-five draw as in StateNormal.
                                        int l_nb = m_random.Next() % 5;
                                        if (l_nb == 0)
                                            Boost();
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        //-----------------------------------------
        public void EndStateHard()
        {

        }
        //-----------------------------------------
        public override void Update( GameTime gameTime )
        {
            // The countdown runs every frame even while the machine is paused, so a timer that
            // expired before the start allows an overtaking check on the first driving frame.
            m_last_AI_update_time -= (float)gameTime.ElapsedGameTime.TotalSeconds;
            // States run only once the race has started and the car is not blocked; the base
            // update follows in every case, after the AI has issued its inputs.
            if (Started && !Blocked)
            {
                m_FSM.Update(gameTime);
            }

            base.Update(gameTime);
        }
        //-----------------------------------------
        public override void Draw( GameTime gameTime )
        {
            // Drawing and disposal are left entirely to Car.
            base.Draw(gameTime);
        }
        //-----------------------------------------
        public override void Dispose()
        {
            base.Dispose();
        }

    }
}
