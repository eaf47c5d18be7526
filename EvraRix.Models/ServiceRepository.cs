/*
 * Stores service update records and finds one by its service name.
 */
using System.Linq;
using SQLite;

namespace EvraRix.Models
{
    public class ServiceRepository : RepositoryBase<ServiceLogsDTO>
    {
        public ServiceRepository(string dbPath) : base(dbPath)
        {
        }

        public ServiceLogsDTO GetByServiceName(string serviceName)
        {
            // Returns null when no row has that name; if several rows share it, one of them is
            // returned.
            return dbConn.Table<ServiceLogsDTO>().FirstOrDefault(s => s.ServiceName == serviceName);
        }
    }
}
