using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ParticleSample
{
    /// <summary>
    /// Custom particle system for a slow spread of large, turning dots.
    /// </summary>
    public class DotsParticleSystem2 : ParticleSystem
    {
        public DotsParticleSystem2(Game game, int howManyEffects)
            : base(game, howManyEffects)
        {
        }

        /// <summary>
        /// One to four dots that live 1 to 2 s and grow by half again; alpha blending keeps
        /// overlaps from brightening.
        /// </summary>
        protected override void InitializeConstants()
        {
            m_textureFilename = "Dot2";

            minInitialSpeed = 10f;
            maxInitialSpeed = 25f;

            minAcceleration = -2f;
            maxAcceleration = -6f;

            minLifetime = 1f;
            maxLifetime = 2f;

            minScale = .5f;
            maxScale = 2.5f;

            endOfLifeSizePercentage = 150;

            minNumParticles = 1;
            maxNumParticles = 4;

            minRotationSpeed = -MathHelper.PiOver4;
            maxRotationSpeed = MathHelper.PiOver4;

            spriteBlendMode = SpriteBlendMode.AlphaBlend;
        }
    }
}
