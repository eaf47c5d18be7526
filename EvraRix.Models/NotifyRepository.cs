using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvraRix.Models
{
    /// <summary>
    /// Mirrors RepositoryBase by hand because NotifyModel has an int key and does not derive from
    /// EntityBase.
    /// </summary>
    public class NotifyRepository
    {
        public SQLiteConnection dbConn { get; private set; }

        /// <summary>
        /// Insert new item in Database
        /// </summary>
        /// <param name="Entity"></param>
        public void Insert(NotifyModel Entity)
        {
            if (Entity != null)
            {
                try
                {
                    dbConn.BeginTransaction();

                    // The lookup runs inside the transaction, so the existence check and the write
                    // commit together.
                    if (GetById(Entity.Id) == null)
                    {
                        // With Id 0 the AutoIncrement column picks a new key, so new notifications
                        // should be passed with Id 0.
                        dbConn.Insert(Entity, typeof(NotifyModel));
                    }
                    else
                    {
                        dbConn.Update(Entity, typeof(NotifyModel));
                    }

                    dbConn.Commit();
                }
                catch (Exception)
                {
                    // The write is rolled back and the error goes on to the caller.
                    dbConn.Rollback();
                    throw;
                }
            }
        }

        /// <summary>
        /// Insert new list of items in the Database
        /// </summary>
        /// <param name="Entities"></param>
        public void Insert(List<NotifyModel> Entities)
        {
            if (Entities != null)
            {
                try
                {
                    // Each item commits in its own transaction, so a failure on one item leaves
                    // the earlier items saved.
                    foreach (var item in Entities)
                        this.Insert(item);
                }
                catch (Exception)
                {
                    dbConn.Rollback();
                    throw;
                }
            }
        }

        /// <summary>
        /// Updates in Database the list of items.
        /// </summary>
        /// <param name="Entities"></param>
        public void Update(List<NotifyModel> Entities)
        {
            if (Entities != null)
            {
                try
                {
                    dbConn.BeginTransaction();

                    // Rows whose Id is not in the table are skipped without an error rather than
                    // inserted.
                    this.dbConn.UpdateAll(Entities);

                    dbConn.Commit();
                }
                catch (Exception)
                {
                    dbConn.Rollback();
                    throw;
                }
            }
        }

        /// <summary>
        /// Remove all items in the list by their ids
        /// </summary>
        /// <param name="Ids"></param>
        public void Remove(List<int> Ids)
        {
            if (Ids != null)
            {
                try
                {
                    dbConn.BeginTransaction();

                    // Ids that are not in the table are skipped without an error.
                    foreach (var item in Ids)
                        dbConn.Delete<NotifyModel>(item);

                    dbConn.Commit();
                }
                catch (Exception)
                {
                    dbConn.Rollback();
                    throw;
                }
            }
        }

        /// <summary>
        /// Get all items from the Database
        /// </summary>
        /// <returns></returns>
        public List<NotifyModel> GetAllItems()
        {
            return dbConn.Table<NotifyModel>().ToList();
        }

        /// <summary>
        /// Get item by id
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public NotifyModel GetById(int id)
        {
            return dbConn.Table<NotifyModel>().FirstOrDefault(t => t.Id == id);
        }

        /// <summary>
        /// Update the item in the database.
        /// Item has to exists in the DB before enter this method.
        /// </summary>
        /// <param name="Entity"></param>
        public void Update(NotifyModel Entity)
        {
            try
            {
                // Unknown ids are ignored, so this never inserts a row.
                if (GetById(Entity.Id) != null)
                {
                    dbConn.BeginTransaction();

                    dbConn.Update(Entity, typeof(NotifyModel));

                    dbConn.Commit();
                }
            }
            catch (Exception)
            {
                dbConn.Rollback();
                throw;
            }
        }

        /// <summary>
        /// Remove an item from the Database.
        /// Item has to exists in the DB before enter this method.
        /// </summary>
        /// <param name="Entity"></param>
        public void Remove(int id)
        {
            try
            {
                var item = this.GetById(id);

                if (item != null)
                {
                    dbConn.BeginTransaction();

                    dbConn.Delete<NotifyModel>(item.Id);

                    dbConn.Commit();
                }
            }
            catch (Exception)
            {
                dbConn.Rollback();
                throw;
            }
        }

        /// <summary>
        /// Method that deletes all items in a Repository
        /// </summary>
        /// <returns></returns>
        public void RemoveAll()
        {
            try
            {
                dbConn.BeginTransaction();

                this.dbConn.DeleteAll<NotifyModel>();

                dbConn.Commit();
            }
            catch (Exception)
            {
                dbConn.Rollback();
                throw;
            }
        }

        /// <summary>
        /// The connection is opened with stored DateTime ticks and creates the table, or adds any
        /// new columns, on every construction.
        /// </summary>
        public NotifyRepository(string dbPath)
        {
            if (dbConn == null)
                dbConn = new SQLiteConnection(dbPath, true);

            dbConn.CreateTable<NotifyModel>();
        }

        /// <summary>
        /// Gets the first item.
        /// </summary>
        /// <returns></returns>
        public NotifyModel GetFirstItem()
        {
            // Returns null on an empty table.
            return dbConn.Table<NotifyModel>().FirstOrDefault();
        }
    }
}
