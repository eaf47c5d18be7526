/*
 * Popup page that only loads its XAML and hands its carousel to a bound
 * ImagePopupGalleryViewModel.
 */
using EvraRix.ViewModel;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace EvraRix.Views.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImagePopupGallery : PopupPage
    {
        public ImagePopupGallery()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The view model moves the photos through this page's carousel.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Any other BindingContext, or null, hands nothing over.
            if (BindingContext is ImagePopupGalleryViewModel viewModel)
                viewModel.CarouselControl = carousel;
        }
    }
}
