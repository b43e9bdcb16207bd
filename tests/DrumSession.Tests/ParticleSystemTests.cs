/*
 * Tests particle systems directly, without the game driver: how many dots a burst adds and how the
 * pool caps them, when particles expire under Update, and the range of the paint system's colour
 * cycle. ActiveCount reads the private particle array, and Elapsed builds a GameTime that carries
 * only an elapsed step. Each test calls Initialize before adding or updating.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using ParticleSample;
using Xunit;

namespace DrumSession.Tests
{
    /// <summary>
    /// The rules of the particle effects: bursts, lifetimes and the colour cycle.
    /// </summary>
    public class ParticleSystemTests
    {
        static int ActiveCount(ParticleSystem system)
        {
            // Activity is counted over the whole private pool, free entries included, through the
            // field named m_particles.
            return CGameDriver.Field<Particle[]>(system, "m_particles").Count(particle => particle.Active);
        }

        static GameTime Elapsed(double dSeconds)
        {
            // Total time stays zero, so Update sees only the given step as the elapsed time.
            return new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(dSeconds));
        }

        [Fact]
        public void BurstStaysWithinItsRangeAndThePool()
        {
            // One to five dots a burst, room for two bursts.
            DotsParticleSystem3 dots = new DotsParticleSystem3(null, 2);
            dots.Initialize();
            // A freshly initialised system has no live particles until the first burst.
            Assert.False(dots.Active);

            dots.AddParticles(Vector2.Zero);
            Assert.InRange(ActiveCount(dots), 1, 5);
            for (int i = 0; i < 10; i++)
            {
                dots.AddParticles(Vector2.Zero);
            }
            // Eleven bursts of up to five dots could ask for 55 dots, yet no more than 10 may be
            // active at once.
            Assert.InRange(ActiveCount(dots), 1, 10);
        }

        [Fact]
        public void ParticlesDieAfterTheirLifetime()
        {
            DotsParticleSystem3 dots = new DotsParticleSystem3(null, 2);
            dots.Initialize();
            dots.AddParticles(new Vector2(100, 100));
            // After 0.4 s some dots are still alive; a further 1.2 s, 1.6 s in all, must have
            // expired every one of them.
            dots.Update(Elapsed(0.4));
            Assert.True(dots.Active);
            dots.Update(Elapsed(1.2));
            Assert.False(dots.Active);
        }

        [Fact]
        public void ColourCycleStaysWithinZeroAndOne()
        {
            PaintParticleSystem1 paint = new PaintParticleSystem1(null, 1);
            paint.Initialize();
            // fLowest starts at 1, the top of the range, and tracks the lowest red seen over 1000
            // steps of 0.016 s, about 16 s.
            float fLowest = 1;
            for (int i = 0; i < 1000; i++)
            {
                paint.Update(Elapsed(0.016));
                Assert.InRange(paint.RedColor, 0, 1);
                Assert.InRange(paint.GreenColor, 0, 1);
                fLowest = Math.Min(fLowest, paint.RedColor);
            }
            // Red must touch exactly 0 at some step and be above 0 at the end, so the cycle turns
            // back up instead of resting at its floor.
            Assert.Equal(0, fLowest);
            Assert.True(paint.RedColor > 0);
        }
    }
}
