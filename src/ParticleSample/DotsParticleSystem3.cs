/*
 * Configures one dot particle effect by filling the base ParticleSystem's tuning fields in
 * InitializeConstants. The class adds nothing else to the base class.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace ParticleSample
{
    /// <summary>
    /// Custom particle system for creating dot effects
    /// </summary>
    public class DotsParticleSystem3 : ParticleSystem
    {
        /// <summary>
        /// howManyEffects is passed through unchanged; GameplayScreen creates this system with 2.
        /// </summary>
        public DotsParticleSystem3(Game game, int howManyEffects)
            : base(game, howManyEffects) 	
        {
        }

        protected override void InitializeConstants()
        {
            m_textureFilename = "Dot3";

            minInitialSpeed = 5f;
            maxInitialSpeed = 10f;

            minAcceleration = 1f;
            maxAcceleration = 5f;

            minLifetime = .5f;
            maxLifetime = 1.5f;

            minScale = .2f;
            maxScale = 3.0f; 

            minNumParticles = 1;
            maxNumParticles = 5;

            minRotationSpeed = -MathHelper.PiOver4;
            maxRotationSpeed = MathHelper.PiOver4;

           spriteBlendMode = SpriteBlendMode.AlphaBlend;
        }
    }
}
