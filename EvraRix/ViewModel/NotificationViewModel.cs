using System.Collections.Generic;
using System.Linq;
using EvraRix.Models;

namespace EvraRix.ViewModel
{
    /// <summary>
    /// Notificações: the stored pushes, newest first; choosing one marks it read and opens its item.
    /// </summary>
    public class NotificationViewModel : ViewModelBase
    {
        NotifyModel _selectedItem;

        public NotificationViewModel()
        {
            ListNotifications = App.UOW.NotiRep.GetAllItems().OrderByDescending(n => n.ReceiveDate).ToList();
        }

        public List<NotifyModel> ListNotifications { get; set; }

        public NotifyModel SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                // A null selection is ignored, so clearing the selection does not navigate.
                if (value != null)
                {
                    _selectedItem = value;
                    NotifyPropertyChange(nameof(SelectedItem));
                    value.Read = true;
                    App.UOW.NotiRep.Update(value);
                    // Raising the flag makes the bell recount the unread rows.
                    App.newNotification = false;
                    App.NavigateTo(value.Tipo, value.IdItem);
                }
            }
        }
    }
}
