using System;
using System.Collections.Generic;
using System.Linq;
using EvraRix.Models;

namespace EvraRix.ViewModel
{
    /// <summary>
    /// Wraps one event category for display. The constructor copies the category fields, prefixes
    /// the color with "#", keeps only the events that have not ended before a cutoff near the start
    /// of the current day, sorts them by start time and gives each one the category color. HasItems
    /// and HasntItems tell the view whether any event is left to show.
    /// </summary>
    public class EventoCategoriaViewModel : ViewModelBase<EventoCategoriaModel>
    {
        public EventoCategoriaViewModel(EventoCategoriaModel ecm)
        {
            Id = ecm.Id;
            Titulo = ecm.Titulo;
            SubTitulo = ecm.SubTitulo;
            // A stored value such as FF8800 becomes "#FF8800".
            Cor = $"#{ecm.Cor}";
            OrdemExibicao = ecm.OrdemExibicao;
            Ativo = ecm.Ativo;
            ModifiedAt = ecm.ModifiedAt;

            Eventos = new List<EventoViewModel>();
            var dtNowUtcToTimezone = DataUtil.ConvertToBrasiliaFromUtc(DateTime.UtcNow);
            // Only hours and minutes are removed, not seconds: 14:25:10 becomes 00:00:10, and the
            // three-hour step below gives 21:00:10 on the day before.
            dtNowUtcToTimezone = dtNowUtcToTimezone.AddHours(-dtNowUtcToTimezone.Hour);
            dtNowUtcToTimezone = dtNowUtcToTimezone.AddMinutes(-dtNowUtcToTimezone.Minute);
            dtNowUtcToTimezone = dtNowUtcToTimezone.AddHours(-3);
            if (ecm.Eventos != null)
            {
                foreach (var e in ecm.Eventos)
                {
                    // Only events ending at or after this cutoff, the start of today less three
                    // hours, are kept, so events that ended today still show.
                    if (e.DataHoraTermino >= dtNowUtcToTimezone)
                        Eventos.Add(new EventoViewModel(e) { Cor = Cor });
                }
                Eventos = Eventos.OrderBy(e => e.DataHoraInicio).ToList();
            }

            // False both when the category has no events and when all of them were filtered out.
            HasItems = Eventos != null && Eventos.Count > 0;
        }

        public Guid Id { get; set; }
        public string Titulo { get; set; }
        public string SubTitulo { get; set; }
        public string Cor { get; set; }
        public int OrdemExibicao { get; set; }
        public bool Ativo { get; set; }
        public DateTime ModifiedAt { get; set; }

        List<EventoViewModel> _eventos;

        public List<EventoViewModel> Eventos
        {
            get => _eventos;

            set
            {
                if (_eventos != value)
                {
                    _eventos = value;
                    NotifyPropertyChange(nameof(Eventos));
                }
            }
        }

        EventoViewModel _selectedItem;
        public EventoViewModel SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                if (value != null)
                {
                    _selectedItem = value;
                    NotifyPropertyChange(nameof(SelectedItem));

                    NavigationService.NavigateTo(typeof(DetalheEvento), value);
                }

            }
        }

        bool _hasItems;

        public bool HasItems
        {
            get { return _hasItems; }
            // HasntItems is derived from HasItems, so both changes are raised from this setter.
            set { _hasItems = value; NotifyPropertyChange(nameof(HasItems)); NotifyPropertyChange(nameof(HasntItems)); }
        }

        public bool HasntItems
        {
            get { return !HasItems; }
        }


    }
}
