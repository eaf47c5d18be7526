using EvraRix.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraRix.Views.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ZoomImageView : PopupPage
    {
        double startScale = 1;

        public ZoomImageView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each pinch step grows or shrinks the image in proportion to its scale at the start of the
        /// gesture, kept between 1 and 4.
        /// </summary>
        void OnPinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
        {
            if (e.Status == GestureStatus.Started)
                startScale = imgZoom.Scale;
            else if (e.Status == GestureStatus.Running)
                imgZoom.Scale = (imgZoom.Scale + (e.Scale - 1) * startScale).Clamp(1, 4);
        }
    }
}
