/*
 * Sets up a particle system whose textured sprites are blended additively. It passes the effect
 * count straight to ParticleSystem and fills in the inherited settings in InitializeConstants.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace ParticleSample
{
    /// <summary>
    /// Custom particle system for making a continuous stream of
    /// sun sparkle particles, with no launcher.
    /// </summary>
    public class SunParticleSystem4 : ParticleSystem
    {

        public SunParticleSystem4(Game game, int howManyEffects)
            :
            base(game, howManyEffects) { }


        protected override void InitializeConstants()
        {
            m_textureFilename = "sun3";

            minInitialSpeed = 10;
            maxInitialSpeed = 20;

            // Unlike the second and third systems, both acceleration bounds here are positive.
            minAcceleration = 1;
            maxAcceleration = 2;

            minLifetime = 1.5f;
            maxLifetime = 2.5f;

            minScale = .5f;
            maxScale = 2f;

            minNumParticles = 1;
            maxNumParticles = 4;

            // Rotation speed stays within one degree either way, about ±0.0175 radians.
            minRotationSpeed = -MathHelper.ToRadians(1);
            maxRotationSpeed = MathHelper.ToRadians(1);

            spriteBlendMode = SpriteBlendMode.Additive;

        } // InitializeConstants
    }
}
