// Stand-in for the game's lobby server: its duel invitations and quick-play pairing. A duel's steps
// reach the other player as commands in the answer to their next ping (duel_invite, duel_start with
// the game and side, duel_cancel); quick play pairs queued players two by two, the first queued
// hosting the game.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Http;

namespace GameServer
{
    public static class Duels
    {
        public static IResult Handle(LobbyState s, Account me, string name, string sub, JsonNode json, DateTime now)
        {
            Duel sent = s.Duels.FirstOrDefault(d => d.From == me.Id);
            Duel received = s.Duels.FirstOrDefault(d => d.To == me.Id);
            switch (name)
            {
                case "DuelRequest":
                    Account friend = s.Find(Lobby.Str(json, "friendUid"));
                    if (friend == null || friend == me || sent != null)
                        return Lobby.Json(new { success = false });
                    s.Duels.Add(new Duel { From = me.Id, To = friend.Id, State = "INVITED" });
                    Command(friend, "duel_invite", me.Id);
                    return Lobby.Json(new { success = true });
                case "DuelGetInvite":
                    return Lobby.Json(Invite(received ?? sent, received != null ? false : true));
                case "DuelAccept":
                    if (received == null)
                        return Lobby.Json(null);
                    received.State = "ACCEPTED";
                    received.GameId = "duel-" + (++s.Games);
                    Command(s.Find(received.From), "duel_start", me.Id, received.GameId, true);
                    Command(me, "duel_start", received.From, received.GameId, false);
                    return Lobby.Json(Invite(received, false));
                case "DuelStart":
                    Duel mine = received ?? sent;
                    if (mine == null)
                        return Lobby.Json(null);
                    mine.State = "STARTED";
                    return Lobby.Json(Invite(mine, mine == sent));
                case "DuelDeny":
                    return Drop(s, received, received != null ? received.From : null);
                case "DuelCancel":
                    return Drop(s, sent, sent != null ? sent.To : null);
                case "DuelFinish":
                    s.Duels.RemoveAll(d => d.From == me.Id || d.To == me.Id);
                    return Lobby.Json(new { });
                case "AskForGameRequest":
                    s.Queue.RemoveAll(q => q.Account == me && q.GameId == null);
                    QueuedPlayer player = new QueuedPlayer { Token = Guid.NewGuid().ToString("N"), Account = me };
                    s.Queue.Add(player);
                    return Lobby.Json(new { playerToken = player.Token });
                case "CheckGame":
                    return Lobby.Json(Check(s, Lobby.Str(json, "playerToken")));
                case "CancelGameRequest":
                    s.Queue.RemoveAll(q => q.Token == Lobby.Str(json, "playerToken") && q.GameId == null);
                    return Lobby.Json(new { });
                case "GameStatusUpdateRequest":
                    Finish(s, me, Lobby.Str(json, "gameId"), Lobby.Str(json, "status"), Lobby.Bool(json, "isWinner"));
                    return Lobby.Json(new { });
            }
            return null;
        }

        private static object Invite(Duel d, bool isHost)
        {
            if (d == null)
                return null;
            return new { fromUid = d.From, toUid = d.To, gameId = d.GameId, isHost, state = d.State };
        }

        private static IResult Drop(LobbyState s, Duel d, string other)
        {
            if (d != null)
            {
                s.Duels.Remove(d);
                Command(s.Find(other), "duel_cancel", null);
            }
            return Lobby.Json(new { });
        }

        private static void Command(Account a, string name, string uid, string gameId = null, bool isHost = false)
        {
            if (a != null)
                a.Commands.Enqueue(new Dictionary<string, object> { { "name", name }, { "uid", uid }, { "gameId", gameId }, { "isHost", isHost } });
        }

        private static object Check(LobbyState s, string token)
        {
            QueuedPlayer me = s.Queue.FirstOrDefault(q => q.Token == token);
            if (me == null)
                return null;
            if (me.GameId == null)
            {
                QueuedPlayer other = s.Queue.FirstOrDefault(q => q != me && q.GameId == null && q.Account != me.Account);
                if (other != null)
                {
                    string gameId = "game-" + (++s.Games);
                    bool meFirst = s.Queue.IndexOf(me) < s.Queue.IndexOf(other);
                    me.GameId = other.GameId = gameId;
                    me.IsHost = meFirst;
                    other.IsHost = !meFirst;
                    me.Opponent = other;
                    other.Opponent = me;
                }
            }
            int waiting = s.Queue.Count(q => q.GameId == null);
            if (me.GameId == null)
                return new { state = "WAITING", queueSize = waiting };
            Account o = me.Opponent.Account;
            return new
            {
                state = "MATCHED_READY", queueSize = waiting, gameId = me.GameId, isHost = me.IsHost,
                opponentInfo = new { name = o.Name, photo = o.Photo, rating = o.Rating },
            };
        }

        // A finished game (quick play or a duel) moves both players' ratings; the players leave the queue,
        // a duel ends once both have told.
        private static void Finish(LobbyState s, Account me, string gameId, string status, bool isWinner)
        {
            QueuedPlayer mine = s.Queue.FirstOrDefault(q => q.GameId == gameId && q.Account == me);
            Duel duel = s.Duels.FirstOrDefault(d => d.GameId == gameId && (d.From == me.Id || d.To == me.Id));
            if (duel != null && status == "COMPLETE")
            {
                if (duel.State == "FINISHED")
                    s.Duels.Remove(duel);
                duel.State = "FINISHED";
            }
            if (mine == null && duel == null || status == "STARTED")
                return;
            if (status == "COMPLETE")
            {
                me.Rating += isWinner ? LobbyState.RatingStep : -LobbyState.RatingStep;
            }
            s.Queue.Remove(mine);
        }
    }
}
