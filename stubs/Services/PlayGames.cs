// Stand-in for the Google Play Games plugin: PlayGamesPlatform (sign-in and leaderboards as
// Social's local platform), the real-time room over TCP on 127.0.0.1 between two copies of the
// program, and the plugin types that src/GooglePlayGames and src/Com name. The port is
// ROOM_PORT (default 41234) plus the game's variant, so only copies with the same variant meet.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using GooglePlayGames.BasicApi.Multiplayer;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : Local
    {
        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

        public IRealTimeMultiplayerClient RealTime { get; } = new LoopbackRoom();

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }
    }

    public interface TokenClient
    {
    }

    /// <summary>
    /// The first copy to ask listens, the second connects; frames are a 4-byte length and the
    /// bytes. What arrives is handed to the listener on the game's thread between frames.
    /// </summary>
    internal class LoopbackRoom : IRealTimeMultiplayerClient
    {
        /// <summary>
        /// Unlike the real plugin, which names each peer by its participant id, every message and
        /// disconnect here names the sender with this one fixed id.
        /// </summary>
        private const string Opponent = "opponent";
        private readonly object _lock = new object();
        private RealTimeMultiplayerListener _listener;
        private TcpListener _server;
        private TcpClient _peer;
        private volatile bool _leaving;

        /// <summary>
        /// minOpponents and maxOpponents are ignored: the room always holds exactly one other copy
        /// of the program on this machine, whereas the real plugin matches players through the Play
        /// Games service.
        /// </summary>
        public void CreateQuickGame(uint minOpponents, uint maxOpponents, uint variant, RealTimeMultiplayerListener listener)
        {
            lock (_lock)
            {
                _listener = listener;
                _leaving = false;
            }
            var basePort = int.TryParse(Environment.GetEnvironmentVariable("ROOM_PORT"), out var p) ? p : 41234;
            var thread = new Thread(() => Match(basePort + (int)variant, listener)) { IsBackground = true };
            thread.Start();
        }

        private void Match(int port, RealTimeMultiplayerListener listener)
        {
            while (!_leaving)
            {
                var client = new TcpClient();
                try
                {
                    client.Connect(IPAddress.Loopback, port);
                    Connected(client, listener);
                    return;
                }
                catch (SocketException)
                {
                    client.Dispose();
                }
                try
                {
                    var server = new TcpListener(IPAddress.Loopback, port);
                    server.Start();
                    lock (_lock)
                    {
                        _server = server;
                    }
                    var accepted = server.AcceptTcpClient();
                    server.Stop();
                    Connected(accepted, listener);
                    return;
                }
                catch (Exception e) when (e is SocketException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                    Thread.Sleep(50);
                }
            }
        }

        private void Connected(TcpClient client, RealTimeMultiplayerListener listener)
        {
            lock (_lock)
            {
                if (_leaving)
                {
                    client.Dispose();
                    return;
                }
                _peer = client;
            }
            Engine.Post(() => listener.OnRoomConnected(true));
            var stream = client.GetStream();
            var header = new byte[4];
            try
            {
                while (ReadAll(stream, header))
                {
                    var data = new byte[BitConverter.ToInt32(header, 0)];
                    if (!ReadAll(stream, data))
                    {
                        break;
                    }
                    Engine.Post(() => listener.OnRealTimeMessageReceived(true, Opponent, data));
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException)
            {
            }
            if (!_leaving)
            {
                Engine.Post(() => listener.OnPeersDisconnected(new[] { Opponent }));
            }
        }

        private static bool ReadAll(Stream stream, byte[] buffer)
        {
            var read = 0;
            while (read < buffer.Length)
            {
                var n = stream.Read(buffer, read, buffer.Length - read);
                if (n == 0)
                {
                    return false;
                }
                read += n;
            }
            return true;
        }

        /// <summary>
        /// The reliable flag is ignored: every message goes over the one TCP stream, so unreliable
        /// messages also arrive, in order, whereas the real plugin may drop them.
        /// </summary>
        public void SendMessageToAll(bool reliable, byte[] data)
        {
            lock (_lock)
            {
                if (_peer == null || _leaving)
                {
                    return;
                }
                try
                {
                    var stream = _peer.GetStream();
                    stream.Write(BitConverter.GetBytes(data.Length), 0, 4);
                    stream.Write(data, 0, data.Length);
                    stream.Flush();
                }
                catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                }
            }
        }

        public void LeaveRoom()
        {
            RealTimeMultiplayerListener listener;
            lock (_lock)
            {
                _leaving = true;
                listener = _listener;
                _listener = null;
                _server?.Stop();
                _server = null;
                _peer?.Dispose();
                _peer = null;
            }
            if (listener != null)
            {
                Engine.Post(listener.OnLeftRoom);
            }
        }
    }
}

namespace GooglePlayGames.Native.PInvoke
{
    public class PlatformConfiguration
    {
    }
}

namespace GooglePlayGames.BasicApi
{
    public enum CommonStatusCodes
    {
        Success = 0
    }

    public enum ResponseStatus
    {
        Success = 1
    }

    public class PlayerStats
    {
    }

    public struct PlayGamesClientConfiguration
    {
    }
}

namespace GooglePlayGames.BasicApi.Events
{
    public interface IEvent
    {
    }
}

namespace GooglePlayGames.BasicApi.Nearby
{
    public struct EndpointDetails
    {
    }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum SavedGameRequestStatus
    {
        Success = 1
    }

    public enum SelectUIStatus
    {
        SavedGameSelected = 1
    }

    public struct SavedGameMetadataUpdate
    {
    }
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
    public class Invitation
    {
    }

    public class TurnBasedMatch
    {
    }

    public interface RealTimeMultiplayerListener
    {
        /// <summary>
        /// The real listener also declares OnRoomSetupProgress, OnPeersConnected and
        /// OnParticipantLeft; this one has only these four, and the room here only ever reports
        /// OnRoomConnected(true).
        /// </summary>
        void OnRoomConnected(bool success);
        void OnLeftRoom();
        void OnPeersDisconnected(string[] participantIds);
        void OnRealTimeMessageReceived(bool isReliable, string senderId, byte[] data);
    }

    public interface IRealTimeMultiplayerClient
    {
        void CreateQuickGame(uint minOpponents, uint maxOpponents, uint variant, RealTimeMultiplayerListener listener);
        void SendMessageToAll(bool reliable, byte[] data);
        void LeaveRoom();
    }
}

namespace Com.Google.Android.Gms.Common.Api
{
    public class Status
    {
    }

    public class GoogleApiClient
    {
    }

    /// <summary>Result is declared in src/, which the stand-in cannot see, so R is unconstrained here.</summary>
    public interface PendingResult<R>
    {
    }
}

namespace Com.Google.Android.Gms.Games.Stats
{
    public class PlayerStats
    {
    }

    public class Stats_LoadPlayerStatsResultObject
    {
    }
}
