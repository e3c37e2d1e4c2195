// Stand-in for BestHTTP's Socket.IO SocketManager: one connection to the in-process API server (ApiServer), driven once a frame.
using System;
using System.Collections.Generic;
using BestHTTP.SocketIO.JsonEncoders;
using BestHTTP.SocketIO.Server;
using UnityEngine;

namespace BestHTTP.SocketIO
{
    public sealed class SocketManager
    {
        public enum States
        {
            Initial,
            Closed,
            Opening,
            Open,
            Reconnecting
        }

        /// <summary>Engine.IO's "message" packet type, in front of every Socket.IO packet on the wire.</summary>
        internal const string MessagePrefix = "4";
        internal static readonly List<SocketManager> Live = new List<SocketManager>();
        private readonly List<KeyValuePair<int, string>> _outgoing = new List<KeyValuePair<int, string>>();
        private ApiServer.Connection _connection;
        private int _openFrame;
        private float _reconnectAt;
        private int _reconnectionAttempts;
        private bool _wasOpen;

        public SocketManager(Uri uri, SocketOptions options)
        {
            Uri = uri;
            Options = options ?? new SocketOptions();
            // Every manager here starts with LitJsonEncoder, whereas BestHTTP's SocketManager
            // takes its shared default encoder, which is its own DefaultJSonEncoder unless
            // changed.
            Encoder = new LitJsonEncoder();
            Socket = new Socket("/", this);
            if (Options.AutoConnect)
            {
                Open();
            }
        }

        public Uri Uri { get; private set; }
        public SocketOptions Options { get; private set; }
        public IJsonEncoder Encoder { get; set; }
        /// <summary>The root namespace's socket ("/"), where the reserved events are raised.</summary>
        public Socket Socket { get; private set; }
        public States State { get; private set; }

        /// <summary>Starts connecting; the connection is made on a later frame.</summary>
        public void Open()
        {
            if (State == States.Opening || State == States.Open || State == States.Reconnecting)
            {
                return;
            }
            State = States.Opening;
            _openFrame = Time.frameCount;
            Live.Add(this);
            SocketManagerUpdater.Ensure();
        }

        public void Close()
        {
            if (State == States.Closed || State == States.Initial)
            {
                return;
            }
            if (_connection != null)
            {
                // What was emitted before the close is already on the wire, ahead of the disconnect packet.
                _outgoing.ForEach(packet => ApiServer.Receive(_connection, packet.Value));
                ApiServer.Receive(_connection, MessagePrefix + (int)SocketIOEventTypes.Disconnect);
            }
            bool wasOpen = Socket.IsOpen;
            Detach();
            if (wasOpen)
            {
                Socket.Raise(new Packet(SocketIOEventTypes.Disconnect, "disconnect", string.Empty));
            }
        }

        internal void Send(string text)
        {
            _outgoing.Add(new KeyValuePair<int, string>(Time.frameCount, text));
            if (State != States.Initial && State != States.Closed)
            {
                SocketManagerUpdater.Ensure();
            }
        }

        /// <summary>Stops the manager without raising events (Close, or the server's Reset).</summary>
        internal void Detach()
        {
            _connection = null;
            _outgoing.Clear();
            _reconnectionAttempts = 0;
            _wasOpen = false;
            Socket.Disconnected(false);
            State = States.Closed;
            Live.Remove(this);
        }

        internal static void UpdateAll()
        {
            foreach (SocketManager manager in Live.ToArray())
            {
                manager.Update();
            }
        }

        private void Update()
        {
            if ((State == States.Opening && Time.frameCount != _openFrame) || (State == States.Reconnecting && Time.realtimeSinceStartup >= _reconnectAt))
            {
                Connect();
            }
            if (_connection == null)
            {
                return;
            }
            // Only what was emitted on an earlier frame goes out, so no answer comes back within the frame of its question.
            foreach (KeyValuePair<int, string> packet in _outgoing.FindAll(p => p.Key != Time.frameCount))
            {
                _outgoing.Remove(packet);
                ApiServer.Receive(_connection, packet.Value);
            }
            while (_connection != null && _connection.Inbox.Count > 0)
            {
                Receive(_connection.Inbox.Dequeue());
            }
            if (_connection != null && _connection.Closed)
            {
                _connection = null;
                Socket.Disconnected(true);
                TryToReconnect();
            }
        }

        private void Connect()
        {
            if (State == States.Reconnecting)
            {
                Socket.Raise(new Packet(SocketIOEventTypes.Event, "reconnect_attempt", string.Empty), _reconnectionAttempts);
                Socket.Raise(new Packet(SocketIOEventTypes.Event, "reconnecting", string.Empty), _reconnectionAttempts);
                if (State != States.Reconnecting)
                {
                    return;
                }
            }
            string error = "Could not reach " + Uri.Host + ": the machine is offline (only this machine's API server answers).";
            // Only a loopback URI reaches anything in this stub, and it reaches the in-process
            // ApiServer. Any other host fails at once with connect_error and error events and then
            // follows the reconnect rules. BestHTTP instead opens a network transport to whatever
            // host the URI names.
            _connection = Uri.IsLoopback ? ApiServer.Connect(out error) : null;
            if (_connection == null)
            {
                Socket.Raise(new Packet(SocketIOEventTypes.Error, "connect_error", string.Empty), new Error(SocketIOErrors.Internal, error));
                Socket.RaiseError(SocketIOErrors.Internal, error);
                TryToReconnect();
                return;
            }
            State = States.Open;
        }

        private void TryToReconnect()
        {
            if (State == States.Closed)
            {
                return;
            }
            if (!Options.Reconnection)
            {
                Detach();
                return;
            }
            if (++_reconnectionAttempts > Options.ReconnectionAttempts)
            {
                Socket.Raise(new Packet(SocketIOEventTypes.Event, "reconnect_failed", string.Empty));
                Detach();
                return;
            }
            // The wait grows linearly with the attempt count and stops at ReconnectionDelayMax,
            // with no random part. For example, a 1 s delay and a 5 s maximum give waits of 1, 2,
            // 3, 4, 5, 5 s. BestHTTP also spreads its wait by the options' RandomizationFactor.
            double delay = Math.Min(Options.ReconnectionDelay.TotalSeconds * _reconnectionAttempts, Options.ReconnectionDelayMax.TotalSeconds);
            _reconnectAt = Time.realtimeSinceStartup + (float)delay;
            State = States.Reconnecting;
        }

        /// <summary>Handles one packet from the server: "40" connect, "42[name, args...]" event, "44\"message\"" error.</summary>
        private void Receive(string text)
        {
            var type = (SocketIOEventTypes)(text[1] - '0');
            string payload = text.Substring(2);
            switch (type)
            {
                case SocketIOEventTypes.Connect:
                    Socket.Connected();
                    if (_wasOpen && _reconnectionAttempts > 0)
                    {
                        Socket.Raise(new Packet(SocketIOEventTypes.Event, "reconnect", string.Empty), _reconnectionAttempts);
                    }
                    _reconnectionAttempts = 0;
                    _wasOpen = true;
                    break;
                case SocketIOEventTypes.Event:
                    List<object> items = Encoder.Decode(payload);
                    var eventName = items[0] as string;
                    items.RemoveAt(0);
                    Socket.Raise(new Packet(type, eventName, payload), items.ToArray());
                    break;
                case SocketIOEventTypes.Error:
                    object message = Encoder.Decode("[" + payload + "]")[0];
                    Socket.RaiseError(SocketIOErrors.Custom, message as string ?? payload, payload);
                    break;
            }
        }
    }
}
