using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ParticleSample
{
    /// <summary>
    /// Custom particle system for a small, quick puff of dots.
    /// </summary>
    public class DotsParticleSystem1 : ParticleSystem
    {
        public DotsParticleSystem1(Game game, int howManyEffects)
            : base(game, howManyEffects)
        {
        }

        /// <summary>
        /// Two to six slow dots that live under a second and shrink to half their size; they keep
        /// the base class's random direction.
        /// </summary>
        protected override void InitializeConstants()
        {
            m_textureFilename = "Dot1";

            minInitialSpeed = 5f;
            maxInitialSpeed = 15f;

            minAcceleration = 2f;
            maxAcceleration = 6f;

            minLifetime = .4f;
            maxLifetime = 1f;

            minScale = .3f;
            maxScale = 1.5f;

            endOfLifeSizePercentage = 50;

            minNumParticles = 2;
            maxNumParticles = 6;

            minRotationSpeed = 0;
            maxRotationSpeed = 0;

            spriteBlendMode = SpriteBlendMode.Additive;
        }
    }
}
