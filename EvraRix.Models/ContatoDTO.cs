/*
 * Holds contact data: a root whose Contatos list carries one record per unit, plus a list of Guids
 * in ContatosRemovidos. Both lists are marked Ignore and so exist only in memory. Each
 * ContatoUnidadeDTO is a flat row of text fields in its own table.
 */
using SQLite;

using System;
using System.Collections.Generic;

namespace EvraRix.Models
{
    [Table("Contato")]
    public class ContatoDTO : EntityBase
    {
        public ContatoDTO()
        {
            // Both lists start empty so callers can add to them without a null check.
            this.Contatos = new List<ContatoUnidadeDTO>();
            this.ContatosRemovidos = new List<Guid>();
        }

        [Ignore]
        public List<ContatoUnidadeDTO> Contatos { get; set; }

        [Ignore]
        public List<Guid> ContatosRemovidos { get; set; }
    }

    [Table("ContatoUnidade")]
    public class ContatoUnidadeDTO : EntityBase
    {
        public string Titulo { get; set; }

        public string SubTitulo { get; set; }

        public string Descricao { get; set; }

        public string Endereco { get; set; }

        public string Telefone { get; set; }

        public string Email { get; set; }

        public string HorarioAtendimento { get; set; }

        public string UrlSite { get; set; }

        public string UrlFacebook { get; set; }

        public string UrlTwitter { get; set; }

        public string IdFacebook { get; set; }

        public string IdTwitter { get; set; }

        public string Cor { get; set; }

        public int OrdemExibicao { get; set; }

        public DateTime ModifiedAt { get; set; }
    }
}
