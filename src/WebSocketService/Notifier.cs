namespace IXTATIX.Client.WebSocketService
{
    using System;
    using System.Threading;
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// Messaging Notify supporter class
    /// </summary>
    internal class Notifier : IDisposable
    {
        #region Fields

        /// <summary>
        /// Cleared by Close so that later Notify calls no longer enqueue.
        /// </summary>
        volatile bool _goon;
        /// <summary>
        /// Signalled while no chain runs; Close waits on it.
        /// </summary>
        ManualResetEvent _waitone;
        Queue<NotificationMessage> _que;
        object _syncroot;
        Action<NotificationMessage> _msgcall;
        /// <summary>
        /// True while a chain of background handler calls is running. It is set and cleared under
        /// _syncroot, and a new chain starts only when it is false.
        /// </summary>
        volatile bool _invoking;
        #endregion

        #region Properties

        /// <summary>
        /// Get the count of messages has not records.
        /// </summary>
        public int Count
        {
            get
            {
                lock (_syncroot)
                {
                    return _que.Count;
                }
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// C'tor
        /// </summary>
        /// <param name="msgAction"></param>
        public Notifier(Action<NotificationMessage> msgAction = null)
        {
            _goon = true;
            _waitone = new ManualResetEvent(true);
            _que = new Queue<NotificationMessage>();
            // The queue's own SyncRoot is the single lock for every queue access.
            _syncroot = ((ICollection)_que).SyncRoot;
            _msgcall = msgAction;

            // With an empty queue this does nothing, leaving the notifier idle until the first
            // Notify.
            InvokeAction();
        }

        #endregion

        #region Methodd

        /// <summary>
        /// Invoke the notification message.
        /// </summary>
        public void InvokeAction()
        {
            NotificationMessage message = null;
            lock (_syncroot)
            {
                // A running chain takes up the queue itself: a second one is never started.
                if (_invoking)
                {
                    return;
                }
                message = DequeueMessage();
                if (message == null || _msgcall == null)
                {
                    return;
                }
                _invoking = true;
                _waitone.Reset();
            }
            // The next message is dequeued only in the completion callback, so the handler
            // runs on one message at a time, in arrival order.
            _msgcall.BeginInvoke(message, m =>
            {
                lock (_syncroot)
                {
                    // The chain ends under the lock Notify enqueues under, so no message is left behind.
                    _invoking = false;
                    if (_que.Count == 0)
                    {
                        _waitone.Set();
                        return;
                    }
                }
                InvokeAction();
            }, null);
        }

        private NotificationMessage DequeueMessage()
        {
            lock (_syncroot)
            {
                if (_que.Count > 0)
                {
                    return _que.Dequeue();
                }
                return null;
            }
        }

        /// <summary>
        /// Close the notification logic
        /// </summary>
        public void Close()
        {
            _goon = false;
            // Blocks the caller until the running chain has handled the queued messages, then
            // releases the event.
            _waitone.WaitOne();
            _waitone.Close();
        }

        /// <summary>
        /// Push a emssage to the notification logic.
        /// </summary>
        /// <param name="message"></param>
        public void Notify(NotificationMessage message)
        {
            lock (_syncroot)
            {
                if (_goon)
                {
                    _que.Enqueue(message);
                }
            }
            // Checked outside the lock. The enqueue above happens first, so a running chain, which
            // ends only under the lock with an empty queue, still picks the message up.
            if (!_invoking)
            {
                InvokeAction();
            }
        }

        void IDisposable.Dispose()
        {
            Close();
        }
        #endregion
    }
}
