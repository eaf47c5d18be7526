/*
 * Binds event category rows to the shared SQLite operations of RepositoryBase and adds nothing to
 * them.
 */
using SQLite;
using EvraRix.Models;

namespace EvraRix.Models
{
    public class EventoCatRepository : RepositoryBase<EventoCategoriaModel>
    {
        public EventoCatRepository(string dbPath) : base(dbPath)
        {
        }
    }
}
