// Stand-in for the phone's touch screen (Microsoft.Xna.Framework.Input.Touch.TouchPanel), which
// MonoGame's desktop build does not report: the left mouse button is one finger, at the mouse's
// position in the window.
namespace Microsoft.Xna.Framework.Input.Touch
{
    public static class TouchPanel
    {
        static bool mDown;

        public static TouchCollection GetState()
        {
            MouseState mouse = Mouse.GetState();
            bool wasDown = mDown;
            mDown = mouse.LeftButton == ButtonState.Pressed;
            if (!mDown && !wasDown)
                return new TouchCollection(new TouchLocation[0]);
            TouchLocationState state = !mDown ? TouchLocationState.Released : wasDown ? TouchLocationState.Moved : TouchLocationState.Pressed;
            return new TouchCollection(new[] { new TouchLocation(1, state, new Vector2(mouse.X, mouse.Y)) });
        }
    }
}
