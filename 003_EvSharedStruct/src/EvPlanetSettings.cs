/*
 * Placement of a planet model: a world transform plus its asset file name.
 */
using Microsoft.Xna.Framework;

namespace EvSharedStruct
{
    public class EvPlanetSettings
    {
        public Matrix WORLD_MATRIX = Matrix.Identity;
        public string FILE_NAME = "";

    }
}
