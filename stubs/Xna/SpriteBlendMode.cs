// Stand-in for XNA 3.1's SpriteBlendMode, which MonoGame replaced with BlendState.
namespace Microsoft.Xna.Framework.Graphics
{
    public enum SpriteBlendMode
    {
        None,
        AlphaBlend,
        Additive,
    }
}
