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
