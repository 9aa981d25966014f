using System;
using System.Collections.Generic;
using Dobble.Net;
using WelviNor.Service;

namespace Dobble.WelviNor
{
    // The WelviNor (PlayReal) SDK: signs the player in through the account service's page and keeps the signed-in user.
    public class PlayRealSDK : MonoSingleton<PlayRealSDK>
    {
        // The game's partner id at the service: a user's account in this game is linked under it.
        private const string GAME_PARTNER_ID = "19";

        private User _user;

        public User user
        {
            get { return _user; }
        }

        public bool isLogedIn
        {
            get { return _user != null; }
        }

        public string accessToken
        {
            get { return _user == null ? string.Empty : _user.token; }
        }

        // Picks up the user still signed in on this device.
        public void Initialize()
        {
            SetUser(WelviNorService.signedIn);
        }

        // The sign-in page: answers the user signed in there, or cancel when nobody signs in.
        public void Login(Action<User> onSuccess, Action onCancel, Action<Error> onError)
        {
            SetUser(WelviNorService.signedIn);
            if (_user == null)
            {
                onCancel();
            }
            else
            {
                onSuccess(_user);
            }
        }

        // The signed-in user's friends at the service who have an account in this game.
        public void GetFriends(Callback<List<Friend>> onResult, Callback<NetError> onError)
        {
            WelviNorUser signedIn = WelviNorService.ByToken(accessToken);
            if (signedIn == null)
            {
                onError(new NetError("NotSignedIn", "No WelviNor user is signed in", "Error", 401, ErrorCode.NotAuthenticated));
                return;
            }
            List<Friend> friends = new List<Friend>();
            foreach (WelviNorUser user in WelviNorService.Friends(signedIn))
            {
                string playfabId;
                if (user.partnerUserIds.TryGetValue(GAME_PARTNER_ID, out playfabId))
                {
                    Friend friend = new Friend();
                    friend.name = user.name;
                    friend.userid = user.id.ToString();
                    friend.internalId = playfabId;
                    friends.Add(friend);
                }
            }
            onResult(friends);
        }

        public void Logout()
        {
            WelviNorService.SignOut();
            _user = null;
        }

        private void SetUser(WelviNorUser signedIn)
        {
            _user = signedIn == null ? null : new User { userid = signedIn.id.ToString(), username = signedIn.name, token = signedIn.token };
        }
    }
}
