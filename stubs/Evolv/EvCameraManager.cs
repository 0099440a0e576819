// Stand-in for the Evolv camera manager (Evolv.EvCameras): keeps the game camera's state (target,
// offsets, stiffness, up, camera type); nothing is drawn, so no view is computed.
using Microsoft.Xna.Framework;
using Evolv.EvGraphics;

namespace Evolv.EvCameras
{
    public class EvCameraManager
    {
        public enum CameraType
        {
            FOLLOW,
            CHASE,
            CHASECAMERA
        }

        /// <summary>Camera position relative to the target, in the target's frame.</summary>
        public Vector3 CameraOffset;
        /// <summary>Point looked at, relative to the target, in the target's frame.</summary>
        public Vector3 TargetShift;
        /// <summary>Spring stiffness of the follow camera.</summary>
        public float Stiffness;
        /// <summary>The followed model.</summary>
        public EvModel Target;
        public Vector3 Up = Vector3.Up;

        private CameraType m_type = CameraType.CHASECAMERA;

        public CameraType Type
        {
            get { return m_type; }
            internal set { m_type = value; }
        }
    }
}
