/*
 * A Xamarin.Forms page whose constructor only loads its XAML-compiled layout.
 */
using EvraRix.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraRix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CardapioDetail : ContentPage
    {
        public CardapioDetail()
        {
            // Builds the XAML-declared controls; without this call the page shows nothing.
            InitializeComponent();
        }
    }
}
