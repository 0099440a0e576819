/*
 * Rebuilds an EvParticlesSettings from compiled content. It reads the effect, the technique name
 * and the particle count, then the emitter timing, angle, speed and blend values, and finally the
 * loop flag. Stored angles are in degrees and are turned into radians on load, and the particle
 * life is turned into a TimeSpan. After reading, the yaw range is adjusted so it never runs
 * backwards.
 */
using System;

using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;

namespace EvSharedStruct
{
    public class EvParticlesSettingsReader : ContentTypeReader<EvParticlesSettings>
    {
        protected override EvParticlesSettings Read(ContentReader input, EvParticlesSettings existingInstance)
        {
            EvParticlesSettings result = new EvParticlesSettings();

            result.m_effect = input.ReadObject<Microsoft.Xna.Framework.Graphics.Effect>();
            result.m_technique_name = input.ReadString();
            result.m_max_particles_count = input.ReadInt32();
            // The single stored here counts seconds, so 1.5 becomes a TimeSpan of one and a half
            // seconds.
            result.m_life = TimeSpan.FromSeconds(input.ReadSingle()); 
            result.m_emitter_velocity = input.ReadSingle();
            // Yaw and pitch limits are stored in degrees and converted, so 90 becomes about 1.5708
            // radians.
            result.m_min_yaw = MathHelper.ToRadians(input.ReadSingle());
            result.m_max_yaw = MathHelper.ToRadians(input.ReadSingle());
            result.m_min_pitch = MathHelper.ToRadians(input.ReadSingle());
            result.m_max_pitch = MathHelper.ToRadians(input.ReadSingle());
            result.m_distance_from_point_of_emission = input.ReadSingle();
            result.m_min_speed = input.ReadSingle();
            result.m_max_speed = input.ReadSingle();
            result.m_source_blend = input.ReadObject<Microsoft.Xna.Framework.Graphics.Blend>();
            result.m_destination_blend = input.ReadObject<Microsoft.Xna.Framework.Graphics.Blend>();
            result.m_particle_period = input.ReadSingle();
            result.m_emmission_duration = input.ReadSingle();
            result.m_emmiter_life_cycle = input.ReadSingle();
            result.m_loop = input.ReadBoolean();
            // If the yaw range crosses zero, one full turn is added to the maximum. For example, a
            // minimum of 350° and a maximum of 10° become about 6.109 and 6.458 radians, which
            // gives a continuous 20° span.
            if (result.m_max_yaw < result.m_min_yaw)
                result.m_max_yaw += MathHelper.TwoPi;

            return result;
        }
    }
}
