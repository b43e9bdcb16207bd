using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ParticleSample
{
    /// <summary>
    /// Common use: a wide burst that opens sideways and slows down
    /// </summary>
    public class FireworksParticleSystem4 : ParticleSystem
    {
        public FireworksParticleSystem4(Game game, int howManyEffects)
            : base(game, howManyEffects)
        {
        }

        protected override void InitializeConstants()
        {
            m_textureFilename = "Firework4";

            minInitialSpeed = 30;
            maxInitialSpeed = 50;

            minAcceleration = -10;
            maxAcceleration = -20;

            minLifetime = 1f;
            maxLifetime = 2.5f;

            minScale = .2f;
            maxScale = .5f;

            minNumParticles = 20;
            maxNumParticles = 40;

            minRotationSpeed = 0;
            maxRotationSpeed = 0;

            endOfLifeSizePercentage = 20;

            spriteBlendMode = SpriteBlendMode.Additive;
        }

        protected override Vector2 PickRandomDirection()
        {
            // X in -3 to 3 and Y in -1 to 0: a wide fan that opens sideways and slightly upward.
            float directionX = RandomBetween(-3, 3);
            float directionY = RandomBetween(-1, 0);
            return new Vector2(directionX, directionY);
        }

        /// <summary>
        /// The burst happens at a random height of 200 to 500; X is kept.
        /// </summary>
        protected override void InitializeParticle(Particle p, Vector2 where)
        {
            where.Y = RandomBetween(200, 500);
            base.InitializeParticle(p, where);
        }
    }
}
