/*
 * Gives each derived entity a Guid primary key, which RepositoryBase uses for lookups and
 * replace-on-insert.
 */
using SQLite;

using System;

namespace EvraRix.Models
{
    public abstract class EntityBase
    {
        [PrimaryKey]
        public Guid Id { get; set; }
    }
}
