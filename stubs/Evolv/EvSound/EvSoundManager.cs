// Stand-in for the Evolv engine's sound manager (which wrapped XACT): silent. No cue is played, so
// every cue call returns null, which the callers handle.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;

namespace Evolv.EvSound
{
    public class EvSoundManager
    {
        /// <summary>Volume set for each category ("Music", "Default").</summary>
        private readonly Dictionary<string, float> m_volumes = new Dictionary<string, float>();

        /// <summary>Plays a non-positional cue: silent here, no cue.</summary>
        public Cue Play2DCue(string a_cue)
        {
            return null;
        }

        /// <summary>Plays a cue at a_emitter: silent here, no cue.</summary>
        public Cue Play3DCue(string a_cue, EvIAudioEmitter a_emitter)
        {
            return null;
        }

        /// <summary>Starts a music cue from the streamed wave bank: silent here, no cue.</summary>
        public Cue PlayGameMusic(string a_cue)
        {
            return null;
        }

        /// <summary>Keeps the volume of a category.</summary>
        public void SetVolume(string a_category, float a_volume)
        {
            m_volumes[a_category] = a_volume;
        }

        /// <summary>The volume kept for a category; full (1) until one is set.</summary>
        internal float GetVolume(string a_category)
        {
            float l_volume;
            return m_volumes.TryGetValue(a_category, out l_volume) ? l_volume : 1.0f;
        }

        /// <summary>Opens the streaming wave bank: there is none here.</summary>
        public void SetStreamedWaveBank(string a_file)
        {
        }

        /// <summary>Stops all cues: none is playing here.</summary>
        public void StopAll()
        {
        }
    }
}
