/*
 * Holds one photo of a gallery for binding: its caption, image name, label text and the Uri built
 * from the name. Derived flags are re-notified whenever the values they read change. Its commands
 * open a zoom popup bound to this same item and close the popup on top.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace EvraRix.ViewModel
{
    using Models;
    using Rg.Plugins.Popup.Services;
    using EvraRix.Views.Popup;

    public class ImagesGallery : ViewModelBase<ImageGalleryDTO>
    {
        #region Atributos
        private string _legenda;
        private string _imagem;
        private string _paginacao;
        private Uri _imgSource;
        #endregion

        #region Construtor 
        public ImagesGallery()
        {
            ClosePopupCommand = new Command(() => PopupNavigation.Instance.PopAsync());
            // The zoom view gets this item as its binding context, so its ClosePopupCommand pops
            // that zoom popup.
            ShowZoomContainerCommand = new Command(() => PopupNavigation.Instance.PushAsync(new ZoomImageView() { BindingContext = this }));
        }
        #endregion
        #region Propriedades 
        public Guid Id { get; set; }
        /// <summary>
        /// PossuiLegenda is derived from Legenda, so it is notified here too.
        /// </summary>
        public string Legenda { get => _legenda; set { if (value != _legenda) { _legenda = value; NotifyPropertyChange(nameof(Legenda)); NotifyPropertyChange(nameof(PossuiLegenda)); } } }
        public bool PossuiLegenda => !String.IsNullOrEmpty(Legenda);
        /// <summary>
        /// Only a non-empty name replaces ImgSource; null or empty keeps the previous Uri, and a
        /// name that is not an absolute URI makes the Uri constructor throw.
        /// </summary>
        public string Imagem { get => _imagem; set { if (value != _imagem) { _imagem = value; NotifyPropertyChange(nameof(Imagem)); if (!String.IsNullOrEmpty(value)) { ImgSource = new Uri(value); } } } }
        public string Paginacao { get => _paginacao; set { if (value != _paginacao) { _paginacao = value; NotifyPropertyChange(nameof(Paginacao)); } } }

        /// <summary>
        /// Both flags read ImgSource, so they are notified together with it.
        /// </summary>
        public Uri ImgSource { get => _imgSource; set { if (value != _imgSource) { _imgSource = value; NotifyPropertyChange(nameof(ImgSource)); NotifyPropertyChange(nameof(HasImgSource)); NotifyPropertyChange(nameof(HasntImgSource)); } } }
        #endregion
        #region Commanding 
        public bool HasImgSource => ImgSource != null;
        public bool HasntImgSource => !HasImgSource;

        public ICommand ClosePopupCommand { get; set; }
        public ICommand ShowZoomContainerCommand { get; set; }
        #endregion
    }
}
