using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;

using EvSharedStruct;

namespace EvSharedStruct.Pipeline
{
    /// <summary>
    /// Light values and sky box name, then the object lists, mother ship, height map and turbo
    /// list as nested objects, in the order EvGraphicWorldSettingsReader reads them. A null member
    /// is written as null.
    /// </summary>
    [ContentTypeWriter]
    public class EvGraphicWorldSettingsWriter : ContentTypeWriter<EvGraphicWorldSettings>
    {
        protected override void Write(ContentWriter output, EvGraphicWorldSettings value)
        {
            output.Write(value.DIRECTIONAL_COLOR);
            output.Write(value.DIRECTIONAL_DIRECTION);
            output.Write(value.SKY_COLOR);
            output.Write(value.GROUND_COLOR);
            output.Write(value.HEMI_DIRECTION);
            output.Write(value.LIGHT_POSITION);
            output.Write(value.SKY_BOX_NAME);

            output.WriteObject(value.BACKGROUND_OBJECTS_LIST);
            output.WriteObject(value.ASTEROIDS_LIST);
            output.WriteObject(value.PLANETS_LIST);
            output.WriteObject(value.AI_SHIP_LIST);
            output.WriteObject(value.MOTHER_SHIP);
            output.WriteObject(value.HEIGHT_MAP);
            output.WriteObject(value.TURBO_OBJECTS_LIST);
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            return "EvSharedStruct.EvGraphicWorldSettingsReader, EvSharedStruct";
        }
    }

    /// <summary>
    /// World matrix then file name, for EvBackgroundSettingsReader.
    /// </summary>
    [ContentTypeWriter]
    public class EvBackgroundSettingsWriter : ContentTypeWriter<EvBackgroundSettings>
    {
        protected override void Write(ContentWriter output, EvBackgroundSettings value)
        {
            output.Write(value.WORLD_MATRIX);
            output.Write(value.FILE_NAME);
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            return "EvSharedStruct.EvBackgroundSettingsReader, EvSharedStruct";
        }
    }

    /// <summary>
    /// World matrix then file name, for EvAsteroidSettingsReader.
    /// </summary>
    [ContentTypeWriter]
    public class EvAsteroidSettingsWriter : ContentTypeWriter<EvAsteroidSettings>
    {
        protected override void Write(ContentWriter output, EvAsteroidSettings value)
        {
            output.Write(value.WORLD_MATRIX);
            output.Write(value.FILE_NAME);
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            return "EvSharedStruct.EvAsteroidSettingsReader, EvSharedStruct";
        }
    }

    /// <summary>
    /// World matrix then file name, for EvPlanetSettingsReader.
    /// </summary>
    [ContentTypeWriter]
    public class EvPlanetSettingsWriter : ContentTypeWriter<EvPlanetSettings>
    {
        protected override void Write(ContentWriter output, EvPlanetSettings value)
        {
            output.Write(value.WORLD_MATRIX);
            output.Write(value.FILE_NAME);
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            return "EvSharedStruct.EvPlanetSettingsReader, EvSharedStruct";
        }
    }

    /// <summary>
    /// World matrix then file name, for EvHeightMapSettingsReader.
    /// </summary>
    [ContentTypeWriter]
    public class EvHeightMapSettingsWriter : ContentTypeWriter<EvHeightMapSettings>
    {
        protected override void Write(ContentWriter output, EvHeightMapSettings value)
        {
            output.Write(value.WORLD_MATRIX);
            output.Write(value.FILE_NAME);
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            return "EvSharedStruct.EvHeightMapSettingsReader, EvSharedStruct";
        }
    }

    /// <summary>
    /// World matrix, side and type, for EvSpaceGameShipSettingsReader.
    /// </summary>
    [ContentTypeWriter]
    public class EvSpaceGameShipSettingsWriter : ContentTypeWriter<EvSpaceGameShipSettings>
    {
        protected override void Write(ContentWriter output, EvSpaceGameShipSettings value)
        {
            output.Write(value.WORLD_MATRIX);
            output.Write(value.SIDE);
            output.Write(value.TYPE);
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            return "EvSharedStruct.EvSpaceGameShipSettingsReader, EvSharedStruct";
        }
    }

    /// <summary>
    /// Only the world matrix, for EvTurboSettingsReader.
    /// </summary>
    [ContentTypeWriter]
    public class EvTurboSettingsWriter : ContentTypeWriter<EvTurboSettings>
    {
        protected override void Write(ContentWriter output, EvTurboSettings value)
        {
            output.Write(value.WORLD_MATRIX);
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            return "EvSharedStruct.EvTurboSettingsReader, EvSharedStruct";
        }
    }
}
