// Stands in for the WelviNor (PlayReal) account service and its sign-in page: the users it knows, their friends and
// the partner accounts linked to them (kept in WelviNor.json under the data folder), and the user signed in on this
// device. Nobody is signed in unless a caller's own call (a test, the host's input) signs a user in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace WelviNor.Service
{
    public class WelviNorUser
    {
        public int id;
        public string name;
        public string token;
        public string email;
        public string password;
        public List<int> friendIds = new List<int>();
        public Dictionary<string, string> partnerUserIds = new Dictionary<string, string>();
    }

    public static class WelviNorService
    {
        static readonly JsonSerializerOptions s_json = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };
        static List<WelviNorUser> s_users;
        static string s_path;

        public static WelviNorUser signedIn { get; private set; }

        static WelviNorService()
        {
            UnityEngine.Engine.onReset += () => signedIn = null;
        }

        static List<WelviNorUser> Users
        {
            get
            {
                string path = Path.Combine(UnityEngine.Application.persistentDataPath, "WelviNor.json");
                if (s_users == null || s_path != path)
                {
                    s_path = path;
                    s_users = File.Exists(path) ? JsonSerializer.Deserialize<List<WelviNorUser>>(File.ReadAllText(path), s_json) : new List<WelviNorUser>();
                }
                return s_users;
            }
        }

        static void Save()
        {
            File.WriteAllText(s_path, JsonSerializer.Serialize(Users, s_json));
        }

        // Signs a user in on this device, creating the account the first time the name is used.
        public static WelviNorUser SignIn(string name)
        {
            WelviNorUser user = Named(name);
            user.token = Guid.NewGuid().ToString("N");
            signedIn = user;
            Save();
            return user;
        }

        static WelviNorUser Named(string name)
        {
            WelviNorUser user = ByName(name);
            if (user == null)
            {
                user = new WelviNorUser { id = 1000 + Users.Count, name = name };
                Users.Add(user);
            }
            return user;
        }

        public static void SignOut()
        {
            signedIn = null;
        }

        // Makes two users friends at the service (as they would on its site); each is created the first time.
        public static void Befriend(string name, string other)
        {
            WelviNorUser a = Named(name);
            WelviNorUser b = Named(other);
            if (!a.friendIds.Contains(b.id))
            {
                a.friendIds.Add(b.id);
                b.friendIds.Add(a.id);
            }
            Save();
        }

        public static WelviNorUser ByToken(string token)
        {
            return Users.Find(u => u.token != null && u.token == token);
        }

        public static WelviNorUser ByName(string name)
        {
            return Users.Find(u => u.name == name);
        }

        public static WelviNorUser ByEmail(string email)
        {
            return Users.Find(u => u.email != null && u.email == email);
        }

        public static WelviNorUser ById(int id)
        {
            return Users.Find(u => u.id == id);
        }

        public static List<WelviNorUser> Friends(WelviNorUser user)
        {
            return user.friendIds.Select(ById).Where(u => u != null).ToList();
        }

        // The user a partner's account (e.g. a game's player id) is linked to, or null.
        public static WelviNorUser ByPartnerUserId(string partnerId, string partnerUserId)
        {
            string linked;
            return Users.Find(u => u.partnerUserIds.TryGetValue(partnerId, out linked) && linked == partnerUserId);
        }

        // Links a partner's account to the user: false when that account is another user's or the user has another there.
        public static bool LinkPartner(WelviNorUser user, string partnerId, string partnerUserId)
        {
            WelviNorUser holder = ByPartnerUserId(partnerId, partnerUserId);
            string linked;
            if ((holder != null && holder != user) || (user.partnerUserIds.TryGetValue(partnerId, out linked) && linked != partnerUserId))
            {
                return false;
            }
            user.partnerUserIds[partnerId] = partnerUserId;
            Save();
            return true;
        }

        // Unlinks the partner's account from the user: false when it is not the one linked.
        public static bool UnlinkPartner(WelviNorUser user, string partnerId, string partnerUserId)
        {
            string linked;
            if (!user.partnerUserIds.TryGetValue(partnerId, out linked) || linked != partnerUserId)
            {
                return false;
            }
            user.partnerUserIds.Remove(partnerId);
            Save();
            return true;
        }
    }
}
