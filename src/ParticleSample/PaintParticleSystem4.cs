using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ParticleSample
{
    /// <summary>
    /// Common use: blobs of paint rising and swelling
    /// </summary>
    public class PaintParticleSystem4 : ParticleSystem
    {
        public PaintParticleSystem4(Game game, int howManyEffects)
            : base(game, howManyEffects)
        {
        }

        protected override void InitializeConstants()
        {
            m_textureFilename = "Paint4";

            minInitialSpeed = 2;
            maxInitialSpeed = 4;

            minAcceleration = 1;
            maxAcceleration = 2;

            minLifetime = 2f;
            maxLifetime = 4f;

            minScale = .5f;
            maxScale = 1.2f;

            minNumParticles = 8;
            maxNumParticles = 16;

            minRotationSpeed = MathHelper.ToRadians(5);
            maxRotationSpeed = MathHelper.ToRadians(15);

            endOfLifeSizePercentage = 150;

            spriteBlendMode = SpriteBlendMode.AlphaBlend;
        }

        /// <summary>
        /// X in -5 to 5 and Y in -15 to 0, so the blobs rise with a little sideways drift.
        /// </summary>
        protected override Vector2 PickRandomDirection()
        {
            float directionX = RandomBetween(-5, 5);
            float directionY = RandomBetween(-15, 0);
            return new Vector2(directionX, directionY);
        }
    }
}
