namespace Model.DocumentDB
{
    /// <summary>
    /// Root of the browser: the saved accounts.
    /// </summary>
    public class StudioViewModel
    {
        public StudioViewModel()
        {
            Accounts = new AccountViewModelCollection(this);
        }

        public AccountViewModelCollection Accounts { get; private set; }
    }
}
