/*
 * Code-behind for a XAML content page whose constructor only builds the layout declared in XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

// ViewModels
using EvraRix.ViewModel;

namespace EvraRix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DetalheEvento : ContentPage
    {
        public DetalheEvento()
        {
            // Builds the XAML-declared controls; named controls are unset until this call.
            InitializeComponent();
        }
    }
}
