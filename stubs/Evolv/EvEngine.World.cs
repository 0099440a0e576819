// Stand-in for the Evolv engine's race world: world and track content, the physics world stepped
// each frame, turbo pads, the camera state, models and particle systems (which draw nothing).
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using EvSharedStruct;
using Evolv.EvCameras;
using Evolv.EvGraphics;
using Evolv.EvGraphics.EvParticles;
using Evolv.EvPhysics;
using Evolv.EvTracks;

namespace Evolv
{
    public partial class EvEngine
    {
        /// <summary>
        /// A turbo pad is this box (width, height, length) centred on its world matrix, in the
        /// matrix's own units.
        /// </summary>
        public static readonly Vector3 TURBO_PAD_SIZE = new Vector3(20.0f, 10.0f, 20.0f);

        private EvPhysicsWorld m_physics_world;
        private EvGraphicWorldSettings m_world_settings;
        private EvTrack m_track;

        public EvCameraManager CameraManager { get; private set; }

        /// <summary>Centre line of the current track, set by CreateTrack.</summary>
        public EvTrackLine TrackLine { get; private set; }

        /// <summary>While true, the physics world does not move.</summary>
        public bool PauseWorld { get; set; }

        partial void InitializeWorld()
        {
            CameraManager = new EvCameraManager();
            m_physics_world = new EvPhysicsWorld();
        }

        partial void UpdateWorld(GameTime a_game_time)
        {
            if (!PauseWorld)
            {
                m_physics_world.Step(a_game_time, m_track);
            }
        }

        /// <summary>Loads the world's settings (worlds/&lt;name&gt;), with its turbo pads.</summary>
        public void CreateWorld(string a_world_name, ContentManager a_content)
        {
            m_world_settings = a_content.Load<EvGraphicWorldSettings>(Path.Combine(EvDirectories.ContentDirectory, "worlds/" + a_world_name));
        }

        /// <summary>Loads a track (tracks/&lt;name&gt;), builds its centre line and guard rails.</summary>
        public EvTrack CreateTrack(string a_track_file, ContentManager a_content)
        {
            EvTrackData l_data = a_content.Load<EvTrackData>(Path.Combine(EvDirectories.ContentDirectory, "tracks/" + a_track_file));
            m_track = new EvTrack(l_data);
            TrackLine = m_track.Line;
            return m_track;
        }

        /// <summary>The skybox draws nothing.</summary>
        public void CreateSkybox(string a_skybox_name, ContentManager a_content)
        {
        }

        /// <summary>The world is ready once CreateWorld and CreateTrack have run.</summary>
        public void LoadWorld()
        {
        }

        /// <summary>Drops the world, the track and the bodies.</summary>
        public void ResetGameWorld()
        {
            m_physics_world.Clear();
            m_world_settings = null;
            m_track = null;
            TrackLine = null;
            CameraManager.Target = null;
        }

        public EvParticlesSystem CreateParticleSystem(string a_name, ContentManager a_content)
        {
            return new EvParticlesSystem();
        }

        public EvModel CreateModel(string a_file, ContentManager a_content)
        {
            return new EvModel();
        }

        /// <summary>
        /// Adds a box body of the given mass and size (full extents) to the physics world.
        /// </summary>
        public EvCollisionBox AddPhysicObject(float a_mass, Vector3 a_box_size, Vector3 a_position, Quaternion an_orientation, Vector3 a_velocity, bool an_activated, Vector3 an_angular_velocity)
        {
            EvRigidBody l_body = new EvRigidBody(a_mass, a_box_size);
            l_body.Position = a_position;
            l_body.Orientation = an_orientation;
            l_body.Velocity = a_velocity;
            l_body.AngularVelocity = an_angular_velocity;
            EvCollisionBox l_box = new EvCollisionBox(l_body);
            l_box.Activated = an_activated;
            m_physics_world.m_boxes.Add(l_box);
            return l_box;
        }

        /// <summary>Registers a force applied to the body at every physics step.</summary>
        public void AddForce(EvCollisionBox a_box, EvForce a_force)
        {
            m_physics_world.m_forces.Add(new KeyValuePair<EvCollisionBox, EvForce>(a_box, a_force));
        }

        /// <summary>True when the position lies on one of the world's turbo pads.</summary>
        public bool CheckTrackTurboes(Vector3 a_position)
        {
            if (m_world_settings == null || m_world_settings.TURBO_OBJECTS_LIST == null)
            {
                return false;
            }
            foreach (EvTurboSettings l_turbo in m_world_settings.TURBO_OBJECTS_LIST)
            {
                Vector3 l_local = Vector3.Transform(a_position, Matrix.Invert(l_turbo.WORLD_MATRIX));
                if (System.Math.Abs(l_local.X) <= TURBO_PAD_SIZE.X / 2 && System.Math.Abs(l_local.Y) <= TURBO_PAD_SIZE.Y / 2
                    && System.Math.Abs(l_local.Z) <= TURBO_PAD_SIZE.Z / 2)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>Switches the camera to another type (no transition is shown).</summary>
        public void SetNextCameraState(EvCameraManager.CameraType a_type, GameTime a_game_time)
        {
            CameraManager.Type = a_type;
        }
    }
}
