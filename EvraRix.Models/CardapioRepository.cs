/*
 * Binds the menu root type to the shared SQLite operations of RepositoryBase.
 */
using SQLite;

namespace EvraRix.Models
{
    public class CardapioRepository : RepositoryBase<CardapioDTO>
    {
        public CardapioRepository(string dbPath) : base(dbPath)
        {
        }
    }
}
