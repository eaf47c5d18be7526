/*
 * Records, for each service name, its LastUpdate time in the ServiceLogs table.
 */
using SQLite;

using System;

namespace EvraRix.Models
{
    [Table("ServiceLogs")]
    public class ServiceLogsDTO : EntityBase
    {
        public ServiceLogsDTO()
        {
        }

        [NotNull]
        public string ServiceName { get; set; }

        [NotNull]
        public DateTime LastUpdate { get; set; }
    }
}
