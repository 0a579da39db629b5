using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace boro_jump
{
    public class Platform
    {
        // 
        // These are basic member attributes.
        // mPosition ............... world location of the center of the platform
        // mSize ................... rectangle dimensions of the platform in world units
        // mTexture ................ the texture which is shown when in game on the screen
        // mRectangle .............. the onscreen rectangle (encompasses only visible part)
        // mLanded ................. whether or not the player has landed on the platform
        //
        Vector2 mPosition;
        Vector2 mSize;
        Texture2D mTexture;
        Rectangle mRectangle;
        bool mLanded;

        //
        // NAME: GetRectangle
        // PARAMETERS: None
        // RETURN: Collision rectangle in actual world units
        //
        public Rectangle GetRectangle()
        {
            return mRectangle;
        }

        // 
        // NAME: GetPosition
        // PARAMETERS: None
        // RETURN: Position of platform ( y is measured downward)
        //
        public Vector2 GetPosition()
        {
            return mPosition;
        }

        //
        // NAME: SetPosition
        // PARAMETERS: Position vector for platform
        // RETURN: none
        //
        public void SetPosition(Vector2 position)
        {
            mPosition = position;
            mRectangle.X = (int)position.X;
            mRectangle.Y = (int)position.Y;
        }

        //
        // NAME: Platform
        // PARAMETERS: none
        // RETURN: Platform instance
        //
        public Platform()
        {
            mPosition = new Vector2(100, 100);
            mSize = new Vector2(100, 16);
            // The plain constructor builds its own solid white texture sized to mSize, so it needs
            // the graphics device ready.
            mTexture = new Texture2D(Game1.Instance.GraphicsDevice, (int)mSize.X, (int)mSize.Y);
            Color[] data = new Color[(int)mSize.X * (int)mSize.Y];
            for (int i = 0; i < data.Length; ++i) data[i] = Color.White;
            mTexture.SetData(data);
            mRectangle = new Rectangle((int)mPosition.X, (int)mPosition.Y, mTexture.Width, mTexture.Height);
            mLanded = false;
        }

        //
        // NAME: Platform
        // PARAMETERS: The world rectangle of the platform
        // RETURN: Platform instance
        //
        public Platform(Rectangle rectangle)
        {
            mPosition = new Vector2(rectangle.X, rectangle.Y);
            mSize = new Vector2(rectangle.Width, rectangle.Height);
            mTexture = Game1.Instance.Content.Load<Texture2D>("platform");
            mRectangle = new Rectangle((int)mPosition.X, (int)mPosition.Y, rectangle.Width, rectangle.Height);
            mLanded = false;
        }

        //
        // NAME: Update
        // PARAMETERS: GameTime since last update
        // RETURN: none
        //
        public void Update(GameTime elapsedTime)
        {

        }

        //
        // NAME: Draw
        // PARAMETERS: The spriteBatch used for drawing the platform
        //     and the gametime since the last draw
        // RETURN: none
        //
        public void Draw(SpriteBatch spriteBatch, GameTime elapsedTime)
        {
            // draw the platform texture at its position relative to the camera
            spriteBatch.Draw(mTexture, new Rectangle((int) (mPosition.X + Game1.Instance.mCameraPosition.X), (int) (mPosition.Y + Game1.Instance.mCameraPosition.Y), mRectangle.Width, mRectangle.Height), Color.White);
        }

        //
        // NAME: Collide
        // PARAMETERS: The player that is being tested for collision against the platform
        // RETURN: The amount the player should be translated to avoid the collision
        // CALLED BY: Player.Update
        //
        public Vector2 Collide(Player player)
        {
            int middle;
            // The player position is tested strictly inside the rectangle, so a player resting
            // exactly on the top edge (Y == mRectangle.Y) does not count as colliding here.
            if (player.GetPosition().Y > mRectangle.Y && player.GetPosition().Y < mRectangle.Y+mRectangle.Height) {
                if (player.GetPosition().X > mRectangle.X && player.GetPosition().X < mRectangle.X+mRectangle.Width) {
                    // Moving upward means the player hit the underside, so the returned offset is
                    // negative and Player.Update subtracts it, pushing the player down to the
                    // bottom edge.
                    if (player.GetVelocity().Y < 0) return new Vector2(0, player.GetPosition().Y-(mRectangle.Y+mRectangle.Height));
                    // Landing points are awarded once per platform; mLanded also blocks the skip
                    // bonus below for the same platform.
                    if (!mLanded)
                    {
                        // For a width of 100 the middle is X + 50 and the precision zone is the
                        // open range from X + 40 to X + 60, one tenth of the width either side.
                        middle = mRectangle.X + (int)(mRectangle.Width / 2f);
                        // The width ratio is evaluated before the multiply, so if it is an integer
                        // division, a platform wider than the start width scores zero and a
                        // narrower one gets only whole multiples.
                        if (player.GetPosition().X > middle - mRectangle.Width / 10 && player.GetPosition().X < middle + mRectangle.Width / 10)
                            Game1.Instance.AddPoints((int)(1.5f * (Game1.Instance.mPlatformStartWidth / mRectangle.Width) * Game1.Instance.mBaseLandPoints), "Precision Landing", player.GetPosition() - new Vector2(35, 100));
                        else
                            Game1.Instance.AddPoints((int)((Game1.Instance.mPlatformStartWidth / mRectangle.Width) * Game1.Instance.mBaseLandPoints), "Landing", player.GetPosition() - new Vector2(25, 100));
                        mLanded = true;
                    }
                    // Positive offset equal to the depth below the top edge; subtracting it puts
                    // the player exactly on the top surface.
                    return new Vector2(0, player.GetPosition().Y - mRectangle.Y);
                }
            }
            // Passing wholly to the right of a platform never touched counts as a skip, paying
            // double the landing score.
            if (!mLanded && player.GetPosition().X > mRectangle.X+mRectangle.Width) {
                mLanded = true;
                Game1.Instance.AddPoints((int)(2f * (Game1.Instance.mPlatformStartWidth / mRectangle.Width) * Game1.Instance.mBaseLandPoints), "Platform Skip", new Vector2(mRectangle.X + mRectangle.Width * 0.75f, mRectangle.Y - 16));
            }
            // Zero means no push-out; Player.Update treats a zero vector as no collision.
            return Vector2.Zero;
        }

        //
        // NAME: CheckSegment
        // PARAMETERS: Two points making up a line segment to be checked against the platform
        // RETURN: A collision point if it exists, Zero vector if not
        // CALLED BY: Player.Update
        //
        public Vector2 CheckSegment(Vector2 point0, Vector2 point1)
        {
            bool xIn = false;
            bool yIn = false;

            if (point0.X > mRectangle.X && point0.X < mRectangle.X + mRectangle.Width) xIn = true;
            if (point1.X > mRectangle.X && point1.X < mRectangle.X + mRectangle.Width) xIn = true;
            // Both Y tests need the segment to cross the full thickness, so a segment ending
            // inside the platform does not count; the horizontal test needs only one end inside.
            if (point0.Y < mRectangle.Y && point1.Y > mRectangle.Y + mRectangle.Height) yIn = true;
            if (point1.Y < mRectangle.Y && point0.Y > mRectangle.Y + mRectangle.Height) yIn = true;

            if (xIn && yIn) {
                // The collision point is where the segment crosses the edge it enters through.
                float edge = (point0.Y < mRectangle.Y) ? mRectangle.Y : mRectangle.Y + mRectangle.Height;
                return Vector2.Lerp(point0, point1, (edge - point0.Y) / (point1.Y - point0.Y));
            }

            return Vector2.Zero;
        }

        //
        // NAME: CheckPoint
        // PARAMETERS: The world point to be tested for collision with the platform
        // RETURN: Whether or not there was a collision
        // CALLED BY: Player.Update
        //
        public bool CheckPoint(Vector2 point)
        {
            if (point.Y > mRectangle.Y && point.Y < mRectangle.Y + mRectangle.Height){
                if (point.X > mRectangle.X && point.X < mRectangle.X + mRectangle.Width) {
                    return true;
                }
            }
            return false;
        }
    }
}
