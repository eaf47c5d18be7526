/*
 * Stores the user session row and offers two ways to fetch it.
 */
using System.Linq;
using EvraRix.Models.Models;
using SQLite;

namespace EvraRix.Models
{
    public class UserRepository : RepositoryBase<UserDTO>
    {
        public UserRepository(string dbPath) : base(dbPath)
        {
        }

        public UserDTO GetUser()
        {
            // Skips rows whose UserName is null or empty and returns null if no other row exists.
            return dbConn.Table<UserDTO>().FirstOrDefault(u => u.UserName != null && u.UserName != "");
        }

        public UserDTO GetUser(bool always)
        {
            // Returns the first row whatever its UserName, or null on an empty table.
            return dbConn.Table<UserDTO>().FirstOrDefault();
        }
    }
}
