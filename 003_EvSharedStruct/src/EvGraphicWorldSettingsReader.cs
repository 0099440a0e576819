/*
 * Rebuilds an EvGraphicWorldSettings from compiled content. Lighting colours, directions and the
 * sky box name are read first as primitives. After them come the nested object lists and single
 * objects, each handed back to the content pipeline for decoding. The sequence of reads has to
 * match the writer exactly, since the stream carries no field names.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;

namespace EvSharedStruct
{
    public class EvGraphicWorldSettingsReader : ContentTypeReader<EvGraphicWorldSettings>
    {
        protected override EvGraphicWorldSettings Read(ContentReader input, EvGraphicWorldSettings existingInstance)
        {
            EvGraphicWorldSettings result = new EvGraphicWorldSettings();
            
            result.DIRECTIONAL_COLOR = input.ReadVector3();
            result.DIRECTIONAL_DIRECTION = input.ReadVector3();
            result.SKY_COLOR = input.ReadVector4();
            result.GROUND_COLOR = input.ReadVector4();
            result.HEMI_DIRECTION = input.ReadVector3();
            result.LIGHT_POSITION = input.ReadVector3();
            result.SKY_BOX_NAME = input.ReadString();

            // ReadObject hands each nested list or object to whichever reader is registered for
            // its type, so those readers must also be available at load time.
            result.BACKGROUND_OBJECTS_LIST = input.ReadObject<List<EvBackgroundSettings>>();
            result.ASTEROIDS_LIST = input.ReadObject<List<EvAsteroidSettings>>();
            result.PLANETS_LIST = input.ReadObject<List<EvPlanetSettings>>();
            result.AI_SHIP_LIST = input.ReadObject<List<EvSpaceGameShipSettings>>();
            result.MOTHER_SHIP = input.ReadObject<EvSpaceGameShipSettings>();
            result.HEIGHT_MAP = input.ReadObject<EvHeightMapSettings>();
            result.TURBO_OBJECTS_LIST = input.ReadObject<List<EvTurboSettings>>();

            return result;
        }
    }
}
