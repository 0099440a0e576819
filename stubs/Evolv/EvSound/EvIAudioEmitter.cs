// Stand-in for the Evolv engine's 3D audio emitter interface (what a positional cue follows).
using System;
using Microsoft.Xna.Framework;

namespace Evolv.EvSound
{
    public interface EvIAudioEmitter
    {
        Vector3 Position { get; }
        Vector3 Forward { get; }
        Vector3 Up { get; }
        Vector3 Velocity { get; }
    }
}
