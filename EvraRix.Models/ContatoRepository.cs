/*
 * Binds the per-unit contact rows, not the ContatoDTO root, to the shared SQLite operations.
 */
using SQLite;

namespace EvraRix.Models
{
    public class ContatoRepository : RepositoryBase<ContatoUnidadeDTO>
    {
        public ContatoRepository(string dbPath) : base(dbPath)
        {
        }
    }
}
