/*
 * Stores on/off settings. The constructor seeds three defaults when the table is empty.
 * SetDefaultValues switches every stored setting back on, row by row.
 */
using SQLite;
using System;

namespace EvraRix.Models
{
    public class SettingsRepository : RepositoryBase<SettingsDTO>
    {
        public SettingsRepository(string dbPath) : base(dbPath)
        {
            this.PopulateIfNotExists();
        }

        private void PopulateIfNotExists()
        {
            // Get the total of settings
            var settings = this.GetAllItems();

            // Runs only on an empty table; if even one setting exists, no default is added back.
            if (settings == null || settings.Count == 0)
            {
                // The Settings have to be populated.
                var setting = new SettingsDTO();
                // One object is reused for all three rows. Each Insert writes it before its fields
                // change, and the new Guid for each row keeps InsertOrReplace from overwriting the
                // previous row.
                setting.Id = Guid.NewGuid();
                setting.Description = "Calendário";
                setting.Type = "evento";
                setting.Value = true;
                this.Insert(setting);

                setting.Id = Guid.NewGuid();
                setting.Description = "Circulares";
                setting.Type = "circular";
                setting.Value = true;
                this.Insert(setting);

                setting.Id = Guid.NewGuid();
                setting.Description = "Notícias";
                setting.Type = "noticia";
                setting.Value = true;
                this.Insert(setting);
            }
        }

        public void SetDefaultValues()
        {
            var settings = this.GetAllItems();

            foreach (var item in settings)
            {
                item.Value = true;
                // Each Update runs in its own transaction, so a failure part-way leaves the
                // earlier rows already switched on.
                this.Update(item);
            }
        }
    }
}
