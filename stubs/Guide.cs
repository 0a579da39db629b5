// Stand-in for the phone's Guide service (Microsoft.Xna.Framework.GamerServices), which MonoGame
// does not have. A desktop has no screen saver to hold off, so the setting is only kept.
namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        public static bool IsScreenSaverEnabled { get; set; }
    }
}
