// Stand-in for Kii Cloud SDK (KiiCorp.Cloud.Storage): KiiUser, accounts kept in the store file's "users".
using System;
using System.Text.RegularExpressions;
using JsonOrg;

namespace KiiCorp.Cloud.Storage
{
    /// <summary>
    /// Accounts are kept in the store's "users" section rather than on Kii Cloud, and log-in
    /// matches a user name or e-mail address only, not the phone number the Kii SDK also takes.
    /// </summary>
    public class KiiUser : KiiBaseObject
    {
        public class Builder
        {
            string m_name;

            internal Builder(string name)
            {
                m_name = name;
            }

            public KiiUser Build()
            {
                KiiUser user = new KiiUser();
                user.m_name = m_name;
                return user;
            }
        }

        static KiiUser s_current;
        static string s_token;

        internal string m_id;
        internal string m_name;
        string m_email;

        public static KiiUser CurrentUser
        {
            get { return s_current; }
        }

        public static string AccessToken
        {
            get { return s_token; }
        }

        public string Email
        {
            get { return m_email; }
        }

        public KiiPushSubscription PushSubscription
        {
            get { return new KiiPushSubscription(this); }
        }

        public KiiBucket Bucket(string bucketName)
        {
            return new KiiBucket(bucketName, this);
        }

        public static Builder BuilderWithName(string username)
        {
            return new Builder(username);
        }

        // Record of a user in the store: { id, password, email, fields }.
        static JsonObject Record(JsonObject root, string username)
        {
            return username == null ? null : KiiStore.Section(root, "users").Opt(username) as JsonObject;
        }

        static KiiUser FromRecord(string username, JsonObject record)
        {
            KiiUser user = new KiiUser();
            user.m_name = username;
            user.m_id = (string)record.Get("id");
            user.m_email = record.Opt("email") as string;
            user.m_fields = JsonObject.Parse((record.Opt("fields") ?? new JsonObject()).ToString());
            return user;
        }

        static void SignIn(KiiUser user)
        {
            s_current = user;
            // The token is random and made here, not issued by the server as in the Kii SDK.
            s_token = Guid.NewGuid().ToString("N");
        }

        // The cloud takes a password of 4 to 50 characters.
        static void CheckPassword(string password)
        {
            if (password == null || password.Length < 4 || password.Length > 50)
                throw new CloudException(400, "INVALID_INPUT_DATA password");
        }

        public void Register(string password, KiiUserCallback callback)
        {
            KiiAsync.Post(delegate()
            {
                CheckPassword(password);
                KiiStore.Use(delegate(JsonObject root)
                {
                    if (Record(root, m_name) != null)
                        throw new CloudException(409, "USER_ALREADY_EXISTS");
                    m_id = KiiStore.NewId(root);
                    JsonObject record = new JsonObject().Put("id", m_id).Put("password", password).Put("fields", JsonObject.Parse(m_fields.ToString()));
                    KiiStore.Section(root, "users").Put(m_name, record);
                    return 0;
                });
                SignIn(this);
            }, delegate(Exception e)
            {
                callback(this, e);
            });
        }

        // userIdentifier is the user name or the e-mail address.
        public static void LogIn(string userIdentifier, string password, KiiUserCallback callback)
        {
            KiiUser user = null;
            KiiAsync.Post(delegate()
            {
                KiiStore.Use(delegate(JsonObject root)
                {
                    JsonObject users = KiiStore.Section(root, "users");
                    foreach (string name in users.m_keys)
                    {
                        JsonObject record = (JsonObject)users.Get(name);
                        if (name == userIdentifier || (userIdentifier != null && userIdentifier == record.Opt("email") as string))
                        {
                            if ((string)record.Get("password") != password)
                                throw new CloudException(400, "invalid_grant");
                            user = FromRecord(name, record);
                        }
                    }
                    if (user == null)
                        throw new CloudException(404, "USER_NOT_FOUND");
                    return 0;
                });
                SignIn(user);
            }, delegate(Exception e)
            {
                callback(e == null ? user : null, e);
            });
        }

        public static void LogOut()
        {
            s_current = null;
            s_token = null;
        }

        public static void FindUserByUserName(string username, KiiUserCallback callback)
        {
            KiiUser user = null;
            KiiAsync.Post(delegate()
            {
                KiiStore.Use(delegate(JsonObject root)
                {
                    JsonObject record = Record(root, username);
                    if (record == null)
                        throw new CloudException(404, "USER_NOT_FOUND");
                    user = FromRecord(username, record);
                    return 0;
                });
            }, delegate(Exception e)
            {
                callback(user, e);
            });
        }

        // Runs change on the current user's record.
        static void ChangeCurrent(Action<JsonObject, JsonObject> change, KiiCallback callback)
        {
            KiiUser user = s_current;
            KiiAsync.Post(delegate()
            {
                if (user == null)
                    throw new CloudException(401, "not logged in");
                KiiStore.Use(delegate(JsonObject root)
                {
                    change(root, Record(root, user.m_name));
                    return 0;
                });
            }, delegate(Exception e)
            {
                callback(e);
            });
        }

        public static void ChangeEmail(string newEmail, KiiCallback callback)
        {
            ChangeCurrent(delegate(JsonObject root, JsonObject record)
            {
                if (newEmail == null || !Regex.IsMatch(newEmail, @"^[^@\s]+@[^@\s]+\.[^@\s]+$"))
                    throw new CloudException(400, "INVALID_INPUT_DATA email");
                JsonObject users = KiiStore.Section(root, "users");
                foreach (string name in users.m_keys)
                {
                    if (name != s_current.m_name && newEmail == ((JsonObject)users.Get(name)).Opt("email") as string)
                        throw new CloudException(409, "EMAIL_ALREADY_EXISTS");
                }
                record.Put("email", newEmail);
                s_current.m_email = newEmail;
            }, callback);
        }

        public static void ChangePassword(string newPassword, string oldPassword, KiiCallback callback)
        {
            ChangeCurrent(delegate(JsonObject root, JsonObject record)
            {
                CheckPassword(newPassword);
                if ((string)record.Get("password") != oldPassword)
                    throw new CloudException(400, "invalid_grant");
                record.Put("password", newPassword);
            }, callback);
        }

        void Save()
        {
            KiiStore.Use(delegate(JsonObject root)
            {
                JsonObject record = Record(root, m_name);
                if (record == null)
                    throw new CloudException(404, "USER_NOT_FOUND");
                record.Put("fields", JsonObject.Parse(m_fields.ToString()));
                return 0;
            });
        }

        public void Update()
        {
            Save();
        }

        public void Update(KiiUserCallback callback)
        {
            KiiAsync.Post(Save, delegate(Exception e)
            {
                callback(this, e);
            });
        }
    }
}
