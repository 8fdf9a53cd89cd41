/*
 * Keeps a list of WebSocketEventHandler delegates and calls each one with a NotificationMessage.
 * AddHandler and RemoveHandler return whether the list changed, so a handler is held at most once.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace IXTATIX.Client.WebSocketService
{
    public class EventHandlerManager: IEventHandlerManger
    {
        public EventHandlerManager()
        {
            Handlers = new List<WebSocketEventHandler>();
        }
        List<WebSocketEventHandler> Handlers;

        public bool AddHandler(WebSocketEventHandler eventHandler)
        {
            if (Handlers.Contains(eventHandler))
                return false;
            Handlers.Add(eventHandler);
            return true;
        }
        public bool RemoveHandler(WebSocketEventHandler eventHandler)
        {
            if (!Handlers.Contains(eventHandler))
                return false;
            Handlers.Remove(eventHandler);
            return true;
        }

        public void BroadCastEvent(NotificationMessage message)
        {
            // The list is copied before the calls so that a handler can add or remove handlers
            // during a broadcast without breaking the loop.
            var snapshot = new List<WebSocketEventHandler>();
            snapshot.AddRange(Handlers);
            foreach(var item in snapshot)
            {

                item(message);
            }
        }
    }
}
