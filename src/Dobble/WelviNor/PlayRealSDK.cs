using System;
using WelviNor.Service;

namespace Dobble.WelviNor
{
    // The WelviNor (PlayReal) SDK: signs the player in through the account service's page and keeps the signed-in user.
    public class PlayRealSDK : MonoSingleton<PlayRealSDK>
    {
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
