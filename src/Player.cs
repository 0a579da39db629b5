/*
 * Drives the player character: while grounded, a touch drag aims a jump and its release sets the
 * launch velocity. Each Update then integrates motion through the Particle base, resolves contact
 * with every platform in Game1.Instance.mPlatforms and pays distance points. Draw uses the aim
 * that Update stores in mTrajectoryPlan to trace a dotted preview arc with a separate Particle,
 * stepping it until it falls below the screen.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using System;

namespace boro_jump
{
    public class Player : Particle
    {
        public bool mOnGround;
        private Texture2D mStandTexture;
        private Texture2D mUpTexture;
        private Vector2 mOffsetTexture;
        private Vector2 mGravity;
        private Vector2 mTrajectory;
        /// <summary>
        /// True from a Pressed touch until its Released touch, so the Moved and Released states
        /// that follow are read as the same drag.
        /// </summary>
        private bool mTouchSwitch;
        private Vector2 mLastPosition;
        private Vector2 mTrajectoryPlan;
        private Vector2 mTrajectoryPlanStart;
        private Texture2D mDotTexture;
        private Particle mDotParticle;

        public Player()
        {
            mStandTexture = Game1.Instance.Content.Load<Texture2D>("standhalf");
            // Subtracting this in Draw puts mPosition at the sprite's horizontal centre and 10
            // units below its vertical centre.
            mOffsetTexture = new Vector2(mStandTexture.Width/2.0f, mStandTexture.Height/2.0f + 10);
            mUpTexture = Game1.Instance.Content.Load<Texture2D>("uphalf");
            mOnGround = false;
            // Y grows downward, so a positive Y pulls the player down.
            mGravity = new Vector2(0, 600);
            mPosition = new Vector2(150,395);
            mLastPosition = mPosition;
            mInverseMass = 1.0;
            mTrajectoryPlan = Vector2.Zero;
            mTrajectoryPlanStart = Vector2.Zero;
            mDotTexture = Game1.Instance.Content.Load<Texture2D>("dot");
            mDotParticle = new Particle();
            // The preview dot falls under the same gravity as the player, so its arc matches the
            // real jump.
            mDotParticle.SetAcceleration(mGravity);
            mTouchSwitch = false;
        }

        public void Update(GameTime elapsedTime)
        {
            if (mOnGround) {
                TouchCollection touchCollection = TouchPanel.GetState();
                foreach (TouchLocation tl in touchCollection) {
                    if (!mTouchSwitch) {
                        if (tl.State == TouchLocationState.Pressed) {
                            mTrajectory = tl.Position;
                            mTrajectoryPlanStart = tl.Position;
                            mTouchSwitch = true;
                        }
                    }
                    else {
                        if (tl.State == TouchLocationState.Moved) {
                            mTrajectoryPlan = (tl.Position - mTrajectoryPlanStart)*2;
                        }
                        else
                        {
                            if (tl.State == TouchLocationState.Released)
                            {
                                // mTrajectory held the press point and now becomes twice the drag:
                                // for example, a press at (100,300) and a release at (150,200)
                                // give a velocity of (100,-200), which is up and to the right.
                                mTrajectory = (tl.Position - mTrajectory)*2;
                                mVelocity = mTrajectory;
                                mTrajectoryPlan = Vector2.Zero;
                                mTouchSwitch = false;
                            }
                        }
                    }
                }
            }

            // Check for collisions
            Integrate(elapsedTime);
            // Ground contact is worked out again each frame from the platform checks below.
            mOnGround = false;
            foreach (Platform plat in Game1.Instance.mPlatforms) {
                Vector2 collisionVector = plat.Collide(this);
                if (collisionVector != Vector2.Zero) {
                    mVelocity = Vector2.Zero;
                    // Collide returns how far the player sits past a surface: landing at Y 405 on
                    // a top at 400 gives (0,5), which moves Y back to 400.
                    mPosition = mPosition - collisionVector;
                    mOnGround = true;
                }
                // Tests the path to where the current velocity would carry the player in one more
                // step, so a fast fall stops before it passes through a thin platform between
                // frames.
                if (plat.CheckSegment(mPosition, GetNextIntegrate(elapsedTime)) != Vector2.Zero) {
                    mVelocity = Vector2.Zero;
                }
                // After the snap, Y equals the platform top, so Collide's strict bounds no longer
                // match; probing one unit lower keeps the player grounded while resting there.
                if (mVelocity.Y >= 0 && plat.CheckPoint(new Vector2(mPosition.X, mPosition.Y+1))) {
                    mOnGround = true;
                }
            }

            // Switch between usual gravity and the fact that we're on the ground
            if (!mOnGround)
                mAcceleration = mGravity;
            else mAcceleration = Vector2.Zero;

            // One point per four units of forward travel; the last position only advances by
            // the distance paid for, so leftover distance under 4 carries over.
            if (mPosition.X - mLastPosition.X >= 4) {
                // For example, 10 units of travel gives 2 points, and mLastPosition advances by 8.
                int points = (int)((mPosition.X - mLastPosition.X)/4);
                Game1.Instance.AddPoints(points, "", Vector2.Zero);
                mLastPosition.X += points * 4;
            }
        }

        public void Draw(SpriteBatch spriteBatch, GameTime elapsedTime)
        {
            // If on the way up, draw a jumping pose, else draw a standing pose
            if (mVelocity.Y < 0) {
                spriteBatch.Draw(mUpTexture, mPosition - mOffsetTexture + Game1.Instance.mCameraPosition, Color.White);
            }
            else {
                spriteBatch.Draw(mStandTexture, mPosition - mOffsetTexture + Game1.Instance.mCameraPosition, Color.White);
            }
            if (mTrajectoryPlan != Vector2.Zero) {
                mDotParticle.SetPosition(mPosition);
                mDotParticle.SetVelocity(mTrajectoryPlan);
                // A fixed 30 ms step spaces the dots evenly whatever the frame time, and the loop
                // ends only once gravity carries the dot past the screen height.
                GameTime newTime = new GameTime(elapsedTime.TotalGameTime, TimeSpan.FromSeconds(.03));
                while (mDotParticle.GetPosition().Y < Game1.Instance.mScreenSize.Y) {
                    spriteBatch.Draw(mDotTexture, mDotParticle.GetPosition() - new Vector2(4,4) + Game1.Instance.mCameraPosition, Color.White);
                    mDotParticle.Integrate(newTime);
                }
            }
        }
    }
}
