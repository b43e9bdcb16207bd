/*
 * Sets up an additive burst of dot particles drawn with the "Dot4" texture. The
 * InitializeConstants override supplies only the tuning values, and all particle behavior comes
 * from ParticleSystem. Each setting is a min/max pair, such as 1 to 8 particles and a speed of 5
 * to 20.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ParticleSample
{
    /// <summary>
    /// Subclass of the ParticleSystem class which implements an additive burst
    /// of dot particles.
    /// </summary>
    public class DotsParticleSystem4 : ParticleSystem
    {

        public DotsParticleSystem4(Game game, int howManyEffects)
            : base(game, howManyEffects)
        {
        }


        protected override void InitializeConstants()
        {
            m_textureFilename = @"Dot4";

            minInitialSpeed = 5.0f;
            maxInitialSpeed = 20.0f;

            minAcceleration = 15;
            maxAcceleration = 20;

            minLifetime = 1.0f;
            maxLifetime = 2.5f;

            minScale = .1f;
            maxScale = 3f;


            endOfLifeSizePercentage = 10;

            minNumParticles = 1;
            maxNumParticles = 8;

            // ToRadians turns the 10 to 20 degree range into radians.
            minRotationSpeed = MathHelper.ToRadians(10.0f);
            maxRotationSpeed = MathHelper.ToRadians(20.0f);

            // Additive blending brightens the spots where dots overlap.
            spriteBlendMode = SpriteBlendMode.Additive;
        }
    }

}
