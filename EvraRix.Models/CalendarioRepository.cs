/*
 * Gives calendar rows the shared SQLite operations and adds a lookup of the first stored row.
 */
using System.Linq;
using SQLite;
using EvraRix.Models;

namespace EvraRix.Models
{
    public class CalendarioRepository : RepositoryBase<CalendarioModel>
    {
        public CalendarioRepository(string dbPath) : base(dbPath)
        {
        }

        /// <summary>
        /// Gets the first item.
        /// </summary>
        /// <returns></returns>
        public CalendarioModel GetFirstItem()
        {
            // Returns null when the table is empty; with several rows, SQLite decides which comes
            // first.
            return dbConn.Table<CalendarioModel>().FirstOrDefault();
        }
    }
}
