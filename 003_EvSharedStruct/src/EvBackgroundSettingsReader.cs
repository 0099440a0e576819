/*
 * Rebuilds an EvBackgroundSettings from compiled content by reading a world matrix followed by a
 * file name string.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;

namespace EvSharedStruct
{
    public class EvBackgroundSettingsReader : ContentTypeReader<EvBackgroundSettings>
    {
        protected override EvBackgroundSettings Read(ContentReader input, EvBackgroundSettings existingInstance)
        {
            EvBackgroundSettings result = new EvBackgroundSettings();

            // The reads must stay in the same order as the matching writer, or later fields
            // receive the wrong bytes.
            result.WORLD_MATRIX = input.ReadMatrix();
            result.FILE_NAME = input.ReadString();

            return result;
        }
    }
}
