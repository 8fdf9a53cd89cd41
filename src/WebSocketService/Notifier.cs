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
        ManualResetEvent _waitone;
        Queue<NotificationMessage> _que;
        object _syncroot;
        Action<NotificationMessage> _msgcall;
        /// <summary>
        /// True while a chain of background handler calls is running. Notify starts a new chain
        /// only when this is false.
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
            _waitone = new ManualResetEvent(false);
            _que = new Queue<NotificationMessage>();
            // The queue's own SyncRoot is the single lock for every queue access.
            _syncroot = ((ICollection)_que).SyncRoot;
            _msgcall = msgAction;

            // With an empty queue this only clears _invoking, leaving the notifier idle until the
            // first Notify.
            InvokeAction();
        }

        #endregion

        #region Methodd

        /// <summary>
        /// Invoke the notification message.
        /// </summary>
        public void InvokeAction()
        {
            _invoking = true;
            NotificationMessage message = null;
            message = DequeueMessage();
            if (message == null)
            {
                _invoking = false;
                return;
            }
            if (_msgcall != null)
            {
                // The next message is dequeued only in the completion callback, so the handler
                // runs on one message at a time, in arrival order.
                _msgcall.BeginInvoke(message, m =>
                {
                    InvokeAction();
                }, null);
            }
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
            // Blocks the caller until _waitone is signalled, then releases the event.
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
            // Checked outside the lock. The enqueue above happens first, so a running chain can
            // still pick the message up.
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
