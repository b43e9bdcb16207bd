/*
 * Sets up a particle system whose textured sprites are drawn with normal alpha blending. It passes
 * the effect count straight to ParticleSystem and fills in the inherited settings in
 * InitializeConstants.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace ParticleSample
{
    /// <summary>
    /// Custom particle system for making a continuous stream of
    /// sun sparkle particles, with no launcher.
    /// </summary>
    public class SunParticleSystem3 : ParticleSystem
    {
        public SunParticleSystem3(Game game, int howManyEffects)
            :
            base(game, howManyEffects) { }


        protected override void InitializeConstants()
        {
            m_textureFilename = "sun2";

            minInitialSpeed = 10;
            maxInitialSpeed = 20;

            // Both acceleration bounds are negative, as they are in the second system.
            minAcceleration = -1;
            maxAcceleration = -3;

            minLifetime = .8f;
            maxLifetime = 1.5f;

            minScale = .8f;
            maxScale = 2f;

            minNumParticles = 3;
            maxNumParticles = 8;

            // The degree values are converted to radians, giving about 0.17 to 0.26 radians.
            minRotationSpeed = MathHelper.ToRadians(10);
            maxRotationSpeed = MathHelper.ToRadians(15); 

            spriteBlendMode = SpriteBlendMode.AlphaBlend;

        } // InitializeConstants

    }
}
