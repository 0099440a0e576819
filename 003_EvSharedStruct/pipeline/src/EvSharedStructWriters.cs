using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;

using EvSharedStruct;

/*
 * Content writers for the shared structures the game loads. Each one writes exactly what its
 * runtime reader in EvSharedStruct reads, in the same order, and names that reader.
 */
namespace EvSharedStruct.Pipeline
{
    /// <summary>
    /// Races, championships and cars lists, for WipeZeroSettingsReader. The list items have no
    /// reader of their own and go through the reflective writer.
    /// </summary>
    [ContentTypeWriter]
    public class WipeZeroSettingsWriter : ContentTypeWriter<WipeZeroSettings>
    {
        protected override void Write(ContentWriter output, WipeZeroSettings value)
        {
            output.WriteObject(value.m_races_info);
            output.WriteObject(value.m_championship_info);
            output.WriteObject(value.m_car_info);
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            return "EvSharedStruct.WipeZeroSettingsReader, EvSharedStruct";
        }
    }

    /// <summary>
    /// String, string, two 32-bit integers and the display name, for RaceSettingsReader.
    /// </summary>
    [ContentTypeWriter]
    public class RaceSettingsWriter : ContentTypeWriter<RaceSettings>
    {
        protected override void Write(ContentWriter output, RaceSettings value)
        {
            output.Write(value.m_RaceFileName);
            output.Write(value.m_RaceSkybox);
            output.Write(value.m_RaceNbLap);
            output.Write(value.m_RaceNbCheckpoints);
            output.Write(value.Race_Name);
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            return "EvSharedStruct.RaceSettingsReader, EvSharedStruct";
        }
    }

    /// <summary>
    /// The list of race names with its type entry, for ChampionshipSettingsReader.
    /// </summary>
    [ContentTypeWriter]
    public class ChampionshipSettingsWriter : ContentTypeWriter<ChampionshipSettings>
    {
        protected override void Write(ContentWriter output, ChampionshipSettings value)
        {
            output.WriteObject(value.m_ChampionshipRacesNames);
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            return "EvSharedStruct.ChampionshipSettingsReader, EvSharedStruct";
        }
    }

    /// <summary>
    /// Shape path, handling values, reactor positions and system, contact physics and bounding
    /// box as raw values, for CarSettingsReader.
    /// </summary>
    [ContentTypeWriter]
    public class CarSettingsWriter : ContentTypeWriter<CarSettings>
    {
        protected override void Write(ContentWriter output, CarSettings value)
        {
            output.Write(value.m_CarShapeFilePath);
            output.Write(value.m_CarMass);
            output.Write(value.m_CarMaxSpeed);
            output.Write(value.m_CarAcceleration);
            output.Write(value.m_CarTurningAngle);
            output.Write(value.m_CarGrip);
            output.Write(value.m_CarMaxThrust);
            output.Write(value.m_CarBoost);
            output.Write(value.m_CarEmitterReactor);
            output.Write(value.m_CarEmitterReactor2);
            output.Write(value.m_CarReactorSystem);
            output.Write(value.m_CarFriction);
            output.Write(value.m_CarRestitution);
            output.Write(value.m_CarBoundingBox);
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            return "EvSharedStruct.CarSettingsReader, EvSharedStruct";
        }
    }

    /// <summary>
    /// Every value is written with its type entry, since EvTrackDataReader reads each one through
    /// ReadObject; restitution comes before friction.
    /// </summary>
    [ContentTypeWriter]
    public class EvTrackDataWriter : ContentTypeWriter<EvTrackData>
    {
        protected override void Write(ContentWriter output, EvTrackData value)
        {
            output.WriteObject(value.m_track_points);
            output.WriteObject(value.m_track_width);

            output.WriteObject(value.m_smooth_values_count);
            output.WriteObject(value.m_default_road_width);

            output.WriteObject(value.m_guard_rails_resitution);
            output.WriteObject(value.m_guard_rails_friction);

            output.WriteObject(value.m_road_texture_name);
            output.WriteObject(value.m_road_normal_name);

            output.WriteObject(value.m_back_road_texture_name);
            output.WriteObject(value.m_back_road_normal_name);

            output.WriteObject(value.m_guard_rail_texture_name);
            output.WriteObject(value.m_guard_rail_normal_name);
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            return "EvSharedStruct.EvTrackDataReader, EvSharedStruct";
        }
    }

    /// <summary>
    /// One point, with its type entry, for EvTrackPointDataReader.
    /// </summary>
    [ContentTypeWriter]
    public class EvTrackPointDataWriter : ContentTypeWriter<EvTrackData.TrackPoint>
    {
        protected override void Write(ContentWriter output, EvTrackData.TrackPoint value)
        {
            output.WriteObject(value.m_point);
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            return "EvSharedStruct.EvTrackPointDataReader, EvSharedStruct";
        }
    }

    /// <summary>
    /// Position then width, each with its type entry, for EvTrackWidthDataReader.
    /// </summary>
    [ContentTypeWriter]
    public class EvTrackWidthDataWriter : ContentTypeWriter<EvTrackData.TrackWidth>
    {
        protected override void Write(ContentWriter output, EvTrackData.TrackWidth value)
        {
            output.WriteObject(value.m_position);
            output.WriteObject(value.m_width);
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            return "EvSharedStruct.EvTrackWidthDataReader, EvSharedStruct";
        }
    }
}
