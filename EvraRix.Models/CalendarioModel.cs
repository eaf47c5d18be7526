/*
 * Defines the calendar data stored with SQLite: a calendar root holds categories, and each
 * category holds events. Lists marked Ignore are not mapped to columns, so they exist only in
 * memory. Events point back to their category through EventoCategoriaId, which EventoRepository
 * queries to rebuild a category's list.
 */
using SQLite;
using System;
using System.Collections.Generic;

namespace EvraRix.Models
{
    [Table("Calendario")]
    public class CalendarioModel : EntityBase
    {
        public CalendarioModel()
        {
            // Both lists start empty so callers can add to them without a null check;
            // EventoCategoriaModel gives Eventos no such start, so it stays null until assigned.
            Categorias = new List<EventoCategoriaModel>();
            EventosRemovidos = new List<Guid>();
        }

        public CalendarioModel(string _token)
        {
            this.Categorias = new List<EventoCategoriaModel>();

            this.EventosRemovidos = new List<Guid>();
        }

        [Ignore]
        public List<EventoCategoriaModel> Categorias { get; set; }

        [Ignore]
        public List<Guid> EventosRemovidos { get; set; }
    }

    /// <summary>
    /// Classe que representa as Unidades que tem seu calendário representado neste item.
    /// </summary>
    [Table("EventoCategoria")]
    public class EventoCategoriaModel : EntityBase
    {
        public EventoCategoriaModel()
        {
        }

        public virtual string Titulo { get; set; }

        public virtual string SubTitulo { get; set; }

        public virtual string Cor { get; set; }

        public virtual int OrdemExibicao { get; set; }

        public virtual bool Ativo { get; set; }

        public virtual DateTime ModifiedAt { get; set; }

        [Ignore]
        public List<EventoModel> Eventos { get; set; }
    }

    [Table("Evento")]
    public class EventoModel : EntityBase
    {
        /// <summary>
        /// Id of the EventoCategoriaModel row that owns this event; EventoRepository.GetByIdRel
        /// filters on it.
        /// </summary>
        public Guid EventoCategoriaId { get; set; }

        public string Titulo { get; set; }

        public DateTime DataHoraInicio { get; set; }

        public DateTime DataHoraTermino { get; set; }

        public string Texto { get; set; }

        public string Endereco { get; set; }

        public DateTime ModifiedAt { get; set; }

        public bool ConfirmacaoDePresenca { get; set; }
    }
}
