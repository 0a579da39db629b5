// Stand-in for the phone's Back button (Microsoft.Xna.Framework.Input.GamePad), which a desktop
// does not have: the Escape key is Back, reported Pressed once per press of the key.
namespace Microsoft.Xna.Framework.Input
{
    public static class GamePad
    {
        static bool mEscapeDown;

        public static GamePadState GetState(PlayerIndex playerIndex)
        {
            bool down = Keyboard.GetState().IsKeyDown(Keys.Escape);
            Buttons buttons = down && !mEscapeDown ? Buttons.Back : 0;
            mEscapeDown = down;
            return new GamePadState(new GamePadThumbSticks(), new GamePadTriggers(), new GamePadButtons(buttons), new GamePadDPad());
        }
    }
}
