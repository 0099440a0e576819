/*
 * Placement of a turbo object, holding only its world transform.
 */
using Microsoft.Xna.Framework;
namespace EvSharedStruct
{
    public class EvTurboSettings
    {
        public Matrix WORLD_MATRIX = Matrix.Identity;
    }
}
