/*
 * Checks Particle's motion step: position moves by the old velocity, then the velocity is damped
 * by 0.999 and the acceleration plus any force times inverse mass is added. An infinite mass or a
 * zero-length frame leaves the particle unchanged.
 */
using System;
using Microsoft.Xna.Framework;
using Xunit;

namespace boro_jump.Tests
{
    public class ParticleTests
    {
        static GameTime Frame(double seconds)
        {
            // Only the elapsed time matters; the total time is zero.
            return new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(seconds));
        }

        [Fact]
        public void StepMovesByVelocityThenDampsAndAccelerates()
        {
            Particle particle = new Particle();
            particle.SetPosition(new Vector2(10, 20));
            particle.SetVelocity(new Vector2(100, -50));
            particle.SetAcceleration(new Vector2(0, 600));

            // 10 + 100 × 0.1 = 20 and 20 − 50 × 0.1 = 15; the prediction leaves the particle where
            // it is.
            Assert.Equal(new Vector2(20, 15), particle.GetNextIntegrate(Frame(0.1)));
            Assert.Equal(new Vector2(10, 20), particle.GetPosition());

            particle.Integrate(Frame(0.1));

            Assert.Equal(new Vector2(20, 15), particle.GetPosition());
            Assert.Equal(100 * 0.999f, particle.GetVelocity().X, 3);
            // The velocity is damped first, then 600 × 0.1 = 60 is added.
            Assert.Equal(-50 * 0.999f + 60, particle.GetVelocity().Y, 3);

            // A force adds force times inverse mass to the acceleration of the next step.
            particle.SetMass(2);
            particle.AddForce(new Vector2(200, 0));
            particle.Integrate(Frame(0.1));
            // A 200 force on mass 2 adds 100 × 0.1 = 10, on top of a second damping.
            Assert.Equal(100 * 0.999f * 0.999f + 10, particle.GetVelocity().X, 3);
        }

        [Fact]
        public void InfiniteMassAndEmptyFrameChangeNothing()
        {
            Particle particle = new Particle();
            particle.SetVelocity(new Vector2(100, 100));
            particle.SetAcceleration(new Vector2(0, 600));

            particle.Integrate(Frame(0));
            particle.SetInverseMass(0);
            // With inverse mass zero, Integrate moves nothing even at speed 100.
            particle.Integrate(Frame(0.1));

            Assert.Equal(Vector2.Zero, particle.GetPosition());
            Assert.Equal(new Vector2(100, 100), particle.GetVelocity());
            // The prediction also stays at the current position.
            Assert.Equal(Vector2.Zero, particle.GetNextIntegrate(Frame(0.1)));
        }
    }
}
