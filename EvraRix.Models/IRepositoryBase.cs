using System;
using System.Collections.Generic;
using EvraRix.Models;

namespace EvraRix.Models
{
    /// <summary>
    /// Generic contract for the repositories of EntityBase types, where items are found and removed
    /// by their Guid Id.
    /// </summary>
    public interface IRepositoryBase<T>
    {
        /// <summary>
        /// Exibe todos itens no banco de dados.
        /// </summary>
        /// <typeparam name="TEntity">Tipo da entidade</typeparam>
        /// <returns>Retorna todas as entidades salvas em um lista de entidades</returns>
        List<T> GetAllItems();

        /// <summary>
        /// Exibe o item por ID no banco de dados.
        /// </summary>
        /// <typeparam name="TEntity">Tipo da entidade</typeparam>
        /// <param name="Id">ID do registro no banco de dados</param>
        /// <returns>Retorna a entidade caso exista.</returns>
        T GetById(Guid id);

        /// <summary>
        /// Adiciona um item ao banco de dados.
        /// Se já existir um item no banco de dados com este Id o método irá atualizá-lo.
        /// </summary>
        /// <typeparam name="TEntity">Tipo da entidade</typeparam>
        /// <param name="Entity">Entidade que será adicionada no banco de dados</param>
        void Insert(T Entity);

        /// <summary>
        /// Adiciona uma lista de itens ao banco de dados.
        /// </summary>
        /// <typeparam name="TEntity">Tipo da entidade</typeparam>
        /// <param name="Entities">Lista de entidades que será adicionada no banco de dados</param>
        void Insert(List<T> Entities);

        /// <summary>
        /// Atualiza o item no banco de dados.
        /// Este item precisa existir no banco de dados antes de chamar este método.
        /// </summary>
        /// <typeparam name="TEntity">Tipo da entidade</typeparam>
        /// <param name="Entity">Entidade que será atualizada</param>
        void Update(T Entity);

        /// <summary>
        /// Atualiza uma lista de itens no banco de dados.
        /// </summary>
        /// <typeparam name="TEntity">Tipo da entidade</typeparam>
        /// <param name="Entities">Lista de entidades que será atualizadas no banco de dados</param>
        void Update(List<T> Entities);

        /// <summary>
        /// Remove um item no banco de dados por ID.
        /// </summary>
        /// <typeparam name="TEntity">Tipo da entidade</typeparam>
        /// <param name="Id">ID do registro no banco de dados</param>
        void Remove(Guid id);

        /// <summary>
        /// Remove um listy de itens no banco de dados por ID.
        /// </summary>
        /// <typeparam name="TEntity">Tipo da entidade</typeparam>
        /// <param name="Id">Lista de ids que serao removidos no banco de dados</param>
        void Remove(List<Guid> Ids);

        /// <summary>
        /// Remove a todos itens da tabela no banco de dados.
        /// </summary>
        void RemoveAll();
    }
}
