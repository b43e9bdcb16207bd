using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ParticleSample
{
    /// <summary>
    /// Common use: a splash of paint spreading out on all sides
    /// </summary>
    public class PaintParticleSystem3 : ParticleSystem
    {
        public PaintParticleSystem3(Game game, int howManyEffects)
            : base(game, howManyEffects)
        {
        }

        protected override void InitializeConstants()
        {
            m_textureFilename = "Paint3";

            minInitialSpeed = 2;
            maxInitialSpeed = 6;

            minAcceleration = 1;
            maxAcceleration = 3;

            minLifetime = 1.5f;
            maxLifetime = 3f;

            minScale = .3f;
            maxScale = 1.2f;

            minNumParticles = 5;
            maxNumParticles = 15;

            minRotationSpeed = -MathHelper.ToRadians(10);
            maxRotationSpeed = MathHelper.ToRadians(10);

            spriteBlendMode = SpriteBlendMode.Additive;
        }

        /// <summary>
        /// Both components fall in -10 to 10, so the splash spreads evenly on all sides.
        /// </summary>
        protected override Vector2 PickRandomDirection()
        {
            float directionX = RandomBetween(-10, 10);
            float directionY = RandomBetween(-10, 10);
            return new Vector2(directionX, directionY);
        }
    }
}
