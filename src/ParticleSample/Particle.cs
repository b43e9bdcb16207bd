/*
 * Holds one particle's motion and lifetime. Initialize resets it for reuse with a random starting
 * rotation from ParticleSystem.RandomBetween, each Update advances it by dt seconds, and Active
 * reports whether its time has not yet run out.
 */
namespace ParticleSample
{
    using Microsoft.Xna.Framework;

    public class Particle
    {
        #region Fields

        public Vector2 Position;
        public Vector2 Velocity;
        public Vector2 Acceleration;

        private float lifetime, timeSinceStart;
        private float scale;
        private float rotation;
        private float rotationSpeed;

        #endregion

        #region Public Properties

        public float Lifetime
        {
            get { return lifetime; }
            set { lifetime = value; }
        }

        public float TimeSinceStart
        {
            get { return timeSinceStart; }
            set { timeSinceStart = value; }
        }

        public float Scale
        {
            get { return scale; }
            set { scale = value; }
        }

        public float Rotation
        {
            get { return rotation; }
            set { rotation = value; }
        }

        public float RotationSpeed
        {
            get { return rotationSpeed; }
            set { rotationSpeed = value; }
        }

        /// <summary>
        /// True while elapsed time is below Lifetime; with Lifetime 1 and dt 0.25, four updates
        /// reach exactly 1.0 and the particle turns inactive, and a Lifetime of 0 is inactive from
        /// the start.
        /// </summary>
        public bool Active
        {
            get { return TimeSinceStart < Lifetime; }
        }

        #endregion

        #region Public Methods

        public void Initialize(Vector2 position, Vector2 velocity, Vector2 acceleration, float lifetime, float scale, float rotationSpeed)
        {
            this.Position = position;
            this.Velocity = velocity;
            this.Acceleration = acceleration;
            this.Lifetime = lifetime;
            this.Scale = scale;
            this.RotationSpeed = rotationSpeed;

            this.TimeSinceStart = 0;

            this.Rotation = ParticleSystem.RandomBetween(0, MathHelper.TwoPi);
        }

        /// <summary>
        /// Velocity is updated before position, so the move uses the new velocity: from rest with
        /// Acceleration 10 and dt 0.1, Velocity becomes 1 and Position moves 0.1.
        /// </summary>
        public void Update(float dt)
        {
            this.Velocity += this.Acceleration * dt;
            this.Position += this.Velocity * dt;
            this.Rotation += this.RotationSpeed * dt;

            this.TimeSinceStart += dt;
        }
        #endregion
    }
}
