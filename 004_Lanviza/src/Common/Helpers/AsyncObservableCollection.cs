/*
 * Gives WPF an ObservableCollection that worker threads can change while bindings read it. Each
 * constructor registers the collection with BindingOperations.EnableCollectionSynchronization on
 * its dispatcher, using the public Lock, and every mutating override takes that same lock. Bulk
 * methods suspend CollectionChanged, change items one by one, then raise a single Reset through
 * NotifyChanges. OnCollectionChanged delivers the event to each handler on that handler's own
 * dispatcher when it belongs to another thread. Views created for WPF and the AsReadonly wrapper
 * are the async types below, which register themselves the same way.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Threading;

namespace Lanviza.Common.Helpers
{
    public class AsyncObservableCollection<T> : System.Collections.ObjectModel.ObservableCollection<T>, System.ComponentModel.ICollectionViewFactory
    {
        /// <summary>
        /// Инициализирует экземпляр <see cref="T:System.Collections.ObjectModel.ObservableCollection`1"/> класса, который является пустым и имеет установленные стандартные библиотека ёмкости.
        /// </summary>
        public AsyncObservableCollection() : this(Enumerable.Empty<T>())
        {
        }

        protected AsyncObservableCollection(Dispatcher dispatcher) : this(dispatcher, Enumerable.Empty<T>())
        {
        }

        /// <summary>
        /// Public constructors take DispatcherHelper.UIDispatcher; while it is still null, the
        /// synchronization registration is skipped.
        /// </summary>
        public AsyncObservableCollection(IEnumerable<T> list) : this(DispatcherHelper.UIDispatcher, list)
        {
        }

        /// <summary>
        /// Monitor locks are reentrant, so AddRange, Replace and RemoveRange can hold this lock and
        /// still call the overrides below, which lock it again on the same thread.
        /// </summary>
        public object Lock { get; } = new object();

        protected AsyncObservableCollection(Dispatcher dispatcher, IEnumerable<T> list) : base(list)
        {
            Dispatcher = dispatcher;
            // Invoke runs the registration synchronously on the dispatcher thread, so the
            // constructor returns only after WPF knows which lock to take when it reads this
            // collection.
            Dispatcher?.Invoke(() => BindingOperations.EnableCollectionSynchronization(this, Lock));
        }

        public Dispatcher Dispatcher { get; }

        /// <summary>
        /// WPF calls this through ICollectionViewFactory, so bound controls get a view that is
        /// registered for synchronization on the same dispatcher.
        /// </summary>
        public System.ComponentModel.ICollectionView CreateView()
        {
            return new AsyncListCollectionView<T>(Dispatcher, this);
        }

        public void AddRange(IEnumerable<T> items)
        {
            lock (Lock)
            {
                SuspendCollectionChangeNotification();
                foreach (T item in items)
                {
                    // Inserting at Count appends, so order is kept: adding [x, y] to [a] gives [a,
                    // x, y]. Only CollectionChanged is suppressed; the base class still raises
                    // PropertyChanged for Count and the indexer on each item.
                    InsertItem(Count, item);
                }

                NotifyChanges();
            }
        }

        public void Replace(IEnumerable<T> items)
        {
            lock (Lock)
            {
                SuspendCollectionChangeNotification();
                // Clearing first leaves exactly the new items, and listeners see the whole swap as
                // one Reset.
                ClearItems();
                foreach (T item in items)
                {
                    InsertItem(Count, item);
                }

                NotifyChanges();
            }
        }

        protected override void ClearItems()
        {
            lock (Lock)
            {
                base.ClearItems();
            }
        }

        protected override void InsertItem(int index, T item)
        {
            lock (Lock)
            {
                base.InsertItem(index, item);
            }
        }

        protected override void MoveItem(int oldIndex, int newIndex)
        {
            lock (Lock)
            {
                base.MoveItem(oldIndex, newIndex);
            }
        }

        protected override void RemoveItem(int index)
        {
            lock (Lock)
            {
                base.RemoveItem(index);
            }
        }

        protected override void SetItem(int index, T item)
        {
            lock (Lock)
            {
                base.SetItem(index, item);
            }
        }

        public void NotifyChanges()
        {
            // The flag has to be cleared before raising, or OnCollectionChanged would drop this
            // Reset too.
            ResumeCollectionChangeNotification();
            var e = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
            OnCollectionChanged(e);
        }

        public void RemoveRange(IEnumerable<T> items)
        {
            lock (Lock)
            {
                SuspendCollectionChangeNotification();
                foreach (T item in items)
                {
                    // Remove drops only the first equal element, so an item listed twice removes
                    // two occurrences, and items not present are skipped without error.
                    Remove(item);
                }

                NotifyChanges();
            }
        }

        public void ResumeCollectionChangeNotification()
        {
            _suspendCollectionChangeNotification = false;
        }

        public void SuspendCollectionChangeNotification()
        {
            _suspendCollectionChangeNotification = true;
        }

        private bool _suspendCollectionChangeNotification;

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            using (BlockReentrancy())
            {
                if (!_suspendCollectionChangeNotification)
                {
                    var eventHandler = CollectionChanged;
                    if (eventHandler != null)
                    {
                        foreach (NotifyCollectionChangedEventHandler handler in eventHandler.GetInvocationList())
                        {
                            if (handler != null)
                            {
                                // A handler whose target is a DispatcherObject owned by another
                                // thread is queued on that object's dispatcher at DataBind
                                // priority, so it runs asynchronously and may see a later state of
                                // the collection.
                                if (handler.Target is DispatcherObject dispatcherObject && !dispatcherObject.CheckAccess())
                                {
                                    dispatcherObject.Dispatcher.BeginInvoke(DispatcherPriority.DataBind,
                                                                            handler,
                                                                            this,
                                                                            e);
                                }
                                else
                                {
                                    // Other handlers, including static ones with a null Target,
                                    // run synchronously on the raising thread, inside Lock when a
                                    // bulk method raised the event.
                                    handler(this, e);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Declared without custom accessors, the event keeps its own subscriber list, which
        /// OnCollectionChanged reads instead of calling the base implementation.
        /// </summary>
        public override event NotifyCollectionChangedEventHandler CollectionChanged;

        public IEnumerable<T> AsReadonly()
        {
            return new AsyncReadOnlyObservableCollection<T>(this);
        }
    }

    public class AsyncReadOnlyObservableCollection<T> : System.Collections.ObjectModel.ReadOnlyObservableCollection<T>, System.ComponentModel.ICollectionViewFactory
    {
        private readonly Dispatcher _dispatcher;
        private readonly object _lock = new object();

        public AsyncReadOnlyObservableCollection(Dispatcher dispatcher, System.Collections.ObjectModel.ObservableCollection<T> list) : base(list)
        {
            _dispatcher = dispatcher;
            // This overload calls the dispatcher without a null check, so dispatcher must not be
            // null here.
            dispatcher.Invoke(() => BindingOperations.EnableCollectionSynchronization(this, _lock));
        }

        public AsyncReadOnlyObservableCollection(AsyncObservableCollection<T> list) : base(list)
        {
            _dispatcher = list.Dispatcher;
            // The wrapper registers with its own lock object, not the source collection's Lock.
            _dispatcher?.Invoke(() => BindingOperations.EnableCollectionSynchronization(this, _lock));
        }

        public System.ComponentModel.ICollectionView CreateView()
        {
            return new AsyncListCollectionView<T>(_dispatcher, this);
        }
    }

    [Serializable]
    public class AsyncListCollectionView<T> : ListCollectionView
    {
        private readonly object _lock = new object();

        public AsyncListCollectionView(Dispatcher dispatcher, System.Collections.IList list) : base(list)
        {
            // A null dispatcher leaves the view unregistered.
            dispatcher?.Invoke(() => BindingOperations.EnableCollectionSynchronization(this, _lock));
        }
    }
}
