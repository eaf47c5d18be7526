/*
 * Wraps one ContatoUnidadeDTO for binding. Every property reads the model live, and each command
 * passes this contact's own fields to the IOpenApp service, so a tap opens maps, the dialler,
 * mail, the browser or a social app with this contact's data.
 */
using System.Windows.Input;
using EvraRix.Models;
using Xamarin.Forms;

namespace EvraRix.ViewModel
{
    /// <summary>
    /// One contact; each tap hands its address, phone, mail or page to the phone.
    /// </summary>
    public class ContatoUnidadeViewModel : ViewModelBase<ContatoUnidadeDTO>
    {
        public ContatoUnidadeViewModel(ContatoUnidadeDTO model)
        {
            Model = model;
            // Resolved once here and captured by every command, so an IOpenApp must already be
            // registered with DependencyService when the contact list is built.
            var openApp = DependencyService.Get<IOpenApp>();
            GpsCommand = new Command(() => openApp.OpenMaps(Titulo, Endereco));
            PhoneCommand = new Command(() => openApp.OpenDial(Telefone));
            EmailCommand = new Command(() => openApp.OpenMail(Email, Titulo));
            UrlCommand = new Command(() => openApp.OpenBrowser(UrlSite));
            // Facebook and Twitter also take the model's ids, which this view model does not
            // expose, alongside the page URLs.
            FacebookCommand = new Command(() => openApp.OpenFacebook(Model.IdFacebook, UrlFacebook));
            TwitterCommand = new Command(() => openApp.OpenTwitter(Model.IdTwitter, UrlTwitter));
        }

        #region Commands
        public ICommand GpsCommand { get; set; }
        public ICommand PhoneCommand { get; set; }
        public ICommand EmailCommand { get; set; }
        public ICommand UrlCommand { get; set; }
        public ICommand FacebookCommand { get; set; }
        public ICommand TwitterCommand { get; set; }
        #endregion

        #region Properties
        public string Titulo => Model.Titulo;
        public string SubTitulo => Model.SubTitulo;
        public string Descricao => Model.Descricao;
        public string Endereco => Model.Endereco;
        public string Telefone => Model.Telefone;
        public string Email => Model.Email;
        public string HorarioAtendimento => Model.HorarioAtendimento;
        public string UrlSite => Model.UrlSite;
        public string UrlFacebook => Model.UrlFacebook;
        public string UrlTwitter => Model.UrlTwitter;
        /// <summary>
        /// The stored colour lacks the hash, so a Cor of "1A2B3C" becomes "#1A2B3C".
        /// </summary>
        public string Cor => $"#{Model.Cor}";
        public int OrdemExibicao => Model.OrdemExibicao;
        public bool HasWebSite => !string.IsNullOrEmpty(UrlSite);
        public bool HasFacebook => !string.IsNullOrEmpty(UrlFacebook);
        public bool HasTwitter => !string.IsNullOrEmpty(UrlTwitter);
        #endregion
    }
}
