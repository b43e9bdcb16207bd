using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ParticleSample
{
    /// <summary>
    /// Base class of the particle effects. The owner drives it directly: constructor, Initialize,
    /// LoadContent, then Update and Draw every frame and AddParticles for each burst. Subclasses
    /// give the texture and the ranges in InitializeConstants.
    /// </summary>
    public abstract class ParticleSystem
    {
        #region Fields

        /// <summary>
        /// Shared by every system, by Particle.Initialize and by the screens.
        /// </summary>
        private static readonly Random m_random = new Random();

        private Game m_game;

        /// <summary>
        /// How many bursts of maxNumParticles can be on screen at once.
        /// </summary>
        private int m_iHowManyEffects;

        /// <summary>
        /// Made in Initialize; a particle is free for reuse once it is inactive.
        /// </summary>
        private Particle[] m_particles;

        private Texture2D m_texture;
        private Vector2 m_origin;
        private SpriteBatch m_spriteBatch;

        private float m_fRedColor = 1f;
        private float m_fGreenColor = 1f;
        private float m_fBlueColor = 1f;

        // Set by the subclasses in InitializeConstants.
        protected string m_textureFilename;

        protected float minInitialSpeed;
        protected float maxInitialSpeed;

        protected float minAcceleration;
        protected float maxAcceleration;

        protected float minLifetime;
        protected float maxLifetime;

        protected float minScale;
        protected float maxScale;

        protected int minNumParticles;
        protected int maxNumParticles;

        protected float minRotationSpeed;
        protected float maxRotationSpeed;

        /// <summary>
        /// Size at the end of a particle's life, as a percentage of its start size.
        /// </summary>
        protected float endOfLifeSizePercentage = 100;

        protected SpriteBlendMode spriteBlendMode;

        #endregion

        #region Properties

        /// <summary>
        /// Content name of the texture; set after Initialize to override the subclass's choice.
        /// </summary>
        public string TextureName
        {
            get { return m_textureFilename; }
            set { m_textureFilename = value; }
        }

        /// <summary>
        /// Tint, 0 to 1; values outside are clamped, so they land exactly on 0 or 1.
        /// </summary>
        public float RedColor
        {
            get { return m_fRedColor; }
            set { m_fRedColor = MathHelper.Clamp(value, 0f, 1f); }
        }

        public float GreenColor
        {
            get { return m_fGreenColor; }
            set { m_fGreenColor = MathHelper.Clamp(value, 0f, 1f); }
        }

        public float BlueColor
        {
            get { return m_fBlueColor; }
            set { m_fBlueColor = MathHelper.Clamp(value, 0f, 1f); }
        }

        /// <summary>
        /// True while any particle is still alive.
        /// </summary>
        public bool Active
        {
            get
            {
                foreach (Particle p in m_particles)
                {
                    if (p.Active)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        #endregion

        #region Initialization

        protected ParticleSystem(Game game, int howManyEffects)
        {
            m_game = game;
            m_iHowManyEffects = howManyEffects;
        }

        /// <summary>
        /// Reads the subclass's constants and makes the pool: room for howManyEffects bursts of
        /// maxNumParticles each.
        /// </summary>
        public void Initialize()
        {
            InitializeConstants();

            m_particles = new Particle[m_iHowManyEffects * maxNumParticles];
            for (int i = 0; i < m_particles.Length; i++)
            {
                m_particles[i] = new Particle();
            }
        }

        /// <summary>
        /// Loads the texture named by TextureName through the game's content manager.
        /// </summary>
        public void LoadContent()
        {
            m_texture = m_game.Content.Load<Texture2D>(m_textureFilename);
            m_origin = new Vector2(m_texture.Width / 2f, m_texture.Height / 2f);
            m_spriteBatch = new SpriteBatch(m_game.GraphicsDevice);
        }

        /// <summary>
        /// Sets the texture, the blend mode and the min/max ranges.
        /// </summary>
        protected abstract void InitializeConstants();

        /// <summary>
        /// A random unit vector. Overrides may return longer or shorter vectors: the length is not
        /// normalised away, it scales the particle's speed and acceleration.
        /// </summary>
        protected virtual Vector2 PickRandomDirection()
        {
            float angle = RandomBetween(0, MathHelper.TwoPi);
            return new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
        }

        /// <summary>
        /// Starts a particle at where, moving and accelerating along PickRandomDirection, with
        /// values drawn from the ranges.
        /// </summary>
        protected virtual void InitializeParticle(Particle p, Vector2 where)
        {
            Vector2 direction = PickRandomDirection();

            float velocity = RandomBetween(minInitialSpeed, maxInitialSpeed);
            float acceleration = RandomBetween(minAcceleration, maxAcceleration);
            float lifetime = RandomBetween(minLifetime, maxLifetime);
            float scale = RandomBetween(minScale, maxScale);
            float rotationSpeed = RandomBetween(minRotationSpeed, maxRotationSpeed);

            p.Initialize(where, velocity * direction, acceleration * direction, lifetime, scale, rotationSpeed);
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Starts a burst of minNumParticles to maxNumParticles particles, as many as there are
        /// free slots.
        /// </summary>
        public void AddParticles(Vector2 where)
        {
            int numParticles = m_random.Next(minNumParticles, maxNumParticles + 1);

            for (int i = 0; i < m_particles.Length && numParticles > 0; i++)
            {
                if (!m_particles[i].Active)
                {
                    InitializeParticle(m_particles[i], where);
                    numParticles--;
                }
            }
        }

        /// <summary>
        /// Called once per Update; the default keeps the colours as they are.
        /// </summary>
        protected virtual void UpdateColors()
        {
        }

        public void Update(GameTime gameTime)
        {
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;

            foreach (Particle p in m_particles)
            {
                if (p.Active)
                {
                    p.Update(dt);
                }
            }

            UpdateColors();
        }

        /// <summary>
        /// Draws the live particles centred on their positions, fading in and out over their life
        /// and growing or shrinking linearly to endOfLifeSizePercentage of their start size.
        /// </summary>
        public void Draw(GameTime gameTime)
        {
            m_spriteBatch.Begin(spriteBlendMode);

            foreach (Particle p in m_particles)
            {
                if (!p.Active)
                {
                    continue;
                }

                // 0 at birth, 1 at death; alpha peaks at 1 half way through.
                float normalizedLifetime = p.TimeSinceStart / p.Lifetime;
                float alpha = 4 * normalizedLifetime * (1 - normalizedLifetime);
                Color color = new Color(RedColor, GreenColor, BlueColor, alpha);
                float scale = p.Scale * MathHelper.Lerp(1f, endOfLifeSizePercentage / 100f, normalizedLifetime);

                m_spriteBatch.Draw(m_texture, p.Position, null, color, p.Rotation, m_origin, scale, SpriteEffects.None, 0f);
            }

            m_spriteBatch.End();
        }

        #endregion

        #region Helpers

        /// <summary>
        /// A random value between min and max, in either order.
        /// </summary>
        public static float RandomBetween(float min, float max)
        {
            return min + (float)m_random.NextDouble() * (max - min);
        }

        #endregion
    }
}
