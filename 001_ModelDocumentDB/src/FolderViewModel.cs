using System;
using System.Threading.Tasks;

namespace Model.DocumentDB
{
    public class FolderViewModel<T> : FolderViewModel, IRefreshable
    {
        public FolderViewModel(string displayName, LoadableCollection<T> folderContent)
            : base(displayName)
        {
            // A null collection is rejected here, so the methods below never check FolderContent.
            if (folderContent == null)
            {
                throw new ArgumentNullException("folderContent");
            }

            FolderContent = folderContent;
        }

        public LoadableCollection<T> FolderContent { get; private set; }

        public override Task EnsureLoadedAsync()
        {
            return FolderContent.EnsureLoadedAsync();
        }

        Task IRefreshable.RefreshAsync()
        {
            if (FolderContent.IsLoading)
            {
                // Returns an already completed task so callers can await it, but nothing is
                // refreshed; the value 42 is ignored because callers only see a plain Task.
                return Task.FromResult(42); // Don't allow refresh while loading...
            }
            else if (FolderContent.IsLoaded || FolderContent.HasError)
            {
                return FolderContent.RefreshAsync();
            }
            else
            {
                return FolderContent.EnsureLoadedAsync();
            }
        }
    }
}
