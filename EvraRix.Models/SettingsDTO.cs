/*
 * Holds one on/off setting, labelled by Description and keyed by Type, in the Settings table.
 */
using SQLite;
using System;

namespace EvraRix.Models
{
    [Table("Settings")]
    public class SettingsDTO : EntityBase
    {
        [NotNull]
        public string Description { get; set; }

        [NotNull]
        public string Type { get; set; }

        [NotNull]
        public bool Value { get; set; }
    }
}
