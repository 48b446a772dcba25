namespace Model.DocumentDB
{
    /// <summary>
    /// One row of a query's results, numbered from 1.
    /// </summary>
    public class QueryResultViewModel
    {
        public QueryResultViewModel(int number, string content)
        {
            Number = number;
            Content = content;
        }

        public int Number { get; private set; }

        public string Content { get; private set; }
    }
}
