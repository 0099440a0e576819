// Stand-in for XNA 3.1's Microsoft.Xna.Framework.GamerServices (sign-in and the billing/trial
// guide), which MonoGame does not have. One gamer is signed in on pad one; the trial answers unpaid.
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class Gamer
    {
        static readonly SignedInGamerCollection s_signed_in = new SignedInGamerCollection(new SignedInGamer(Environment.UserName));

        public static SignedInGamerCollection SignedInGamers { get { return s_signed_in; } }

        public string Gamertag { get; private set; }

        protected Gamer(string a_gamertag) { Gamertag = a_gamertag; }
    }

    public class SignedInGamer : Gamer
    {
        public SignedInGamer(string a_gamertag) : base(a_gamertag) { }
    }

    public class SignedInGamerCollection : ReadOnlyCollection<SignedInGamer>
    {
        public SignedInGamerCollection(params SignedInGamer[] a_gamers) : base(a_gamers) { }

        /// <summary>The only signed-in gamer plays on pad one; other pads have none.</summary>
        public SignedInGamer this[PlayerIndex a_index] { get { return a_index == PlayerIndex.One ? Items[0] : null; } }
    }

    public static class Guide
    {
        /// <summary>Nothing is bought here: the game stays in trial unless a test turns this off.</summary>
        public static bool SimulateTrialMode { get; set; } = true;

        public static bool IsTrialMode { get { return SimulateTrialMode; } }

        /// <summary>No system overlay exists here.</summary>
        public static bool IsVisible { get { return false; } }

        /// <summary>The single local device is chosen at once; the callback runs on a worker thread as in XNA.</summary>
        public static IAsyncResult BeginShowStorageDeviceSelector(PlayerIndex a_player, AsyncCallback a_callback, object a_state)
        {
            Task<StorageDevice> l_task = Task.Factory.StartNew(_ => new StorageDevice(), a_state);
            if (a_callback != null)
                l_task.ContinueWith(t => a_callback(t));
            return l_task;
        }

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult a_result)
        {
            return ((Task<StorageDevice>)a_result).Result;
        }
    }
}
