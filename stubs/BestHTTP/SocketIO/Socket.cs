// Stand-in for BestHTTP's Socket.IO Socket: event callbacks by name and Emit of events through the manager's encoder.
using System;
using System.Collections.Generic;
using System.Linq;
using BestHTTP.SocketIO.Events;
using UnityEngine;

namespace BestHTTP.SocketIO
{
    public sealed class Socket
    {
        private static readonly string[] Reserved =
        {
            "connect", "connect_error", "disconnect", "error", "reconnect", "reconnecting", "reconnect_attempt", "reconnect_failed"
        };
        private readonly Dictionary<string, List<SocketIOCallback>> _callbacks = new Dictionary<string, List<SocketIOCallback>>();

        internal Socket(string nsp, SocketManager manager)
        {
            Namespace = nsp;
            Manager = manager;
        }

        public SocketManager Manager { get; private set; }
        public string Namespace { get; private set; }
        public bool IsOpen { get; private set; }

        public void On(string eventName, SocketIOCallback callback)
        {
            if (!_callbacks.TryGetValue(eventName, out List<SocketIOCallback> list))
            {
                _callbacks[eventName] = list = new List<SocketIOCallback>();
            }
            list.Add(callback);
        }

        public void On(SocketIOEventTypes type, SocketIOCallback callback)
        {
            On(NameOf(type), callback);
        }

        public void Off(string eventName, SocketIOCallback callback)
        {
            if (_callbacks.TryGetValue(eventName, out List<SocketIOCallback> list))
            {
                list.Remove(callback);
            }
        }

        /// <summary>Encodes the event now; it goes out once the connection is open (queued while it is not).</summary>
        public Socket Emit(string eventName, params object[] args)
        {
            if (Reserved.Contains(eventName))
            {
                throw new ArgumentException("Event name '" + eventName + "' is reserved and can't be emitted.", nameof(eventName));
            }
            var list = new List<object> { eventName };
            if (args != null)
            {
                list.AddRange(args);
            }
            Manager.Send(SocketManager.MessagePrefix + (int)SocketIOEventTypes.Event + Manager.Encoder.Encode(list));
            return this;
        }

        internal static string NameOf(SocketIOEventTypes type)
        {
            return type.ToString().ToLowerInvariant();
        }

        internal void Connected()
        {
            IsOpen = true;
            Raise(new Packet(SocketIOEventTypes.Connect, "connect", string.Empty));
        }

        internal void Disconnected(bool raise)
        {
            if (IsOpen)
            {
                IsOpen = false;
                if (raise)
                {
                    Raise(new Packet(SocketIOEventTypes.Disconnect, "disconnect", string.Empty));
                }
            }
        }

        internal void RaiseError(SocketIOErrors code, string message, string payload = "")
        {
            Raise(new Packet(SocketIOEventTypes.Error, "error", payload), new Error(code, message));
        }

        /// <summary>Calls the callbacks for the packet's event; an exception in one becomes a User error, as BestHTTP does.</summary>
        internal void Raise(Packet packet, params object[] args)
        {
            if (!_callbacks.TryGetValue(packet.EventName, out List<SocketIOCallback> list))
            {
                return;
            }
            foreach (SocketIOCallback callback in list.ToArray())
            {
                try
                {
                    callback(this, packet, args);
                }
                catch (Exception e)
                {
                    if (packet.EventName == "error")
                    {
                        Debug.LogException(e);
                    }
                    else
                    {
                        RaiseError(SocketIOErrors.User, e.Message + " " + e.StackTrace);
                    }
                }
            }
        }
    }
}
