using System.Threading.Tasks;

namespace Model.DocumentDB
{
    /// <summary>
    /// A tree node whose content can be loaded from the service, and reloaded.
    /// </summary>
    public interface IRefreshable
    {
        Task RefreshAsync();

        Task EnsureLoadedAsync();
    }
}
