/*
 * Stores dated menus and adds a lookup of every menu in one unit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;

namespace EvraRix.Models
{
    public class MenuRepository : RepositoryBase<MenuDTO>
    {
        public MenuRepository(string dbPath) : base(dbPath)
        {
        }

        /// <summary>
        /// Returns an empty list, not null, when no menu carries that unit Id.
        /// </summary>
        public List<MenuDTO> GetItemsByIdRel(Guid IdRel)
        {
            return dbConn.Table<MenuDTO>().Where(mn => mn.MenuUnidadeId == IdRel).ToList();
        }
    }
}
