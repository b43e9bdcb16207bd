// Stand-in for XNA 3.1's Microsoft.Xna.Framework.Graphics.SpriteBlendMode, which MonoGame
// replaced with BlendState; SpriteBatchBlendModeExtensions hands each mode on to MonoGame.
namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// The blend modes that the game's sprite batches begin with.
    /// </summary>
    public enum SpriteBlendMode
    {
        None,
        AlphaBlend,
        Additive,
    }
}
