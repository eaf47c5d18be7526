/*
 * Fetches the photo list of one news item from a service and drives a carousel popup that shows
 * one photo at a time with a "Foto n de total" label. The constructor starts LoadData in the
 * background; LoadData appends a size suffix to each image name and sets Images on the main
 * thread, and the continuation then fills the label and first photo. Carousel position changes
 * keep _index, Paginacao and ImgSource in step. CarouselControl must be assigned before BackPhoto
 * or FowardPhoto runs, since both read its Position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Xamarin.Forms;

namespace EvraRix.ViewModel
{
    using Services;
    public class ImagePopupGalleryViewModel : ViewModelBase
    {
        #region Atributos
        private int _index;
        private Guid _idNoticia;
        private CarouselView _carouselControl;
        private List<ImagesGallery> _images;
        private string _paginacao;
        private bool _showZoomContainer;
        private Uri _imgSource;
        #endregion
        #region Construtor 
        public ImagePopupGalleryViewModel(Guid idNoticia)
        {

            _idNoticia = idNoticia;
            Task.Run(async () => await LoadData().ContinueWith(t =>
            {
                if (t.IsFaulted || t.IsCanceled)
                {
                    // The alert shows the message of the first exception the LoadData task faulted
                    // with, such as the one thrown when the service call fails.
                    Device.BeginInvokeOnMainThread(() => UserDialogs.Instance.Alert(t.Exception?.InnerException?.Message, "", "OK"));
                    return;
                }
                // Paginacao and the first photo are set on the main thread, queued after Images is
                // assigned there by LoadData, so they see the loaded list; with two photos this
                // reads "Foto 1 de 2".
                Device.BeginInvokeOnMainThread(() =>
                {
                    Paginacao = $"Foto {_index + 1} de {Images.Count}";
                    ImgSource = (Images != null && Images.Count > 0) ? Images[0].ImgSource : null;
                });
            }));
            Back = new Command(async () => await NavigationService.ClosePopup().ConfigureAwait(false));

            BackPhoto = new Command(() =>
            {
                // The carousel moves back only when it is past the first slot and _index is not
                // behind it; from position 2 with _index 2, both drop to 1, and the position
                // change then sets _index again.
                if (_index >= CarouselControl.Position && CarouselControl.Position > 0)
                {
                    _index--; CarouselControl.Position--;
                }
            });

            FowardPhoto = new Command(() =>
            {
                // With three photos, position 2 is the last one, so the carousel stops there and
                // nothing changes.
                if (_index <= CarouselControl.Position && CarouselControl.Position < Images.Count - 1)
                { _index++; CarouselControl.Position++; }
            });

        }
        #endregion
        #region Métodos
        public async Task LoadData()
            => await Service.CallService<List<ImagesGallery>, List<ImagesGallery>>($"api/conteudo/obter-conteudo/{_idNoticia}/fotos", new List<ImagesGallery>(), RequestType.GET).ContinueWith((t) =>
            {
                if (t.IsFaulted || t.IsCanceled)
                {
                    throw new Exception("Ocorreu um erro na recuperação das fotos");
                }
                foreach (var image in t.Result)
                {
                    // Setting Imagem also rebuilds that item's ImgSource from the new name, so
                    // each Uri points at the suffixed file.
                    image.Imagem += "_medium.jpg";
                }
                Device.BeginInvokeOnMainThread(() => Images = t.Result.ToList());
            });
        #endregion
        #region Propriedades 
        /// <summary>
        /// Null and the same control are ignored, so the handler is added once for each distinct
        /// control assigned; a replaced control keeps its handler.
        /// </summary>
        public CarouselView CarouselControl { get => _carouselControl; set { if (value != null) if (value != _carouselControl) { _carouselControl = value; CarouselControl.PositionChanged += CarouselControl_PositionChanged; } } }

        private void CarouselControl_PositionChanged(object sender, PositionChangedEventArgs e)
        {
            // Images must already hold an entry at the new position; an item's Uri is built from
            // Imagem only when it has none yet.
            ImagesGallery image = Images[e.CurrentPosition];
            _index = e.CurrentPosition;
            Paginacao = $"Foto {_index + 1} de {Images.Count}";
            if (image.ImgSource == null)
                image.ImgSource = new Uri(image.Imagem);
            ImgSource = image.ImgSource;
        }

        public List<ImagesGallery> Images { get => _images; set { _images = value; NotifyPropertyChange(nameof(Images)); } }
        #endregion
        #region Commanding 
        public ICommand Back { get; set; }
        public ICommand BackPhoto { get; set; }
        public ICommand FowardPhoto { get; set; }
        public string Paginacao { get => _paginacao; set { _paginacao = value; NotifyPropertyChange(nameof(Paginacao)); } }

        public bool ShowZoomContainer { get => _showZoomContainer; set { _showZoomContainer = value; NotifyPropertyChange(nameof(ShowZoomContainer)); } }
        /// <summary>
        /// Notifies only when the value differs, so passing the same Uri again does not refresh the
        /// view.
        /// </summary>
        public Uri ImgSource { get => _imgSource; set { if (value != _imgSource) { _imgSource = value; NotifyPropertyChange(nameof(ImgSource)); } } }
        #endregion
    }
}
