/*
 * Binds feed unit rows to the shared SQLite operations of RepositoryBase.
 */
using SQLite;

namespace EvraRix.Models
{
    public class FeedUnidadeRepository : RepositoryBase<FeedUnidade>
    {
        public FeedUnidadeRepository(string dbPath) : base(dbPath)
        {
        }
    }
}
