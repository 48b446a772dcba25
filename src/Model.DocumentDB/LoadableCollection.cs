/*
 * An observable list whose items come from an async loader. One stored task records the latest
 * load, and the IsLoading, IsLoaded and HasError flags are all derived from it. RefreshAsync
 * either starts a load or joins one already running, then replaces the items. Every change to the
 * task is announced so bindings refresh all three flags.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

#endregion

namespace Model.DocumentDB
{
    public class LoadableCollection<T> : ObservableCollection<T>, IRefreshable
    {
        readonly Func<Task<IEnumerable<T>>> _loader;
        Task<IEnumerable<T>> _refreshTask;

        public static LoadableCollection<T> CreateEmpty()
        {
            // The loader returns an already completed task, so Wait does not block and the
            // collection comes back loaded and empty.
            var empty = new LoadableCollection<T>(() => Task.FromResult((IEnumerable<T>) new T[0]));
            empty.RefreshAsync().Wait();
            return empty;
        }

        public LoadableCollection(Func<Task<IEnumerable<T>>> loader)
        {
            if (loader == null)
            {
                throw new ArgumentNullException("loader");
            }
            _loader = loader;
        }

        public bool IsLoading => _refreshTask != null && !_refreshTask.IsCanceled && !_refreshTask.IsCompleted &&
                                 !_refreshTask.IsFaulted;

        public bool IsLoaded => _refreshTask != null && _refreshTask.IsCompleted && !_refreshTask.IsFaulted;

        public bool HasError => _refreshTask != null && (_refreshTask.IsFaulted || _refreshTask.IsCanceled);

        public void ClearError()
        {
            if (!HasError)
            {
                throw new InvalidOperationException("Isn't in a HasError state");
            }
            // An empty completed task makes IsLoaded true and HasError false, leaving an empty
            // list that can be used.
            _refreshTask = Task.FromResult((IEnumerable<T>) new T[0]);
            Clear();
            OnIsLoadingChanged();
        }

        public async Task RefreshAsync()
        {
            try
            {
                // A second call during a load awaits the same task instead of starting another,
                // and only the first call fills the items.
                if (IsLoading)
                {
                    await _refreshTask;
                }
                else
                {
                    _refreshTask = _loader();
                    OnIsLoadingChanged();
                    IEnumerable<T> result = await _refreshTask;
                    // Items are replaced only after the loader succeeds. If it throws, the await
                    // rethrows and the old items stay.
                    Clear();
                    foreach (T r in result)
                    {
                        Add(r);
                    }
                }
            }
            finally
            {
                // This runs on both success and failure, so the flags reflect the finished or
                // faulted task.
                OnIsLoadingChanged();
            }
        }

        public async Task EnsureLoadedAsync()
        {
            if (!IsLoaded)
            {
                await RefreshAsync();
            }
        }

        void OnIsLoadingChanged()
        {
            OnPropertyChanged(new PropertyChangedEventArgs("IsLoading"));
            OnPropertyChanged(new PropertyChangedEventArgs("IsLoaded"));
            OnPropertyChanged(new PropertyChangedEventArgs("HasError"));
        }
    }
}
