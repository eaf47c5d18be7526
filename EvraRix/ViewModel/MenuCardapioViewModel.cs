/*
 * Wraps one MenuDTO for display: the constructor stores it as Model and copies its fields into
 * properties. Dia, DescricaoDia, Mes and DataCurta are recomputed from Data with the pt-BR culture
 * on every read.
 */
using System;
using System.Globalization;
using EvraRix.Models;

namespace EvraRix.ViewModel
{
    /// <summary>
    /// Classe de visualização dos cardápios de uma unidade
    /// </summary>
    public class MenuCardapioViewModel : ViewModelBase<MenuDTO>
    {
        #region private properties
        private string _cor;
        private string _cardapio;
        private DateTime _data;
        #endregion

        public MenuCardapioViewModel(MenuDTO menu)
        {
            // Model has to be assigned first, because SetValuesOnViewModel reads every value from
            // it.
            Model = menu;
            SetValuesOnViewModel();
        }

        void SetValuesOnViewModel()
        {
            Id = Model.Id;
            MenuUnidadeId = Model.MenuUnidadeId;
            Cardapio = Model.Cardapio;
            Data = Model.Data;
            ModifiedAt = Model.ModifiedAt;
        }


        #region properties
        public string Cor
        {
            get => _cor; set { _cor = value; NotifyPropertyChange(nameof(Cor)); }
        }
        public string Dia
        {
            // The "dd" format gives a two-digit day, so the fifth of the month shows as "05".
            get => string.Format(new CultureInfo("pt-BR"), "{0:dd}", Data);
        }
        public string DescricaoDia
        {
            get => string.Format(new CultureInfo("pt-BR"), "{0:ddd}", Data).ToUpper().ToTitleCase();
        }
        public string Mes
        {
            // "MMM" gives the abbreviated pt-BR month name, which is then upper-cased.
            get => string.Format(new CultureInfo("pt-BR"), "{0:MMM}", Data).ToUpper();
        }
        public string DataCurta
        {
            // Data is formatted twice with the same argument index, giving the two-digit day and
            // the month abbreviation separated by a space, all upper-cased.
            get => string.Format(new CultureInfo("pt-BR"), "{0:dd} {0:MMM}", Data).ToUpper();
        }
        public Guid Id { get; set; }
        public Guid MenuUnidadeId { get; set; }
        public string Cardapio { get => _cardapio; set { _cardapio = value; NotifyPropertyChange(nameof(Cardapio)); } }
        public DateTime Data { get => _data; set { _data = value; NotifyPropertyChange(nameof(Data)); } }
        public DateTime ModifiedAt { get; set; }
        #endregion
    }
}
