/*
 * Stores publications, adds a lookup by relation Id, and replaces the shared Insert so that a
 * rewrite keeps the stored Read flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;

namespace EvraRix.Models
{
    public class PublicacaoRepository : RepositoryBase<PublicacaoUnidade>
    {
        public PublicacaoRepository(string dbPath) : base(dbPath)
        {
        }

        public List<PublicacaoUnidade> GetByIdRel(Guid IdRel)
        {
            return dbConn.Table<PublicacaoUnidade>().Where(feed => feed.PublicacaoUnidadeId == IdRel).ToList();
        }

        /// <summary>
        /// Reads the stored row inside the transaction and inserts the entity when the row is
        /// absent. Otherwise it copies the stored Read onto the incoming entity and then updates
        /// the row. Read never comes from JSON, so this keeps a refreshed publication from losing
        /// its mark.
        /// </summary>
        public override void Insert(PublicacaoUnidade Entity)
        {
            if (Entity != null)
            {
                try
                {
                    dbConn.BeginTransaction();

                    var result = this.GetById(Entity.Id);
                    if (result == null)
                    {
                        dbConn.Insert(Entity, typeof(PublicacaoUnidade));

                    }
                    else
                    {
                        Entity.Read = result.Read;
                        dbConn.Update(Entity, typeof(PublicacaoUnidade));
                    }

                    dbConn.Commit();
                }
                catch (Exception)
                {
                    dbConn.Rollback();
                    throw;
                }
            }
        }


    }
}
