/*
 * Wraps one publication for display in the feed and on its detail page, turning raw fields into
 * bound properties: a type reduced to CIRCULAR or NOTICIA, a medium-size image URI, a unit colour
 * and the information icon that matches that colour. It is filled from a model passed to the
 * constructor, from the local store by id, or by fetching the publication from the service and
 * saving it locally, and all three paths end in SetValuesOnViewModel. The two commands read Id,
 * EmailsDeResposta, Tipo and Titulo only when they run, so they act on whatever values are
 * current. Setting Read to true writes back through the publication repository, so Model has to be
 * set before that.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Microsoft.AppCenter.Crashes;
using EvraRix.Models;
using EvraRix.Services;
using Xamarin.Forms;
using System.Globalization;
using EvraRix.Views;
using EvraRix.Views.Popup;
using System.Threading.Tasks;

namespace EvraRix.ViewModel
{
    public class PublicacaoUnidadeViewModel : ViewModelBase<PublicacaoUnidade>
    {
        #region atributtes

        private bool _tipoVisible;
        private bool _showEmail;
        private bool read;
        private string _information;
        private bool _isCircular;
        private bool _contemImagem;
        private String _titulo;
        private String _resumo;
        private String _texto;
        private DateTime _dataPublicacao;
        private String _imagemPrincipal;
        private Uri _imgPrincipalUri;
        private DateTime _modifiedAt;
        private String _tipo;
        private String _cor;
        private String _emailsDeResposta;
        #endregion
        #region Command
        public ICommand SeeGalleryCommand { get; set; }
        public ICommand OpenMail { get; set; }
        #endregion

        /// <summary>
        /// Leaves Model null and every property at its default, building only the commands. The
        /// feed creates removed entries this way and then sets only Id.
        /// </summary>
        public PublicacaoUnidadeViewModel()
        {
            Init();
        }

        /// <summary>
        /// cor is expected without a leading "#", which SetValuesOnViewModel adds. For example,
        /// "ee7c31" becomes "#ee7c31" and selects the orange icon.
        /// </summary>
        public PublicacaoUnidadeViewModel(PublicacaoUnidade model, string cor = null, bool userOn = false, bool byNotify = false)
        {
            Model = model;
            SetValuesOnViewModel(model, byNotify, cor, userOn);
            Init();
        }

        void Init()
        {
            SeeGalleryCommand = new Command(async () =>
           {
               // A new popup view model is built on each run from the current Id, so an Id
               // assigned after construction is the one used.
               var viewModel = new ImagePopupGalleryViewModel(Id);
               var page = new ImagePopupGallery()
               {
                   BindingContext = viewModel
               };

               await NavigationService.ShowPopup<ImagePopupGalleryViewModel>(page, viewModel).ConfigureAwait(false);
           });
            OpenMail = new Command(() =>
           {
               // The subject joins the normalised type and the title, so a circular titled "Aviso"
               // gives "CIRCULAR - Aviso".
               DependencyService.Get<IOpenApp>().OpenMail(EmailsDeResposta, Tipo + " - " + Titulo);
           });
        }

        #region Services

        /// <summary>
        /// Fetches a single publication by id, stores its unit and the publication locally, then
        /// fills this view model. Awaiting it surfaces any exception thrown in the continuation.
        /// </summary>
        public async Task GetRegisterFromAPI(Guid id)
        {
            await Service.CallService<FeedDTO, FeedDTO>(string.Format("api/conteudo/obter-conteudo/{0}", id),
                new FeedDTO(), RequestType.GET)
            .ContinueWith((t) =>
            {
                if (!t.IsFaulted && !t.IsCanceled)
                {
                    try
                    {
                        // All returned units are saved before the first one is read, so a later
                        // colour lookup by PublicacaoUnidadeId can find the unit in the local
                        // store.
                        App.UOW.FeedRep.Insert(t.Result.Unidades);
                        var unid = t.Result.Unidades.FirstOrDefault();
                        // Only the first unit and its first publication are used. An empty
                        // response makes these null and throws.
                        var model = unid.Publicacoes.FirstOrDefault();
                        // An existing Model is overwritten field by field. A new one is created
                        // only when none is set, as with the parameterless constructor.
                        if (Model == null)
                            Model = new PublicacaoUnidade();
                        Model.DataPublicacao = model.DataPublicacao;
                        Model.EmailsDeResposta = model.EmailsDeResposta;
                        Model.Id = model.Id;
                        Model.ImagemPrincipal = model.ImagemPrincipal;
                        Model.ModifiedAt = model.ModifiedAt;
                        Model.PublicacaoUnidadeId = model.PublicacaoUnidadeId;
                        // A publication fetched this way always starts as unread, whatever the
                        // server sent.
                        Model.Read = false;
                        Model.Resumo = model.Resumo;
                        Model.Texto = model.Texto;
                        Model.Tipo = model.Tipo;
                        Model.Titulo = model.Titulo;

                        // Saved after Read is reset, so the stored copy is unread as well.
                        App.UOW.PubRep.Insert(Model);

                        // No colour is passed, so SetValuesOnViewModel looks it up from the unit
                        // saved above. userOn stays false, so ShowEmail ends up false.
                        SetValuesOnViewModel(Model, true);
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }
                else
                {
                    // The caller sees the failure and opens no empty page.
                    throw new Exception("Ocorreu um erro na recuperação da publicação");
                }
            });
        }

        /// <summary>
        /// If the id is not in the local store, Model becomes null and the displayed values keep
        /// whatever they held before.
        /// </summary>
        public void GetFromDB(Guid id)
        {
            Model = App.UOW.PubRep.GetById(id);

            if (Model != null)
            {
                // Throws if the publication's unit is not in the local store.
                var cor = App.UOW.FeedRep.GetById(Model.PublicacaoUnidadeId).Cor;
                // userOn is true here, so the reply button shows whenever reply addresses exist.
                SetValuesOnViewModel(Model, true, cor, true);
            }
        }

        #endregion

        /// <summary>
        /// Copies the model into the bound properties in a fixed order. Later steps read properties
        /// set by earlier ones: ImgPrincipalUri reads ImagemPrincipal, the icon switch reads Cor,
        /// and ShowEmail reads EmailsDeResposta and UserOn.
        /// </summary>
        private void SetValuesOnViewModel(PublicacaoUnidade model, bool byNotification = false, string cor = null, bool userOn = false)
        {
            Id = model.Id;
            Titulo = model.Titulo;
            Resumo = model.Resumo;
            Texto = model.Texto;

            DataPublicacao = model.DataPublicacao;
            // ContemImagem is taken from the raw model value, before the "_medium.jpg" suffix is
            // added.
            ContemImagem = !string.IsNullOrEmpty(model.ImagemPrincipal);
            // Only the medium-size rendition is shown. For a base value "x", the result is
            // "x_medium.jpg".
            ImagemPrincipal = !string.IsNullOrEmpty(model.ImagemPrincipal) ? model.ImagemPrincipal + "_medium.jpg" : null;
            // new Uri throws if the result is not an absolute URI.
            ImgPrincipalUri = !string.IsNullOrEmpty(ImagemPrincipal) ? new Uri(ImagemPrincipal) : null;

            ModifiedAt = model.ModifiedAt;
            EmailsDeResposta = model.EmailsDeResposta;
            Tipo = model.Tipo;
            PublicacaoUnidadeId = model.PublicacaoUnidadeId;
            // With no colour passed in, it is looked up from the item's unit. If the unit is
            // missing the colour becomes a bare "#", which shows the black icon.
            if (cor == null)
                cor = App.UOW.FeedRep.GetById(PublicacaoUnidadeId)?.Cor;
            // For a passed "3271AB", Cor becomes "#3271AB", which the switch below lowercases to
            // "#3271ab" and maps to the blue icon.
            Cor = $"#{cor}";

            // Tipo is compared without regard to case here, but a null Tipo throws.
            TipoVisible = model.Tipo.ToUpper() != "NOTICIA";
            IsCircular = model.Tipo.ToUpper() == "CIRCULAR";
            // When the model is already read, this passes true to the Read setter, which saves the
            // model to the store again on every load.
            Read = model.Read;

            // UserOn must be assigned before ShowEmail, which reads it on the next line.
            UserOn = userOn;
            ShowEmail = !string.IsNullOrWhiteSpace(EmailsDeResposta) && UserOn;

            string status;
            // Each known unit colour has its own icon, compared without regard to case; any other
            // colour falls back to black.
            switch (Cor.ToLower())
            {
                case "#ee7c31":
                    status = "information_orange.png";
                    break;
                case "#3271ab":
                    status = "information_blue.png";
                    break;
                case "#e64438":
                    status = "information_red.png";
                    break;
                case "#f7a945":
                    status = "information_yellow.png";
                    break;
                case "#999a9a":
                    status = "information_gray.png";
                    break;
                default:
                    status = "information_black.png";
                    break;
            }
            // Information holds only the image file name, and the view resolves it.
            Information = status;
        }

        #region Properties

        public bool TipoVisible
        {
            get { return _tipoVisible; }
            set { _tipoVisible = value; NotifyPropertyChange(nameof(TipoVisible)); }
        }

        public bool ShowEmail
        {
            get { return _showEmail; }
            set
            {
                _showEmail = value;
                NotifyPropertyChange(nameof(ShowEmail));
            }
        }

        public bool Read
        {
            get { return read; }
            set
            {
                read = value;
                NotifyPropertyChange(nameof(Read));
                // Only setting true saves to the store. Setting false changes what is displayed
                // but not the stored item, and Model must not be null.
                if (value)
                {
                    Model.Read = true;
                    App.UOW.PubRep.Update(Model);
                }
            }
        }

        public string Information
        {
            get { return _information; }
            set { _information = value; NotifyPropertyChange(nameof(Information)); }
        }

        public bool IsCircular
        {
            get { return _isCircular; }
            set
            {
                _isCircular = value;
                NotifyPropertyChange(nameof(IsCircular));
                // IsNews is derived from IsCircular and has no setter of its own, so its change is
                // raised here.
                NotifyPropertyChange(nameof(IsNews));
            }
        }
        public bool IsNews
        {
            get { return !IsCircular; }

        }
        public bool ContemImagem
        {
            get { return _contemImagem; }
            set { _contemImagem = value; NotifyPropertyChange(nameof(ContemImagem)); }
        }
        public String DataFormatada
        {
            // Combines the two-digit day with the Portuguese month name. A publication dated on
            // the 5th of March gives "05 de março".
            get { return String.Format("{0:dd} de {1}", DataPublicacao, Mes); }
        }

        /// <summary>
        /// Five M's give the full Portuguese month name, for example "março".
        /// </summary>
        public String Mes => DataPublicacao.ToString("MMMMM", new CultureInfo("pt-BR"));
        /// <summary>
        /// Id raises no change notification. It serves as a key for the gallery, the store and the
        /// removed-publication list rather than as displayed text.
        /// </summary>
        public Guid Id { get; set; }
        public String Titulo
        {
            get { return _titulo; }
            set { _titulo = value; NotifyPropertyChange(nameof(Titulo)); }
        }
        public String Resumo
        {
            get { return _resumo; }
            set { _resumo = value; NotifyPropertyChange(nameof(Resumo)); }
        }
        public String Texto
        {
            get { return _texto; }
            set { _texto = value; NotifyPropertyChange(nameof(Texto)); }
        }
        public DateTime DataPublicacao
        {
            get { return _dataPublicacao; }
            set { _dataPublicacao = value; NotifyPropertyChange(nameof(DataPublicacao)); }
        }
        public String ImagemPrincipal
        {
            get { return _imagemPrincipal; }
            set { _imagemPrincipal = value; NotifyPropertyChange(nameof(ImagemPrincipal)); }
        }

        public Uri ImgPrincipalUri
        {
            get { return _imgPrincipalUri; }
            set { _imgPrincipalUri = value; NotifyPropertyChange(nameof(ImgPrincipalUri)); }
        }
        public DateTime ModifiedAt
        {
            get { return _modifiedAt; }
            set { _modifiedAt = value; NotifyPropertyChange(nameof(ModifiedAt)); }
        }
        public String Tipo
        {
            get { return _tipo; }
            set
            {
                if (value != null)
                {
                    // Any value other than "CIRCULAR" becomes "NOTICIA", so the feed filters see
                    // only these two types. Null is ignored and keeps the previous type.
                    _tipo = value.ToUpper() == "CIRCULAR" ? "CIRCULAR" : "NOTICIA";
                    NotifyPropertyChange(nameof(Tipo));
                }
            }
        }
        public Guid PublicacaoUnidadeId { get; set; }
        /// <summary>
        /// 200 is the fixed image row height whenever an image path exists.
        /// </summary>
        public double Height
        {
            // The image row collapses to zero height when there is no image.
            get { return string.IsNullOrEmpty(ImagemPrincipal) ? 0 : 200; }
        }
        /// <summary>
        /// Holds the "#"-prefixed colour text that SetValuesOnViewModel builds, which is also the
        /// key for the icon switch.
        /// </summary>
        public String Cor
        {
            get { return _cor; }
            set
            {
                _cor = value;
                NotifyPropertyChange(nameof(Cor));
            }
        }
        public String EmailsDeResposta
        {
            get { return _emailsDeResposta; }
            set
            {
                _emailsDeResposta = value;
                NotifyPropertyChange(nameof(EmailsDeResposta));
            }
        }
        #endregion
    }
}
