/*
 * Stores events and adds a lookup of every event in one category.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;

namespace EvraRix.Models
{
    public class EventoRepository : RepositoryBase<EventoModel>
    {
        public EventoRepository(string dbPath) : base(dbPath)
        {
        }

        /// <summary>
        /// Returns an empty list, not null, when no event carries that category Id.
        /// </summary>
        public List<EventoModel> GetByIdRel(Guid IdRel)
        {
            return dbConn.Table<EventoModel>().Where(ev => ev.EventoCategoriaId == IdRel).ToList();
        }
    }
}
