/*
 * Code-behind for a Xamarin.Forms page whose XAML is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraRix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NoticiaDetail : ContentPage
    {
        public NoticiaDetail()
        {
            // Builds the XAML-declared controls, so it must run before code uses them.
            InitializeComponent();
        }
    }
}
