// Stands in for the WelviNor (PlayReal) account service and its sign-in page: the users it knows, the partner
// accounts linked to them, and the user signed in on this device. Nobody is signed in unless a caller's own
// call (a test, the host's input) signs a user in.
using System;
using System.Collections.Generic;

namespace WelviNor.Service
{
    public class WelviNorUser
    {
        public int id;
        public string name;
        public string token;
        public string email;
        public string password;
        public List<WelviNorUser> friends = new List<WelviNorUser>();
        public Dictionary<string, string> partnerUserIds = new Dictionary<string, string>();
    }

    public static class WelviNorService
    {
        static readonly List<WelviNorUser> s_users = new List<WelviNorUser>();

        public static WelviNorUser signedIn { get; private set; }

        static WelviNorService()
        {
            UnityEngine.Engine.onReset += () => signedIn = null;
        }

        // Signs a user in on this device, creating the account the first time the name is used.
        public static WelviNorUser SignIn(string name)
        {
            WelviNorUser user = s_users.Find(u => u.name == name);
            if (user == null)
            {
                user = new WelviNorUser { id = 1000 + s_users.Count, name = name };
                s_users.Add(user);
            }
            user.token = Guid.NewGuid().ToString("N");
            signedIn = user;
            return user;
        }

        public static void SignOut()
        {
            signedIn = null;
        }

        public static WelviNorUser ByToken(string token)
        {
            return s_users.Find(u => u.token != null && u.token == token);
        }

        public static WelviNorUser ByName(string name)
        {
            return s_users.Find(u => u.name == name);
        }

        public static WelviNorUser ByEmail(string email)
        {
            return s_users.Find(u => u.email != null && u.email == email);
        }

        public static WelviNorUser ById(int id)
        {
            return s_users.Find(u => u.id == id);
        }

        // The user a partner's account (e.g. a game's player id) is linked to, or null.
        public static WelviNorUser ByPartnerUserId(string partnerId, string partnerUserId)
        {
            string linked;
            return s_users.Find(u => u.partnerUserIds.TryGetValue(partnerId, out linked) && linked == partnerUserId);
        }
    }
}
