// Stand-in for the game's lobby server: the lobby list (GET /lobby{v}.json) and the lobby's REST
// service, POST /adlobby{v}/rest/<request>, one handler for each request class the game posts (the
// path is the class's name, the body its fields as JSON; ReportTransactionsRequest and
// SyncFriendsRequest post a list, with the sign-in token in the query). Answers carry the fields of
// the game's response classes; a refusal is {"_t":"Error","error":...}.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace GameServer
{
    public static class Lobby
    {
        // The lobby host name the list hands out: the game reaches it through its host-name setting.
        public const string LobbyHost = "lobby.game.example";

        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { IncludeFields = true };

        public static void Map(IEndpointRouteBuilder app, LobbyState state)
        {
            app.MapGet("/lobby{v}.json", (string v) => Json(new { s = new[] { new { url = "http://" + LobbyHost + "/adlobby" + v } } }));
            app.MapPost("/adlobby{v}/rest/{name}/{sub?}", (HttpContext ctx, string name, string sub) =>
            {
                string body = new StreamReader(ctx.Request.Body).ReadToEndAsync().Result;
                JsonNode json = string.IsNullOrWhiteSpace(body) ? null : JsonNode.Parse(body);
                lock (state)
                {
                    try
                    {
                        return Handle(state, name, sub, json, ctx.Request.Query["authToken"], DateTime.UtcNow);
                    }
                    catch (LobbyError e)
                    {
                        return Json(new Dictionary<string, object> { { "_t", "Error" }, { "error", e.Message } }, e.Status);
                    }
                }
            });
        }

        private class LobbyError : Exception
        {
            public readonly int Status;
            public LobbyError(string error, int status = 400) : base(error) { Status = status; }
        }

        private static IResult Handle(LobbyState s, string name, string sub, JsonNode json, string queryToken, DateTime now)
        {
            if (name == "AuthRequest" || name == "DeviceAuthRequest" || name == "AuthRequestWithData")
                return Json(SignIn(s, name, json, now));
            Account me;
            string token = json is JsonObject ? Str(json, "authToken") : queryToken;
            if (token == null || !s.Tokens.TryGetValue(token, out me))
                throw new LobbyError("NotAuthorized", 401);
            me.LastSeen = now;
            LobbyState.Regenerate(me, now);
            switch (name)
            {
                case "SaveInfoRequest":
                    if (me.Save == null)
                        throw new LobbyError("NoSavesFound", 404);
                    return Json(SaveLog(me));
                case "LoadSaveRequest":
                    if (me.Save == null)
                        throw new LobbyError("NoSavesFound", 404);
                    return Results.Bytes(me.Save, "application/octet-stream");
                case "SaveProgressRequest":
                    return Json(Upload(me, json));
                case "GetWealthRequest":
                    return Json(Wealth(me, now));
                case "ReportTransactionsRequest":
                    foreach (JsonNode t in json.AsArray())
                        LobbyState.Book(me, Str(t, "type"), Int(t, "delta"), Str(t, "txType"), now);
                    return Json(new { booked = json.AsArray().Count });
                case "PingRequest":
                    return Json(Ping(me));
                case "GetFriendsRequest":
                    return Json(Friends(s, me, now));
                case "SyncFriendsRequest":
                    foreach (JsonNode f in json.AsArray())
                    {
                        Account friend = s.Find(Str(f, "uid"));
                        if (friend == null || friend == me)
                            continue;
                        MakeFriends(me, friend);
                        // A player who never told the lobby their name goes by the partner's.
                        if (string.IsNullOrEmpty(friend.Name))
                        {
                            friend.Name = Str(f, "name") ?? string.Empty;
                            friend.LastName = Str(f, "lastName") ?? string.Empty;
                            friend.Photo = Str(f, "photo") ?? string.Empty;
                        }
                    }
                    return Json(Friends(s, me, now));
                case "SyncMyInfoRequest":
                    me.Name = Str(json, "name") ?? me.Name;
                    me.Photo = Str(json, "photo") ?? me.Photo;
                    return Json(new { });
                case "IsFriendsRegisteredRequest":
                    return Json(new { uids = (json["uids"] as JsonArray ?? new JsonArray()).Select(u => u.ToString()).Where(u => s.Find(u) != null).ToList() });
                case "IsFriendsOnlineRequest":
                    return Json(new { uids = me.Friends.Where(f => s.Online(s.Find(f), now)).ToList() });
                case "GetFriendInfoRequest":
                    return Json(FriendInfo(s, Known(s, Str(json, "uid")), now));
                case "PlayerInfoRequest":
                    return Json(new { nick = me.Name, photo = me.Photo, rating = me.Rating });
                case "GiftRequest":
                    return Json(Gift(s, me, json, now));
                case "BonusRequest":
                    return Json(ClaimBonus(s, me, Str(json, "bonusId"), now));
                case "ActivateGiftRequest":
                    return Json(ActivateCard(s, me, Str(json, "cardId"), now));
                case "ReferralRequest":
                    return Json(Referral(s, me, Known(s, Str(json, "uid")), now));
                case "RegisterRequest":
                    return Json(Register(s, me, json));
                case "ChangeUidRequest":
                    return Json(ChangeUid(s, me, Str(json, "uid")));
                case "LevelDoneRequest":
                    if (Bool(json, "win"))
                    {
                        int best;
                        me.Campaigns.TryGetValue(Str(json, "campaign"), out best);
                        me.Campaigns[Str(json, "campaign")] = Math.Max(best, Int(json, "level"));
                    }
                    return Json(new { });
                case "ShareLevelRequest":
                case "ShareUnlockRequest":
                case "InventoryGiveRequest":
                case "UnlockAchievementRequest":
                    return Json(new { });
                case "GetChatRequest":
                    return Json(ChatAfter(s, Str(json, "room"), Int(json, "lastPos")));
                case "SendMessageRequest":
                    List<Dictionary<string, object>> room = Room(s, Str(json, "room"));
                    room.Add(new Dictionary<string, object> { { "id", ++s.ChatIds }, { "type", Str(json, "type") }, { "text", Str(json, "text") }, { "time", new DateTimeOffset(now).ToUnixTimeMilliseconds() } });
                    return Json(ChatAfter(s, Str(json, "room"), Int(json, "lastPos")));
                case "ListMyDivisionRequest":
                    return Json(new { players = s.Division(me).Select(a => new { name = a.Name, photo = a.Photo, rating = a.Rating }).ToList() });
                case "InitPayment":
                    string order = "order-" + (++s.OrderIds);
                    return Json(new { orderId = order, externalLink = order });
                default:
                    return Duels.Handle(s, me, name, sub, json, now) ?? throw new LobbyError("UnknownRequest", 404);
            }
        }

        private static object SignIn(LobbyState s, string kind, JsonNode json, DateTime now)
        {
            Account a;
            string login = Str(json, "login");
            if (!string.IsNullOrEmpty(login))
            {
                a = s.Accounts.Values.FirstOrDefault(x => x.Login == login);
                if (a == null || a.Password != Str(json, "password"))
                    throw new LobbyError("LoginCredentialsWrong", 401);
            }
            else
            {
                string uid = Str(json, "email");
                string data = Str(json, "data");
                if (string.IsNullOrEmpty(uid) || (kind == "AuthRequestWithData" && string.IsNullOrEmpty(data)))
                    throw new LobbyError("NotAuthorized", 401);
                // A client that does not know its user's id (UC) is known by its partner session.
                if (kind == "AuthRequestWithData" && uid == "not_known")
                    uid = Str(json, "type") + ":" + data;
                a = s.Find(uid);
                if (a == null)
                {
                    a = new Account { Id = uid };
                    s.Accounts[uid] = a;
                }
            }
            a.LastSeen = now;
            LobbyState.Regenerate(a, now);
            Daily(a, now);
            List<Dictionary<string, object>> bonuses = new List<Dictionary<string, object>>(a.Bonuses);
            List<Dictionary<string, object>> gifts = new List<Dictionary<string, object>>(a.Gifts);
            a.Bonuses.Clear();
            a.Gifts.Clear();
            return new
            {
                loginToken = s.NewToken(a),
                data = a.Id,
                message = (string)null,
                bonuses,
                gifts,
                giftSeconds = (int)Math.Max(0, (a.GiftsAllowedAt - now).TotalSeconds),
            };
        }

        // The first sign-in of each day brings the next day of the daily chain (a missed day starts it over).
        private static void Daily(Account a, DateTime now)
        {
            if (a.LastDaily.Date == now.Date)
                return;
            a.DailyDay = a.LastDaily.Date == now.Date.AddDays(-1) ? a.DailyDay + 1 : 0;
            a.LastDaily = now;
            a.Bonuses.Add(Bonus("daily-" + now.ToString("yyyyMMdd"), "PER_DAY_CHAINED", "GOLD", LobbyState.DailyGold * (a.DailyDay % 7 + 1), a.DailyDay));
        }

        private static Dictionary<string, object> Bonus(string id, string bonusType, string rewardType, int amount, int day = 0)
        {
            return new Dictionary<string, object> { { "id", id }, { "name", id }, { "bonusType", bonusType }, { "rewardType", rewardType }, { "amount", amount }, { "day", day }, { "completed", true } };
        }

        // Rubies and lives a bonus gives are booked here; gold, stars and items the game adds to the save.
        private static void Grant(Account a, string rewardType, int amount, string why, DateTime now)
        {
            if (rewardType == "RUBIES" || rewardType == "LIFE")
                LobbyState.Book(a, rewardType == "LIFE" ? "LIVES" : "RUBIES", amount, why, now);
        }

        private static object SaveLog(Account a)
        {
            return new { saveHash = a.SaveHash, description = a.SaveDescription, format = a.SaveFormat };
        }

        // A save is taken only as the successor of the one the lobby has.
        private static object Upload(Account a, JsonNode json)
        {
            if (a.Save != null && Str(json, "lastSaveHash") != a.SaveHash)
                throw new LobbyError("NewerSaveExists", 409);
            string data = Str(json, "data") ?? string.Empty;
            byte[] bytes;
            try
            {
                bytes = Convert.FromBase64String(data);
            }
            catch (FormatException)
            {
                bytes = System.Text.Encoding.UTF8.GetBytes(data);
            }
            a.Save = bytes;
            a.SaveHash = Str(json, "currentSaveHash");
            a.SaveDescription = Str(json, "desc");
            a.SaveFormat = Int(json, "format");
            return SaveLog(a);
        }

        private static object Wealth(Account a, DateTime now)
        {
            int next = a.LifeClock.HasValue ? (int)Math.Ceiling((a.LifeClock.Value + LobbyState.LifeTime - now).TotalSeconds) : 0;
            int missing = LobbyState.MaxLives - a.Wealth["LIVES"];
            return new
            {
                wealth = a.Wealth,
                nextLifeSeconds = next,
                fullLivesSeconds = missing > 0 ? next + (missing - 1) * (int)LobbyState.LifeTime.TotalSeconds : 0,
            };
        }

        private static object Ping(Account a)
        {
            List<Dictionary<string, object>> bonuses = new List<Dictionary<string, object>>(a.Bonuses);
            List<Dictionary<string, object>> gifts = new List<Dictionary<string, object>>(a.Gifts);
            a.Bonuses.Clear();
            a.Gifts.Clear();
            return new { bonuses, gifts, sl = 0, command = a.Commands.Count > 0 ? a.Commands.Dequeue() : null };
        }

        private static void MakeFriends(Account a, Account b)
        {
            a.Friends.Add(b.Id);
            b.Friends.Add(a.Id);
        }

        private static object Friends(LobbyState s, Account me, DateTime now)
        {
            return new
            {
                friends = me.Friends.Select(s.Find).Where(f => f != null)
                    .Select(f => new { uid = f.Id, name = f.Name, lastName = f.LastName, photo = f.Photo, online = s.Online(f, now) }).ToList()
            };
        }

        private static Account Known(LobbyState s, string uid)
        {
            Account a = s.Find(uid);
            if (a == null)
                throw new LobbyError("UnknownPlayer", 404);
            return a;
        }

        private static object FriendInfo(LobbyState s, Account a, DateTime now)
        {
            return new { name = a.Name, lastName = a.LastName, online = s.Online(a, now), rating = a.Rating, livesAmount = a.Wealth["LIVES"], campaigns = a.Campaigns };
        }

        // Each friend gets the gift at the next ping or sign-in; lives are booked to them at once.
        private static object Gift(LobbyState s, Account me, JsonNode json, DateTime now)
        {
            if (now < me.GiftsAllowedAt)
                throw new LobbyError("GiftsNotAllowedYet", 409);
            string giftType = Str(json, "giftType");
            int sent = 0;
            foreach (JsonNode u in json["uids"] as JsonArray ?? new JsonArray())
            {
                Account friend = s.Find(u.ToString());
                if (friend == null || !me.Friends.Contains(friend.Id))
                    continue;
                int amount = giftType == "LIFE" ? 1 : LobbyState.GiftGold;
                friend.Gifts.Add(new Dictionary<string, object> { { "uid", me.Id }, { "name", me.Name }, { "giftType", giftType }, { "amount", amount } });
                if (giftType == "LIFE")
                    LobbyState.Book(friend, "LIVES", amount, "Gift", now);
                sent++;
            }
            if (sent > 0)
                me.GiftsAllowedAt = now + LobbyState.GiftInterval;
            return new { sent };
        }

        private static object ClaimBonus(LobbyState s, Account me, string id, DateTime now)
        {
            KeyValuePair<string, int> reward;
            if (id == null || !s.OneTimeBonuses.TryGetValue(id, out reward))
                throw new LobbyError("UnknownBonus", 404);
            if (!me.ClaimedBonuses.Add(id))
                return new { completed = false };
            Grant(me, reward.Key, reward.Value, "Bonus", now);
            return Bonus(id, "ONE_TIME", reward.Key, reward.Value);
        }

        // A card is good once; an unknown or used one answers null.
        private static object ActivateCard(LobbyState s, Account me, string cardId, DateTime now)
        {
            KeyValuePair<string, int> reward;
            if (cardId == null || !s.GiftCards.TryGetValue(cardId, out reward))
                return null;
            s.GiftCards.Remove(cardId);
            Grant(me, reward.Key, reward.Value, "GiftCard", now);
            return new { rewardType = reward.Key, amount = reward.Value };
        }

        // The player who brought this one in becomes a friend and gets the referral bonus once.
        private static object Referral(LobbyState s, Account me, Account referrer, DateTime now)
        {
            if (referrer == me || me.ReferredBy != null)
                return new { };
            me.ReferredBy = referrer.Id;
            MakeFriends(me, referrer);
            Grant(referrer, "RUBIES", LobbyState.ReferralRubies, "Referral", now);
            referrer.Bonuses.Add(Bonus("referral-" + me.Id, "REFERRAL", "RUBIES", LobbyState.ReferralRubies));
            return new { };
        }

        private static object Register(LobbyState s, Account me, JsonNode json)
        {
            string login = Str(json, "login");
            if (string.IsNullOrEmpty(login) || s.Accounts.Values.Any(a => a != me && a.Login == login))
                throw new LobbyError("LoginExists", 409);
            me.Login = login;
            me.Password = Str(json, "password");
            return new { loginToken = s.NewToken(me) };
        }

        private static object ChangeUid(LobbyState s, Account me, string uid)
        {
            if (string.IsNullOrEmpty(uid) || s.Find(uid) != null)
                return new { success = false, uid = me.Id };
            s.Accounts.Remove(me.Id);
            foreach (Account friend in me.Friends.Select(s.Find).Where(f => f != null))
            {
                friend.Friends.Remove(me.Id);
                friend.Friends.Add(uid);
            }
            me.Id = uid;
            s.Accounts[uid] = me;
            return new { success = true, uid };
        }

        private static List<Dictionary<string, object>> Room(LobbyState s, string name)
        {
            List<Dictionary<string, object>> room;
            if (!s.Chat.TryGetValue(name ?? string.Empty, out room))
                s.Chat[name ?? string.Empty] = room = new List<Dictionary<string, object>>();
            return room;
        }

        private static List<Dictionary<string, object>> ChatAfter(LobbyState s, string room, int lastPos)
        {
            return Room(s, room).Where(m => (int)m["id"] > lastPos).TakeLast(50).ToList();
        }

        internal static IResult Json(object value, int status = 200)
        {
            return Results.Text(JsonSerializer.Serialize(value, JsonOptions), "application/json", null, status);
        }

        internal static string Str(JsonNode json, string key)
        {
            JsonNode v = json is JsonObject ? json[key] : null;
            return v == null ? null : v.ToString();
        }

        internal static int Int(JsonNode json, string key)
        {
            int v;
            return int.TryParse(Str(json, key), out v) ? v : 0;
        }

        internal static bool Bool(JsonNode json, string key)
        {
            return Str(json, key) == "true";
        }
    }
}
