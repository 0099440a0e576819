// Stand-in for the Evolv track (Evolv.EvTracks): the closed centre line of a race track, built from
// EvTrackData as a Catmull-Rom spline through its points and cut into equal segments, with the
// road width along it; lookups of a car on it. Nothing is drawn.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using EvSharedStruct;
using Evolv.EvPhysics;

namespace Evolv.EvTracks
{
    /// <summary>
    /// The track's centre line sampled every SEGMENT_LENGTH units: point, forward (along the track),
    /// up (world up made square to the forward) and road width at each sample. Its frames are
    /// Forward along the track, Up the track's up and Right = Cross(Up, Forward).
    /// </summary>
    public class EvTrackLine
    {
        /// <summary>
        /// Target length of a segment. The AI looks 40 to 280 segments ahead (80 to 560 units) and a
        /// checkpoint counts in the 20 segments after it (40 units).
        /// </summary>
        public const float SEGMENT_LENGTH = 2.0f;

        private Vector3[] m_points;
        private Vector3[] m_forwards;
        private Vector3[] m_ups;
        private float[] m_widths;
        private float m_segment_length;

        internal EvTrackLine(EvTrackData a_data)
        {
            List<Vector3> l_controls = new List<Vector3>();
            foreach (EvTrackData.TrackPoint l_point in a_data.m_track_points)
            {
                l_controls.Add(l_point.m_point);
            }
            if (l_controls.Count < 3)
            {
                throw new ArgumentException("A track needs at least 3 points.");
            }

            // The spline is measured on a fine sampling (at least the track's smoothing count) and
            // then cut into segments of equal length.
            int l_count = l_controls.Count;
            int l_fine = Math.Max(a_data.m_smooth_values_count, l_count * 32);
            float[] l_fine_lengths = new float[l_fine + 1];
            Vector3 l_previous = Evaluate(l_controls, 0);
            for (int i = 1; i <= l_fine; ++i)
            {
                Vector3 l_current = Evaluate(l_controls, (float)i * l_count / l_fine);
                l_fine_lengths[i] = l_fine_lengths[i - 1] + Vector3.Distance(l_previous, l_current);
                l_previous = l_current;
            }
            float l_total = l_fine_lengths[l_fine];
            int l_segments = Math.Max(8, (int)Math.Round(l_total / SEGMENT_LENGTH));
            m_segment_length = l_total / l_segments;

            m_points = new Vector3[l_segments];
            int l_index = 0;
            for (int j = 0; j < l_segments; ++j)
            {
                float l_distance = j * m_segment_length;
                while (l_index < l_fine - 1 && l_fine_lengths[l_index + 1] < l_distance)
                {
                    ++l_index;
                }
                float l_span = l_fine_lengths[l_index + 1] - l_fine_lengths[l_index];
                float l_t = l_span > 0 ? (l_distance - l_fine_lengths[l_index]) / l_span : 0;
                m_points[j] = Evaluate(l_controls, (l_index + l_t) * l_count / l_fine);
            }

            m_forwards = new Vector3[l_segments];
            m_ups = new Vector3[l_segments];
            for (int j = 0; j < l_segments; ++j)
            {
                Vector3 l_forward = m_points[Wrap(j + 1)] - m_points[Wrap(j - 1)];
                l_forward.Normalize();
                Vector3 l_right = Vector3.Normalize(Vector3.Cross(l_forward, Vector3.Up));
                m_forwards[j] = l_forward;
                m_ups[j] = Vector3.Cross(l_right, l_forward);
            }

            m_widths = BuildWidths(a_data);
        }

        public int PointCount
        {
            get { return m_points.Length; }
        }

        /// <summary>
        /// Road width (units), distance along the track and frame (Translation on the centre line,
        /// Forward along the track, Up the track's up) at a segment plus a displacement along the
        /// track; any segment index is wrapped around the loop.
        /// </summary>
        public void GetTrackPositionMatrix(int a_segment, float a_displacement, out float a_width, out float a_length, out Matrix a_frame)
        {
            int l_index = Wrap(a_segment + (int)Math.Floor(a_displacement / m_segment_length));
            float l_t = a_displacement / m_segment_length;
            l_t -= (float)Math.Floor(l_t);
            int l_next = Wrap(l_index + 1);

            Vector3 l_position = Vector3.Lerp(m_points[l_index], m_points[l_next], l_t);
            Vector3 l_forward = Vector3.Normalize(Vector3.Lerp(m_forwards[l_index], m_forwards[l_next], l_t));
            Vector3 l_up = Vector3.Lerp(m_ups[l_index], m_ups[l_next], l_t);
            a_width = MathHelper.Lerp(m_widths[l_index], m_widths[l_next], l_t);
            a_length = (l_index + l_t) * m_segment_length;
            // Right is Cross(Up, Forward), so that Cross(Forward, Right) is Up, as the game's
            // Respawn builds the car's upright frame from them. It points to the driver's left
            // (XNA's own Right is Cross(Forward, Up)); the game only uses it for sides.
            a_frame = Matrix.Identity;
            a_frame.Forward = l_forward;
            a_frame.Right = Vector3.Normalize(Vector3.Cross(l_up, l_forward));
            a_frame.Up = Vector3.Cross(l_forward, a_frame.Right);
            a_frame.Translation = l_position;
        }

        /// <summary>
        /// Signed distance of a point to a plane: positive on the side the normal points to.
        /// </summary>
        public static float DistanceToPlane(ref Vector3 a_point, ref Vector3 a_plane_point, ref Vector3 a_plane_normal)
        {
            return Vector3.Dot(a_point - a_plane_point, a_plane_normal);
        }

        internal int Wrap(int a_index)
        {
            return Wrap(a_index, m_points.Length);
        }

        private static int Wrap(int a_index, int a_count)
        {
            return ((a_index % a_count) + a_count) % a_count;
        }

        /// <summary>
        /// Finds the centre-line point nearest a position among the segments within a_window of
        /// a_start, and gives the segment, the displacement along it, the frame there and the
        /// position's side offset (along Right), height (along Up) and the road width.
        /// </summary>
        internal void Locate(Vector3 a_position, int a_start, int a_window, out int a_segment, out float a_displacement, out float a_lateral, out float a_height, out float a_width, out Matrix a_frame)
        {
            int l_best = Wrap(a_start);
            float l_best_distance = float.MaxValue;
            for (int k = -a_window; k <= a_window; ++k)
            {
                int l_index = Wrap(a_start + k);
                float l_distance = Vector3.DistanceSquared(a_position, m_points[l_index]);
                if (l_distance < l_best_distance)
                {
                    l_best_distance = l_distance;
                    l_best = l_index;
                }
            }

            // The position lies on the segment that starts at the nearest point, or on the one
            // before it when it is behind that point.
            Vector3 l_along = m_points[Wrap(l_best + 1)] - m_points[l_best];
            if (Vector3.Dot(a_position - m_points[l_best], l_along) < 0)
            {
                l_best = Wrap(l_best - 1);
                l_along = m_points[Wrap(l_best + 1)] - m_points[l_best];
            }
            float l_t = MathHelper.Clamp(Vector3.Dot(a_position - m_points[l_best], l_along) / l_along.LengthSquared(), 0, 0.999f);

            a_segment = l_best;
            a_displacement = l_t * m_segment_length;
            float l_length;
            GetTrackPositionMatrix(a_segment, a_displacement, out a_width, out l_length, out a_frame);
            Vector3 l_offset = a_position - a_frame.Translation;
            a_lateral = Vector3.Dot(l_offset, a_frame.Right);
            a_height = Vector3.Dot(l_offset, a_frame.Up);
        }

        private int Nearest(Vector3 a_position)
        {
            int l_best = 0;
            for (int i = 1; i < m_points.Length; ++i)
            {
                if (Vector3.DistanceSquared(a_position, m_points[i]) < Vector3.DistanceSquared(a_position, m_points[l_best]))
                {
                    l_best = i;
                }
            }
            return l_best;
        }

        /// <summary>
        /// Widths given at positions along the track (times EvTrackData.ROAD_WIDTH_SCALE, within its
        /// limits) are placed at the nearest segments and blended linearly between them; without
        /// any, the default width is used everywhere.
        /// </summary>
        private float[] BuildWidths(EvTrackData a_data)
        {
            float[] l_widths = new float[m_points.Length];
            SortedDictionary<int, float> l_keys = new SortedDictionary<int, float>();
            if (a_data.m_track_width != null)
            {
                foreach (EvTrackData.TrackWidth l_width in a_data.m_track_width)
                {
                    l_keys[Nearest(l_width.m_position)] = Scale(l_width.m_width);
                }
            }
            if (l_keys.Count == 0)
            {
                l_keys[0] = Scale(a_data.m_default_road_width);
            }

            List<int> l_indices = new List<int>(l_keys.Keys);
            for (int k = 0; k < l_indices.Count; ++k)
            {
                int l_from = l_indices[k];
                int l_to = k + 1 < l_indices.Count ? l_indices[k + 1] : l_indices[0] + m_points.Length;
                for (int i = l_from; i < l_to; ++i)
                {
                    l_widths[Wrap(i)] = MathHelper.Lerp(l_keys[l_from], l_keys[Wrap(l_to)], (float)(i - l_from) / (l_to - l_from));
                }
            }
            return l_widths;
        }

        private static float Scale(float a_width)
        {
            return MathHelper.Clamp(a_width, EvTrackData.MIN_ROAD_WIDTH, EvTrackData.MAX_ROAD_WIDTH) * EvTrackData.ROAD_WIDTH_SCALE;
        }

        private static Vector3 Evaluate(List<Vector3> a_controls, float a_u)
        {
            int l_count = a_controls.Count;
            int l_span = (int)Math.Floor(a_u);
            float l_t = a_u - l_span;
            return Vector3.CatmullRom(a_controls[Wrap(l_span - 1, l_count)],
                                      a_controls[Wrap(l_span, l_count)],
                                      a_controls[Wrap(l_span + 1, l_count)],
                                      a_controls[Wrap(l_span + 2, l_count)],
                                      l_t);
        }
    }

    /// <summary>
    /// A race track: its centre line, its guard rails' material and the lookup of cars on it.
    /// </summary>
    public class EvTrack
    {
        /// <summary>Segments searched on each side of the car's last one.</summary>
        public const int SEARCH_WINDOW = 60;
        /// <summary>A car is over the road while its centre is within the road's half width plus
        /// this margin, and between these heights above the road.</summary>
        public const float ROAD_MARGIN = 1.0f;
        public const float ROAD_MIN_HEIGHT = -5.0f;
        public const float ROAD_MAX_HEIGHT = 60.0f;

        private EvTrackLine m_line;
        private float m_guard_rails_friction;
        private float m_guard_rails_restitution;

        internal EvTrack(EvTrackData a_data)
        {
            m_line = new EvTrackLine(a_data);
            m_guard_rails_friction = a_data.m_guard_rails_friction;
            m_guard_rails_restitution = a_data.m_guard_rails_resitution;
        }

        internal EvTrackLine Line
        {
            get { return m_line; }
        }

        internal float GuardRailsFriction
        {
            get { return m_guard_rails_friction; }
        }

        internal float GuardRailsRestitution
        {
            get { return m_guard_rails_restitution; }
        }

        /// <summary>
        /// Finds the segment and displacement of the centre-line point nearest a car, searching near
        /// its last segment. When the car is over the road, they are written back (and kept on the
        /// body for the guard rails) and true is returned; otherwise they are left as they were.
        /// </summary>
        public bool GetCarTrackPositionOnSpline(Vector3 a_position, ref int a_segment, ref float a_displacement, Vector3 a_down, EvRigidBody a_body)
        {
            int l_segment;
            float l_displacement, l_lateral, l_height, l_width;
            Matrix l_frame;
            m_line.Locate(a_position, a_segment, SEARCH_WINDOW, out l_segment, out l_displacement, out l_lateral, out l_height, out l_width, out l_frame);
            if (Math.Abs(l_lateral) > l_width / 2 + ROAD_MARGIN || l_height < ROAD_MIN_HEIGHT || l_height > ROAD_MAX_HEIGHT)
            {
                return false;
            }
            a_segment = l_segment;
            a_displacement = l_displacement;
            if (a_body != null)
            {
                a_body.m_track_segment = l_segment;
            }
            return true;
        }

        public void GetTrackPositionMatrix(int a_segment, float a_displacement, out float a_width, out float a_length, out Matrix a_frame)
        {
            m_line.GetTrackPositionMatrix(a_segment, a_displacement, out a_width, out a_length, out a_frame);
        }

        public void Dispose()
        {
            m_line = null;
        }
    }
}
