// Stand-in for Microsoft XNA Framework 3.1 (no registry serves it): gamer services without Xbox LIVE.
// A local offline profile can sign in for player one; nothing can be bought, so the game stays a trial
// unless a test (the Miner.Tests assembly, through the internal Guide.fullGameForTests) unlocks it.
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;

[assembly: InternalsVisibleTo("Miner.Tests")]

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum GamerPresenceMode
    {
        None = 0,
        AtMenu = 1,
        Score = 2,
        Level = 3,
        Stage = 4,
        Paused = 5,
        WaitingForPlayers = 6,
    }

    public sealed class GamerPresence
    {
        public GamerPresenceMode PresenceMode { get; set; }
        public int PresenceValue { get; set; }
    }

    public sealed class GamerPrivileges
    {
        public bool AllowPurchaseContent
        {
            get { return false; }
        }
    }

    public abstract class Gamer
    {
        private static readonly SignedInGamerCollection signedInGamers = new SignedInGamerCollection();

        public static SignedInGamerCollection SignedInGamers
        {
            get { return signedInGamers; }
        }
    }

    // A local offline profile.
    public sealed class SignedInGamer : Gamer
    {
        internal SignedInGamer(PlayerIndex playerIndex)
        {
            PlayerIndex = playerIndex;
            Privileges = new GamerPrivileges();
            Presence = new GamerPresence();
        }

        public PlayerIndex PlayerIndex { get; private set; }
        public bool IsSignedInToLive { get { return false; } }
        public GamerPrivileges Privileges { get; private set; }
        public GamerPresence Presence { get; private set; }
    }

    public sealed class SignedInGamerCollection
    {
        private readonly SignedInGamer[] gamers = new SignedInGamer[4];

        // null when nobody is signed in on that controller.
        public SignedInGamer this[PlayerIndex index]
        {
            get { return gamers[(int)index]; }
        }

        internal void SignIn(PlayerIndex index)
        {
            if (gamers[(int)index] == null)
            {
                gamers[(int)index] = new SignedInGamer(index);
            }
        }

        internal void Clear()
        {
            Array.Clear(gamers);
        }
    }

    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }
    }

    public static class Guide
    {
        // Only the tests set this, to reach the full game's branches; the game's own runs never do.
        internal static bool fullGameForTests;

        public static bool IsVisible
        {
            get { return false; }
        }

        public static bool IsTrialMode
        {
            get { return !fullGameForTests; }
        }

        // Recorded, but it unlocks nothing: there is no LIVE to simulate a purchase with.
        public static bool SimulateTrialMode { get; set; }

        // Without LIVE, only an offline profile can sign in, for player one.
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            if (!onlineOnly)
            {
                Gamer.SignedInGamers.SignIn(PlayerIndex.One);
            }
        }

        public static void ShowMarketplace(PlayerIndex player)
        {
        }

        public static IAsyncResult BeginShowStorageDeviceSelector(PlayerIndex player, AsyncCallback callback, object state)
        {
            CompletedResult result = new CompletedResult(state);
            if (callback != null)
            {
                callback(result);
            }
            return result;
        }

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            return new StorageDevice();
        }

        public static string EndShowKeyboardInput(IAsyncResult result)
        {
            return null;
        }

        private sealed class CompletedResult : IAsyncResult
        {
            private ManualResetEvent waitHandle;

            public CompletedResult(object state)
            {
                AsyncState = state;
            }

            public object AsyncState { get; private set; }
            public bool CompletedSynchronously { get { return true; } }
            public bool IsCompleted { get { return true; } }

            public WaitHandle AsyncWaitHandle
            {
                get { return waitHandle ?? (waitHandle = new ManualResetEvent(true)); }
            }
        }
    }
}
