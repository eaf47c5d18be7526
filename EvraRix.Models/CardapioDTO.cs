/*
 * Shapes menu data as a root that holds units, and each unit holds dated menus that point back
 * through MenuUnidadeId. The root and unit lists are marked Ignore, so they live only in memory.
 * No Table attribute is given, so the library names each table after its class.
 */
using SQLite;

using System;
using System.Collections.Generic;

namespace EvraRix.Models
{
    public class CardapioDTO : EntityBase
    {
        public CardapioDTO()
        {
            // Both lists start empty so callers can add to them without a null check.
            this.Unidades = new List<MenuUnidadeDTO>();
            this.MenusRemovidos = new List<Guid>();
        }

        [Ignore]
        public List<MenuUnidadeDTO> Unidades { get; set; }

        [Ignore]
        public List<Guid> MenusRemovidos { get; set; }
    }

    public class MenuUnidadeDTO : EntityBase
    {
        public MenuUnidadeDTO()
        {
        }

        public string Titulo { get; set; }

        public string SubTitulo { get; set; }

        public string Refeicao { get; set; }

        public string Cor { get; set; }

        public int OrdemExibicao { get; set; }

        public bool Ativo { get; set; }

        public DateTime ModifiedAt { get; set; }

        [Ignore]
        public List<MenuDTO> Menus { get; set; }
    }

    public class MenuDTO : EntityBase
    {
        /// <summary>
        /// Id of the owning MenuUnidadeDTO; MenuRepository.GetItemsByIdRel filters on it.
        /// </summary>
        public Guid MenuUnidadeId { get; set; }

        public string Cardapio { get; set; }

        public DateTime Data { get; set; }

        public DateTime ModifiedAt { get; set; }

        public MenuDTO()
        {
        }
    }
}
