// Stand-in for the Evolv physics (Evolv.EvPhysics): box rigid bodies integrated once a frame from the
// forces the game adds, world gravity, the hover (anti-gravity) force that holds a craft above the
// track, guard rails at the road's edges and box-to-box contacts between cars. Units are metres and
// seconds (the HUD shows velocity * 3.6 as km/h).
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Evolv.EvTracks;

namespace Evolv.EvPhysics
{
    /// <summary>
    /// A collision shape; holds the kind of primitive it is.
    /// </summary>
    public class EvCollisionPrimitive
    {
        public enum CollisionPrimitiveID
        {
            COL_PLANE,
            COL_BOX
        }

        private CollisionPrimitiveID m_collision_id;

        protected EvCollisionPrimitive(CollisionPrimitiveID a_collision_id)
        {
            m_collision_id = a_collision_id;
        }

        public CollisionPrimitiveID CollisionID
        {
            get { return m_collision_id; }
        }
    }

    /// <summary>
    /// A plane (a guard rail): the points x with Dot(Normal, x) = Offset; Normal points to the road.
    /// </summary>
    public class EvCollisionPlane : EvCollisionPrimitive
    {
        public Vector3 Normal;
        public float Offset;

        public EvCollisionPlane(Vector3 a_normal, float an_offset)
            : base(CollisionPrimitiveID.COL_PLANE)
        {
            Normal = a_normal;
            Offset = an_offset;
        }
    }

    public delegate void EvCollideAgainstPlaneHandler(EvCollisionPlane a_plane, Vector3 a_contact_point, Vector3 a_contact_normal, GameTime a_game_time);
    public delegate void EvCollideAgainstBoxHandler(EvCollisionBox a_box, Vector3 a_contact_point, Vector3 a_contact_normal, GameTime a_game_time);

    /// <summary>
    /// A box collider around a rigid body. Contacts raise its events with the normal pointing away
    /// from what was hit (towards this box).
    /// </summary>
    public class EvCollisionBox : EvCollisionPrimitive
    {
        public EvRigidBody m_body;

        public event EvCollideAgainstPlaneHandler OnCollideAgainstPlane;
        public event EvCollideAgainstBoxHandler OnCollideAngainstBox;

        public float Friction;
        public float Restitution;

        public EvCollisionBox(EvRigidBody a_body)
            : base(CollisionPrimitiveID.COL_BOX)
        {
            m_body = a_body;
        }

        public Vector3 Forward
        {
            get { return m_body.Transform.Forward; }
        }

        /// <summary>
        /// A body that is not activated is held still: it does not move and keeps no velocity.
        /// </summary>
        public bool Activated
        {
            get { return m_body.m_activated; }
            set
            {
                m_body.m_activated = value;
                if (!value)
                {
                    m_body.Velocity = Vector3.Zero;
                    m_body.AngularVelocity = Vector3.Zero;
                    m_body.ClearAccumulators();
                }
            }
        }

        internal void RaiseCollideAgainstPlane(EvCollisionPlane a_plane, Vector3 a_point, Vector3 a_normal, GameTime a_game_time)
        {
            if (OnCollideAgainstPlane != null)
            {
                OnCollideAgainstPlane(a_plane, a_point, a_normal, a_game_time);
            }
        }

        internal void RaiseCollideAgainstBox(EvCollisionBox a_box, Vector3 a_point, Vector3 a_normal, GameTime a_game_time)
        {
            if (OnCollideAngainstBox != null)
            {
                OnCollideAngainstBox(a_box, a_point, a_normal, a_game_time);
            }
        }
    }

    /// <summary>
    /// A rigid box: forces and forces at body points are gathered during the frame and integrated
    /// (linear and angular) by the next physics step, then cleared. Damping is the fraction of the
    /// velocity lost per second.
    /// </summary>
    public class EvRigidBody
    {
        public Vector3 Position;
        public Vector3 Velocity;
        public Vector3 AngularVelocity;
        public Quaternion Orientation = Quaternion.Identity;
        public float LinearDamping;
        public float AngularDamping;
        /// <summary>
        /// A strained body is kept upright on the track by the hover force (it only yaws there).
        /// </summary>
        public bool IsStrained;

        internal bool m_activated = true;
        internal Vector3 m_half_size;
        internal List<Vector3> m_points = new List<Vector3>();
        /// <summary>Segment of the track under the body, set by the track lookup; -1 before.</summary>
        internal int m_track_segment = -1;

        private float m_mass;
        private float m_inverse_mass;
        private Vector3 m_inverse_inertia;
        private Vector3 m_force;
        private Vector3 m_torque;

        internal EvRigidBody(float a_mass, Vector3 a_size)
        {
            m_half_size = a_size * 0.5f;
            Mass = a_mass;
        }

        public float Mass
        {
            get { return m_mass; }
            set
            {
                m_mass = value;
                m_inverse_mass = value > 0 ? 1.0f / value : 0;
                // Inertia of a solid box of the body's size, about its own axes.
                Vector3 l_size = m_half_size * 2;
                Vector3 l_inertia = new Vector3(l_size.Y * l_size.Y + l_size.Z * l_size.Z,
                                                l_size.X * l_size.X + l_size.Z * l_size.Z,
                                                l_size.X * l_size.X + l_size.Y * l_size.Y) * (value / 12.0f);
                m_inverse_inertia = new Vector3(l_inertia.X > 0 ? 1 / l_inertia.X : 0,
                                                l_inertia.Y > 0 ? 1 / l_inertia.Y : 0,
                                                l_inertia.Z > 0 ? 1 / l_inertia.Z : 0);
            }
        }

        internal float InverseMass
        {
            get { return m_activated ? m_inverse_mass : 0; }
        }

        public Matrix Transform
        {
            get { return Matrix.CreateFromQuaternion(Orientation) * Matrix.CreateTranslation(Position); }
        }

        /// <summary>Force through the centre of mass.</summary>
        public void AddForce(Vector3 a_force)
        {
            m_force += a_force;
        }

        /// <summary>World force applied at a point given in body space; it also turns the body.</summary>
        public void AddForceAtBodyPoint(Vector3 a_force, Vector3 a_body_point)
        {
            Vector3 l_point = Vector3.Transform(a_body_point, Transform);
            m_force += a_force;
            m_torque += Vector3.Cross(l_point - Position, a_force);
        }

        /// <summary>Adds the box's eight corners (body space) to the contact points.</summary>
        public void setPointList()
        {
            for (int i = 0; i < 8; ++i)
            {
                m_points.Add(new Vector3((i & 1) == 0 ? -m_half_size.X : m_half_size.X,
                                         (i & 2) == 0 ? -m_half_size.Y : m_half_size.Y,
                                         (i & 4) == 0 ? -m_half_size.Z : m_half_size.Z));
            }
        }

        /// <summary>Adds a ring of eight points around the box's middle (the hover skirt).</summary>
        public void setCylinderPointList()
        {
            for (int i = 0; i < 8; ++i)
            {
                double l_angle = i * Math.PI / 4;
                m_points.Add(new Vector3((float)Math.Cos(l_angle) * m_half_size.X, 0, (float)Math.Sin(l_angle) * m_half_size.Z));
            }
        }

        internal void ClearAccumulators()
        {
            m_force = Vector3.Zero;
            m_torque = Vector3.Zero;
        }

        internal void Integrate(float a_dt)
        {
            Velocity += m_force * m_inverse_mass * a_dt;
            Velocity *= (float)Math.Pow(1 - MathHelper.Clamp(LinearDamping, 0, 0.999f), a_dt);

            // The torque is turned into the body's frame, where the inertia is diagonal.
            Quaternion l_inverse = Quaternion.Inverse(Orientation);
            Vector3 l_body_torque = Vector3.Transform(m_torque, l_inverse);
            Vector3 l_angular_acceleration = Vector3.Transform(l_body_torque * m_inverse_inertia, Orientation);
            AngularVelocity += l_angular_acceleration * a_dt;
            AngularVelocity *= (float)Math.Pow(1 - MathHelper.Clamp(AngularDamping, 0, 0.999f), a_dt);

            Position += Velocity * a_dt;
            float l_rate = AngularVelocity.Length();
            if (l_rate > 0)
            {
                Quaternion l_spin = Quaternion.CreateFromAxisAngle(AngularVelocity / l_rate, l_rate * a_dt);
                Orientation = Quaternion.Normalize(Quaternion.Concatenate(Orientation, l_spin));
            }
            ClearAccumulators();
        }
    }

    /// <summary>
    /// A force generator registered on a body with EvEngine.AddForce and applied every step.
    /// </summary>
    public abstract class EvForce
    {
        internal abstract void UpdateForce(EvRigidBody a_body, float a_dt);
    }

    /// <summary>
    /// The world's gravity, pulling the body straight down.
    /// </summary>
    public class EvGravity : EvForce
    {
        public const float WORLD_GRAVITY = 9.81f;

        internal override void UpdateForce(EvRigidBody a_body, float a_dt)
        {
            a_body.AddForce(Vector3.Down * WORLD_GRAVITY * a_body.Mass);
        }
    }

    /// <summary>
    /// The hover force. It always pulls the body along Gravity (the track's down times the game's
    /// gravity coefficient); while OnTrack, a damped spring holds the centre AntiGravThreshold above
    /// the track, and the air cushion drags the craft along the road, grips it sideways, damps its
    /// yaw and (for a strained body) keeps it upright on the track.
    /// </summary>
    public class EvAntiGravForce : EvForce
    {
        /// <summary>Spring stiffness and damping of the hover height (per second squared, per second).</summary>
        public const float HOVER_STIFFNESS = 400.0f;
        public const float HOVER_DAMPING = 40.0f;
        /// <summary>
        /// Drag of the cushion along the road, per second. With the body's 0.2 damping (0.22 per
        /// second) the total is 1.08 per second, the rate at which full thrust (half of
        /// MaxSpeed / frame ms * Mass, times 10) balances at MaxSpeed / 3.6 at 60 frames a second.
        /// </summary>
        public const float CUSHION_DRAG = 0.857f;
        /// <summary>Sideways grip of the cushion, per second.</summary>
        public const float CUSHION_GRIP = 5.0f;
        /// <summary>Yaw damping of the cushion, per second.</summary>
        public const float CUSHION_YAW_DAMPING = 4.0f;
        /// <summary>How fast a strained body's up turns to the track's up, per second.</summary>
        public const float UPRIGHT_RATE = 10.0f;

        public Matrix TrackMatrix = Matrix.Identity;
        public bool OnTrack;
        public float AntiGravThreshold;
        public Vector3 Gravity;

        internal override void UpdateForce(EvRigidBody a_body, float a_dt)
        {
            float l_mass = a_body.Mass;
            a_body.AddForce(Gravity * l_mass);
            if (!OnTrack)
            {
                return;
            }

            Vector3 l_up = TrackMatrix.Up;
            l_up.Normalize();
            float l_height = Vector3.Dot(a_body.Position - TrackMatrix.Translation, l_up);
            float l_normal_speed = Vector3.Dot(a_body.Velocity, l_up);
            if (l_height < AntiGravThreshold)
            {
                // Below the hover height the pull is cancelled and the spring lifts the craft.
                float l_lift = -Vector3.Dot(Gravity, l_up) + HOVER_STIFFNESS * (AntiGravThreshold - l_height) - HOVER_DAMPING * l_normal_speed;
                a_body.AddForce(l_up * l_lift * l_mass);
            }

            Vector3 l_planar = a_body.Velocity - l_normal_speed * l_up;
            Vector3 l_right = a_body.Transform.Right;
            l_right -= Vector3.Dot(l_right, l_up) * l_up;
            if (l_right.LengthSquared() > 0.0001f)
            {
                l_right.Normalize();
            }
            float l_side_speed = Vector3.Dot(l_planar, l_right);
            a_body.AddForce(-(l_planar * CUSHION_DRAG + l_right * l_side_speed * CUSHION_GRIP) * l_mass);

            float l_yaw = Vector3.Dot(a_body.AngularVelocity, l_up);
            a_body.AngularVelocity -= l_up * l_yaw * Math.Min(1, CUSHION_YAW_DAMPING * a_dt);

            if (a_body.IsStrained)
            {
                // Only the turn about the track's up is kept, and the body is tilted back upright.
                a_body.AngularVelocity = l_up * Vector3.Dot(a_body.AngularVelocity, l_up);
                Vector3 l_body_up = a_body.Transform.Up;
                Vector3 l_axis = Vector3.Cross(l_body_up, l_up);
                float l_sin = l_axis.Length();
                if (l_sin > 0.0001f)
                {
                    float l_angle = (float)Math.Atan2(l_sin, Vector3.Dot(l_body_up, l_up));
                    Quaternion l_tilt = Quaternion.CreateFromAxisAngle(l_axis / l_sin, l_angle * Math.Min(1, UPRIGHT_RATE * a_dt));
                    a_body.Orientation = Quaternion.Normalize(Quaternion.Concatenate(a_body.Orientation, l_tilt));
                }
            }
        }
    }

    /// <summary>
    /// The physics world of the engine: its boxes, their force generators, the track's guard rails.
    /// </summary>
    internal class EvPhysicsWorld
    {
        /// <summary>Guard rails reach this high above the road; a craft above them is not held.</summary>
        public const float GUARD_RAIL_HEIGHT = 8.0f;
        /// <summary>A craft further than this beyond a rail has left the road and is not pushed back.</summary>
        public const float GUARD_RAIL_DEPTH = 6.0f;
        /// <summary>Longest step; a longer frame is integrated as this.</summary>
        public const float MAX_STEP = 0.05f;

        public List<EvCollisionBox> m_boxes = new List<EvCollisionBox>();
        public List<KeyValuePair<EvCollisionBox, EvForce>> m_forces = new List<KeyValuePair<EvCollisionBox, EvForce>>();
        /// <summary>Pairs of boxes touching at the last step, and at this one.</summary>
        private HashSet<(EvCollisionBox, EvCollisionBox)> m_touching = new HashSet<(EvCollisionBox, EvCollisionBox)>();
        private HashSet<(EvCollisionBox, EvCollisionBox)> m_touching_now = new HashSet<(EvCollisionBox, EvCollisionBox)>();

        public void Clear()
        {
            m_boxes.Clear();
            m_forces.Clear();
            m_touching.Clear();
        }

        public void Step(GameTime a_game_time, EvTrack a_track)
        {
            float l_dt = Math.Min((float)a_game_time.ElapsedGameTime.TotalSeconds, MAX_STEP);
            if (l_dt <= 0)
            {
                return;
            }

            for (int i = 0; i < m_forces.Count; ++i)
            {
                EvRigidBody l_body = m_forces[i].Key.m_body;
                if (l_body.m_activated)
                {
                    m_forces[i].Value.UpdateForce(l_body, l_dt);
                }
            }

            for (int i = 0; i < m_boxes.Count; ++i)
            {
                EvRigidBody l_body = m_boxes[i].m_body;
                if (l_body.m_activated)
                {
                    l_body.Integrate(l_dt);
                }
                else
                {
                    l_body.ClearAccumulators();
                }
            }

            if (a_track != null && a_track.Line != null)
            {
                for (int i = 0; i < m_boxes.Count; ++i)
                {
                    CollideWithGuardRails(m_boxes[i], a_track, a_game_time);
                }
            }

            m_touching_now.Clear();
            for (int i = 0; i < m_boxes.Count; ++i)
            {
                for (int j = i + 1; j < m_boxes.Count; ++j)
                {
                    CollideBoxes(m_boxes[i], m_boxes[j], a_game_time);
                }
            }
            HashSet<(EvCollisionBox, EvCollisionBox)> l_swap = m_touching;
            m_touching = m_touching_now;
            m_touching_now = l_swap;
        }

        /// <summary>
        /// The rails are the planes at half the road's width on each side of the centre line, facing
        /// the road. The deepest contact point past a rail is pushed back onto the road, the speed
        /// into the rail is reflected (restitution) and the speed along it reduced (friction).
        /// </summary>
        private void CollideWithGuardRails(EvCollisionBox a_box, EvTrack a_track, GameTime a_game_time)
        {
            EvRigidBody l_body = a_box.m_body;
            if (!l_body.m_activated || l_body.m_track_segment < 0)
            {
                return;
            }

            int l_segment;
            float l_displacement, l_lateral, l_height, l_width;
            Matrix l_frame;
            a_track.Line.Locate(l_body.Position, l_body.m_track_segment, 8, out l_segment, out l_displacement, out l_lateral, out l_height, out l_width, out l_frame);
            if (l_height > GUARD_RAIL_HEIGHT || Math.Abs(l_lateral) > l_width / 2 + GUARD_RAIL_DEPTH)
            {
                return;
            }

            Matrix l_transform = l_body.Transform;
            for (int l_side = -1; l_side <= 1; l_side += 2)
            {
                // The rail on the right (side 1) faces left, the one on the left faces right.
                Vector3 l_normal = l_frame.Right * -l_side;
                Vector3 l_rail_point = l_frame.Translation - l_normal * (l_width / 2);
                float l_deepest = 0;
                Vector3 l_contact = Vector3.Zero;
                for (int p = 0; p < l_body.m_points.Count; ++p)
                {
                    Vector3 l_point = Vector3.Transform(l_body.m_points[p], l_transform);
                    float l_depth = -EvTrackLine.DistanceToPlane(ref l_point, ref l_rail_point, ref l_normal);
                    if (l_depth > l_deepest)
                    {
                        l_deepest = l_depth;
                        l_contact = l_point;
                    }
                }
                if (l_deepest <= 0)
                {
                    continue;
                }

                l_body.Position += l_normal * l_deepest;
                float l_into = Vector3.Dot(l_body.Velocity, l_normal);
                if (l_into < 0)
                {
                    Vector3 l_along = l_body.Velocity - l_into * l_normal;
                    float l_along_speed = l_along.Length();
                    float l_change = -(1 + a_box.Restitution * a_track.GuardRailsRestitution) * l_into;
                    float l_friction = Math.Min(l_along_speed, a_box.Friction * a_track.GuardRailsFriction * -l_into);
                    l_body.Velocity = l_along + l_normal * (l_into + l_change);
                    if (l_along_speed > 0)
                    {
                        l_body.Velocity -= l_along * (l_friction / l_along_speed);
                    }
                }
                EvCollisionPlane l_plane = new EvCollisionPlane(l_normal, Vector3.Dot(l_normal, l_rail_point));
                a_box.RaiseCollideAgainstPlane(l_plane, l_contact, l_normal, a_game_time);
            }
        }

        /// <summary>
        /// Two boxes touch when they overlap on each of their six face axes; they are pushed apart
        /// along the axis of least overlap and their closing speed along it is reflected. The
        /// collision is reported when they start touching, not again while they stay in contact.
        /// </summary>
        private void CollideBoxes(EvCollisionBox a_first, EvCollisionBox a_second, GameTime a_game_time)
        {
            EvRigidBody l_a = a_first.m_body;
            EvRigidBody l_b = a_second.m_body;
            float l_inverse_sum = l_a.InverseMass + l_b.InverseMass;
            if (l_inverse_sum <= 0)
            {
                return;
            }

            Matrix l_ma = Matrix.CreateFromQuaternion(l_a.Orientation);
            Matrix l_mb = Matrix.CreateFromQuaternion(l_b.Orientation);
            Vector3[] l_axes = { l_ma.Right, l_ma.Up, l_ma.Backward, l_mb.Right, l_mb.Up, l_mb.Backward };
            Vector3 l_between = l_a.Position - l_b.Position;
            float l_least = float.MaxValue;
            Vector3 l_normal = Vector3.Zero;
            for (int i = 0; i < l_axes.Length; ++i)
            {
                Vector3 l_axis = l_axes[i];
                float l_overlap = Extent(ref l_ma, l_a.m_half_size, l_axis) + Extent(ref l_mb, l_b.m_half_size, l_axis) - Math.Abs(Vector3.Dot(l_between, l_axis));
                if (l_overlap <= 0)
                {
                    return;
                }
                if (l_overlap < l_least)
                {
                    l_least = l_overlap;
                    l_normal = Vector3.Dot(l_between, l_axis) < 0 ? -l_axis : l_axis;
                }
            }

            l_a.Position += l_normal * (l_least * l_a.InverseMass / l_inverse_sum);
            l_b.Position -= l_normal * (l_least * l_b.InverseMass / l_inverse_sum);
            float l_closing = Vector3.Dot(l_a.Velocity - l_b.Velocity, l_normal);
            if (l_closing < 0)
            {
                float l_impulse = -(1 + a_first.Restitution * a_second.Restitution) * l_closing / l_inverse_sum;
                l_a.Velocity += l_normal * (l_impulse * l_a.InverseMass);
                l_b.Velocity -= l_normal * (l_impulse * l_b.InverseMass);
            }

            m_touching_now.Add((a_first, a_second));
            if (m_touching.Contains((a_first, a_second)))
            {
                return;
            }
            Vector3 l_contact = (l_a.Position + l_b.Position) * 0.5f;
            a_first.RaiseCollideAgainstBox(a_second, l_contact, l_normal, a_game_time);
            a_second.RaiseCollideAgainstBox(a_first, l_contact, -l_normal, a_game_time);
        }

        /// <summary>Half the length of a box's projection on an axis.</summary>
        private static float Extent(ref Matrix a_rotation, Vector3 a_half_size, Vector3 an_axis)
        {
            return a_half_size.X * Math.Abs(Vector3.Dot(a_rotation.Right, an_axis))
                 + a_half_size.Y * Math.Abs(Vector3.Dot(a_rotation.Up, an_axis))
                 + a_half_size.Z * Math.Abs(Vector3.Dot(a_rotation.Backward, an_axis));
        }
    }
}
