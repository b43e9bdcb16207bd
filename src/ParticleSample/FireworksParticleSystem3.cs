using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ParticleSample
{
    /// <summary>
    /// Common use: a shower of sparks falling from the top of the screen
    /// </summary>
    public class FireworksParticleSystem3 : ParticleSystem
    {
        public FireworksParticleSystem3(Game game, int howManyEffects)
            : base(game, howManyEffects)
        {
        }

        protected override void InitializeConstants()
        {
            m_textureFilename = "Firework3";

            minInitialSpeed = 20;
            maxInitialSpeed = 40;

            // Positive: the sparks speed up as they fall.
            minAcceleration = 5;
            maxAcceleration = 10;

            minLifetime = 2f;
            maxLifetime = 4f;

            minScale = .1f;
            maxScale = .3f;

            minNumParticles = 30;
            maxNumParticles = 60;

            minRotationSpeed = 0;
            maxRotationSpeed = 0;

            endOfLifeSizePercentage = 50;

            spriteBlendMode = SpriteBlendMode.Additive;
        }

        protected override Vector2 PickRandomDirection()
        {
            // A little sideways drift and Y in 0 to 2, so the sparks fall at different speeds.
            float directionX = RandomBetween(-1, 1);
            float directionY = RandomBetween(0, 2);
            return new Vector2(directionX, directionY);
        }

        /// <summary>
        /// The shower starts near the top (Y 0 to 100), whatever the trigger's Y; X is kept.
        /// </summary>
        protected override void InitializeParticle(Particle p, Vector2 where)
        {
            where.Y = RandomBetween(0, 100);
            base.InitializeParticle(p, where);
        }
    }
}
