/*
 * Checks Game1 from outside by running it on one shared game thread, reading and setting its
 * private state through reflection, and stepping it one 33 ms frame at a time. Each test gets a
 * fresh game that has already run its first frame, still in the menu. Tests either drive Player
 * and Platform directly, or switch the game to play and call its protected Update. The expected
 * numbers cover landing physics, scoring and its labels, platform generation, scrolling, loops and
 * the end of the game.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Xunit;

namespace boro_jump.Tests
{
    public class GameTests
    {
        /// <summary>
        /// Every simulated frame lasts 33 ms, so a speed of v per second moves 0.033 v units per
        /// step.
        /// </summary>
        static readonly GameTime Frame = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(33));
        /// <summary>
        /// Queue of work for the game thread; WithGame adds to it and the thread started below
        /// takes from it in order.
        /// </summary>
        static readonly BlockingCollection<Action> mGameThreadWork = new BlockingCollection<Action>();

        /// <summary>
        /// Runs once per test class; the background flag lets the process exit while the thread is
        /// still waiting for work.
        /// </summary>
        static GameTests()
        {
            // The graphics device must only be used on the thread that created it.
            new Thread(() => { foreach (Action work in mGameThreadWork.GetConsumingEnumerable()) work(); }) { IsBackground = true }.Start();
        }

        // Runs a test on the game thread against a new Game1 that has run its first frame.
        static void WithGame(Action<Game1> test)
        {
            // Any exception from the game thread is kept here so that it can be rethrown on the
            // test's own thread.
            ExceptionDispatchInfo failure = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                mGameThreadWork.Add(() =>
                {
                    try
                    {
                        using (Game1 game = new Game1())
                        {
                            // The test body runs only after this first frame, and the game is
                            // disposed when the body returns or throws.
                            game.RunOneFrame();
                            test(game);
                        }
                    }
                    catch (Exception e) { failure = ExceptionDispatchInfo.Capture(e); }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            // Rethrows with the original stack trace, so xUnit reports the real failing line.
            failure?.Throw();
        }

        static FieldInfo PrivateField(string name)
        {
            return typeof(Game1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
        }

        static object Field(Game1 game, string name)
        {
            return PrivateField(name).GetValue(game);
        }

        static Player PlayerOf(Game1 game)
        {
            return (Player)Field(game, "mPlayer");
        }

        static string State(Game1 game)
        {
            return Field(game, "mGameState").ToString();
        }

        static void Play(Game1 game)
        {
            FieldInfo state = PrivateField("mGameState");
            // The enum value is parsed from its name through the field's own type, so the test
            // needs no reference to that type.
            state.SetValue(game, Enum.Parse(state.FieldType, "GS_PLAY"));
        }

        static void Update(Game1 game, int frames = 1)
        {
            for (int i = 0; i < frames; i++)
                typeof(Game1).GetMethod("Update", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(game, new object[] { Frame });
        }

        [Fact]
        public void StartShowsTheMenuWithTheFirstPlatformAndThePlayerAtTheCameraOffset()
        {
            WithGame(game =>
            {
                Assert.Equal("GS_MENU", State(game));
                Assert.Equal(new Rectangle(100, 400, 200, 16), Assert.Single(game.mPlatforms).GetRectangle());
                Assert.Equal(0, game.mPoints);
                Assert.Equal(1, game.mMultiplier);
                // The player's screen X, its world X plus the camera's X, starts at 150.
                Assert.Equal(150, PlayerOf(game).GetPosition().X + game.mCameraPosition.X);
            });
        }

        [Fact]
        public void FallingPlayerLandsOnThePlatformTopAndStaysThere()
        {
            WithGame(game =>
            {
                // The player starts 5 units above the first platform's top.
                Player player = PlayerOf(game);
                player.Update(Frame);
                player.Update(Frame);
                // One frame of a downward acceleration of 600 gives 600 × 0.033 = 19.8.
                Assert.Equal(600 * 0.033f, player.GetVelocity().Y, 3);

                for (int i = 0; i < 30; i++)
                    player.Update(Frame);
                // The player rests with its Y on the platform's top edge, 400.
                Assert.Equal(new Vector2(150, 400), player.GetPosition());
                Assert.Equal(Vector2.Zero, player.GetVelocity());
                Assert.True(player.mOnGround);
            });
        }

        [Fact]
        public void PlatformPushesARisingPlayerBelowItAndStopsAFallThroughIt()
        {
            WithGame(game =>
            {
                Player player = PlayerOf(game);
                player.SetPosition(new Vector2(150, 410));
                player.SetVelocity(new Vector2(0, -100));
                player.Update(Frame);
                // Starting at Y 410, inside the platform's band 400 to 416 while moving up, the
                // player is put on the bottom edge, 416.
                Assert.Equal(416, player.GetPosition().Y, 3);
                Assert.Equal(Vector2.Zero, player.GetVelocity());

                // One step at this speed would carry the player from above the platform to below it.
                player.SetPosition(new Vector2(150, 350));
                // 1500 × 0.033 = 49.5 units per step, enough to pass the platform's 16-unit height
                // in one step.
                player.SetVelocity(new Vector2(0, 1500));
                player.Update(Frame);
                player.Update(Frame);
                Assert.True(player.GetPosition().Y <= 400);

                // A moved platform collides where it now stands.
                game.mPlatforms[0].SetPosition(new Vector2(400, 400));
                player.SetPosition(new Vector2(450, 405));
                // The player is 5 units below the new top edge, so Collide returns an offset of
                // (0, 5).
                Assert.Equal(new Vector2(0, 5), game.mPlatforms[0].Collide(player));
            });
        }

        [Fact]
        public void LandingPrecisionAndSkipBonusesPayOncePerPlatformTimesTheMultiplier()
        {
            WithGame(game =>
            {
                Player player = PlayerOf(game);
                game.mMultiplier = 2;
                Platform platform = new Platform(new Rectangle(0, 400, 200, 16));
                player.SetPosition(new Vector2(30, 405));
                player.SetVelocity(new Vector2(0, 10));
                // At X 30 the player lands 70 units from the centre of the 200-wide platform.
                Assert.Equal(new Vector2(0, 5), platform.Collide(player));
                platform.Collide(player);
                // With a multiplier of 2, that landing pays 200; the repeated Collide pays nothing
                // more.
                Assert.Equal(200, game.mPoints);

                player.SetPosition(new Vector2(100, 405));
                new Platform(new Rectangle(0, 400, 200, 16)).Collide(player);
                // A landing on the platform's centre, X 100, pays 300.
                Assert.Equal(200 + 300, game.mPoints);

                player.SetPosition(new Vector2(250, 300));
                platform = new Platform(new Rectangle(0, 400, 200, 16));
                // At X 250, past the right edge and above the platform, the player does not touch
                // it, yet the second call below still pays 400, which the test name calls the skip
                // bonus.
                Assert.Equal(Vector2.Zero, platform.Collide(player));
                platform.Collide(player);
                Assert.Equal(200 + 300 + 400, game.mPoints);
            });
        }

        [Fact]
        public void PointsWithoutTextShowNoLabelAndLabelsFadeOut()
        {
            WithGame(game =>
            {
                List<Game1.PointGainString> labels = (List<Game1.PointGainString>)Field(game, "mPointGainStrings");
                game.mMultiplier = 3;
                game.AddPoints(5, "", Vector2.Zero);
                // 5 × 3 = 15 points, and empty text adds no label.
                Assert.Equal(15, game.mPoints);
                Assert.Empty(labels);

                game.AddPoints(5, "Landing", Vector2.Zero);
                Game1.PointGainString label = Assert.Single(labels);
                // The label shows the multiplied amount, not the 5 passed in.
                Assert.Equal(15, label.mPoints);

                Play(game);
                Update(game);
                // A label starts at 1 second and loses one frame's 0.033 per Update in play.
                Assert.Equal(1 - 0.033f, label.mTime, 3);
                // 0.03 is less than one frame, so the next Update removes the label.
                label.mTime = 0.03f;
                Update(game);
                Assert.Empty(labels);
            });
        }

        [Fact]
        public void ForwardTravelPaysAPointPerFourUnitsAndCarriesTheRest()
        {
            WithGame(game =>
            {
                Player player = PlayerOf(game);
                player.SetVelocity(new Vector2(240, 0));
                player.Update(Frame);
                // 240 × 0.033 = 7.92 units gives one point.
                Assert.Equal(1, game.mPoints);

                // 3.92 units were left over; 0.2 more make a second point.
                player.SetVelocity(new Vector2(6, 0));
                player.Update(Frame);
                Assert.Equal(2, game.mPoints);
            });
        }

        [Fact]
        public void PlayAddsPlatformsAheadUpToFiveNarrowerEachLoop()
        {
            WithGame(game =>
            {
                Play(game);
                game.mLoop = 2;
                // Six updates are enough for generation to reach five platforms.
                Update(game, 6);
                Assert.Equal(5, game.mPlatforms.Count);
                for (int i = 1; i < 5; i++)
                {
                    Rectangle last = game.mPlatforms[i - 1].GetRectangle();
                    Rectangle next = game.mPlatforms[i].GetRectangle();
                    // The expected horizontal gap between one platform's right edge and the next
                    // platform's left edge lies between 50 and 349.
                    Assert.InRange(next.X - last.Right, 50, 349);
                    // At loop 2 a new platform is expected to be 175 wide; at loop 9, below, 25
                    // wide.
                    Assert.Equal(175, next.Width);
                    Assert.InRange(next.Y, 200, 449);
                }

                game.mLoop = 9;
                // Removing the last platform makes the next Update create a new one with loop 9's
                // width.
                game.mPlatforms.RemoveAt(4);
                Update(game);
                Assert.Equal(25, game.mPlatforms[4].GetRectangle().Width);
            });
        }

        [Fact]
        public void PlatformsAndBackgroundScrolledPastTheLeftEdgeMoveOn()
        {
            WithGame(game =>
            {
                Play(game);
                Update(game, 4);
                Platform first = game.mPlatforms[0];
                // The camera then puts the world's X 810 at the screen's left edge.
                PlayerOf(game).SetPosition(new Vector2(960, 100));
                Update(game);
                Assert.DoesNotContain(first, game.mPlatforms);
                // The first platform ends at X 300, left of 810, so it is removed; every platform
                // that remains reaches at least 810.
                Assert.All(game.mPlatforms, platform => Assert.True(platform.GetRectangle().Right >= 810));
                // The first background image is expected to move on to X 1600.
                Assert.Equal(new Vector2(1600, 0), Field(game, "mBackground0Position"));
            });
        }

        [Fact]
        public void PassingTheLoopLengthStartsALongerLoopWithAHigherMultiplier()
        {
            WithGame(game =>
            {
                Play(game);
                Update(game, 4);
                // X 1151 is expected to pass the first loop's length.
                PlayerOf(game).SetPosition(new Vector2(1151, 100));
                Update(game);
                Assert.Equal(2, game.mLoop);
                Assert.Equal(2, game.mMultiplier);
                // The second loop is expected to be 1500 long.
                Assert.Equal(1500f, Field(game, "mLoopLength"));
            });
        }

        [Fact]
        public void FallingBelowTheScreenStopsThePlayerAndEndsTheGame()
        {
            WithGame(game =>
            {
                Play(game);
                Player player = PlayerOf(game);
                // At speed 100 one step moves the player 3.3 units further down, from Y 529 to
                // 532.3, and the test expects that to end the game.
                player.SetPosition(new Vector2(150, 529));
                player.SetVelocity(new Vector2(0, 100));
                Update(game);
                Assert.Equal("GS_OVER", State(game));
                Assert.Equal(Vector2.Zero, player.GetVelocity());
            });
        }
    }
}
