/*
 * Wraps a MenuUnidadeDTO and pages its dishes one week at a time. On construction it copies the
 * header fields and keeps only menus dated on or after January 1 of the current UTC year. Each
 * kept menu is wrapped with the unit's colour and grouped under the Sunday that starts its week.
 * It then picks the group holding the current Brasília time, or else the last group, as the
 * starting page and stores its index in Skip. PrevItemsCommand and NextItemsCommand move Skip by
 * one inside the group bounds and replace Menus with that week's items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Globalization;
using EvraRix.Models;
using Xamarin.Forms;

namespace EvraRix.ViewModel
{
    /// <summary>
    /// Classe de visualização de menu de uma unidade
    /// </summary>
    public class MenuUnidadeViewModel : ViewModelBase<MenuUnidadeDTO>
    {
        #region private properties
        /// <summary>
        /// Index of the starting week group, built up by the loop in SetValuesOnViewModel; it
        /// starts at zero.
        /// </summary>
        int i;
        /// <summary>
        /// This is a deferred LINQ grouping, so it is regrouped each time it is enumerated. The
        /// groups follow the order in which each week first appears in the filtered list, not date
        /// order, and Skip indexes into that order.
        /// </summary>
        IEnumerable<IGrouping<DateTime, MenuCardapioViewModel>> groupDate;
        bool _hasItems;
        string _mes;
        /// <summary>
        /// Zero-based index of the week group currently shown in Menus.
        /// </summary>
        int _skip;
        string _weekDescription = "Semana";
        private string _titulo;
        string _subTitulo;
        string _refeicao;
        string _cor;
        int _ordemExibicao;
        List<MenuCardapioViewModel> _menus;
        #endregion

        public MenuUnidadeViewModel(MenuUnidadeDTO model)
        {
            Model = model;
            SetValuesOnViewModel();
            PrevItemsCommand = new Command(() =>
             {
                 // Paging back needs at least one group and a current index above zero. Skip is
                 // decremented before the fetch, so the group taken is always inside the range.
                 if (groupDate != null && groupDate.Any() && Skip > 0)
                 {
                     Skip -= 1;
                     Menus = groupDate.Skip(Skip).Take(1).FirstOrDefault().ToList();
                     // The Mes getter recomputes its value from Menus, so what is assigned here
                     // matters only through the setter's NotifyPropertyChange call.
                     Mes = Menus.FirstOrDefault().Data.ToString("MMMM",new CultureInfo("pt-BR")).ToTitleCase();
                 }
             });
            NextItemsCommand = new Command(() =>
            {
                // The upper bound is the last index; with three groups, Next stops once Skip is 2.
                if (groupDate != null && groupDate.Any() && Skip < groupDate.Count() - 1)
                {
                    Skip += 1;
                    Menus = groupDate.Skip(Skip).Take(1).FirstOrDefault().ToList();
                    Mes = Menus.FirstOrDefault().Data.ToString("MMMM", new CultureInfo("pt-BR")).ToTitleCase();
                }
            });
        }

        void SetValuesOnViewModel()
        {
            Id = Model.Id;
            Cor = Model.Cor;
            Ativo = Model.Ativo;
            ModifiedAt = Model.ModifiedAt;
            OrdemExibicao = Model.OrdemExibicao;
            Refeicao = Model.Refeicao;
            SubTitulo = Model.SubTitulo;
            Titulo = Model.Titulo;
            // The cutoff uses the UTC year and is already at midnight, so menus from earlier years
            // are dropped.
            var firstDayYear = new DateTime(DateTime.UtcNow.Year, 1, 1);
            HasItems = Model.Menus.Any(m => m.Data >= firstDayYear.Date);
            if (HasItems)
            {
                // Every wrapper receives the unit's Cor, because MenuCardapioViewModel does not
                // copy a colour from MenuDTO.
                Menus = Model.Menus
                    .Where(m => m.Data >= firstDayYear.Date)
                    .Select(m => new MenuCardapioViewModel(m)
                    {
                        Cor = Model.Cor
                    }).ToList();
                groupDate = (from menuItem in Menus
                             group menuItem by CreateGroupByWeek(menuItem.Data));

                foreach (var grupo in groupDate)
                {
                    // The current week is the one that runs from its Sunday key, at midnight in
                    // Brasília time, up to the next Sunday, Saturday included.
                    if (DataUtil.ConvertToBrasiliaFromUtc(DateTime.UtcNow) >= grupo.Key && DataUtil.ConvertToBrasiliaFromUtc(DateTime.UtcNow) < grupo.Key.AddDays(7))
                        break;

                    // This stops the walk at the last group, so i never goes past Count - 1; with
                    // four groups and no current week, i ends at 3.
                    if (i + 1 >= groupDate.Count())
                        break;

                    i += 1;
                }

                Menus = groupDate.Skip(i).Take(1).FirstOrDefault()?.OrderBy(m => m.Data).ToList();
                // Menus is null only when no group exists at index i; the first week is then shown
                // and the index is reset to match.
                if (Menus == null)
                {
                    Menus = groupDate.Skip(0).Take(1).FirstOrDefault()?.OrderBy(m => m.Data).ToList();
                    i = 0;
                }
                // Setting Skip here makes the paging commands start from the week that was chosen.
                Skip = i;
            }
        }

        /// <summary>
        /// DayOfWeek counts Sunday as 0, so subtracting it lands on the Sunday of the same week
        /// with the time removed. A Wednesday (3) maps to the date three days earlier.
        /// </summary>
        DateTime CreateGroupByWeek(DateTime value)
        {
            var dia = value.Date;
            int diaDaSemana = (int)dia.DayOfWeek;
            return dia.AddDays(-diaDaSemana);
        }

        #region Properties
        public ICommand PrevItemsCommand { get; set; }
        public ICommand NextItemsCommand { get; set; }
        /// <summary>
        /// HasntItems is derived from this value, so both change notifications are raised.
        /// </summary>
        public bool HasItems
        {
            get => _hasItems;
            set
            {
                _hasItems = value;
                NotifyPropertyChange(nameof(HasItems));
                NotifyPropertyChange(nameof(HasntItems));
            }
        }
        public bool HasntItems => !HasItems;
        public string Mes
        {
            get
            {
                // The getter ignores the stored value and rebuilds the full pt-BR month name from
                // the first item of Menus, or returns an empty string when there are no items.
                _mes = Menus?.Count > 0 ? Menus.First().Data.ToString("MMMM", new CultureInfo("pt-BR")).ToTitleCase() : "";
                return _mes;
            }
            set
            {
                _mes = value;
                NotifyPropertyChange(nameof(Mes));
            }
        }
        public int Skip
        {
            get => _skip;
            set
            {
                // A notification is raised only when the index actually changes.
                if (value != _skip)
                {
                    _skip = value;
                    NotifyPropertyChange(nameof(Skip));
                }
            }
        }
        public string WeekDescription
        {
            get => _weekDescription;
            set
            {
                if (_weekDescription != value)
                {
                    _weekDescription = value;
                    NotifyPropertyChange(nameof(WeekDescription));
                }
            }
        }

        public Guid Id { get; set; }
        public string Titulo
        {
            get => _titulo;
            set
            {
                // TipoETitulo depends on Titulo, so it is notified as well.
                _titulo = value;
                NotifyPropertyChange(nameof(Titulo));
                NotifyPropertyChange(nameof(TipoETitulo));
            }
        }
        public string SubTitulo
        {
            get => _subTitulo;
            set
            {
                _subTitulo = value;
                NotifyPropertyChange(nameof(SubTitulo));
            }
        }
        /// <summary>
        /// With Refeicao "Almoço" and Titulo "Semana 1", the result is "Almoço - Semana 1".
        /// </summary>
        public string TipoETitulo => Refeicao + " - " + Titulo;
        public string Refeicao
        {
            get => _refeicao;
            set
            {
                _refeicao = value;
                NotifyPropertyChange(nameof(Refeicao));
                NotifyPropertyChange(nameof(TipoETitulo));
            }
        }
        public string Cor
        {
            get => _cor;
            set
            {
                _cor = value;
                NotifyPropertyChange(nameof(Cor));
            }
        }
        public int OrdemExibicao
        {
            get => _ordemExibicao;
            set
            {
                _ordemExibicao = value;
                NotifyPropertyChange(nameof(OrdemExibicao));
            }
        }
        public DateTime ModifiedAt { get; set; }
        public bool Ativo { get; set; }
        public List<MenuCardapioViewModel> Menus
        {
            get => _menus;
            set
            {
                // The comparison is by reference, so assigning a new list notifies even when it
                // holds the same items.
                if (value != _menus)
                {
                    _menus = value;
                    NotifyPropertyChange(nameof(Menus));
                }
            }
        }
        #endregion
    }
}
