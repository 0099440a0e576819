using Microsoft.Xna.Framework;

namespace EvSharedStruct
{
    /// <summary>
    /// A space ship placed by its world matrix; side and type are free-form strings.
    /// </summary>
    public class EvSpaceGameShipSettings
    {
        public Matrix WORLD_MATRIX = Matrix.Identity;
        public string SIDE = "";
        public string TYPE = "";
    }
}
