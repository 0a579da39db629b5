/*
 * Runs an endless side-scrolling jump game as an XNA Game with three states: menu, play and game
 * over. During play, Update keeps the camera locked to the player and removes platforms once they
 * pass the left edge. It also spawns new platforms ahead at random gaps and heights, advances a
 * loop counter by distance travelled, fades floating score labels and leapfrogs two background
 * copies. Draw renders the world shifted by the camera, plus a rotating dial for progress through
 * the current loop. Other classes reach the public fields through the static Instance, which the
 * constructor sets.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;

namespace boro_jump
{

    public class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Set by the constructor, so it refers to the most recently constructed game.
        /// </summary>
        static Game1 mInstance;
        public static Game1 Instance
        {
            get { return mInstance; }
        }

        enum GameState
        {
            GS_MENU,
            GS_PLAY,
            GS_OVER,
        }

        SpriteFont mFont;
        GameState mGameState;

        Texture2D mStartGameTexture;
        Texture2D mGameOverTexture;

        public int mPoints;
        /// <summary>
        /// Tracks mLoop truncated to an int, never below 1; every AddPoints award is scaled by it.
        /// </summary>
        public int mMultiplier;
        public int mBaseLandPoints;

        List<PointGainString> mPointGainStrings;

        Player mPlayer;

        public List<Platform> mPlatforms;

        /// <summary>
        /// Added to every world position when drawing; its X is the negated player X plus the
        /// offset, so -mCameraPosition.X grows with distance travelled.
        /// </summary>
        public Vector2 mCameraPosition;
        public Vector2 mCameraOffset;
        /// <summary>
        /// World distance where the current loop began; each loop is nextLoopModifier times longer
        /// than the last, so lengths run 1000, 1500, 2250 and loops end at 1000, 2500, 4750.
        /// </summary>
        private float mLoopStart;
        private float mLoopLength;
        private float mFirstLoopLength;
        public float mLoop;
        private float nextLoopModifier;

        Random mRandom;

        public Vector2 mScreenSize;

        float mPlatformMinDistance;
        float mPlatformMaxDistance;
        float mPlatformMinHeight;
        float mPlatformMaxHeight;
        public int mPlatformStartWidth;
        int mPlatformWidthMod;

        Texture2D mOuroboros;

        Vector2 mBackground0Position;
        Texture2D mBackground0;
        Vector2 mBackground1Position;
        Texture2D mBackground1;

        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;

        /// <summary>
        /// Adds points scaled by the multiplier, so 100 points at x3 adds 300. An empty text adds
        /// the points with no floating label.
        /// </summary>
        public void AddPoints(int points, string text, Vector2 position)
        {
            mPoints += points * mMultiplier;
            if (text != "")
            {
                PointGainString str = new PointGainString();
                str.mPoints = points * mMultiplier;
                str.mText = text;
                str.mPosition = position;
                // Lifetime in seconds, counted down in Update until the label is dropped.
                str.mTime = 1.0f;
                mPointGainStrings.Add(str);
            }
        }

        public Game1()
            : base()
        {
            mInstance = this;
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";

            // 333333 ticks of 100 ns is about 33.3 ms, giving 30 fixed updates per second.
            this.TargetElapsedTime = TimeSpan.FromTicks(333333);
            this.InactiveSleepTime = TimeSpan.FromSeconds(1);

            graphics.IsFullScreen = true;

            Guide.IsScreenSaverEnabled = false;

            // Screen size is captured once here; Reset derives camera and platform spacing from
            // it.
            mScreenSize = new Vector2(graphics.PreferredBackBufferWidth, graphics.PreferredBackBufferHeight);

            mGameState = GameState.GS_MENU;
        }

        /// <summary>
        /// Returns the game to its starting state. It runs from LoadContent and whenever play ends
        /// back at the menu, and leaves a single platform for spawning to measure from.
        /// </summary>
        void Reset()
        {
            mCameraOffset = Vector2.Zero;
            // Keeps the player 18.75% of the screen width from the left edge, which is 150 px on
            // an 800 px wide screen.
            mCameraOffset.X = mScreenSize.X * .1875f;

            // On an 800x480 screen these give gaps of 50 to 350 px and platform tops between 200
            // and 450 px.
            mPlatformMinDistance = mScreenSize.X * .0625f;
            mPlatformMaxDistance = mScreenSize.X * .4375f;
            mPlatformMinHeight = mScreenSize.Y * .41667f;
            mPlatformMaxHeight = mScreenSize.Y * .9375f;
            mPlatformStartWidth = 225;
            mPlatformWidthMod = 25;

            mPoints = 0;
            mMultiplier = 1;
            mBaseLandPoints = 100;

            mLoop = 1.0f;

            mLoopStart = 0;
            mFirstLoopLength = 1000.0f;
            mLoopLength = mFirstLoopLength;
            nextLoopModifier = 1.5f;

            mPlayer = new Player();
            mCameraPosition = new Vector2(-(mPlayer.GetPosition().X) + mCameraOffset.X, mCameraOffset.Y);

            mBackground0Position = new Vector2(0, 0);
            // The second copy starts a fixed 800 px to the right of the first.
            mBackground1Position = new Vector2(mBackground0Position.X + 800, 0);

            mPlatforms.Clear();
            mPointGainStrings.Clear();

            mPlatforms.Add(new Platform(new Rectangle(100, 400, 200, 16)));
        }

        protected override void Initialize()
        {
            // The lists must exist before base.Initialize, which loads content and so calls Reset,
            // which clears them.
            mPointGainStrings = new List<PointGainString>();
            mPlatforms = new List<Platform>();
            mRandom = new Random();

            base.Initialize();
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);

            Reset();

            mGameOverTexture = Content.Load<Texture2D>("gameover");
            mStartGameTexture = Content.Load<Texture2D>("startgame");

            mBackground0 = Content.Load<Texture2D>("spacebackground1");
            mBackground1 = Content.Load<Texture2D>("spacebackground1");

            mOuroboros = Content.Load<Texture2D>("ouroboros2");

            mFont = Content.Load<SpriteFont>("PressStart2P");
        }

        protected override void UnloadContent()
        {
        }

        protected override void Update(GameTime gameTime)
        {
            if (mGameState == GameState.GS_PLAY)
            {
                // update camera
                mCameraPosition = new Vector2(-(mPlayer.GetPosition().X) + mCameraOffset.X, mCameraOffset.Y);

                // check for and remove outdated platforms
                for (int i = mPlatforms.Count - 1; i >= 0; i--)
                {
                    // Drops a platform once its right edge is left of the screen; iterating
                    // backwards keeps removal from skipping entries.
                    if (mPlatforms[i].GetPosition().X + mPlatforms[i].GetRectangle().Width + mCameraPosition.X < 0)
                        mPlatforms.Remove(mPlatforms[i]);
                }

                // add new platforms
                if (mPlatforms.Count < 5)
                {
                    Rectangle nextPlatRect = new Rectangle();
                    // New platforms always go right of the last one, so the list's last entry is
                    // the rightmost. Random.Next excludes its upper bound, so the gap runs from
                    // min up to just under max.
                    nextPlatRect.X = mRandom.Next((int)mPlatforms[mPlatforms.Count - 1].GetPosition().X + mPlatforms[mPlatforms.Count - 1].GetRectangle().Width + (int)mPlatformMinDistance, (int)mPlatforms[mPlatforms.Count - 1].GetPosition().X + mPlatforms[mPlatforms.Count - 1].GetRectangle().Width + (int)mPlatformMaxDistance);
                    // Width shrinks 25 px per loop: loop 1 gives 200 and loop 2 gives 175. From
                    // loop 8 the result is 25 or less, so the floor of mPlatformWidthMod is used.
                    float platformWidth = (int)(mPlatformStartWidth - mLoop * mPlatformWidthMod);
                    if (platformWidth > mPlatformWidthMod)
                        nextPlatRect.Width = (int)platformWidth;
                    else
                        nextPlatRect.Width = mPlatformWidthMod;
                    // Top edge picked from the allowed band; the upper bound is exclusive.
                    nextPlatRect.Y = mRandom.Next((int)mPlatformMinHeight, (int)mPlatformMaxHeight);
                    nextPlatRect.Height = 16;

                    mPlatforms.Add(new Platform(nextPlatRect));
                }
                mPlayer.Update(gameTime);

                // update points
                if (-(mCameraPosition.X) - mLoopStart > mLoopLength)
                {
                    // Distance into the current loop is -mCameraPosition.X minus mLoopStart. At
                    // most one loop boundary is crossed per frame.
                    mLoop++;
                    mLoopStart += mLoopLength;
                    mLoopLength = mLoopLength * nextLoopModifier;
                    mMultiplier = (int)mLoop;
                    if (mMultiplier < 1)
                        mMultiplier = 1;
                }

                //fade point strings
                for (int i = mPointGainStrings.Count - 1; i >= 0; i--)
                {
                    // Milliseconds is the integer millisecond part of the frame time, about 33 at
                    // 30 updates per second, so a label lasts roughly 30 frames.
                    mPointGainStrings[i].mTime -= gameTime.ElapsedGameTime.Milliseconds / 1000.0f;
                    if (mPointGainStrings[i].mTime <= 0)
                        mPointGainStrings.Remove(mPointGainStrings[i]);
                }

                // update background
                if (mBackground0Position.X + mBackground0.Width  + mCameraPosition.X <= 0)
                {
                    // When one background copy has scrolled fully off the left, it jumps to the
                    // right edge of the other copy, so the two alternate endlessly.
                    mBackground0Position.X = mBackground1Position.X + mBackground1.Width;
                }
                if (mBackground1Position.X + mBackground1.Width + mCameraPosition.X <= 0)
                {
                    mBackground1Position.X = mBackground0Position.X + mBackground0.Width;
                }

                //check for game over
                if (mPlayer.GetPosition().Y > mScreenSize.Y + 50)
                {
                    // Falling 50 px below the bottom of the screen ends the run; zeroing velocity
                    // stops further motion.
                    mPlayer.SetVelocity(Vector2.Zero);
                    mGameState = GameState.GS_OVER;
                }

                if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
                {
                    // Back during play abandons the run and shows the menu with a fresh state.
                    Reset();
                    mGameState = GameState.GS_MENU;
                }
            }
            else if (mGameState == GameState.GS_OVER)
            {
                // Any touch that began this frame resets and returns to the menu; Reset runs once
                // per such touch.
                TouchCollection tc = TouchPanel.GetState();
                foreach (var touch in tc)
                {
                    if (touch.State == TouchLocationState.Pressed)
                    {
                        Reset();
                        mGameState = GameState.GS_MENU;
                    }
                }
                if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
                {
                    Reset();
                    mGameState = GameState.GS_MENU;
                }
            }
            else if (mGameState == GameState.GS_MENU)
            {
                // The state is already reset when the menu shows, so a new touch starts play
                // straight away. Back here exits the game.
                TouchCollection tc = TouchPanel.GetState();
                foreach (var touch in tc)
                {
                    if (touch.State == TouchLocationState.Pressed)
                    {
                        mGameState = GameState.GS_PLAY;
                    }
                }
                if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
                    this.Exit();

            }
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.CornflowerBlue);

            spriteBatch.Begin();

            // Both background copies are drawn at world positions shifted by the camera.
            spriteBatch.Draw(mBackground0, mBackground0Position + mCameraPosition, Color.White);
            spriteBatch.Draw(mBackground1, mBackground1Position + mCameraPosition, Color.White);

            foreach (Platform plat in mPlatforms)
            {
                plat.Draw(spriteBatch, gameTime);
            }
            mPlayer.Draw(spriteBatch, gameTime);

            foreach (PointGainString str in mPointGainStrings)
            {
                spriteBatch.DrawString(mFont, str.mText, str.mPosition + mCameraPosition, Color.Green);
                // The "+points" line is drawn 30 px right of and 16 px below its label.
                spriteBatch.DrawString(mFont, "+" + str.mPoints, str.mPosition + mCameraPosition + new Vector2(30, 16), Color.GreenYellow);
            }

            // Converts progress through the current loop into a rotation: halfway through a
            // 1000-unit loop gives 0.5, then 180 degrees, then pi radians.
            float ouroborosProgress = (-(mCameraPosition.X) - mLoopStart);
            ouroborosProgress = ouroborosProgress / (mLoopLength);
            ouroborosProgress *= 360;
            ouroborosProgress *= (float)(Math.PI / 180);
            // Rotates about the texture's centre at (80,80), the same point where the multiplier
            // is drawn at double scale.
            spriteBatch.Draw(mOuroboros, new Vector2(80,80), new Rectangle(0,0,mOuroboros.Width,mOuroboros.Height), Color.White, ouroborosProgress, new Vector2(mOuroboros.Width/2, mOuroboros.Height/2), 1.0f, SpriteEffects.None, 0);


            string points = "Points: " + mPoints;

            // Score is drawn in screen space at the top-left, unaffected by the camera.
            spriteBatch.DrawString(mFont, points, Vector2.Zero, Color.Green, 0, new Vector2(0, 0), 1.0f, SpriteEffects.None, 0);
            spriteBatch.DrawString(mFont, "x" + mMultiplier, new Vector2(80, 80), Color.GreenYellow, 0, new Vector2(0, 0), 2.0f, SpriteEffects.None, 0);

            if (mGameState == GameState.GS_OVER)
            {
                // The game-over and start images are centred on the screen and drawn over the
                // frozen world.
                spriteBatch.Draw(mGameOverTexture, new Vector2(mScreenSize.X / 2 - mGameOverTexture.Width / 2, mScreenSize.Y / 2 - mGameOverTexture.Height / 2), Color.White);
            }
            else if (mGameState == GameState.GS_MENU)
            {
                spriteBatch.Draw(mStartGameTexture, new Vector2(mScreenSize.X / 2 - mStartGameTexture.Width / 2, mScreenSize.Y / 2 - mStartGameTexture.Height / 2), Color.White);
            }

            spriteBatch.End();

            base.Draw(gameTime);
        }

        /// <summary>
        /// Data for one floating score label; mPosition is in world coordinates and mTime is the
        /// remaining lifetime in seconds.
        /// </summary>
        public class PointGainString
        {
            public string mText;
            public int mPoints;
            public Vector2 mPosition;
            public float mTime;
        }
    }
}
