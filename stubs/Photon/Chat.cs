// Stand-in for Photon Chat (ExitGames.Client.Photon.Chat): ChatClient and an in-process chat server shared by every client.
// Each client's callbacks are queued and delivered, on a later frame, only inside its own Service().
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ExitGames.Client.Photon.Chat
{
    public enum ChatState
    {
        Uninitialized, ConnectingToNameServer, ConnectedToNameServer, Authenticating, Authenticated, DisconnectingFromNameServer,
        ConnectingToFrontEnd, ConnectedToFrontEnd, DisconnectingFromFrontEnd, QueuedComingFromFrontEnd, Disconnecting, Disconnected
    }

    public static class ChatUserStatus
    {
        public const int Offline = 0, Invisible = 1, Online = 2, Away = 3, DND = 4, LFG = 5, Playing = 6;
    }

    public class AuthenticationValues
    {
        public string UserId { get; set; }
        public AuthenticationValues() { }
        public AuthenticationValues(string userId) { UserId = userId; }
    }

    public interface IChatClientListener
    {
        void DebugReturn(DebugLevel level, string message);
        void OnDisconnected();
        void OnConnected();
        void OnChatStateChange(ChatState state);
        void OnGetMessages(string channelName, string[] senders, object[] messages);
        void OnPrivateMessage(string sender, object message, string channelName);
        void OnSubscribed(string[] channels, bool[] results);
        void OnUnsubscribed(string[] channels);
        void OnStatusUpdate(string user, int status, bool gotMessage, object message);
    }

    public class ChatChannel
    {
        public readonly string Name;
        public readonly List<string> Senders = new List<string>();
        public readonly List<object> Messages = new List<object>();
        public ChatChannel(string name) { Name = name; }
        public bool IsPrivate { get; internal set; }
        public int MessageCount => Messages.Count;
        public void Add(string sender, object message) { Senders.Add(sender); Messages.Add(message); }
    }

    public class ChatClient
    {
        readonly IChatClientListener listener;
        readonly List<(int frame, Action action)> inbox = new List<(int, Action)>();
        internal readonly HashSet<string> friends = new HashSet<string>();

        public readonly Dictionary<string, ChatChannel> PublicChannels = new Dictionary<string, ChatChannel>();
        public readonly Dictionary<string, ChatChannel> PrivateChannels = new Dictionary<string, ChatChannel>();
        /// <summary>
        /// Has no effect in this stub, where one in-process server serves every region; Photon Chat
        /// uses it to pick the region's front-end server.
        /// </summary>
        public string ChatRegion { get; set; } = "EU";
        public ChatState State { get; private set; } = ChatState.Uninitialized;
        public bool CanChat => State == ChatState.ConnectedToFrontEnd;
        public AuthenticationValues AuthValues { get; set; }
        public string UserId => AuthValues?.UserId;

        public ChatClient(IChatClientListener listener) { this.listener = listener; }

        internal void Deliver(Action action, int frames = 1) => inbox.Add((Time.frameCount + frames, action));

        /// <summary>Delivers the callbacks that have arrived (those queued on an earlier frame).</summary>
        public void Service()
        {
            int now = Time.frameCount;
            var due = inbox.Where(i => i.frame <= now).ToList();
            inbox.RemoveAll(i => i.frame <= now);
            foreach (var item in due) Engine.Safe(item.action);
        }

        /// <summary>Connects as AuthValues.UserId (the server gives a new id when it is empty); OnConnected follows two frames later.</summary>
        public bool Connect(string appId, string appVersion, AuthenticationValues authValues)
        {
            if (State != ChatState.Uninitialized && State != ChatState.Disconnected)
            {
                listener.DebugReturn(DebugLevel.WARNING, "Connect() failed: the client is connected or connecting. State: " + State);
                return false;
            }
            // appId and appVersion are ignored here, so any app id connects, unlike Photon Chat,
            // which checks the app id with the Photon Cloud and refuses one it does not know.
            AuthValues = authValues ?? new AuthenticationValues();
            if (string.IsNullOrEmpty(AuthValues.UserId)) AuthValues.UserId = Guid.NewGuid().ToString();
            State = ChatState.ConnectingToNameServer;
            Deliver(() => listener.OnChatStateChange(ChatState.ConnectingToNameServer));
            Deliver(() =>
            {
                if (State != ChatState.ConnectingToNameServer) return;
                // The state goes straight from ConnectingToNameServer to ConnectedToFrontEnd here;
                // Photon Chat passes through its authentication and front-end connecting states,
                // and reports each of them to OnChatStateChange.
                State = ChatState.ConnectedToFrontEnd;
                ChatServer.Join(this);
                listener.OnChatStateChange(State);
                listener.OnConnected();
            }, 2);
            return true;
        }

        public void Disconnect()
        {
            if (State == ChatState.Uninitialized || State == ChatState.Disconnected || State == ChatState.Disconnecting) return;
            State = ChatState.Disconnecting;
            ChatServer.Leave(this);
            Deliver(() =>
            {
                State = ChatState.Disconnected;
                listener.OnChatStateChange(State);
                listener.OnDisconnected();
            });
        }

        bool CanSend(string operation, Array values)
        {
            if (!CanChat) { listener.DebugReturn(DebugLevel.ERROR, operation + " called while not connected to front end server."); return false; }
            if (values == null || values.Length == 0 || values.Cast<object>().Contains(null)) { listener.DebugReturn(DebugLevel.WARNING, operation + " called with empty or null values."); return false; }
            return true;
        }

        public bool Subscribe(string[] channels)
        {
            if (!CanSend("Subscribe", channels)) return false;
            // Here and in the other operations, the server's side takes effect during the call
            // itself, and only the callbacks wait for Service(); Photon Chat sends queued
            // operations only from Service().
            foreach (string c in channels) ChatServer.Subscribe(this, c);
            Deliver(() =>
            {
                foreach (string c in channels) Channel(PublicChannels, c, false);
                listener.OnSubscribed(channels, channels.Select(_ => true).ToArray());
            });
            return true;
        }

        public bool Unsubscribe(string[] channels)
        {
            if (!CanSend("Unsubscribe", channels)) return false;
            foreach (string c in channels) ChatServer.Unsubscribe(this, c);
            Deliver(() =>
            {
                foreach (string c in channels) PublicChannels.Remove(c);
                listener.OnUnsubscribed(channels);
            });
            return true;
        }

        /// <summary>Sends to every subscriber of the channel, the sender included (who must be subscribed).</summary>
        public bool PublishMessage(string channelName, object message)
        {
            if (!CanSend("PublishMessage", new[] { channelName, message }) || channelName.Length == 0) return false;
            ChatServer.Publish(this, channelName, message);
            return true;
        }

        /// <summary>Sends to the target user, if connected, and back to the sender, as Photon Chat does.</summary>
        public bool SendPrivateMessage(string target, object message)
        {
            if (!CanSend("SendPrivateMessage", new[] { target, message }) || target.Length == 0) return false;
            ChatServer.SendPrivate(this, target, message);
            return true;
        }

        public bool AddFriends(string[] friends)
        {
            if (!CanSend("AddFriends", friends)) return false;
            foreach (string f in friends) this.friends.Add(f);
            ChatServer.ReportFriends(this, friends);
            return true;
        }

        public bool RemoveFriends(string[] friends)
        {
            if (!CanSend("RemoveFriends", friends)) return false;
            foreach (string f in friends) this.friends.Remove(f);
            return true;
        }

        public bool SetOnlineStatus(int status) => SetStatus(status, null, false);
        public bool SetOnlineStatus(int status, object message) => SetStatus(status, message, true);

        bool SetStatus(int status, object message, bool withMessage)
        {
            if (!CanSend("SetOnlineStatus", new object[] { status })) return false;
            ChatServer.SetStatus(this, status, message, withMessage);
            return true;
        }

        public bool TryGetChannel(string channelName, out ChatChannel channel)
            => PublicChannels.TryGetValue(channelName, out channel) || PrivateChannels.TryGetValue(channelName, out channel);

        static ChatChannel Channel(Dictionary<string, ChatChannel> channels, string name, bool isPrivate)
        {
            if (!channels.TryGetValue(name, out ChatChannel c)) channels[name] = c = new ChatChannel(name) { IsPrivate = isPrivate };
            return c;
        }

        internal void ReceiveMessage(string channelName, string sender, object message) => Deliver(() =>
        {
            Channel(PublicChannels, channelName, false).Add(sender, message);
            listener.OnGetMessages(channelName, new[] { sender }, new[] { message });
        });

        internal void ReceivePrivate(string sender, object message, string otherUser) => Deliver(() =>
        {
            string channelName = UserId + ":" + otherUser;
            Channel(PrivateChannels, channelName, true).Add(sender, message);
            listener.OnPrivateMessage(sender, message, channelName);
        });

        internal void ReceiveStatus(string user, int status, bool gotMessage, object message)
            => Deliver(() => listener.OnStatusUpdate(user, status, gotMessage, message));

        internal void ReceiveError(string message) => Deliver(() => listener.DebugReturn(DebugLevel.ERROR, message));
    }

    /// <summary>The chat server inside this process: users, channels and statuses; watchers are the users who added someone as a friend.</summary>
    static class ChatServer
    {
        class Presence { public int status = ChatUserStatus.Online; public object message; public bool hasMessage; }

        static readonly Dictionary<string, ChatClient> users = new Dictionary<string, ChatClient>();
        static readonly Dictionary<string, Presence> presence = new Dictionary<string, Presence>();
        static readonly Dictionary<string, List<ChatClient>> channels = new Dictionary<string, List<ChatClient>>();

        static ChatServer()
        {
            Engine.Resetting += () => { users.Clear(); presence.Clear(); channels.Clear(); };
        }

        internal static void Join(ChatClient client)
        {
            if (users.TryGetValue(client.UserId, out ChatClient old) && old != client) old.Disconnect();
            users[client.UserId] = client;
            presence[client.UserId] = new Presence();
            Notify(client.UserId, false);
        }

        internal static void Leave(ChatClient client)
        {
            foreach (List<ChatClient> subscribers in channels.Values) subscribers.Remove(client);
            if (client.UserId == null || !users.TryGetValue(client.UserId, out ChatClient current) || current != client) return;
            users.Remove(client.UserId);
            presence.Remove(client.UserId);
            Notify(client.UserId, false);
        }

        internal static void Subscribe(ChatClient client, string channel)
        {
            if (!channels.TryGetValue(channel, out List<ChatClient> subscribers)) channels[channel] = subscribers = new List<ChatClient>();
            if (!subscribers.Contains(client)) subscribers.Add(client);
        }

        internal static void Unsubscribe(ChatClient client, string channel)
        {
            if (channels.TryGetValue(channel, out List<ChatClient> subscribers)) subscribers.Remove(client);
        }

        internal static void Publish(ChatClient sender, string channel, object message)
        {
            if (!channels.TryGetValue(channel, out List<ChatClient> subscribers) || !subscribers.Contains(sender))
            {
                sender.ReceiveError("PublishMessage failed: not subscribed to channel '" + channel + "'.");
                return;
            }
            foreach (ChatClient c in subscribers) c.ReceiveMessage(channel, sender.UserId, message);
        }

        internal static void SendPrivate(ChatClient sender, string target, object message)
        {
            if (users.TryGetValue(target, out ChatClient to) && to != sender) to.ReceivePrivate(sender.UserId, message, sender.UserId);
            sender.ReceivePrivate(sender.UserId, message, target);
        }

        internal static void SetStatus(ChatClient client, int status, object message, bool withMessage)
        {
            if (!presence.TryGetValue(client.UserId, out Presence p)) return;
            p.status = status;
            if (withMessage) { p.message = message; p.hasMessage = true; }
            Notify(client.UserId, withMessage);
        }

        internal static void ReportFriends(ChatClient watcher, IEnumerable<string> friends)
        {
            foreach (string f in friends.Distinct())
                if (presence.TryGetValue(f, out Presence p) && p.status != ChatUserStatus.Invisible) Tell(watcher, f, p.hasMessage);
        }

        /// <summary>Tells every connected user who added this one its current status (Invisible and gone users show as Offline).</summary>
        static void Notify(string user, bool gotMessage)
        {
            foreach (ChatClient watcher in users.Values.ToArray())
                if (watcher.friends.Contains(user)) Tell(watcher, user, gotMessage);
        }

        static void Tell(ChatClient watcher, string user, bool gotMessage)
        {
            presence.TryGetValue(user, out Presence p);
            int status = p == null || p.status == ChatUserStatus.Invisible ? ChatUserStatus.Offline : p.status;
            bool got = gotMessage && status != ChatUserStatus.Offline;
            watcher.ReceiveStatus(user, status, got, got ? p.message : null);
        }
    }
}
