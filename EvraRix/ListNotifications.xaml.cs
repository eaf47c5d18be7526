using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraRix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListNotifications : ContentPage
    {
        /// <summary>
        /// Page shell only; the list data and the SelectedItem binding come from the view model
        /// that the XAML sets as binding context.
        /// </summary>
        public ListNotifications()
        {
            InitializeComponent();

            // Setting SelectedItem to null here raises ItemSelected again with a null item, so the
            // handler must tolerate that second call.
            lstNotifications.ItemSelected += (s, e) =>
            {
                //Seta o item selecionado pra null, para não ficar marcado quando a pessoa sair para outra tela 
                lstNotifications.SelectedItem = null;
            };
        }
    
    }
}
