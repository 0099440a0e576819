/*
 * Track description shared by editor and game: control points, width markers, road materials and
 * physics values. The control points and width markers are serialised by the content pipeline.
 * Road objects and background objects are marked to be skipped, so they exist only in memory.
 * TrackPoint and TrackWidth implement IEvEditable, so the editor can select and name them. Their
 * Rotate methods do nothing, and a point's visibility is fixed.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace EvSharedStruct
{

    public class EvTrackData
    {
        public List<TrackPoint> m_track_points = new List<TrackPoint>();
        public List<TrackWidth> m_track_width = new List<TrackWidth>();

        /// <summary>
        /// ContentSerializerIgnore leaves this list out of compiled content, so after a load it is
        /// just the empty list created here.
        /// </summary>
        [ContentSerializerIgnore]
        public List<RoadObject> m_road_objects = new List<RoadObject>();
        [ContentSerializerIgnore]
        public List<BackGroundObject> m_background_objects = new List<BackGroundObject>();

        /// <summary>
        /// These defaults apply whenever content does not supply a value, for example when a track
        /// is built from the Vector3 array constructor.
        /// </summary>
        public int   m_smooth_values_count = 100;
        public float m_default_road_width  = 1f;

        public float m_guard_rails_friction = 1.0f;
        public float m_guard_rails_resitution = 1.0f;

        /// <summary>
        /// Asset paths are relative to the content root; the doubled backslash is a C# escape for a
        /// single separator.
        /// </summary>
        public string m_road_texture_name = "Track\\Road";
        public string m_road_normal_name = "Track\\RoadNormal";
        public string m_back_road_texture_name = "Track\\RoadBack";
        public string m_back_road_normal_name = "Track\\RoadNormal";
        public string m_guard_rail_texture_name = "Track\\Leitplanke";
        public string m_guard_rail_normal_name = "Track\\LeitplankeNormal";

        public const float ROAD_WIDTH_SCALE = 60;
        public const float MIN_ROAD_WIDTH = 0.05f;
        public const float MAX_ROAD_WIDTH = 10f;

        public EvTrackData() { }

        /// <summary>
        /// Each position becomes its own TrackPoint, appended in array order, so the array order
        /// sets the order of the points along the track. Width markers are left empty.
        /// </summary>
        public EvTrackData(Vector3[] a_points)
        {
            for (int i = 0; i < a_points.Length; ++i)
            {
                TrackPoint point = new TrackPoint(a_points[i]);
                m_track_points.Add(point);
            }
        }

        [Serializable]
        public class TrackPoint : IEvEditable
        {
            /// <summary>
            /// FlattenContent writes the vector's components directly inside the point's element
            /// instead of nesting them under a separate element.
            /// </summary>
            [ContentSerializer(FlattenContent = true)]
            public Vector3 m_point = Vector3.Zero;

            public TrackPoint() { }
            public TrackPoint(Vector3 a_position) 
            {
                m_point = a_position;
            }

            #region IEvEditable Members

            public void Rotate(EvSharedEnum.EvEditorAxe an_axe ,float mouse_move)
            {
            }

            public string Name
            {
                get {return "TrackPoint"; }
            }

            /// <summary>
            /// Visibility is never serialised. The getter always returns true and the setter
            /// discards its value, so a track point cannot be hidden.
            /// </summary>
            [ContentSerializerIgnore]
            public bool Visible
            {
                get { return true; }
                set { }
            }

            #endregion
        }

        [Serializable]
        public class TrackWidth : IEvEditable
        {
            public Vector3 m_position;
            public float   m_width;

            public TrackWidth() { }
            public TrackWidth(Vector3 a_position, float a_width) { m_position = a_position; m_width = a_width; }

            #region IEvEditable Members

            public void Rotate(EvSharedEnum.EvEditorAxe an_axe ,float mouse_move)
            {
            }

            public string Name
            {
                get { return "TrackWidth"; }
            }

            #endregion
        }

        [Serializable]
        public class RoadObject
        {
            /// <summary>
            /// Tunnel is 0, so a RoadObject built with the parameterless constructor has that type.
            /// </summary>
            public enum RoadObjectType { Tunnel = 0, Palms, Laterns, Reset };
            public RoadObjectType m_object_type;
            public Vector3 m_position;
            
            public RoadObject() { }

            public RoadObject(RoadObjectType a_type, Vector3 a_position) 
            {
                m_object_type = a_type;
                m_position = a_position;
            }
        }

        [Serializable]
        public class BackGroundObject
        {
            /// <summary>
            /// A model asset name paired with the world transform used to place it.
            /// </summary>
            public string m_model_name;
            public Matrix m_world_matrix;

            public BackGroundObject() { }
            public BackGroundObject(string a_model_name, Matrix a_matrix) { m_model_name = a_model_name; m_world_matrix = a_matrix; }
        }
    }
}
