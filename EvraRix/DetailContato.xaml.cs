/*
 * Code-behind for a Xamarin.Forms page whose content comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraRix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DetailContato : ContentPage
    {
        public DetailContato()
        {
            // Builds the XAML-defined content; named elements are null before this call.
            InitializeComponent();
        }
    }
}
