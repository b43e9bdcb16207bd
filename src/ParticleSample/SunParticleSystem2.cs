/*
 * Sets up a particle system whose textured sprites are blended additively. It passes the effect
 * count straight to ParticleSystem and fills in the inherited settings in InitializeConstants.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace ParticleSample
{
    /// <summary>
    /// Custom particle system for making a continuous stream of
    /// sun sparkle particles, with no launcher.
    /// </summary>
    public class SunParticleSystem2 : ParticleSystem
    {
        public SunParticleSystem2(Game game, int howManyEffects)
            : 
            base(game, howManyEffects) { }


        protected override void InitializeConstants()
        {
            m_textureFilename = "sun";

            minInitialSpeed = 10;
            maxInitialSpeed = 70;

            minAcceleration = -5;
            maxAcceleration = -20;

            minLifetime = .5f;
            maxLifetime = 1f;

            minScale = 1f;
            maxScale = 2f;

            minNumParticles = 2;
            maxNumParticles = 10;

            // Rotation speeds range from -45 to +90 degrees, given in radians.
            minRotationSpeed = -MathHelper.PiOver4;
            maxRotationSpeed = MathHelper.PiOver2;

            // Additive blending adds colours, so overlapping particles brighten.
            spriteBlendMode = SpriteBlendMode.Additive;
        }
    }
}
