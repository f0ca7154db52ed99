// Stand-in for the game's lobby server: its state, kept in memory: accounts (sign-in, save, wealth and
// its ledger, friends, gifts, bonuses, ratings), chat rooms, gift cards, duels and the quick-play
// queue.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    public class Account
    {
        public string Id;
        public string Login;
        public string Password;
        public string Name = string.Empty;
        public string LastName = string.Empty;
        public string Photo = string.Empty;
        public DateTime LastSeen;

        public byte[] Save;
        public string SaveHash;
        public string SaveDescription;
        public int SaveFormat;

        public readonly Dictionary<string, int> Wealth = new Dictionary<string, int> { { "RUBIES", 0 }, { "LIVES", LobbyState.MaxLives }, { "PREMIUM_ACCOUNT", 0 } };
        public DateTime? LifeClock;

        public readonly HashSet<string> Friends = new HashSet<string>();
        public readonly List<Dictionary<string, object>> Gifts = new List<Dictionary<string, object>>();
        public DateTime GiftsAllowedAt;
        public readonly List<Dictionary<string, object>> Bonuses = new List<Dictionary<string, object>>();
        public readonly HashSet<string> ClaimedBonuses = new HashSet<string>();
        public DateTime LastDaily;
        public int DailyDay;
        public string ReferredBy;

        public int Rating = 1200;
        public readonly Dictionary<string, int> Campaigns = new Dictionary<string, int>();
        public readonly Queue<Dictionary<string, object>> Commands = new Queue<Dictionary<string, object>>();
    }

    public class Duel
    {
        public string From;
        public string To;
        public string GameId;
        public string State;
    }

    public class QueuedPlayer
    {
        public string Token;
        public Account Account;
        public string GameId;
        public bool IsHost;
        public QueuedPlayer Opponent;
    }

    public class LobbyState
    {
        public const int MaxLives = 5;
        public static readonly TimeSpan LifeTime = TimeSpan.FromMinutes(30);
        public static readonly TimeSpan GiftInterval = TimeSpan.FromHours(24);
        public static readonly TimeSpan OnlineTime = TimeSpan.FromSeconds(60);
        public const int DailyGold = 100;
        public const int ReferralRubies = 10;
        public const int GiftGold = 100;
        public const int RatingStep = 16;

        public readonly Dictionary<string, Account> Accounts = new Dictionary<string, Account>();
        public readonly Dictionary<string, Account> Tokens = new Dictionary<string, Account>();
        public readonly Dictionary<string, List<Dictionary<string, object>>> Chat = new Dictionary<string, List<Dictionary<string, object>>>();
        public int ChatIds;
        public readonly Dictionary<string, KeyValuePair<string, int>> GiftCards = new Dictionary<string, KeyValuePair<string, int>>();
        public readonly Dictionary<string, KeyValuePair<string, int>> OneTimeBonuses = new Dictionary<string, KeyValuePair<string, int>> { { "welcome", new KeyValuePair<string, int>("RUBIES", 10) } };
        public readonly List<Duel> Duels = new List<Duel>();
        public readonly List<QueuedPlayer> Queue = new List<QueuedPlayer>();
        public int OrderIds;
        public int Games;

        // "CODE=REWARD:AMOUNT", e.g. "CARD1=RUBIES:50".
        public void AddGiftCard(string spec)
        {
            string[] parts = spec.Split('=', ':');
            GiftCards[parts[0]] = new KeyValuePair<string, int>(parts[1], int.Parse(parts[2]));
        }

        public Account Find(string id)
        {
            Account account;
            return id != null && Accounts.TryGetValue(id, out account) ? account : null;
        }

        public string NewToken(Account account)
        {
            string token = Guid.NewGuid().ToString("N");
            Tokens[token] = account;
            return token;
        }

        // Lives come back one by one while below the maximum.
        public static void Regenerate(Account a, DateTime now)
        {
            while (a.LifeClock.HasValue && a.Wealth["LIVES"] < MaxLives && a.LifeClock.Value + LifeTime <= now)
            {
                a.Wealth["LIVES"]++;
                a.LifeClock = a.Wealth["LIVES"] < MaxLives ? a.LifeClock.Value + LifeTime : (DateTime?)null;
            }
            if (a.Wealth["LIVES"] >= MaxLives)
                a.LifeClock = null;
            else if (!a.LifeClock.HasValue)
                a.LifeClock = now;
        }

        public static void Book(Account a, string type, int delta, string txType, DateTime now)
        {
            Regenerate(a, now);
            int value;
            a.Wealth.TryGetValue(type, out value);
            value = Math.Max(0, value + delta);
            if (type == "LIVES")
                value = Math.Min(MaxLives, value);
            a.Wealth[type] = value;
            Regenerate(a, now);
        }

        public bool Online(Account a, DateTime now)
        {
            return now - a.LastSeen < OnlineTime;
        }

        public static int League(int rating)
        {
            return Math.Min(5, Math.Max(0, (rating - 1000) / 200));
        }

        public List<Account> Division(Account a)
        {
            return Accounts.Values.Where(x => League(x.Rating) == League(a.Rating)).OrderByDescending(x => x.Rating).ToList();
        }
    }
}
