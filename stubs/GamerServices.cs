// Stand-in for Xbox LIVE (sign-in, marketplace and the Guide's message box), services that are not
// rebuilt here. Only the members the game calls. The marketplace always answers unpaid: IsTrialMode
// stays true; only a test's own call may set it.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }
    }

    public enum MessageBoxIcon
    {
        Alert
    }

    public class GamerPrivileges
    {
        public bool AllowPurchaseContent { get; internal set; }
    }

    public class Gamer
    {
        private static readonly SignedInGamerCollection PSignedInGamers = new SignedInGamerCollection();

        public static SignedInGamerCollection SignedInGamers
        {
            get { return PSignedInGamers; }
        }
    }

    public class SignedInGamer : Gamer
    {
        public GamerPrivileges Privileges { get; private set; }

        internal SignedInGamer()
        {
            // Purchase is always allowed in this stub, unlike Xbox LIVE, where the privilege
            // follows the profile's account settings.
            Privileges = new GamerPrivileges { AllowPurchaseContent = true };
        }
    }

    public class SignedInGamerCollection
    {
        private readonly Dictionary<PlayerIndex, SignedInGamer> MyGamers = new Dictionary<PlayerIndex, SignedInGamer>();

        public SignedInGamer this[PlayerIndex index]
        {
            get
            {
                SignedInGamer gamer;
                return MyGamers.TryGetValue(index, out gamer) ? gamer : null;
            }
        }

        internal void SignIn(PlayerIndex index)
        {
            MyGamers[index] = new SignedInGamer();
        }
    }

    public static class Guide
    {
        public static bool IsTrialMode { get; internal set; } = true;

        /// <summary>
        /// Signs local profiles in, into the first free player slots, one a pane.
        /// </summary>
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            for (PlayerIndex index = PlayerIndex.One; index <= PlayerIndex.Four && paneCount > 0; index++)
            {
                if (Gamer.SignedInGamers[index] == null)
                {
                    Gamer.SignedInGamers.SignIn(index);
                    Console.WriteLine("Sign-in stand-in: a local profile is signed in as player " + index + ".");
                    paneCount--;
                }
            }
        }

        public static void ShowMarketplace(PlayerIndex player)
        {
            Console.WriteLine("Marketplace stand-in: no purchase is made for player " + player + "; the game stays in trial mode.");
        }

        public static IAsyncResult BeginShowMessageBox(PlayerIndex player, string title, string text, IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            Console.WriteLine("Message box stand-in: " + title + " - " + text);
            // Returns null and never calls the callback, unlike XNA, which shows the box, returns
            // an IAsyncResult and calls the callback when the box closes.
            return null;
        }
    }
}
