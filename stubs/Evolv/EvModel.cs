// Stand-in for the Evolv 3D models and particles (Evolv.EvGraphics, Evolv.EvGraphics.EvParticles):
// a model is its world matrix; particle systems and emitters keep their state. Nothing is loaded
// or drawn.
using Microsoft.Xna.Framework;

namespace Evolv.EvGraphics
{
    public class EvModel
    {
        public Matrix World = Matrix.Identity;

        public Vector3 Position
        {
            get { return World.Translation; }
        }

        /// <summary>Draws nothing.</summary>
        public void Draw(GameTime a_game_time)
        {
        }

        public void Dispose()
        {
        }
    }
}

namespace Evolv.EvGraphics.EvParticles
{
    public class EvParticlesSystem
    {
        public bool Visible = true;

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Emits (nothing) into a system; the game moves it along with the car.
    /// </summary>
    public class EvParticlesEmitter
    {
        public EvParticlesSystem System;
        public Matrix Orientation = Matrix.Identity;

        public EvParticlesEmitter(EvParticlesSystem a_system)
        {
            System = a_system;
        }

        public void Start(Vector3 a_position, GameTime a_game_time)
        {
        }

        public void Update(GameTime a_game_time, Vector3 a_position)
        {
        }
    }
}
