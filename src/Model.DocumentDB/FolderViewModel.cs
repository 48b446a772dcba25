using System;
using System.Threading.Tasks;

namespace Model.DocumentDB
{
    /// <summary>
    /// A folder node in the browser tree, shown under its display name.
    /// </summary>
    public abstract class FolderViewModel
    {
        protected FolderViewModel(string displayName)
        {
            DisplayName = displayName;
        }

        public string DisplayName { get; private set; }

        public abstract Task EnsureLoadedAsync();
    }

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
                // refreshed.
                return Task.CompletedTask; // Don't allow refresh while loading...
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

    /// <summary>
    /// A folder that belongs to a parent node; the selection flags tell folders apart by these
    /// type arguments.
    /// </summary>
    public class FolderViewModel<T, PARENT> : FolderViewModel<T>
    {
        public FolderViewModel(PARENT parent, string displayName, bool documentsAreEditable, LoadableCollection<T> folderContent)
            : base(displayName, folderContent)
        {
            Parent = parent;
            DocumentsAreEditable = documentsAreEditable;
        }

        public PARENT Parent { get; private set; }

        public bool DocumentsAreEditable { get; private set; }
    }
}
