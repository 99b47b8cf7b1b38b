// Stand-in for Microsoft XNA Framework 3.1 (no registry serves it): the media player, which the game always controls.
using System;

namespace Microsoft.Xna.Framework.Media
{
    public static class MediaPlayer
    {
        public static bool GameHasControl
        {
            get { return true; }
        }
    }

    public sealed class MediaLibrary : IDisposable
    {
        public MediaLibrary()
        {
        }

        public void Dispose()
        {
        }
    }
}
