using Microsoft.Xna.Framework;

namespace boro_jump
{
    public class Particle
    {
        //
        // mPosition is the standard place that the object (in this case a player) is during the current time step
        // mVelocity is the velocity of the particle which is numerically integrated into the position.
        // mAcceleration is the total acceleration on the object, when applied to the velocity and integrated
        // mForceAccum accumulates the forces over the clock cycle, and at the end of the cycle applies them to the acceleration and velocity
        // mDamping is a minor bleeding off drag over time to ensure that the velocity does not get too high and the position "explode" (and simultaneously spin up the CPU)
        // mInverseMass is stored to avoid the relatively high cost of division at run-time
        // mRotation is a Vector2 in implicitly degrees, but is a Vector2 so that it can easily be converted into a Vector3 for 3D land.
        //
        protected Vector2 mPosition;
        protected Vector2 mVelocity;
        protected Vector2 mAcceleration;
        protected Vector2 mForceAccum;
        protected double mDamping;
        protected double mInverseMass;
        protected Vector2 mRotation;

        //
        // NAME: Particle
        // PARAMETERS: none
        // RETURN: instance of particle
        //
        public Particle()
        {
            // we set the damping and inversemass values to prevent against completely void motions based on uninitialized values
            mDamping = .999f;
            // Inverse mass 1 gives unit mass; zero or less is treated as infinite mass and
            // Integrate does nothing.
            mInverseMass = 1;
        }

        //
        // NAME: GetPosition
        // PARAMETERS: none
        // RETURN: Vector2 of position
        //
        public Vector2 GetPosition()
        {
            return mPosition;
        }

        //
        // NAME: SetPosition
        // PARAMETERS: Vector2 - position in worldspace
        // RETURN: none
        //
        public void SetPosition(Vector2 Position)
        {
            mPosition = Position;
        }

        //
        // NAME: Move
        // PARAMETERS: Vector2 - vector representing the movement an object in worldspace
        //
        public void Move(Vector2 Movement)
        {
            mPosition = mPosition + Movement;
        }

        //
        // NAME: GetVelocity
        // PARAMETERS: none
        // RETURN: Vector2 represents the velocity of the object
        // CALLED BY: Platform.Collide
        //
        public Vector2 GetVelocity()
        {
            return mVelocity;
        }

        //
        // NAME: SetVelocity
        // PARAMETERS: Vector2 sets the velocity of the particle
        // CALLED BY: Player.Draw
        //
        public void SetVelocity(Vector2 Velocity)
        {
            mVelocity = Velocity;
        }

        //
        // NAME: AddVelocity
        // PARAMETERS: Vector2 velocity added to the particle
        //
        public void AddVelocity(Vector2 AddedVel)
        {
            mVelocity = mVelocity + AddedVel;
        }

        //
        // NAME: GetAcceleration
        // PARAMETERS: none
        //
        public Vector2 GetAcceleration()
        {
            return mAcceleration;
        }

        //
        // NAME: SetAcceleration
        // PARAMETERS: Vector2 sets the acceleration of the particle
        //
        public void SetAcceleration(Vector2 Acceleration)
        {
            mAcceleration = Acceleration;
        }

        //
        // NAME: AddAcceleration
        // PARAMETERS: Vector2 acceleration added to the particle
        //
        public void AddAcceleration(Vector2 AddedAccel)
        {
            mAcceleration = mAcceleration + AddedAccel;
        }

        //
        // NAME: GetForceAccum
        // PARAMETERS: none
        //
        public Vector2 GetForceAccum()
        {
            return mForceAccum;
        }

        //
        // NAME: SetForceAccum
        // PARAMETERS: Vector2 sets the accumulated force of the particle
        //
        public void SetForceAccum(Vector2 ForceAccum)
        {
            mForceAccum = ForceAccum;
        }

        //
        // NAME: AddForce
        // PARAMETERS: Vector2 force of this frame
        //
        public void AddForce(Vector2 Force)
        {
            mForceAccum = mForceAccum + Force;
        }

        //
        // NAME: ClearAccumulator
        // PARAMETERS: none
        //
        private void ClearAccumulator()
        {
            mForceAccum = Vector2.Zero;
        }

        //
        // NAME: GetDamping
        // PARAMETERS: none
        //
        public double GetDamping()
        {
            return mDamping;
        }

        //
        // NAME: SetDamping
        // PARAMETERS: damping rate
        //
        public void SetDamping(double Damping)
        {
            mDamping = Damping;
        }

        //
        // NAME: HasFiniteMass
        // PARAMETERS: none
        //
        public bool HasFiniteMass()
        {
            // A negative inverse mass is reported as not finite, matching the <= 0 checks in
            // Integrate.
            return (mInverseMass > 0) ? true : false;
        }

        //
        // NAME: GetInverseMass
        // PARAMETERS: none
        //
        public double GetInverseMass()
        {
            return mInverseMass;
        }

        //
        // NAME: GetMass
        // PARAMETERS: none
        //
        public double GetMass()
        {
            // An inverse mass of zero gives infinity here.
            return 1.0 / mInverseMass;
        }

        //
        // NAME: SetInverseMass
        // PARAMETERS: inverse mass
        //
        public void SetInverseMass(double InverseMass)
        {
            mInverseMass = InverseMass;
        }

        //
        // NAME: SetMass
        // PARAMETERS: mass
        //
        public void SetMass(double Mass)
        {
            // A mass of zero gives infinite inverse mass, and a negative mass gives a negative
            // inverse mass, which Integrate then treats as immovable.
            mInverseMass = 1 / Mass;
        }

        //
        // NAME: GetRotation
        // PARAMETERS: none
        //
        public Vector2 GetRotation()
        {
            return mRotation;
        }

        //
        // NAME: SetRotation
        // PARAMETERS: Vector2 rotation
        //
        public void SetRotation(Vector2 Rotation)
        {
            mRotation = Rotation;
        }

        //
        // NAME: Rotate
        // PARAMETERS: vector2 rotation
        //
        public void Rotate(Vector2 Rotation)
        {
            mRotation += Rotation;
        }

        //
        // NAME: Integrate
        // PARAMETERS: the elapsed time
        // RETURN: none
        // CALLED BY: Player.Update
        //
        public void Integrate(GameTime elapsedTime)
        {
            float delta;
            Vector2 resultingAcc;

            // check for infinite mass
            if (mInverseMass <= 0.0f) return;

            // work out the duration of the frame in seconds
            delta = elapsedTime.ElapsedGameTime.Milliseconds/ 1000.0f;
            if (delta <= 0.0f) return;

            // work out the acceleration and accumulate the forces
            resultingAcc = mAcceleration;
            resultingAcc += mForceAccum * (float)mInverseMass;

            // update the position based on the current velocity
            mPosition += mVelocity * delta;

            // update velocity based on acceleration and damping
            mVelocity = (mVelocity * (float)mDamping) + (resultingAcc * delta);

            // clear accumulator
            ClearAccumulator();
        }

        //
        // NAME: GetNextIntegrate
        // PARAMETERS: elapsedTime - the time step
        // RETURN: The next position vector used for segment collisions
        // CALLED BY: Player.Update
        //
        public Vector2 GetNextIntegrate(GameTime elapsedTime)
        {
            Vector2 resulting_pos = mPosition;
            float delta;

            // check for infinite mass
            if (mInverseMass <= 0.0f) return resulting_pos;

            // work out the duration of the frame in seconds
            delta = elapsedTime.ElapsedGameTime.Milliseconds/ 1000.0f;
            if (delta <= 0.0f) return resulting_pos;

            resulting_pos += mVelocity * delta;

            return resulting_pos;
        }
    }
}
