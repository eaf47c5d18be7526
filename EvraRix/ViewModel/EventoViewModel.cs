/*
 * Presents one event for display and handles its actions. The parameterless constructor builds
 * Confirmar, which posts a presence confirmation and, on success, clears the flag and stores the
 * event locally, and ScheduleEvent, which opens the device calendar through IOpenApp. The model
 * constructor copies the fields into bindable properties. GetEvent loads one event from the
 * service, stores it, and fills this instance. The text properties format the stored times in
 * local time, using the pt-BR culture for dates.
 */
using Acr.UserDialogs;
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using EvraRix.Models;
using EvraRix.Services;
using Xamarin.Forms;

namespace EvraRix.ViewModel
{
    public class EventoViewModel : ViewModelBase<EventoModel>
    {
        private string _titulo;
        private string _texto;
        private string _endereco;
        private DateTime _modifiedAt;
        private bool _confirmacaoDePresenca;

        public EventoViewModel()
        {
            // On failure nothing is shown and the flag stays set.
            Confirmar = new Command<object>(async (param) =>
            {
                                
                await Service.CallService<object, string>("", param, RequestType.POST).ContinueWith((t) =>
                {
                    if(t.IsFaulted == false && t.IsCanceled == false)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            // The flag is cleared in both the view and the model, so the stored
                            // copy matches what the page shows.
                            this.ConfirmacaoDePresenca = false;
                            Model.ConfirmacaoDePresenca = false;
                            App.UOW.EventoRep.Update(Model);
                            UserDialogs.Instance.Alert(t.Result, "", "OK");
                        });
                        
                    }
                });
            });

            ScheduleEvent = new Command(() =>
            {
                // Stored times are UTC and are turned back into Brasilia time for the calendar
                // entry.
                DependencyService.Get<IOpenApp>().OpenCalendar(Titulo, this.Titulo, this.Endereco, DataUtil.ConvertToBrasiliaFromUtc(this.DataHoraInicio), DataUtil.ConvertToBrasiliaFromUtc(this.DataHoraTermino));
            });
        }

        /// <summary>
        /// Chains to the parameterless constructor so both commands exist before the fields are
        /// copied.
        /// </summary>
        public EventoViewModel(EventoModel model) : this()
        {
            Model = model;
            SetValuesOnViewModel(model);
        }

        private void SetValuesOnViewModel(EventoModel model)
        {
            this.Id = model.Id;
            this.ConfirmacaoDePresenca = model.ConfirmacaoDePresenca;
            this.Titulo = model.Titulo;
            this.EventoCategoriaId = model.EventoCategoriaId;
            this.DataHoraInicio = model.DataHoraInicio;
            this.DataHoraTermino = model.DataHoraTermino;
            this.Endereco = model.Endereco;
            this.Texto = model.Texto;
            this.ModifiedAt = model.ModifiedAt;
        }

        /// <summary>
        /// Reads the event from the local database only; null when it is not stored yet.
        /// </summary>
        public EventoViewModel GetFromDB(Guid id)
        {
            return App.UOW.EventoRep.GetById(id) is EventoModel model ? new EventoViewModel(model) : null;
        }

        public async Task GetEvent(Guid id)
        {
            // An exception thrown in the continuation faults the awaited task, so it reaches the
            // caller of GetEvent.
            await Service.CallService<CalendarioModel, CalendarioModel>($"api/conteudo/obter-calendario/{id}", new CalendarioModel(), RequestType.GET).ContinueWith((t) =>
            {
                if (t.IsFaulted || t.IsCanceled)
                {
                    // The caller sees the failure and opens no empty page.
                    throw new Exception("Ocorreu um erro na recuperação do evento");
                }
                App.UOW.EventoCatRep.Insert(t.Result.Categorias);
                // The response is read as a single category holding the requested event as its
                // first item.
                var responseEvento = t.Result.Categorias.FirstOrDefault().Eventos.FirstOrDefault();
                SetValuesOnViewModel(responseEvento);

                Model = responseEvento;
                App.UOW.EventoRep.Insert(Model);
            });
        }

        public ICommand Confirmar { get; protected set; }

        public ICommand ScheduleEvent { get; protected set; }

        public string Cor { get; set; }

        public DateTime DataHoraInicio { get; set; }

        public DateTime DataHoraTermino { get; set; }

        public string Data
        {
            // Day 5 in March gives "5 de março de" followed by the four-digit year; %d writes the
            // day without a leading zero.
            get { return string.Format(new CultureInfo("pt-BR"), "{0:%d} de {0:MMMM} de {0:yyyy}", DataHoraInicio.ToLocalTime()); }
        }
        public string Dia
        {
            // Two-digit day, such as "05".
            get { return string.Format(new CultureInfo("pt-BR"), "{0:dd}", DataHoraInicio.ToLocalTime()).ToUpper(); }
        }

        public string Mes
        {
            // Abbreviated pt-BR month name in capitals, such as "MAR".
            get { return string.Format(new CultureInfo("pt-BR"), "{0:MMM}", DataHoraInicio.ToLocalTime()).ToUpper(); }
        }

        public string Horario
        {
            // Start and end in device local time, for example "09h30 às 11h00".
            get { return $"{DataHoraInicio.ToLocalTime():HH}h{DataHoraInicio.ToLocalTime():mm} às {DataHoraTermino.ToLocalTime():HH}h{DataHoraTermino.ToLocalTime():mm}"; }
        }

        public Guid Id { get; set; }
        public Guid EventoCategoriaId { get; set; }

        public string Titulo
        {
            get { return _titulo; }
            set { _titulo = value; NotifyPropertyChange(nameof(Titulo)); }
        }

        public string TituloFormatado
        {
            // Titles up to 70 characters are kept; a 100-character title becomes its first 70
            // characters plus "...", 73 in all.
            get { return this.Titulo.Length <= 70 ? this.Titulo : this.Titulo.Substring(0, 70) + "..."; }
        }

        public string Texto
        {
            get { return _texto; }
            set { _texto = value; NotifyPropertyChange(nameof(Texto)); }
        }

        public bool PossuiTexto
        {
            // False for both null and empty text, so the view can hide the section.
            get { return !string.IsNullOrEmpty(this.Texto); }
        }

        public string Endereco
        {
            get { return _endereco; }
            set { _endereco = value; NotifyPropertyChange(nameof(Endereco)); }
        }

        public bool PossuiEndereco
        {
            get { return !string.IsNullOrEmpty(this.Endereco); }
        }

        public DateTime ModifiedAt
        {
            get { return _modifiedAt; }
            set { _modifiedAt = value; NotifyPropertyChange(nameof(ModifiedAt)); }
        }

        public bool ConfirmacaoDePresenca
        {
            get { return _confirmacaoDePresenca; }
            // Raises the change on every set, as the other bindable properties do.
            set { _confirmacaoDePresenca = value; NotifyPropertyChange(nameof(ConfirmacaoDePresenca)); }
        }
    }

}
