/*
 * Maps a received notification to the notificacoes table, where SQLite assigns the integer key on
 * insert.
 */
using EvraRix.Models.Models;

using SQLite;

using System;

namespace EvraRix.Models
{
    [Table("notificacoes")]
    public class NotifyModel
    {
        [PrimaryKey, AutoIncrement, Column("id")]
        public int Id { get; set; }

        [Column("iditem")]
        public Guid IdItem { get; set; }

        [Column("titulo")]
        public string Titulo { get; set; }

        [Column("tipo")]
        public string Tipo { get; set; }

        [Column("Data")]
        public DateTime ReceiveDate { get; set; }

        [Column("message")]
        public string Message { get; set; }

        [Ignore]
        public string FormattedDate
        {
            get
            {
                // The dd/MM format prints a two-digit day and then a month with no year; no
                // culture is passed, so the current culture's date separator replaces the slash.
                return ReceiveDate.ToString("dd/MM");
            }
        }

        [Column("Read")]
        public bool Read { get; set; }
    }
}
