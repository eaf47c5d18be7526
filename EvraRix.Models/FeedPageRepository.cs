/*
 * Binds the feed root type to the shared SQLite operations of RepositoryBase.
 */
using SQLite;

namespace EvraRix.Models
{
    public class FeedPageRepository : RepositoryBase<FeedDTO>
    {
        public FeedPageRepository(string dbPath) : base(dbPath)
        {
        }
    }
}
