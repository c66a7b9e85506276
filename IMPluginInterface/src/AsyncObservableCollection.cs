/*
 * Keeps an observable collection whose change and property notifications, plus an extra
 * pre-removal event, are raised on the synchronization context captured when the collection was
 * built. Handlers bound on that context (such as a UI thread) then run there even when another
 * thread modifies the list.
 */
using System.Collections.Specialized;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Windows.Threading;
using System.Threading;
using System;

namespace IMPluginInterface
{
    public class AsyncObservableCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Captured once per instance from the constructing thread. It is null when that thread has
        /// no context, and then any notification raised from a thread whose current context is
        /// non-null is skipped.
        /// </summary>
        private SynchronizationContext _synchronizationContext = SynchronizationContext.Current;

        public AsyncObservableCollection() { }
        public AsyncObservableCollection(IEnumerable<T> list) : base(list) { }

        public event EventHandler<NotifyCollectionChangedEventArgs> PreviewRemove;

        /// <summary>
        /// This hides the base Remove rather than overriding it, so PreviewRemove fires only when
        /// Remove is called through this type. It fires before removal so handlers still see the
        /// item; if the item is absent, its index is -1.
        /// </summary>
        public new void Remove(T item)
        {
            if (SynchronizationContext.Current == _synchronizationContext)
            {
                RaisePreviewRemove(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, this.IndexOf(item)));
            }
            else if (null != _synchronizationContext)
            {
                // Send blocks the removing thread until the handlers have finished on the captured
                // context.
                _synchronizationContext.Send(RaisePreviewRemove, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, this.IndexOf(item)));
            }
            base.Remove(item);
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (SynchronizationContext.Current == _synchronizationContext)
            {
                // Execute the event in its original context
                RaiseCollectionChanged(e);
            }
            else
            {
                if (null != _synchronizationContext)
                {
                    // Execute the event in the original context
                    _synchronizationContext.Send(RaiseCollectionChanged, e);
                }
            }
        }

        void RaisePreviewRemove(object param)
        {
            // Copying the delegate first stops an unsubscribe between the null check and the call
            // from invoking null.
            var handler = this.PreviewRemove;
            if (handler != null)
                handler(this, (NotifyCollectionChangedEventArgs)param);
        }

        void RaiseCollectionChanged(object param)
        {
            base.OnCollectionChanged((NotifyCollectionChangedEventArgs)param);
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (SynchronizationContext.Current == _synchronizationContext)
            {
                // Execute the event in its original context
                RaisePropertyChanged(e);
            }
            else
            {
                if (null != _synchronizationContext)
                {
                    // Execute the event in the original context
                    _synchronizationContext.Send(RaisePropertyChanged, e);
                }
            }
        }

        void RaisePropertyChanged(object param)
        {
            base.OnPropertyChanged((PropertyChangedEventArgs)param);
        }

    }

}
