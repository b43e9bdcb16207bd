// Stand-in for XNA 3.1's SpriteBatch.Begin(SpriteBlendMode), which MonoGame does not have; it
// hands each mode on to MonoGame's blend states.
namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// SpriteBatch.Begin with an XNA 3.1 blend mode.
    /// </summary>
    public static class SpriteBatchBlendModeExtensions
    {
        /// <summary>
        /// XNA 3.1's alpha blending was not premultiplied, so AlphaBlend is NonPremultiplied.
        /// </summary>
        public static void Begin(this SpriteBatch spriteBatch, SpriteBlendMode blendMode)
        {
            BlendState blendState;
            switch (blendMode)
            {
                case SpriteBlendMode.None:
                    blendState = BlendState.Opaque;
                    break;
                case SpriteBlendMode.Additive:
                    blendState = BlendState.Additive;
                    break;
                default:
                    blendState = BlendState.NonPremultiplied;
                    break;
            }
            spriteBatch.Begin(SpriteSortMode.Deferred, blendState);
        }
    }
}
