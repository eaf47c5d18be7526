using SQLite;

using System;
using System.Collections.Generic;
using System.Linq;

namespace EvraRix.Models
{
    /// <summary>
    /// Each repository opens its own connection to dbPath, so repositories do not share
    /// transactions.
    /// </summary>
    public class RepositoryBase<TEntity> : IRepositoryBase<TEntity> where TEntity : EntityBase, new()
    {
        public SQLiteConnection dbConn { get; private set; }

        /// <summary>
        /// Inicializa uma nova instância de classe.
        /// </summary>
        /// <param name="dbPath">Caminho da DB que será criado</param>
        public RepositoryBase(string dbPath)
        {
            // Always true in a constructor, so every instance opens a fresh connection.
            if (dbConn == null)
                dbConn = new SQLiteConnection(dbPath, true);

            // Creates the table, or adds missing columns to an existing one, and never drops data.
            dbConn.CreateTable<TEntity>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RepositoryBase{TEntity}" /> class.
        /// </summary>
        public RepositoryBase()
        {
        }

        /// <summary>
        /// Adiciona um item ao banco de dados.
        /// Se já existir um item no banco de dados com este Id ele será substituído.
        /// </summary>
        /// <typeparam name="TEntity">Tipo da entidade</typeparam>
        /// <param name="Entity">Entidade que será adicionada no banco de dados</param>
        public virtual void Insert(TEntity Entity)
        {
            if (Entity != null)
            {
                try
                {
                    dbConn.BeginTransaction();
                    // Replaces the whole row on an Id match, so columns left unset on Entity
                    // overwrite the stored values with defaults.
                    dbConn.InsertOrReplace(Entity, typeof(TEntity));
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
        /// Inserts the without transaction.
        /// </summary>
        /// <param name="Entity">The entity.</param>
        private void InsertWithoutTransaction(TEntity Entity)
        {
            if (Entity != null)
            {
                this.dbConn.InsertOrReplace(Entity, typeof(TEntity));
            }
        }

        /// <summary>
        /// Adiciona uma lista de itens ao banco de dados.
        /// Se já existir um item no banco de dados com este Id ele será substituído.
        /// </summary>
        /// <typeparam name="TEntity">Tipo da entidade</typeparam>
        /// <param name="Entities">Lista de entidades que será adicionada no banco de dados</param>
        public void Insert(List<TEntity> Entities)
        {
            // An empty or null list returns at once without opening a transaction.
            if (Entities != null && Entities.Count() > 0)
            {
                try
                {
                    dbConn.BeginTransaction();

                    // All items commit together, so one failure rolls back the whole batch.
                    foreach (var item in Entities)
                        this.dbConn.InsertOrReplace(item);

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
        /// Atualiza uma lista de itens no banco de dados.
        /// </summary>
        /// <typeparam name="TEntity">Tipo da entidade</typeparam>
        /// <param name="Entities">Lista de entidades que será atualizadas no banco de dados</param>
        public void Update(List<TEntity> Entities)
        {
            if (Entities != null)
            {
                try
                {
                    dbConn.BeginTransaction();

                    // Rows whose Id is not in the table are skipped without an error, and an empty
                    // list commits nothing.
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
        /// Remove um listy de itens no banco de dados por ID.
        /// </summary>
        /// <typeparam name="TEntity">Tipo da entidade</typeparam>
        /// <param name="Id">Lista de ids que serao removidos no banco de dados</param>
        public void Remove(List<Guid> Ids)
        {
            if (Ids != null)
            {
                try
                {
                    dbConn.BeginTransaction();

                    // Missing ids are skipped without an error, and all deletes commit together.
                    foreach (var item in Ids)
                        dbConn.Delete<TEntity>(item);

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
        /// Exibe todos itens no banco de dados.
        /// </summary>
        /// <typeparam name="TEntity">Tipo da entidade</typeparam>
        /// <returns>Retorna todas as entidades salvas em um lista de entidades</returns>
        public List<TEntity> GetAllItems()
        {
            return dbConn.Table<TEntity>().ToList();
        }

        /// <summary>
        /// Exibe o item por ID no banco de dados.
        /// </summary>
        /// <typeparam name="TEntity">Tipo da entidade</typeparam>
        /// <param name="Id">ID do registro no banco de dados</param>
        /// <returns>Retorna a entidade caso exista.</returns>
        public TEntity GetById(Guid id)
        {
            // Returns null when no row has this id.
            return dbConn.Table<TEntity>().FirstOrDefault(t => t.Id == id);
        }

        /// <summary>
        /// Atualiza o item no banco de dados.
        /// Este item precisa existir no banco de dados antes de chamar este método.
        /// </summary>
        /// <typeparam name="TEntity">Tipo da entidade</typeparam>
        /// <param name="Entity">Entidade que será atualizada</param>
        public void Update(TEntity Entity)
        {
            try
            {
                // A null Entity throws here, and then Rollback runs without any open transaction.
                if (this.GetById(Entity.Id) != null)
                {
                    dbConn.BeginTransaction();

                    dbConn.Update(Entity, typeof(TEntity));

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
        /// Remove um item no banco de dados por ID.
        /// </summary>
        /// <typeparam name="TEntity">Tipo da entidade</typeparam>
        /// <param name="Id">ID do registro no banco de dados</param>
        public void Remove(Guid id)
        {
            try
            {
                // The lookup runs outside the transaction, so the delete happens only for an id
                // that exists.
                var item = this.GetById(id);

                if (item != null)
                {
                    dbConn.BeginTransaction();

                    dbConn.Delete<TEntity>(item.Id);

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
        /// Remove a todos itens da tabela no banco de dados.
        /// </summary>
        public void RemoveAll()
        {
            try
            {
                dbConn.BeginTransaction();

                // Empties the table but keeps its schema.
                this.dbConn.DeleteAll<TEntity>();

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
