/*
 * Six particle systems derive from ParticleSystem. Each sets its texture name, its ranges for
 * speed, acceleration, lifetime, scale, particle count and rotation, and additive blending in
 * InitializeConstants. Most override PickRandomDirection to shape the spread. Both firework
 * systems replace the start height in InitializeParticle. PaintParticleSystem1 and
 * FireworksParticleSystem1 also cycle red and green in UpdateColors.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ParticleSample
{
    /// particle effects

    /// <summary>
    /// Common use:  a small number of bright particles
    /// </summary>
    public class SunParticleSystem : ParticleSystem
    {
        /// <summary>
        /// The effect count is passed unchanged to the base constructor.
        /// </summary>
        public SunParticleSystem(Game game, int howManyEffects)
            : base(game, howManyEffects)
        {
        }

        protected override void InitializeConstants()
        {

            m_textureFilename = "flare";

            minInitialSpeed = 20;
            maxInitialSpeed = 40;

            minAcceleration = -10;
            maxAcceleration = -30;

            minLifetime = 1.0f;
            maxLifetime = 2.8f;

            minScale = 0.05f;
            maxScale = .1f;

            // 300 to 500 particles per effect, far more than the paint systems, which use at most
            // 20.
            minNumParticles = 300;
            maxNumParticles = 500;

            minRotationSpeed = 0;
            maxRotationSpeed = 0;

            // Only this system and the two firework systems set endOfLifeSizePercentage; the
            // others keep the base value.
            endOfLifeSizePercentage = 10;

            // additive blending is very good at creating fiery effects.
            spriteBlendMode = SpriteBlendMode.Additive;
        }

        protected override Vector2 PickRandomDirection()
        {
            // The spread is wide across (-40 to 40) and nearly flat vertically (-2 to 2), so each
            // burst fans out sideways.
            float directionX = RandomBetween(-40, 40);
            float directionY = RandomBetween(-2, 2);
            return new Vector2(directionX, directionY);
        }  

    }
    /// <summary>
    /// Common use: Lots of soft particles with a little randomness
    /// </summary>
    public class PaintParticleSystem2 : ParticleSystem
    {
        public PaintParticleSystem2(Game game, int howManyEffects)
            : base(game, howManyEffects)
        {
        }

        protected override void InitializeConstants()
        {

            m_textureFilename = "Paint2";

            minInitialSpeed =1;
            maxInitialSpeed =4;

            minAcceleration = -6 ;
            maxAcceleration = -2 ;

            minLifetime = 0.8f ;
            maxLifetime = 1.5f ;

            minScale = .5f ;
            maxScale = 1f ;

            minNumParticles = 5;
            maxNumParticles = 10;

            minRotationSpeed =  MathHelper.ToRadians(8);
            maxRotationSpeed =  MathHelper.ToRadians(16);

            // additive blending is very good at creating fiery effects.
            spriteBlendMode = SpriteBlendMode.Additive;
        }

        protected override Vector2 PickRandomDirection()
        {
            // Both components run from -20 to 5, so directions lean toward negative x and y: left
            // and up in screen coordinates, where y grows downward.
            float directionX = RandomBetween(-20, 5);
            float directionY = RandomBetween(-20, 5);
            return new Vector2(directionX, directionY);
        }

    }
    /// <summary>
    /// Common use: Rising Burst, like fireworks
    /// </summary>
    public class FireworksParticleSystem2 : ParticleSystem
    {
        public FireworksParticleSystem2(Game game, int howManyEffects)
            : base(game, howManyEffects)
        {
        }

        protected override void InitializeConstants()
        {

            m_textureFilename = "Firework2";

            minInitialSpeed = 20;
            maxInitialSpeed = 30;

            minAcceleration = -15;
            maxAcceleration = -30;

            minLifetime = 2f;
            maxLifetime = 5f;

            minScale = .8f;
            maxScale = 1.5f;

            minNumParticles = 2;
            maxNumParticles = 4;

            minRotationSpeed = 0;
            maxRotationSpeed = 0;

            endOfLifeSizePercentage = 80;

            // additive blending is very good at creating fiery effects.
            spriteBlendMode = SpriteBlendMode.Additive;
        }

        protected override Vector2 PickRandomDirection()
        {
            // X is fixed at zero and Y runs from -2 to 0, so particles move straight up or stay
            // put.
            float directionX = 0;
            float directionY = RandomBetween(-2, 0);
            return new Vector2(directionX, directionY);
        }

        protected override void InitializeParticle(Particle p, Vector2 where)
        {
            where.Y = RandomBetween(0, 300);
	        base.InitializeParticle(p, where);
        }
    }


    /// <summary>
    /// Common use: long lived, rotating particles
    /// </summary>
    public class PaintParticleSystem1 : ParticleSystem
    {
        public PaintParticleSystem1(Game game, int howManyEffects)
            : base(game, howManyEffects)
        {
        }

        protected override void InitializeConstants()
        {

            m_textureFilename = "Paint1";
            minInitialSpeed = 2;
            maxInitialSpeed = 5;

            minAcceleration = 2;
            maxAcceleration = 5;

            minLifetime = 2f;
            maxLifetime = 6f;

            minScale = .2f;
            maxScale = 1.5f;

            minNumParticles = 10;
            maxNumParticles = 20;

            // some spinning looks better than no spinning
            minRotationSpeed = MathHelper.ToRadians(-10);
            maxRotationSpeed = MathHelper.ToRadians(10);

            spriteBlendMode = SpriteBlendMode.Additive;
        }

        protected override Vector2 PickRandomDirection()
        {
            // Y runs from -10 to 50, so most particles drift downward while x wobbles by at most 5
            // either way.
            float directionX = RandomBetween(-5, 5);
            float directionY = RandomBetween(-10, 50);
            
            return new Vector2(directionX,directionY);
        }
        /// <summary>
        /// Step added to red and green on each UpdateColors call; its sign flips whenever red
        /// reaches a bound.
        /// </summary>
        float m_fColorBias = 0.005f;
        /// <summary>
        /// Red and green both shift by 0.005 per update; the colour setters clamp to 0..1, so
        /// RedColor lands on either bound and the bias flips sign there.
        /// </summary>
        protected override void UpdateColors()
        {

            // Colors are fun!
            if (RedColor == 0f || RedColor == 1.0f)
            {
                // The flip comes before the add, so a colour sitting at a bound moves back inside:
                // at 1.0 the bias becomes -0.005, and red drops to 0.995.
                m_fColorBias = m_fColorBias * -1;
            }
            RedColor += m_fColorBias;
            // Green shares the bias but is never checked itself, so it simply follows red's
            // direction.
            GreenColor += m_fColorBias;
        }
    }
    /// <summary>
    /// A firework moving upwards with a burst
    /// </summary>
    public class FireworksParticleSystem1 : ParticleSystem
    {
        public FireworksParticleSystem1(Game game, int howManyEffects)
            : base(game, howManyEffects)
        {
            
        }

        protected override void InitializeConstants()
        {

            m_textureFilename = "Firework1";
            minInitialSpeed = 50;
            maxInitialSpeed = 80;

            minAcceleration = -15;
            maxAcceleration = -30;

            minLifetime = 1f;
            maxLifetime = 3;

            minScale = .05f;
            maxScale = .15f;

            minNumParticles = 200;
            maxNumParticles = 500;

            minRotationSpeed = 0;
            maxRotationSpeed = 0;

            endOfLifeSizePercentage = 100;

            // additive blending is very good at creating fiery effects.
            spriteBlendMode = SpriteBlendMode.Additive;
        }

        protected override Vector2 PickRandomDirection()
        {
            float directionX = 0;
            // The range is written high to low, from 0 to -5, so particles move upward or stay
            // still.
            float directionY = RandomBetween(0, -5);
            return new Vector2(directionX, directionY);
        }

        protected override void InitializeParticle(Particle p, Vector2 where)
        {
            where.Y = RandomBetween(400, 800);
            base.InitializeParticle(p, where);
        }
        /// <summary>
        /// This system has its own bias field, separate from PaintParticleSystem1's, so the two
        /// systems cycle their colours independently.
        /// </summary>
        float m_fColorBias = 0.005f;
        protected override void UpdateColors()
        {

            // Colors are fun!
            if (RedColor == 0f || RedColor == 1.0f)
            {
                m_fColorBias = m_fColorBias * -1;
            }
            RedColor += m_fColorBias;
            GreenColor += m_fColorBias;
        }
    }

    /// <summary>
    /// Slow, long-lived, large particles with only one to three per effect. There is no
    /// PickRandomDirection override, so the base direction is used.
    /// </summary>
    public class BackgroundParticle : ParticleSystem
    {
        public BackgroundParticle(Game game, int howManyEffects)
            : base(game, howManyEffects)
        {
        }

        protected override void InitializeConstants()
        {

            m_textureFilename = "BackgroundParticle1";

            // Initial speeds of 0.5 to 2 combined with lifetimes of 8 to 20 make the particles
            // drift slowly and linger.
            minInitialSpeed = 0.5f;
            maxInitialSpeed = 2f;

            minAcceleration = 1;
            maxAcceleration = 5;

            minLifetime = 8.0f;
            maxLifetime = 20.0f;

            minScale = 1.0f;
            maxScale = 5.0f;

            minNumParticles = 1;
            maxNumParticles = 3;

            // some spinning looks better than no spinning
            minRotationSpeed = -0.1f;
            maxRotationSpeed = 0.1f;


            // additive blending is very good at creating fiery effects.
            spriteBlendMode = SpriteBlendMode.Additive;
        }
    }
}
