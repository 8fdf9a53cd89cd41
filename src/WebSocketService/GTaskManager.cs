/*
 * Holds the GTaskEntity rows exposed through GTaskCollection, a read-only view of one
 * ObservableCollection. Add, Clear and Remove each start a task-pool task that takes syncRoot, so
 * queued changes apply one at a time. Each change then runs synchronously on the WPF dispatcher
 * thread, so the collection only changes on the UI thread. Each call returns before its change is
 * made, and calls queued close together may apply in any order.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using IXTATIX.Client.Entity;
using IXTATIX.Client.WebReference;

namespace IXTATIX.Client.WebSocketService
{


    public class GTaskManager
    {
        public static GTaskManager Instance = new GTaskManager();
        public ReadOnlyObservableCollection<GTaskEntity> GTaskCollection
        {
            get
            {
                // Each read wraps the same collection in a new read-only view, which shows later
                // changes but can't modify them.
                return new ReadOnlyObservableCollection<GTaskEntity>(taskCollection);
            }
        }
        private object syncRoot;

        private ObservableCollection<GTaskEntity> taskCollection;

        public GTaskManager()
        {
            taskCollection = new ObservableCollection<GTaskEntity>();
            syncRoot = new object();
        }

        public void Add(GTaskEntity entity)
        {
            Task.Factory.StartNew(() =>
            {
                lock (syncRoot)
                {
                    // The message's Guid is the key: a refreshed copy of the same message
                    // replaces its row, while other messages with the same text keep their own.
                    var existing = taskCollection.FirstOrDefault(t => t.Token.Guid == entity.Token.Guid);
                    if (existing != null)
                    {
                        // The index is found under the lock, and the lock is held while the
                        // dispatcher writes it, so no other queued change can shift it in between.
                        int index = taskCollection.IndexOf(existing);
                        Application.Current.Dispatcher.Invoke(new Action(delegate
                        {
                            taskCollection[index] = entity;
                        }));
                    }
                    else
                    {
                        Application.Current.Dispatcher.Invoke(new Action(delegate
                        {
                            taskCollection.Add(entity);
                        }));
                    }
                }
                 
            });
          
        }

        public void Clear()
        {
            Task.Factory.StartNew(() =>
            {
                lock (syncRoot)
                {
                    Application.Current.Dispatcher.Invoke(new Action(delegate
                    {
                        taskCollection.Clear();
                    }));
                }

            });
        }

        /// <summary>
        /// Removal uses the collection's item equality, not the Guid match that Add uses, and an
        /// entity that isn't present leaves the collection unchanged.
        /// </summary>
        public void Remove(GTaskEntity entity)
        {
            Task.Factory.StartNew(() =>
            {
                lock (syncRoot)
                {
                    Application.Current.Dispatcher.Invoke(new Action(delegate
                    {
                        taskCollection.Remove(entity);
                    }));

                }
            });
        }
    }
}
