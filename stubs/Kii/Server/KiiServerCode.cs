// Stand-in for Kii Cloud server code (the game's server): the entries the game calls, each keeping the player's record in the store file.
using System;
using System.Collections.Generic;
using System.Globalization;
using JsonOrg;

namespace KiiCorp.Cloud.Storage
{
    internal static class KiiServerCode
    {
        // Request fields of sync_user_new that are not kept in the player's record.
        static readonly string[] s_transient = { "action", "subHeart", "id", "user", "oldUser", "localGold", "itemNums", "now" };
        // Record fields sync_user_new answers as int.
        static readonly string[] s_ints = { "level", "cLevel", "ftue", "maxHeart", "vip", "firstLife", "firstRevive", "buyPack", "firstCharge", "gold", "cloudNum", "moon", "cheatN", "heart", "unlockLevel", "unlockLevelInGame", "unlockStage", "skillFtue", "skillFtue1", "ward" };
        // Entries on the record of the request's "user".
        static readonly string[] s_playerEntries = { "delete_user", "buy_heart", "buy_gold_key", "buy_item_new", "check_give_item", "upgrade_skill", "upgrade_player", "claim_vip", "update_archive_new" };
        // Achievements collected once a day (AchievementType Login and weichat).
        const int LoginArchive = 3;
        const int WeChatArchive = 8;

        // Runs entry name on request a; returns the text the client reads as "returnedValue".
        internal static string Run(string name, JsonObject a)
        {
            return KiiStore.Use(delegate(JsonObject root)
            {
                JsonObject players = KiiStore.Section(root, "players");
                JsonObject catalog = root.Opt("catalog") as JsonObject ?? KiiStore.Catalog();
                switch (name)
                {
                    case "server_time":
                        return Now(root).ToString();
                    case "CheckEmailAddress":
                        return Account(KiiStore.Bucket(root, "JellyCraftGameEmailBucket"), "email", S(a, "email"));
                    case "CheckMacAddress":
                        return Account(KiiStore.Bucket(root, "JellyCraftGameMacBucket"), "macaddress", S(a, "macaddress"));
                    case "CreateNewId":
                        int account = I(root, "lastAccount") + 1;
                        root.Put("lastAccount", account);
                        return account.ToString();
                    case "sync_user_new":
                        return SyncUser(root, players, a).ToString();
                    case "get_friends":
                        return GetFriends(players, a).ToString();
                    case "get_friend_level":
                        return GetFriendLevel(players, a).ToString();
                    case "add_bucket":
                        JsonObject data = JsonObject.Parse(S(a, "json"));
                        data.Put("_id", KiiStore.NewId(root));
                        KiiStore.Bucket(root, S(a, "bucket")).Put(data);
                        return new JsonObject().ToString();
                    case "reward_code":
                        return RewardCode(root, a).ToString();
                    case "finish_reward":
                        JsonObject code = FindBy(KiiStore.List(root, "rewardCodes"), "RewardCode", S(a, "reward"));
                        if (code == null)
                            return Err("code not exist").ToString();
                        KiiStore.List(code, "usedBy").Put(S(a, "user"));
                        return new JsonObject().ToString();
                }
                if (Array.IndexOf(s_playerEntries, name) < 0)
                    throw new CloudException(404, "ENTRY_NOT_FOUND " + name);
                JsonObject rec = players.Opt(S(a, "user")) as JsonObject;
                if (rec == null)
                    return Err("no user " + S(a, "user")).ToString();
                switch (name)
                {
                    case "delete_user":
                        players.Remove(S(a, "user"));
                        return new JsonObject().Put("success", true).ToString();
                    case "buy_heart":
                        return BuyHeart(rec, catalog, a).ToString();
                    case "buy_gold_key":
                        return BuyGoldKey(rec, catalog, a).ToString();
                    case "buy_item_new":
                        return BuyItem(rec, catalog, a).ToString();
                    case "check_give_item":
                        rec.Put("items", A(a, "items"));
                        return new JsonObject().Put("items", Join(A(a, "items"), 0)).ToString();
                    case "upgrade_skill":
                        return UpgradeSkill(rec, a).ToString();
                    case "upgrade_player":
                        return UpgradePlayer(rec, a).ToString();
                    case "claim_vip":
                        return ClaimVip(root, rec, a).ToString();
                    default:
                        return UpdateArchive(root, rec, catalog, a).ToString();
                }
            });
        }

        static long Now(JsonObject root)
        {
            // The time comes from this machine's clock moved by the store's clockOffsetMs, where
            // real Kii Cloud server code runs on Kii's servers and reads their clock.
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + L(root, "clockOffsetMs");
        }

        static int I(JsonObject o, string key)
        {
            object v = o.Opt(key);
            return v == null ? 0 : Convert.ToInt32(v, CultureInfo.InvariantCulture);
        }

        static long L(JsonObject o, string key)
        {
            object v = o.Opt(key);
            return v == null ? 0 : Convert.ToInt64(v, CultureInfo.InvariantCulture);
        }

        static string S(JsonObject o, string key)
        {
            object v = o.Opt(key);
            return v == null ? null : Convert.ToString(v, CultureInfo.InvariantCulture);
        }

        static JsonArray A(JsonObject o, string key)
        {
            return o.Opt(key) as JsonArray ?? new JsonArray();
        }

        // The values "|"-joined, padded with 0 up to length.
        static string Join(JsonArray values, int length)
        {
            List<string> parts = new List<string>();
            for (int i = 0; i < Math.Max(values.Length, length); i++)
            {
                parts.Add(i < values.Length ? Convert.ToString(values.Get(i), CultureInfo.InvariantCulture) : "0");
            }
            return string.Join("|", parts);
        }

        // Sets values[index], padding with 0.
        static void Set(JsonArray values, int index, int value)
        {
            while (values.Length <= index)
                values.Put(0);
            values.m_values[index] = value;
        }

        static JsonObject Err(string message)
        {
            return new JsonObject().Put("err", message);
        }

        static JsonObject FindBy(JsonArray list, string key, string value)
        {
            for (int i = 0; i < list.Length; i++)
            {
                JsonObject o = (JsonObject)list.Get(i);
                if (value != null && value == S(o, key))
                    return o;
            }
            return null;
        }

        static string Account(JsonArray bucket, string key, string value)
        {
            JsonObject o = FindBy(bucket, key, value);
            return o == null ? "-1" : S(o, "userNumAccount");
        }

        // A copy of bottom with the fields of top put over it.
        static JsonObject Overlay(JsonObject bottom, JsonObject top)
        {
            JsonObject result = JsonObject.Parse((bottom ?? new JsonObject()).ToString());
            foreach (string key in top.m_keys)
                result.Put(key, top.Get(key));
            return result;
        }

        // login/logout/force and a new account keep the uploaded progress, the stored record's higher; bind/change
        // to an existing account keep the stored one. A login or logout from a device other than the account's fails.
        static JsonObject SyncUser(JsonObject root, JsonObject players, JsonObject a)
        {
            string action = S(a, "action");
            string user = S(a, "user");
            string device = S(a, "device");
            JsonObject rec = players.Opt(user) as JsonObject;
            string oldDevice = rec == null ? device : S(rec, "device");
            if (rec != null && oldDevice != device && (action == "login" || action == "logout"))
                return new JsonObject().Put("id", a.Get("id")).Put("action", action).Put("dev_error", "account is on device " + oldDevice);

            JsonObject uploaded = new JsonObject();
            foreach (string key in a.m_keys)
            {
                if (Array.IndexOf(s_transient, key) < 0)
                    uploaded.Put(key, a.Get(key));
            }
            JsonArray owned = A(a, "items");
            JsonArray used = A(a, "itemNums");
            JsonArray items = new JsonArray();
            for (int i = 0; i < owned.Length; i++)
                items.Put(Math.Max(0, Convert.ToInt32(owned.Get(i)) - (i < used.Length ? Convert.ToInt32(used.Get(i)) : 0)));
            uploaded.Put("items", items);

            bool keepStored = rec != null && (action == "bind" || action == "change");
            JsonObject next = keepStored ? Overlay(uploaded, rec) : Overlay(rec, uploaded);
            if (rec != null && !keepStored)
                KeepProgress(next, rec, a);
            next.Put("device", device);
            players.Put(user, next);

            JsonObject answer = new JsonObject().Put("id", a.Get("id")).Put("action", action).Put("time", Now(root).ToString()).Put("device", oldDevice);
            if (action == "bind")
                answer.Put("exists", rec != null);
            foreach (string key in s_ints)
                answer.Put(key, I(next, key));
            answer.Put("heartTime", S(next, "heartTime"));
            answer.Put("slot", S(next, "slot"));
            int stages = A(next, "scores").Length;
            answer.Put("scores", Join(A(next, "scores"), 0));
            answer.Put("stars", Join(A(next, "stars"), stages));
            answer.Put("fails", Join(A(next, "fails"), stages));
            answer.Put("items", Join(A(next, "items"), 0));
            answer.Put("skill", Join(A(next, "skill"), A(a, "skill").Length));
            JsonArray archive = A(next, "archive");
            for (int i = 0; i < Math.Max(archive.Length, A(a, "archive").Length); i++)
                answer.Put("archive" + i, i < archive.Length ? Convert.ToInt32(archive.Get(i)) : 0);
            foreach (string key in new string[] { "vipTime", "loginTime", "wxTime" })
            {
                if (next.Has(key))
                    answer.Put(key, S(next, key));
            }
            return answer;
        }

        // An existing record keeps its higher level and each stage's higher score and stars; its gold moves
        // by what the client earned or spent since the last sync.
        static void KeepProgress(JsonObject next, JsonObject rec, JsonObject a)
        {
            foreach (string key in new string[] { "level", "cLevel" })
                next.Put(key, Math.Max(I(rec, key), I(next, key)));
            foreach (string key in new string[] { "scores", "stars" })
            {
                JsonArray stored = A(rec, key);
                JsonArray uploaded = A(next, key);
                JsonArray best = new JsonArray();
                for (int i = 0; i < Math.Max(stored.Length, uploaded.Length); i++)
                    best.Put(Math.Max(i < stored.Length ? Convert.ToInt32(stored.Get(i)) : 0, i < uploaded.Length ? Convert.ToInt32(uploaded.Get(i)) : 0));
                next.Put(key, best);
            }
            next.Put("gold", Gold(rec, a));
        }

        static JsonObject GetFriends(JsonObject players, JsonObject a)
        {
            JsonArray list = new JsonArray();
            JsonArray ids = A(a, "ids");
            for (int i = 0; i < ids.Length; i++)
            {
                string id = Convert.ToString(ids.Get(i));
                JsonObject rec = players.Opt(id) as JsonObject;
                if (rec != null)
                    list.Put(new JsonObject().Put("id", id).Put("level", I(rec, "level")).Put("cLevel", I(rec, "cLevel")));
            }
            return new JsonObject().Put("list", list);
        }

        // Friends with a score on the 0-based stage.
        static JsonObject GetFriendLevel(JsonObject players, JsonObject a)
        {
            JsonArray list = new JsonArray();
            JsonArray users = A(a, "users");
            int stage = I(a, "stage");
            for (int i = 0; i < users.Length; i++)
            {
                string id = Convert.ToString(users.Get(i));
                JsonObject rec = players.Opt(id) as JsonObject;
                JsonArray scores = rec == null ? new JsonArray() : A(rec, "scores");
                JsonArray stars = rec == null ? new JsonArray() : A(rec, "stars");
                if (stage < scores.Length && Convert.ToInt32(scores.Get(stage)) > 0)
                {
                    int star = stage < stars.Length ? Convert.ToInt32(stars.Get(stage)) : 0;
                    list.Put(new JsonObject().Put("user", id).Put("score", Convert.ToInt32(scores.Get(stage))).Put("star", star).Put("level", stage));
                }
            }
            return new JsonObject().Put("list", list);
        }

        // A one-time code is used once anybody took it; another code once this user took it.
        static JsonObject RewardCode(JsonObject root, JsonObject a)
        {
            JsonObject code = FindBy(KiiStore.List(root, "rewardCodes"), "RewardCode", S(a, "reward"));
            if (code == null)
                return Err("code not exist");
            JsonArray usedBy = A(code, "usedBy");
            bool oneTime = I(code, "CodeType") == 1;
            if ((oneTime && usedBy.Length > 0) || (!oneTime && usedBy.m_values.Contains(S(a, "user"))))
                return new JsonObject().Put("used", 1);
            JsonObject answer = new JsonObject();
            foreach (string key in new string[] { "RewardCode", "RewardType", "Name", "Value1", "Value2", "StartTime", "EndTime" })
            {
                if (code.Has(key))
                    answer.Put(key, code.Get(key));
            }
            return answer;
        }

        // Price from the catalog, -1 when it has none.
        static int Price(JsonObject catalog, string key)
        {
            return catalog.Has(key) ? I(catalog, key) : -1;
        }

        // Gold the server holds: the record's gold and what the client earned since the last sync.
        static int Gold(JsonObject rec, JsonObject a)
        {
            return I(rec, "gold") + I(a, "localGold");
        }

        static JsonObject BuyHeart(JsonObject rec, JsonObject catalog, JsonObject a)
        {
            int cost = I(a, "subGold") == 1 ? Price(catalog, true.Equals(a.Opt("isDiscount")) ? "heartDiscount" : "heart") : 0;
            int gold = Gold(rec, a) - cost;
            if (cost < 0)
                return Err("no heart price");
            if (gold < 0)
                return Err("not enough gold");
            rec.Put("gold", gold).Put("heart", I(a, "to")).Put("maxHeart", I(a, "maxHeart")).Put("heartTime", S(a, "time")).Put("firstHeart", 1);
            return new JsonObject().Put("maxHeart", I(a, "maxHeart")).Put("time", S(a, "time")).Put("gold", gold).Put("heart", I(a, "to"));
        }

        static JsonObject BuyGoldKey(JsonObject rec, JsonObject catalog, JsonObject a)
        {
            JsonObject keys = catalog.Opt("goldKey") as JsonObject ?? new JsonObject();
            int cost = Price(keys, keys.Has(I(a, "level").ToString()) ? I(a, "level").ToString() : "0");
            int gold = Gold(rec, a) - cost;
            if (cost < 0)
                return Err("no gold key price");
            if (gold < 0)
                return Err("not enough gold");
            rec.Put("gold", gold).Put("unlockStage", Math.Max(I(rec, "unlockStage"), I(a, "level")));
            return new JsonObject().Put("gold", gold).Put("level", I(a, "level"));
        }

        // num items of catalog.items[id] for their gold and moon price; a moon pack adds addMoon each.
        static JsonObject BuyItem(JsonObject rec, JsonObject catalog, JsonObject a)
        {
            string id = S(a, "id");
            JsonObject item = (catalog.Opt("items") as JsonObject ?? new JsonObject()).Opt(id) as JsonObject;
            if (item == null)
                return Err("unknown item " + id);
            int n = I(a, "num");
            int gold = Gold(rec, a) - I(item, "gold") * n;
            int moon = I(a, "moon") - I(item, "moon") * n;
            if (gold < 0 || moon < 0)
                return Err("not enough gold or moon");
            moon += I(item, "addMoon") * n;
            int index = A(catalog, "useItems").m_values.IndexOf(id);
            int count = I(a, "own") - I(a, "change") + n + I(a, "extra");
            if (index >= 0)
            {
                JsonArray items = A(rec, "items");
                Set(items, index, count);
                rec.Put("items", items);
            }
            rec.Put("gold", gold).Put("moon", moon);
            return new JsonObject().Put("firstPlus5", I(rec, "firstPlus5")).Put("gold", gold).Put("moon", moon).Put("item", index).Put("num", count);
        }

        static JsonObject UpgradeSkill(JsonObject rec, JsonObject a)
        {
            int moon = I(a, "moon") - I(a, "cost");
            if (moon < 0)
                return Err("not enough moon");
            int skill = I(a, "skill");
            int level = I(a, "level") + 1;
            JsonArray skills = A(rec, "skill");
            Set(skills, skill, level);
            rec.Put("skill", skills).Put("moon", moon);
            return new JsonObject().Put("moon", moon).Put("skill", skill).Put("level", level);
        }

        static JsonObject UpgradePlayer(JsonObject rec, JsonObject a)
        {
            int moon = I(a, "moon") - I(a, "cost");
            if (moon < 0)
                return Err("not enough moon");
            int ward = I(a, "level") + 1;
            rec.Put("ward", ward).Put("moon", moon).Put("heartTime", S(a, "heartTime")).Put("heart", I(a, "heart"));
            return new JsonObject().Put("ward", ward).Put("moon", moon).Put("heartTime", S(a, "heartTime")).Put("heart", I(a, "heart"));
        }

        // Day number on the client's calendar (it reads vipTime 8 hours ahead of UTC).
        static long Day(long ms)
        {
            return (ms + 8 * 3600000L) / 86400000L;
        }

        // VIP daily items: granted once a day for a VIP level above 0.
        static JsonObject ClaimVip(JsonObject root, JsonObject rec, JsonObject a)
        {
            long now = Now(root);
            bool granted = I(a, "vip") > 0 && (!rec.Has("vipTime") || Day(L(rec, "vipTime")) != Day(now));
            if (granted)
                rec.Put("vipTime", now.ToString());
            rec.Put("vip", I(a, "vip"));
            return new JsonObject().Put("vip", I(a, "vip")).Put("claim", granted ? 1 : 0).Put("vipTime", S(rec, "vipTime") ?? "0");
        }

        // Collects the reward catalog.archive[archive][level] ({gold, moon}); the daily achievements
        // stamp loginTime / wxTime.
        static JsonObject UpdateArchive(JsonObject root, JsonObject rec, JsonObject catalog, JsonObject a)
        {
            int archive = I(a, "archive");
            int level = I(a, "level");
            JsonArray groups = A(catalog, "archive");
            JsonArray rewards = archive < groups.Length ? groups.Get(archive) as JsonArray : null;
            JsonObject reward = rewards != null && level < rewards.Length ? rewards.Get(level) as JsonObject : null;
            if (reward == null)
                return Err("no reward for achievement " + archive + " level " + level);
            int gold = Gold(rec, a) + I(reward, "gold");
            int moon = I(a, "moon") + I(reward, "moon");
            bool daily = archive == LoginArchive || archive == WeChatArchive;
            int next = daily ? 1 : level + 1;
            JsonArray levels = A(rec, "archive");
            Set(levels, archive, next);
            rec.Put("archive", levels).Put("gold", gold).Put("moon", moon);
            JsonObject answer = new JsonObject().Put("archive", archive).Put("level", next).Put("gold", gold).Put("moon", moon);
            if (daily)
            {
                string key = archive == LoginArchive ? "loginTime" : "wxTime";
                rec.Put(key, Now(root).ToString());
                answer.Put(key, S(rec, key));
            }
            return answer;
        }
    }
}
