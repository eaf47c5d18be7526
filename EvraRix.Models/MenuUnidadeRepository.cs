/*
 * Binds menu unit rows to the shared SQLite operations of RepositoryBase.
 */
using SQLite;

namespace EvraRix.Models
{
    public class MenuUnidadeRepository : RepositoryBase<MenuUnidadeDTO>
    {
        public MenuUnidadeRepository(string dbPath) : base(dbPath)
        {
        }
    }
}
